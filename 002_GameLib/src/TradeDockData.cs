/*
 * Holds the trade dock's per-player state: the award box refresh index and stored count, the daily
 * converted amount and conversion count, and level-based limits. The constructor reads the ordered
 * box refresh cooldowns from global config 105. InitTradeDockData replays elapsed time against
 * those cooldowns to add the boxes earned offline, and queues a message item for the next box.
 * Level lookups go through TradeDockModel's config list, clamped to its bounds.
 */
using HonorCore.Config;
using HonorCore.Time;
using System.Collections.Generic;
using UnityEngine;


namespace GameLib
{
    public class TradeDockData : BuildingItemData
    {
        /// <summary>
        /// 1-based position of the next box in the cooldown list; CurAwardBoxCD reads
        /// _timeList[CurAwardBoxIndex - 1].
        /// </summary>
        public int CurAwardBoxIndex = 1;                            //当前宝箱
        private int _curAwardBoxNum = 0;                            //距离刷新宝箱数量
        private long _convertNum = 0;                               //转换资源数量
        private int _convertTimes = 0;                              //转换次数

        /// <summary>
        /// Cooldown in seconds per successive box; InitTradeDockData treats an entry of -1 as "no
        /// further box".
        /// </summary>
        private List<int>_timeList = new List<int>();

        public TradeDockData(long sid) : base(sid)
        {
            // The config value is split on '+', so a value such as "600+1200" would give [600,
            // 1200].
            string[] times = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(105).value.Split('+');
            for (int index = 0; index < times.Length; index++)
            {
                _timeList.Add(StringUtils.Str2Int(times[index]));
            }
        }

