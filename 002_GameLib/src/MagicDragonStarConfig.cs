using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Star upgrade data: star range, cost, talent and attributes.
    /// </summary>
    public class MagicDragonStarConfig : Config
    {
        /// <summary>
        /// 初始星级
        /// </summary>
        public readonly int InitStar;
        /// <summary>
        /// 最大星级
        /// </summary>
        public readonly int MaxStar;
        /// <summary>
        /// 升星消耗
        /// </summary>
        public readonly string[] UpStarCost;
        /// <summary>
        /// 天赋
        /// </summary>
        public readonly long TalentSid;
        /// <summary>
        /// 属性
        /// </summary>
        public readonly long[] AttributeID;
        /// <summary>
        /// 战斗力
        /// </summary>
        public readonly int[] fight;

        
    }
}
