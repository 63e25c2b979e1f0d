/*
 * Row holding a single jagged array of long building-unlock values.
 */
namespace GameLib
{
    /// <summary>
    /// 军团建筑解锁表
    /// </summary>
    public class SociatyBuildingUnlockConfig : HonorCore.Config.Config
    {
        public readonly long[][] unlockBuilding;
    }
}
