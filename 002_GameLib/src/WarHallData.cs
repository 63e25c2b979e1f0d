/*
 * Holds war hall building data: it loads WarHallConfig rows when constructed and answers
 * transport, receive and reinforcement limits for the current level or a given one. GetConfigByLv
 * clamps the level to the last list index, caches the row for the current LV, and finds rows by
 * matching config id to level. The reinforcement amount can be scaled by the linked role speed
 * percent. The transport and receive counts are plain settable state.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    class WarHallData : BuildingItemData
    {
        /// <summary>
        /// Filled by ConfigManager in the constructor; GetConfigByLv treats Count - 1 as the
        /// highest level id.
        /// </summary>
        List<WarHallConfig> _configList = new List<WarHallConfig>();
        private int _CurTransportNum;
        private int _curRecieveNum;

        /// <summary>
        /// Cached row for the current LV, fetched again when its id no longer matches.
        /// </summary>
        private WarHallConfig _nowLvConfig;

        public WarHallData(Int64 sid) : base(sid)
        {
            ConfigManager.Instance.GetConfigDic(_configList);
        }

        /// <summary>
        /// Current-level reinforcement including the linked role bonus.
        /// </summary>
        public int SolderAdditNum
        {
            get { return GetSolderAdditNum(LV, true); }
        }

        /// <summary>
        /// 运送总兵力
        /// </summary>
        public int TransportTotalNum { get; set; }

        /// <summary>
        /// 驻守总兵力
        /// </summary>
        public int SolderDepostiNum { get; set; }

        /// <summary>
        /// 当前运送兵数
        /// </summary>
        public int CurTransportNum
        {
            get { return _CurTransportNum; }
            set { _CurTransportNum = value; }
        }

        /// <summary>
        /// 当前接受兵数
        /// </summary>
        public int CurRecieveNum
        {
            get { return _curRecieveNum; }
            set { _curRecieveNum = value; }
        }

        /// <summary>
        /// 兵员传送上限
        /// </summary>
        public int SolderTransportLimit
        {
            get { return GetConfigByLv().transportNumLimit; }
        }

        public int GetSolderTransportLimit(int lv, bool isShowAttr = true)
        {
            return GetConfigByLv(lv).transportNumLimit;
        }

        /// <summary>
        /// 兵员接受上限
        /// </summary>
        public int SolderRecieveLimit
        {
            get { return GetConfigByLv().recieveNumLimit; }
        }

        public int GetSolderRecieveLimit(int lv,bool isShowAttr = true)
        {
            return GetConfigByLv(lv).recieveNumLimit;
        }

        /// <summary>
        /// 兵员增员量
        /// </summary>
        /// <returns></returns>
        public int GetSolderAdditNum(int lv, bool isShowAttr = true)
        {
            int result = GetConfigByLv(lv).countAddit;
            if (isShowAttr)
            {
                // For example, countAddit 100 with percent 0.25 gives (int)(100 * 1.25) = 125,
                // since the cast truncates; a percent at or below 0.00001 counts as no bonus.
                double percent = this.GetLinkRoleAddSpeedPercent();
                if (percent > 0.00001)
                {
                    return (int)(result * (1.00f + percent));
                }
            }
            return result;
        }

        public WarHallConfig GetConfigByLv(int lv = -1)
        {
            // A negative level means the building's current LV.
            if (lv < 0) lv = LV;
            // Levels past the list are clamped; for example, with 10 rows, level 15 becomes 9.
            if (lv >= _configList.Count)
            {
                lv = _configList.Count - 1;
            }

            if (lv == LV)
            {
                // The cache is refreshed when it is empty or belongs to another level.
                if (_nowLvConfig == null || _nowLvConfig.id != lv)
                {
                    _nowLvConfig = _GetConfigById(lv);
                }

                return _nowLvConfig;
            }

            // Other levels are looked up by a linear scan each time, without caching.
            return _GetConfigById(lv);
        }

        private WarHallConfig _GetConfigById(int lv)
        {
            for (int i = 0; i < _configList.Count; i++)
            {
                if (_configList[i].id == lv)
                {
                    return _configList[i];
                }
            }
            // Returns null when no row has this id.
            return null;
        }
    }
}
