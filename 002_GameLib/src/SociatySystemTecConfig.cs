namespace GameLib
{
    #region 联盟·科技
    //联盟科技
    public class SociatySystemTecConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;
        /// <summary>
        /// 描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string desc;
        /// <summary>
        /// 图标文件
        /// </summary>
        public readonly string icon;

        /// <summary>
        /// 属性
        /// </summary>
        public readonly long attr;

        /// <summary>
        /// 加成 单个值
        /// </summary>
        public readonly string[] PercentGet;
        /// <summary>
        /// 军团科技等级需求
        /// </summary>
        public readonly int[][] LevelLimit;
        //科技上限等级
        public readonly int MaxLevel;
        //科技升级需求资源
        public readonly int[] CostResource;
        //是否是军团科技  是则为1  不是则为0
        public readonly int isTeamTec;
        //是否是图腾技能，是则为1，不是则为0
        public readonly int isTotem;
    }
    #endregion
}
