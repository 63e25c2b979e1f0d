/*
 * Config row for a map monster: display names and art, level, cost, rewards and attack rules. Drop
 * rewards are not stored inline: dropItemRes is an AwardConfig id, and DropItemRes and
 * FirstDropItemRes look that config up on every read and return its first award row.
 * IsSingleAttack and IsTeamAttack turn the SingleAttack flag and TeamId into booleans.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapMonsterConfig : Config
    {
        public readonly int type;

        public readonly string materialPath;

        //UI显示
        public readonly string uiName;

        [LangAsset] public readonly string name;
        public readonly string nameKey;

        [LangAsset] public readonly string desc;
        // 英雄英文名称
        public readonly string icon;
        public readonly int Lv;
        public readonly long dropItemRes;
        // 地图显示调用
        public readonly string HeadPortrait;

        public readonly int sortId;

        public readonly int RecommendSoliderNum;

        public readonly long[] cost;

        public readonly int quality;

        // 地图点击怪物的奖励信息
        public readonly long[][] RankAward;

        /// <summary>
        /// 攻击门槛
        /// </summary>
        public readonly int AttackLimitLv;
        
        /// <summary>
        /// 单人攻击
        /// </summary>
        public readonly int SingleAttack;
        
        /// <summary>
        /// 队伍id
        /// </summary>
        public readonly long TeamId;
        
        /// <summary>
        /// 缩放
        /// </summary>
        public readonly int Scale;
        
        /// <summary>
        /// 偏移
        /// </summary>
        public readonly int[] Pivot;

        /// <summary>
        /// Returns null when dropItemRes is 0 or the award config has no awards; otherwise it
        /// returns only the first row of awards and ignores any later rows.
        /// </summary>
        public string[] DropItemRes
        {
            get
            {
                if (dropItemRes == 0) return null;

                var awardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(dropItemRes);
                if (awardConfig.awards == null || awardConfig.awards.Length == 0) return null;
                return awardConfig.awards[0];
            }
        }

        /// <summary>
        /// Same lookup as DropItemRes, but over FirstAwards.
        /// </summary>
        public string[] FirstDropItemRes
        {
            get
            {
                if (dropItemRes == 0) return null;

                var awardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(dropItemRes);
                if (awardConfig.FirstAwards == null || awardConfig.FirstAwards.Length == 0) return null;
                return awardConfig.FirstAwards[0];
            }
        }

        /// <summary>
        /// 是否单人攻击
        /// </summary>
        public bool IsSingleAttack
        {
            // Only the value 1 counts; 0, 2 or any other number reads as false.
            get { return SingleAttack == 1; }
        }

        /// <summary>
        /// 是否组队攻击
        /// </summary>
        public bool IsTeamAttack
        {
            // Any positive TeamId means a team attack; 0 and negative ids do not.
            get { return TeamId > 0; }
        }
    }
}
