namespace GameLib
{
    #region 联盟捐献项
    //联盟捐献项
    public class SociatySystemContributeConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 捐献项资源指向
        /// </summary>
        public readonly long ResId;

        /// <summary>
        /// 名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;

        /// <summary>
        /// 消耗铜钱或铜钱
        /// </summary>
        public readonly int Cost;

        /// <summary>
        /// 贡献获得
        /// </summary>
        public readonly long[][] getReward;
    }
    #endregion
}
