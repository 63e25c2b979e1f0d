/*
 * Row holding one description string marked with LangAsset.
 */
namespace GameLib
{
    public class SociatyLevelDescConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 解锁条件和当前解锁状态描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string desc;
    }
}
