/*
 * Row holding one info string marked with LangAsset.
 */
namespace GameLib
{
    #region 联盟 族员
    //族长名字填写
    public class SociatySystemMemberHelpConfig : HonorCore.Config.Config
    {
        [HonorCore.Config.LangAsset]
        public readonly string info;
    }
    #endregion
}
