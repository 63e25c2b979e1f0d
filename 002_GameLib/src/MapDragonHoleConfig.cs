/*
 * Holds one dragon-hole config row: award tables for five floors, a notes award, an unlock level
 * and display paths. GetAwardDataByIndex turns one floor's award table into AwardData through
 * GetAwardManager, and the static GetMaxChallengeFloorId walks all rows and compares each with the
 * player's level.
 */
using HonorCore.Config;
using System.Collections.Generic;

namespace GameLib
{
    public class MapDragonHoleConfig : Config
    {
        public readonly int[][] ShowFormationType;//战棋类型
        public readonly long[][] oneAward;// 第1层奖励
        public readonly long[][] twoAward;// 第2层奖励
        public readonly long[][] threeAward;// 第3层奖励
        public readonly long[][] fourAward;// 第4层奖励
        public readonly long[][] fiveAward;// 第5层奖励
        public readonly long[][] CarnetAward;//遗失的笔记奖励
        public readonly int UnlockLevel;//开启等级

        public readonly string magicDragonDesc; // 魔龙巢穴说明
        public readonly string magicDragonHoleBgPath; // 魔龙巢穴背景路径

        public readonly string TeamIconPath;//战棋类型Icon

        /// <summary>
        /// Maps floor index 1 to 5 onto the matching award table; any other index, including 0,
        /// returns null.
        /// </summary>
        public List<AwardData> GetAwardDataByIndex(int index)
        {
            List<AwardData> awardsDatas = null;
            switch (index)
            {
                case 1:
                    awardsDatas = GetAwardManager.Instance.ConfigArryToAwardList(oneAward); // 1层奖励
                    break;
                case 2:
                    awardsDatas = GetAwardManager.Instance.ConfigArryToAwardList(twoAward); // 2层奖励
                    break;
                case 3:
                    awardsDatas = GetAwardManager.Instance.ConfigArryToAwardList(threeAward); // 3层奖励
                    break;
                case 4:
                    awardsDatas = GetAwardManager.Instance.ConfigArryToAwardList(fourAward); // 4层奖励
                    break;
                case 5:
                    awardsDatas = GetAwardManager.Instance.ConfigArryToAwardList(fiveAward); // 5层奖励
                    break;

            }
            return awardsDatas;
        }

        /// <summary>
        /// 最高通关层数
        /// </summary>
        /// <returns></returns>
        public static int GetMaxChallengeFloorId()
        {
            int result = 0;
            // Rows are visited in the order GetConfigSidDic returns their ids. The loop stops at
            // the first row whose UnlockLevel is above the player's level, so later rows are never
            // counted, e.g. player level 30 with unlock levels 10, 20, 40, 25 gives the second
            // row's id. If the first row is already locked, or no rows exist, the result is 0.
            var allConfigIds = ConfigManager.Instance.GetConfigSidDic<MapDragonHoleConfig>();
            for (int i = 0; i < allConfigIds.Length; i++)
            {
                var data = ConfigManager.Instance.GetConfigFromDic<MapDragonHoleConfig>(allConfigIds[i]);
                if (PlayerModel.Inst.Lv < data.UnlockLevel)
                    break;
                result = (int) data.id;
            }

            return result;
        }
    }
}
