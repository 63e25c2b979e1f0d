/*
 * Row holding one info string marked with LangAsset.
 */
namespace GameLib
{
    #region 联盟
    //联盟帮助通知
    public class SociatySystemInfoHelpConfig : HonorCore.Config.Config
    {
        [HonorCore.Config.LangAsset]
        public readonly string info;
    }
    #endregion
}
