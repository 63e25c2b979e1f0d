namespace GameLib
{
    #region 联盟子功能
    //联盟阶级配置表
    public class SociatySystemStageConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 联盟名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;

        /// <summary>
        /// 联盟等级区间
        /// </summary>
        public readonly int[] sociatyLv;

        /// <summary>
        /// 被占领的城数量
        /// </summary>
        public readonly int[] ouccpyCityNum;

        /// <summary>
        /// 军团荫眷数量上限
        /// </summary>
        public readonly int legionNumber;

        /// <summary>
        /// 名称属性界面的LOGO 图片 预制体地址
        /// </summary>
        public readonly string IconPath;

        /// <summary>
        /// 荫眷开启条件
        /// </summary>
        public readonly int[] openLockTeamID;

    }
    #endregion
}
