namespace GameLib
{
    #region 联盟配置表
    //联盟贡献等级
    public class SociatySystemContributionLvConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;
        /// <summary>
        /// 全部贡献
        /// </summary>
        public readonly long exp;
        /// <summary>
        /// 铜钱忠诚奖励
        /// </summary>
        public readonly long[][] AwardArray;

    }
}
#endregion
