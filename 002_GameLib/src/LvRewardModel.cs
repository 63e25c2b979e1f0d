/*
 * Tracks which level reward boxes have been claimed and which one is next. ReadServerData replaces
 * the claimed ids. CalculateCurID rescans every config sorted by level, picks the first unclaimed
 * one and sets rewardState from the player's level. GetAward asks the server for that box; on the
 * reply it records the id, shows the awards, recomputes, and tells the top-left view to refresh.
 * rewardState only changes in CalculateCurID, so after a level-up it must run again before a box
 * shows as claimable.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// The level reward boxes (LvRewardConfig rows, taken in level order). The current box is the
    /// lowest one not yet claimed: claimable once the player reaches its level.
    /// </summary>
    public class LvRewardModel : ModelBase
    {
        private static LvRewardModel inst;

        public static LvRewardModel Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = new LvRewardModel();
                }
                return inst;
            }
        }

        /// <summary>
        /// Claimed box ids; the lowest-level unclaimed box is current, even if higher ones are
        /// already claimed.
        /// </summary>
        private List<long> m_gotIdList = new List<long>();
        private LvRewardConfig m_curConfig;

        public LvRewardState rewardState { get; private set; }

        /// <summary>
        /// Level of the current box (0 when all are claimed).
        /// </summary>
        public int GetAwardLv
        {
            get { return m_curConfig == null ? 0 : m_curConfig.Lv; }
        }

        /// <summary>
        /// The "box_achieve" data: the ids of the boxes already claimed.
        /// </summary>
        public void ReadServerData(ErlArray array)
        {
            m_gotIdList.Clear();
            // A null array leaves the list empty, so every box counts as unclaimed.
            for (int i = 0; array != null && i < array.Value.Length; i++)
            {
                m_gotIdList.Add(StringUtils.Str2Long(array.Value[i].GetValueString()));
            }
            CalculateCurID();
        }

        public void CalculateCurID()
        {
            m_curConfig = null;
            List<LvRewardConfig> configs = new List<LvRewardConfig>();
            ConfigManager.Instance.GetConfigDic<LvRewardConfig>(configs);
            // Sorting puts the lowest level first whatever the load order; List.Sort is not
            // stable, so rows that share a level have no fixed order.
            configs.Sort((a, b) => a.Lv.CompareTo(b.Lv));
            for (int i = 0; i < configs.Count; i++)
            {
                if (!m_gotIdList.Contains(configs[i].id))
                {
                    m_curConfig = configs[i];
                    break;
                }
            }
            if (m_curConfig == null)
            {
                rewardState = LvRewardState.FinishAll;
            }
            else
            {
                // Example: with the next box at level 10, a player at level 12 gets CanGet and a
                // player at level 9 gets NotFinish.
                rewardState = PlayerModel.Inst.Lv >= m_curConfig.Lv ? LvRewardState.CanGet : LvRewardState.NotFinish;
            }
        }

        public List<ItemData> GetCurAwardList()
        {
            List<ItemData> list = new List<ItemData>();
            // No current box, or no award row for it, gives an empty list, never null.
            AwardConfig config = m_curConfig == null ? null : ConfigManager.Instance.GetConfigFromDic<AwardConfig>(m_curConfig.awardID);
            if (config != null)
            {
                list = GetAwardManager.Instance.AwardListToItemList(config.ParseAwardDataList());
            }
            return list;
        }

        /// <summary>
        /// Claims the current box; the reply holds the awards gained.
        /// </summary>
        public void GetAward()
        {
            // Only a claimable box is requested; NotFinish and FinishAll return without a message.
            if (rewardState != LvRewardState.CanGet)
            {
                return;
            }
            // Copied before the request, so the reply records the box that was asked for even if
            // m_curConfig changes in the meantime.
            LvRewardConfig config = m_curConfig;
            GameNetBase.getNet<UserInfoNet>().GetUserLVAwardBox((int)config.id, (ErlArray array) =>
            {
                m_gotIdList.Add(config.id);
                GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(array), AwardCloseType.AutoClose);
                CalculateCurID();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MainLeftTopView_Refresh);
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            // Replaced with a fresh model rather than null, so Inst is usable at once with no
            // claimed boxes.
            inst = new LvRewardModel();
        }
    }
}
