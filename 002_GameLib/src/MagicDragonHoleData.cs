/*
 * Wraps one dragon-hole config. The constructor turns its five tiered award arrays into award
 * lists, in order one through five, converts CarnetAward separately and keeps the config. isUnlock
 * compares the player's current level with UnlockLevel on every read, so it changes as the player
 * levels.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Config;

namespace GameLib
{
    internal class MagicDragonHoleData
    {
        public long id;
        public TaskAwardBoxState mRewardState;
        public bool isUnlock { get { return PlayerModel.Inst.Lv >= mConfig.UnlockLevel; } }
        private List<List<AwardData>> mRewardData;
        private List<AwardData> mCarnetAward;
        public MapDragonHoleConfig mConfig;

        public MagicDragonHoleData(MapDragonHoleConfig _config)
        {
            id = _config.id;
            // Index 0 holds oneAward through index 4 fiveAward.
            mRewardData = new List<List<AwardData>>();
            mRewardData.Add(GetAwardManager.Instance.ConfigArryToAwardList(_config.oneAward));
            mRewardData.Add(GetAwardManager.Instance.ConfigArryToAwardList(_config.twoAward));
            mRewardData.Add(GetAwardManager.Instance.ConfigArryToAwardList(_config.threeAward));
            mRewardData.Add(GetAwardManager.Instance.ConfigArryToAwardList(_config.fourAward));
            mRewardData.Add(GetAwardManager.Instance.ConfigArryToAwardList(_config.fiveAward));
            mCarnetAward = GetAwardManager.Instance.ConfigArryToAwardList(_config.CarnetAward);
            this.mConfig = _config;
        }
    }
}