        #region 访问修饰
        public int LordLv{get{return BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);}}
        public int CurAwardBoxNum { 
            get { return _curAwardBoxNum; }
            // The value is clamped to 0..limit for the current lord level, and the refresh event
            // is dispatched on every set, even when the value is unchanged.
            set { _curAwardBoxNum = Mathf.Clamp(value, 0, GetAwardBoxLimitNum(LordLv)); Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTradeDockAwardBox); } 
        }
        /// <summary>
        /// 获取当前宝箱刷新cd
        /// </summary>
        public int CurAwardBoxCD {
            get
            {
                // An index past the end reuses the last cooldown, and an index below 1 uses the
                // first.
                int index = Mathf.Clamp(CurAwardBoxIndex - 1, 0, _timeList.Count - 1);
                return _timeList[index]; 
            } 
        } 
        /// <summary>
        /// 设置当日已转换资源数量（需先判断）
        /// </summary>
        public long ConvertNum
        {
            get { return _convertNum; }
            set
            {
                // Negatives become 0; there is no upper bound here.
                if (value < 0) value = 0;
                _convertNum = value;
            }
        }
        /// <summary>
        /// 设置转换次数（需先判断）
        /// </summary>
        public int ConvertTimes
        {
            get { return _convertTimes; }
            set
            {
                if (value < 0) value = 0;
                _convertTimes = value;
            }
        }
        #endregion
        /// <summary>
        /// 初始化交易商行数据
        /// </summary>
        /// <param name="hadGetNum">已获取次数</param>
        /// <param name="lastGetTime">最后一次时间</param>
        public void InitTradeDockData(int hadGetNum, long lastGetTime)
        {
            // Seconds since the last collection, floored at 0 against clock skew.
            long timeLen = TimeKit.GetSecondTime() - lastGetTime;
            if (timeLen < 0) timeLen = 0;
            int totalRefreshTime = 0;
            int nowGetNum = 0;
            int maxNum = GetAwardBoxLimitNum(LordLv);
            int leftTime = 0;
            // Walks the boxes after hadGetNum, adding cooldowns until the total passes the elapsed
            // time, for at most maxNum + 1 steps. Example: hadGetNum 0, cooldowns [100, 200],
            // maxNum 2, elapsed 250. Step 1 gives total 100, not over 250, so one box is earned.
            // Step 2 gives total 300 > 250, so leftTime is 50.
            for (var jdex = 1; jdex <= maxNum + 1; jdex++)
            {//可能交易商行升级了，导致已经领了一堆的情况
                CurAwardBoxIndex = hadGetNum + jdex;
                if (CurAwardBoxCD == -1)
                {
                    return;
                }
                totalRefreshTime += CurAwardBoxCD;

                // A box is still pending, and leftTime is how far the next one is from finishing.
                if (jdex <= maxNum && totalRefreshTime > timeLen)
                {
                    leftTime = totalRefreshTime - (int)timeLen;
                    break;
                }
                else if (jdex >= maxNum + 1)
                {
                    // Every allowed box has elapsed, so the leftover time is reported as one full
                    // cooldown of the following box.
                    leftTime = CurAwardBoxCD;
                    break;
                }
                else
                {
                    nowGetNum++;
                }
            }
            // Goes through the clamped setter, so boxes beyond the limit are dropped and the
            // refresh event fires.
            CurAwardBoxNum += nowGetNum;

            // No timer entry is queued when the count is already at the limit or when the current
            // index has no further cooldown.
            if (leftTime > CurAwardBoxCD || CurAwardBoxNum >= maxNum || CurAwardBoxCD == -1)
            {
                return;
            }
            MSGQueueItemData msgData = new MSGQueueItemData()
            {
                QueueType = MSGQueueType.TradeDockAwardBox,
                StartTime = TimeKit.GetSecondTime() - (CurAwardBoxCD - leftTime),
                NeedTime = CurAwardBoxCD,
                LeftTime = leftTime,
                SID = 34301,
            };
            MSGQuequeManager.Inst.AddToMSGQueue(msgData);
        }

        /// <summary>
        /// 获取领主等级对应的宝箱领取上限数量
        /// </summary>
        /// <returns></returns>
        public int GetAwardBoxLimitNum(int loadLv)
        {
            // The limit row is picked by the lord level passed in, not by the dock's own level.
            return GetConfigByLv(loadLv).AwardBoxLimit;
        }

        /// <summary>
        /// 获取最大资源转换数量
        /// </summary>
        /// <param name="lv">Lv -1 取当前等级</param>
        /// <returns></returns>
        public int GetConvertLimit(int lv = -1)
        {
            // A positive linked-role ratio scales the limit, truncated; e.g. 1000 with 0.2 gives
            // 1200.
            var ratio = GetLinkRoleAddSpeedPercent();
            if (ratio > 0.00001)
            {
                return (int)(GetConfigByLv(lv).convertLimit * (1 + ratio));
            }
            else
            {
                return GetConfigByLv(lv).convertLimit;
            }
        }

        public int GetConvertTimes()
        {
            // The daily conversion count comes from the VIP config row for the player's current
            // VIP level.
            var vipLvCfg = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
            return vipLvCfg.TradeDockNum;
        }

        /// <summary>
        /// 获取我要将 消耗的资源a 转换为 b 的基础兑换比率
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public float GetConvertRatio(int lv = -1)
        {
            return GetConfigByLv(lv).convertRatio;
        }
        /// <summary>
        /// 获得交易商行等级配置
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public TradeDockConfig GetConfigByLv(int lv = -1)
        {
            // -1 means this building's own level.
            if (lv == -1)
            {
                lv = LV;
            }
            // Level 1 maps to entry 0; lower levels use the first entry and higher ones the last.
            int index = Mathf.Clamp(lv - 1, 0, TradeDockModel.Inst.AllTradeDockDatas.Count - 1);
            return TradeDockModel.Inst.AllTradeDockDatas[index];
        }

        /// <summary>
        /// 提升（下次等级-当前等级）
        /// </summary>
        /// <param name="curLv">当前等级</param>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // A level above the max returns an empty list.
            if (curLv <= this.GetMaxLV())
            {
                // && binds before ||: with offset, an entry only exists below max level and shows
                // next minus current; without offset, it shows the current limit.
                if (isShowOffset && curLv<GetMaxLV() || !isShowOffset)
                list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_TradeDock_1")
                    , isShowOffset ?
                    string.Format("+{0}",
                    GetConvertLimit(curLv + 1) - GetConvertLimit(curLv)) :
                    GetConvertLimit(curLv).ToString()));
            }
            return list;
        }
    }
}
