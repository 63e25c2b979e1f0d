/*
 * Row holding a single float value, AllProgress.
 */
namespace GameLib
{
    public class SociatyLevelProgressConfig : HonorCore.Config.Config
    {
        public readonly float AllProgress;
    }
}
