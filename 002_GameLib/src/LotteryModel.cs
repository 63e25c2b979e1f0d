/*
 * Keeps the client-side state of each lottery (card draw) kind and runs the draw flow from cost
 * choice to local deduction. The singleton is created on first use and builds one LotteryData per
 * LotteryConfig id. A registered timer refreshes each entry's free-draw countdown, and a
 * day-change event asks the server for fresh lottery info. A normal draw runs SendLottery, then
 * GetLotteryCost, then SendLotteryInner, which checks caps and funds and sends the request;
 * OnReceiveLottery then strips the gift award, records the draw, deducts the cost locally and
 * raises a UI event. Time-limited lotteries follow a parallel path whose cost is a per-index award
 * list.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using System;
using System.Collections.Generic;

namespace GameLib
{
    public class LotteryModel : ModelBase
    {
        /// <summary>
        /// Cleared in Dispose, so the next Instance access builds and registers a fresh model.
        /// </summary>
        private static LotteryModel m_Instance;

        /// <summary>
        /// The first access runs the constructor, which loads config and starts the timer, and then
        /// Regist. An instance made directly with new gets Init but not the day-change
        /// subscription.
        /// </summary>
        public static LotteryModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new LotteryModel();
                    m_Instance.Regist();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Set only by Checkitemdataforlist when a draw result contains the type's gift item. It is
        /// null before the first match and keeps its last value across draws that lack that item.
        /// </summary>
        public AwardData FreePrizeData
        {
            get { return m_nFreePrizeData; }
        }

        private AwardData m_nFreePrizeData;

        /// <summary>
        /// One entry per LotteryConfig id, plus at most one TimeLimitLottery entry from
        /// AddLotteryData. Every lookup scans this list in order, so the first entry of a given
        /// type wins.
        /// </summary>
        private List<LotteryData> m_DataDic = new List<LotteryData>();

        public LotteryModel()
        {
            Init();
        }

        private void Regist()
        {
            // Paired with the RemoveEvent call in Dispose.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnRecieveAcrossDay);
        }

        private void Init()
        {
            // Every configured lottery id becomes an entry, but only Hero_GoldLottery entries set
            // up a local push.
            ICollection<long> configIdDic = ConfigManager.Instance.GetConfigSidDic<LotteryConfig>();
            foreach (long id in configIdDic)
            {
                LotteryData lotteryData = new LotteryData(id);
                m_DataDic.Add(lotteryData);
                if(lotteryData.Type == LotteryType.Hero_GoldLottery)
                {
                    lotteryData.InitLocalPush();
                }
            }
            // OnTimer is registered with a 1.0 interval and removed again in Dispose.
            TimerManager.AddTimer(1.0f, OnTimer);
        }

        public void AddLotteryData(long sid, ErlArray array)
        {
            // The lookup is by type, not by the incoming sid, so only one time-limited entry is
            // ever kept. The first call creates it, and later calls overwrite its sid and
            // time-limit data in place.
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            if (data == null)
            {
                // 新增一个抽卡
                data = new LotteryData(sid, array);
                m_DataDic.Add(data);
            }
            else 
            {
                // 修改现有的
                data.UpdateSid(sid);
                data.UpdateTimeLimitData(array);
            }
        }

        /// <summary>
        /// Types with no entry are ignored.
        /// </summary>
        public void UpdateLotteryDataTime(LotteryType type, ErlArray timeData)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                // The reply is positional and needs at least six elements. Indexes 1 to 5 are the
                // total draw count, the ten-draw count, the next-free countdown, the free count
                // and today's count, in that order. Unlike OnReceiveLotteryInfo, this path does
                // not reset mNextFreeTime.
                long activitySid = StringUtils.ToLong(timeData.Value[0].GetValueString());
                int sumTime = StringUtils.ToInt(timeData.Value[1].GetValueString());
                int sumTime_tenTimes = StringUtils.ToInt(timeData.Value[2].GetValueString());
                int nextTime = StringUtils.ToInt(timeData.Value[3].GetValueString());
                int freeTime = StringUtils.ToInt(timeData.Value[4].GetValueString());
                int todayTime = StringUtils.ToInt(timeData.Value[5].GetValueString());
                data.UpdateData(sumTime, sumTime_tenTimes, nextTime, freeTime, todayTime);
            }
        }

        /// <summary>
        /// Has no effect when the type has no entry.
        /// </summary>
        public void UpdateLotteryDataSid(LotteryType type, long activitySid)
        {
            LotteryData data = GetData(type);
            if(data != null)
            {
                data.UpdateSid(activitySid);
            }
        }

        /// <summary>
        /// Has no effect when the type has no entry.
        /// </summary>
        public void UpdateLotteryDataGiftSid(LotteryType type, int giftSid)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                data.UpdateGiftSid(giftSid);
            }
        }

        /// <summary>
        /// Stops the timer and the day-change listener and clears the singleton, so a later
        /// Instance call starts over.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            TimerManager.RemoveTimer(OnTimer);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnRecieveAcrossDay);
            m_Instance = null;
        }

        /// <summary>
        /// 抽卡Reddot是否出现的标志，任意一个抽卡出现则Reddot出现
        /// </summary>
        public bool IsLotteryFreeState()
        {
            // Checks every entry, including a time-limited one, and stops at the first that is
            // free. An empty list gives false.
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].IsFreeState())
                {
                    return true;
                }
            }
            return false;
        }

        private void OnRecieveAcrossDay(params object[] objs)
        {
            Log.Error("获取跨天抽卡数据");
            // Re-requests all lottery info from the server whenever the day changes.
            SendGetLotteryInfo();
        }

        /// <summary>
        /// Applies two gates in order: the daily cap, then the cost check. The entry for the type
        /// must exist, because data is used without a null check.
        /// </summary>
        public bool CheckEnableLottery(LotteryType type, int times, bool isTips = true)
        {
            LotteryData data = GetData(type);
            // The cap applies only when GetMaxTime() is positive. For example, with a max of 5 and
            // TodayTime at 5, the draw is refused and a floating tip is shown if isTips is set.
            if (data.GetMaxTime() > 0 && data.TodayTime >= data.GetMaxTime())
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_LotteryTimeLimit"));
                }
                return false;
            }
            // The cost kind is chosen the same way SendLottery will choose it, so the check
            // matches what will be sent.
            LotteryCost costType = GetLotteryCost(type, times);
            return CheckLotteryCostEnough(type, costType, times, isTips);
        }

        /// <summary>
        /// Maps the payment kind to the request index. FreeTime maps to Free and Item to ItemOnce,
        /// whatever the value of times. Gold and Coin map to ResOnce when times is 1 and to
        /// ResTenTimes otherwise. For example, Hero_GoldLottery with times 10 always costs Gold and
        /// is sent as ResTenTimes.
        /// </summary>
        public void SendLottery(LotteryType type, int times, CallBack<bool> back)
        {
            LotteryCost costType = GetLotteryCost(type, times);
            LotteryData data = GetData(type);
            int countValue = times;

            if (costType == LotteryCost.FreeTime)
            {
                SendLotteryInner(type, LotteryIndex.Free, costType, countValue, back);
            }
            else if (costType == LotteryCost.Item)
            {
                SendLotteryInner(type, LotteryIndex.ItemOnce, costType, countValue, back);
            }
            else if (costType == LotteryCost.Gold || costType == LotteryCost.Coin)
            {
                if (times == 1)
                    SendLotteryInner(type, LotteryIndex.ResOnce, costType, countValue, back);
                else
                    SendLotteryInner(type, LotteryIndex.ResTenTimes, costType, countValue, back);
            }
            else
            {
                Log.Error("Lottery Error, error CostType!");
            }
        }

        public string GetFreePrizeDataDesc()
        {
            // Needs m_nFreePrizeData, which is set only after a draw result contained the gift
            // item.
            ItemData itemData = ItemData.GetNewItemData(m_nFreePrizeData.sid, null, m_nFreePrizeData.num);
            List<ItemData> datalist = new List<ItemData>();
            datalist.Add(itemData);
            return GameUtils.ItemListToNameAndNumStr(datalist);
        }

        private void SendLotteryInner(LotteryType type, LotteryIndex lotteryIndex, LotteryCost cost, int times, CallBack<bool> back)
        {
            // A sid of 0 means no entry has this type. It is only logged, and the method carries
            // on.
            long sid = GetSid(type);
            int index = (int)lotteryIndex;
            if (sid == 0)
            {
                Log.Error("Lottery Type error:   type " + type);
            }
            // Re-runs the full check with tips on, so the player sees a reason even when the
            // caller already checked. On refusal the callback gets false and no request goes out.
            if (!CheckEnableLottery(type, times))
            {
                if (back != null)
                    back(false);
                return;
            }
            // The lottery sid is narrowed to int for the request.
            GameNetBase.getNet<LotteryNet>().SendLottery((int)sid, index, obj =>
                {
                    ErlArray arr = obj as ErlArray;
                    // A non-null reply counts as success.
                    if (obj != null)
                    {
                        // back(true) runs before OnReceiveLottery. The callback therefore sees the
                        // state before the counters update, the cost is deducted and the GetHero
                        // event fires.
                        if (back != null)
                            back(true);
                        OnReceiveLottery(arr, type, cost, times);
                    }
                    else
                    {
                        if (back != null)
                            back(false);
                    }
                });
        }

        /// <summary>
        /// 服务器约定次数列表中，最后一个次数的物品为自选抽卡的返还物排除这个物品，其他为可选物品
        /// </summary>
        public void Checkitemdataforlist(LotteryType type, List<AwardData> dataList)
        {
            // Builds an ItemData for each award and compares its sid with the type's gift sid. The
            // first match is saved as the free prize and removed, and the loop stops, so at most
            // one award is removed. When nothing matches, the list and the previous free prize are
            // left unchanged.
            long giftsid = GetGiftSid(type);
            for(int i =0;i<dataList.Count;i++)
            {
                ItemData itemData = ItemData.GetNewItemData(dataList[i].sid, null, dataList[i].num);
                if (itemData.sid == giftsid)
                {
                    m_nFreePrizeData = dataList[i];
                    dataList.Remove(dataList[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Resolves each award sid to its config, trying RoleConfig, then EquipConfig, then
        /// ItemConfig. A sid found in none of these is dropped, so the result can be shorter than
        /// the input. For example, a role, an unknown sid and an item give [RoleConfig,
        /// ItemConfig].
        /// </summary>
        public List<object> GetShowItemList(List<AwardData> awardList)
        {
            List<object> dataObjectList = new List<object>();
            for (int i = 0; i < awardList.Count; i++)
            {
                if (ConfigManager.Instance.IsExistConfigFromDic<RoleConfig>(awardList[i].sid, null))
                {
                    RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(awardList[i].sid, null);
                    dataObjectList.Add(roleConfig);
                }
                else if (ConfigManager.Instance.IsExistConfigFromDic<EquipConfig>(awardList[i].sid, null))
                {
                    EquipConfig equipConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(awardList[i].sid, null);
                    dataObjectList.Add(equipConfig);
                }
                else if (ConfigManager.Instance.IsExistConfigFromDic<ItemConfig>(awardList[i].sid, null))
                {
                    ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(awardList[i].sid, null);
                    dataObjectList.Add(itemConfig);
                }
            }
            return dataObjectList;
        }

        private void OnReceiveLottery(ErlArray arr, LotteryType type, LotteryCost cost, int times)
        {
            // The order matters. Awards are parsed, the gift is stripped, the entry records the
            // draw, the cost is deducted, and only then does the UI event carry the cleaned list.
            List<AwardData> datalist = PlayerModel.Inst.ParseAward(arr, 2);
            Checkitemdataforlist(type, datalist);
            LotteryData data = GetData(type);
            data.LotteryFinish(times);
            // UseLotteryCost recomputes the amount from the entry and bag as they are now, after
            // LotteryFinish has updated the counters.
            UseLotteryCost(type, cost, times);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.WineShopView_GetHero, datalist, type, times);
        }

        /// <summary>
        /// Picks how a draw is paid, reading only the entry and the bag. Types other than the coin
        /// and gold kinds, such as TimeLimitLottery, give None.
        /// </summary>
        private LotteryCost GetLotteryCost(LotteryType type, int times)
        {
            LotteryData data = GetData(type);
            // Coin lotteries ignore times. A draw is free when FreeTime is above 0 and NextTime
            // has reached 0 or below. Otherwise a held ticket item is used, and Coin is the
            // fallback.
            if (type == LotteryType.Hero_CoinLottery || type == LotteryType.Treasure_CoinLottery)
            {
                if (data.FreeTime > 0 && data.NextTime <= 0)
                {
                    return LotteryCost.FreeTime;
                }
                long itemSid = data.GetItemID();
                if (itemSid != 0)
                {
                    int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                    if (hasCount > 0)
                    {
                        return LotteryCost.Item;
                    }
                }
                return LotteryCost.Coin;
            }
            else if (type == LotteryType.Hero_GoldLottery
                || type == LotteryType.Treasure_GoldLottery
                || type == LotteryType.Hero_GoldLottery_High)
            {
                // A ten-draw gold request is always paid in Gold, even when a free draw or tickets
                // are available. For example, Hero_GoldLottery with times 1, not free, and 3
                // tickets held gives Item.
                if (times == 10)
                {
                    return LotteryCost.Gold;
                }
                if (data.IsFreeState())
                {
                    return LotteryCost.FreeTime;
                }

                long itemSid = data.GetItemID();
                if (itemSid != 0)
                {
                    int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                    if (hasCount > 0)
                    {
                        return LotteryCost.Item;
                    }
                }
                return LotteryCost.Gold;
            }
            return LotteryCost.None;
        }

        /// <summary>
        /// Mirrors GetLotteryCost branch by branch and returns the amount instead of the kind: 0
        /// when free, 1 for a ticket, otherwise the entry's once cost, or its ten-times cost for a
        /// ten-draw gold request. The check and the deduction both rely on this, so the two methods
        /// have to change together.
        /// </summary>
        private int GetLotteryCostCount(LotteryType type, int times)
        {
            LotteryData data = GetData(type);
            if (type == LotteryType.Hero_CoinLottery || type == LotteryType.Treasure_CoinLottery)
            {
                if (data.FreeTime > 0 && data.NextTime <= 0)
                {
                    return 0;
                }
                long itemSid = data.GetItemID();
                if (itemSid != 0)
                {
                    int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                    if (hasCount > 0)
                    {
                        //背包有道具
                        return 1;
                    }
                }
                return data.GetOnceCost();
            }
            else if (type == LotteryType.Hero_GoldLottery
                || type == LotteryType.Treasure_GoldLottery
                || type == LotteryType.Hero_GoldLottery_High)
            {
                if (times == 10)
                {
                    return data.GetTenTimesCost();
                }
                if (data.IsFreeState())
                {
                    return 0;
                }

                long itemSid = data.GetItemID();
                if (itemSid != 0)
                {
                    int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                    if (hasCount > 0)
                    {
                        return 1;
                    }
                }
                return data.GetOnceCost();
            }
            return 0;
        }

        private bool CheckLotteryCostEnough(LotteryType type, LotteryCost costType, int buyTimes, bool isTips = true)
        {
            // Only hero lotteries check card bag space. For example, a bag size of 98, a capacity
            // of 100 and 10 draws gives 108, which is over the limit, so the draw is refused.
            // Treasure lotteries skip this gate.
            if (type == LotteryType.Hero_CoinLottery || type == LotteryType.Hero_GoldLottery || type == LotteryType.Hero_GoldLottery_High)
            {
                if (BagManager.Inst.GetBag(ItemBagType.card).GetBagSize() + buyTimes > BagManager.Inst.getBagMaxCapacity(ItemBagType.card))
                {
                    if (isTips)
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("WineShop_BagItemLimit"));
                    }
                    return false;
                }
            }
            LotteryData data = GetData(type);
            // The amount comes from the current state, not from costType, so it matches costType
            // only while nothing has changed since GetLotteryCost ran.
            int needCount = GetLotteryCostCount(type, buyTimes);
            if (type == LotteryType.Hero_CoinLottery || type == LotteryType.Treasure_CoinLottery)
            {
                // A free draw always passes.
                if (costType == LotteryCost.FreeTime)
                {
                    return true;
                }
                // An Item cost passes as long as at least one ticket is held, whatever the draw
                // count.
                if (costType == LotteryCost.Item)
                {
                    long itemSid = data.GetItemID();
                    int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                    if (hasCount > 0)
                    {
                        return true;
                    }
                }
                else if (costType == LotteryCost.Coin)
                {
                    // The coin check runs with its own tip turned off, and this method shows the
                    // coin popup itself when isTips is set.
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, needCount, false))
                    {
                        return true;
                    }

                    if (isTips)
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_CoinNotEnough"));
                    }
                    return false;
                }
            }
            else if (type == LotteryType.Hero_GoldLottery
                  || type == LotteryType.Treasure_GoldLottery
                  || type == LotteryType.Hero_GoldLottery_High)
            {
                // A ten-draw gold request is checked against Res_Rmb whatever costType holds,
                // which matches how GetLotteryCost handles it.
                if (buyTimes == 10)
                {
                    return PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needCount, isTips);
                }
                if (costType == LotteryCost.FreeTime)
                {
                    return true;
                }
                if (costType == LotteryCost.Item)
                {
                    long itemSid = data.GetItemID();
                    if (itemSid != 0)
                    {
                        int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                        if (hasCount > 0)
                        {
                            return true;
                        }
                    }
                }
                else if (costType == LotteryCost.Gold)
                {
                    return PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needCount, isTips);
                }
            }
            // Reached when the cost kind and the type do not match any branch above, including a
            // None cost, so the draw is refused.
            return false;
        }

        /// <summary>
        /// Applies the cost locally after the server confirms a draw. A free draw deducts nothing.
        /// A ticket draw removes needCount tickets, which is 1, and only if any are still held.
        /// Coin and Gold draws spend the computed amount from Res_Money or Res_Rmb. Types outside
        /// the coin and gold groups deduct nothing.
        /// </summary>
        private void UseLotteryCost(LotteryType type, LotteryCost cost, int times)
        {
            LotteryData data = GetData(type);
            int needCount = GetLotteryCostCount(type, times);
            if (type == LotteryType.Hero_CoinLottery || type == LotteryType.Treasure_CoinLottery)
            {
                if (cost == LotteryCost.FreeTime)
                {
                    return;
                }
                if (cost == LotteryCost.Item)
                {
                    long itemSid = data.GetItemID();
                    if (itemSid != 0)
                    {
                        int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                        if (hasCount > 0)
                        {
                            BagManager.Inst.RemoveItemData(itemSid, needCount);
                        }
                    }
                }
                else if (cost == LotteryCost.Coin)
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Money, needCount);
                }
            }
                else if (type == LotteryType.Hero_GoldLottery
                        || type == LotteryType.Treasure_GoldLottery
                        || type == LotteryType.Hero_GoldLottery_High)
            {
                if (times == 10)
                {
                    // A ten-draw gold request reads the ten-times cost directly and returns before
                    // the cost-kind branches.
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, data.GetTenTimesCost());
                    return;
                }
                if (cost == LotteryCost.FreeTime)
                {
                    return;
                }
                if (cost == LotteryCost.Item)
                {
                    long itemSid = data.GetItemID();
                    if (itemSid != 0)
                    {
                        int hasCount = BagManager.Inst.GetItemDataCountBySid(itemSid);
                        if (hasCount > 0)
                        {
                            BagManager.Inst.RemoveItemData(itemSid, needCount);
                            return;
                        }
                    }
                }
                else if (cost == LotteryCost.Gold)
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, needCount);
                }
            }
        }

        /// <summary>
        /// Uses the same daily cap as CheckEnableLottery, then hands off to the time-limit cost
        /// check. This also needs a TimeLimitLottery entry to exist.
        /// </summary>
        public bool CheckEnableLottery_TimeLimit(int times, bool isTips = true)
        {
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            if (data.GetMaxTime() > 0 && data.TodayTime >= data.GetMaxTime())
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_LotteryTimeLimit"));
                }
                return false;
            }
            return CheckLotteryCostEnough_TimeLimit(times, isTips);
        }

        public void SendLottery_TimeLimit(int times, CallBack<bool> back)
        {
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            long activitySid = GetSid(LotteryType.TimeLimitLottery);
            // The request index comes from the draw count before any check runs.
            int index = data.GetTimeLimitItemIndex(times);
            // On refusal, an extra floating tip is shown after any tip from the check itself.
            if (!CheckEnableLottery_TimeLimit(times))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip2"));
                return;
            }
            GameNetBase.getNet<LotteryNet>().SendLottery((int)activitySid, index, obj =>
            {
                ErlArray arr = obj as ErlArray;
                if (obj != null)
                {
                    // This order is the reverse of SendLotteryInner: state is updated and the
                    // event raised before back(true), so the callback sees the post-draw state.
                    OnReceiveLottery_TimeLimit(arr, index, times);
                    if (back != null)
                        back(true);
                }
                else
                {
                    if (back != null)
                        back(false);
                }
            });
        }

        private void OnReceiveLottery_TimeLimit(ErlArray arr, int index, int times)
        {
            // The event carries no draw count, unlike the normal path.
            List<AwardData> datalist = PlayerModel.Inst.ParseAward(arr, 2);
            Checkitemdataforlist(LotteryType.TimeLimitLottery, datalist);
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            data.LotteryFinish(times);
            // The cost is taken from the list stored for the request index, not recomputed from
            // the draw count.
            UseLotteryCost_TimeLimit(index);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.WineShopView_GetHero, datalist, LotteryType.TimeLimitLottery);
        }

        private bool CheckLotteryCostEnough_TimeLimit(int buyTimes, bool isTips = true)
        {
            // The card bag space check applies to every time-limited draw, whatever the reward
            // type.
            if (BagManager.Inst.GetBag(ItemBagType.card).GetBagSize() + buyTimes > BagManager.Inst.getBagMaxCapacity(ItemBagType.card))
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowPopView(Lang.get("WineShop_BagItemLimit"));
                }
                return false;
            }
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            // Whether the needed items or resources are held is decided by the entry itself.
            return data.CheckTimeLimitItemEnough(buyTimes);
        }

        private void UseLotteryCost_TimeLimit(int index)
        {
            LotteryData data = GetData(LotteryType.TimeLimitLottery);
            // Each cost entry is settled by kind. A Prop is removed from the bag by sid, and a
            // Resource is spent with its sid cast to ResType. Entries of any other kind are passed
            // over.
            List<AwardData> needCost = data.GetTimeLimitCost(index);
            if (needCost != null)
            {
                for (int i = 0; i < needCost.Count; i++)
                {
                    ObjectType type = GameUtils.GetTypeWithAwardType(needCost[i].type);
                    int count = needCost[i].num;
                    if (type == ObjectType.Prop)
                    {
                        BagManager.Inst.RemoveItemData(needCost[i].sid, count);
                    }
                    else if (type == ObjectType.Resource)
                    {
                        PlayerModel.Inst.UseCoinResource(((ResType)needCost[i].sid), count);
                    }
                }
            }
            else
            {
                Log.Error("UseLotteryCost_TimeLimit Error");
            }
        }

        public void SendGetLotteryInfo()
        {
            // No callback is passed.
            GameNetBase.getNet<LotteryNet>().SendGetLotteryInfo(null);
        }

        public void OnReceiveLotteryInfo(ErlArray array)
        {
            // Each element is a six-field entry in the same layout UpdateLotteryDataTime reads.
            // The first field is an activity sid that is mapped to a lottery type through
            // LotteryConfig.
            int length = array.Value.Length;
            ErlArray entry = null;
            for (int i = 0; i < length; i++)
            {
                entry = array.Value[i] as ErlArray;
                long activitySid = StringUtils.ToLong(entry.Value[0].GetValueString());
                LotteryConfig config = ConfigManager.Instance.GetConfigFromDic<LotteryConfig>(activitySid);
                // Entries whose sid has no LotteryConfig, or whose type has no local entry, are
                // skipped.
                if (config != null)
                {
                    LotteryType type = (LotteryType)config.type;
                    int sumTime = StringUtils.ToInt(entry.Value[1].GetValueString());
                    int sumTime_tenTimes = StringUtils.ToInt(entry.Value[2].GetValueString());
                    int nextTime = StringUtils.ToInt(entry.Value[3].GetValueString());
                    int freeTime = StringUtils.ToInt(entry.Value[4].GetValueString());
                    int todayTime = StringUtils.ToInt(entry.Value[5].GetValueString());
                    LotteryData data = GetData(type);
                    if (data != null)
                    {
                        // The absolute free time is set to TimeKit.GetSecondTime() plus the
                        // countdown. For example, a current value of 1000 and a nextTime of 300
                        // give 1300. This is written before UpdateData runs.
                        data.mNextFreeTime = TimeKit.GetSecondTime() + nextTime;
                        data.UpdateData(sumTime, sumTime_tenTimes, nextTime, freeTime, todayTime);
                    }
                }
            }
            // The refresh event fires even when no entry matched.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.WineShopView_Refresh);
        }

        private void OnTimer()
        {
            // Lets each entry advance its own free-draw countdown.
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                m_DataDic[i].UpdateFreeTime();
            }
            
        }

        /// <summary>
        /// Only Hero_GoldLottery and Hero_CoinLottery count here, unlike IsLotteryFreeState, which
        /// checks every entry.
        /// </summary>
        public bool IsFreeState()
        {
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].Type == LotteryType.Hero_GoldLottery || m_DataDic[i].Type == LotteryType.Hero_CoinLottery)
                {
                    if (m_DataDic[i].IsFreeState())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void UpdateWineShopActivity()
        {
        }

        /// <summary>
        /// 金币点梅花的Effect是否开启
        /// </summary>
        public bool IsGoldLotteryFreeState()
        {
            // Considers Hero_GoldLottery only.
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].Type == LotteryType.Hero_GoldLottery)
                {
                    if (m_DataDic[i].IsFreeState())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry of the type, or null. Several callers in this class use the
        /// result without a null check, so those types must be present.
        /// </summary>
        public LotteryData GetData(LotteryType type)
        {
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].Type == type)
                {
                    return m_DataDic[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as the type overload, matched on sid instead.
        /// </summary>
        private LotteryData GetData(long sid)
        {
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].Sid == sid)
                {
                    return m_DataDic[i];
                }
            }
            return null;
        }

        public int GetLotteryCostNum(LotteryType type, int times)
        {
            // When the entry is missing, 0 is returned.
            int costNum = 0;
            LotteryData data = GetData(type);
            if(data != null)
            {
                // Only a times value of exactly 1 uses the once cost, and any other value gets the
                // ten-times cost. For example, times 5 returns the ten-times cost.
                if(times == 1)
                {
                    costNum = data.GetOnceCost();
                }
                else
                {
                    costNum = data.GetTenTimesCost();
                }
            }
            return costNum;
        }

        // 不加vip特权打折的抽卡物品价格

        public int GetLotteryCostNum_Origin(LotteryType type)
        {
            // Always reads the ten-times figure, and returns 0 when the entry is missing.
            int costNum = 0;
            LotteryData data = GetData(type);
            if (data != null)
            {
                costNum = data.GetTenTimesCost_Origin();
            }
            return costNum;
        }

        public int GetVipUseLimit(LotteryType type)
        {
            int vipuse = 0;
            LotteryData data = GetData(type);
            return vipuse;
        }

        // 自选抽卡未达保底次数
        public int GetGoldLotteryGetAwardRemainTimes()
        {
            // The interval comes from a global setting and must be above zero, or the modulo below
            // throws. The result is the interval minus SumTime mod interval. For example, an
            // interval of 10 and a SumTime of 23 give 10 − 3 = 7. A SumTime of 20 gives 10, the
            // same value returned when SumTime is 0.
            int internal_median = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.Lottery_AwardInternal));
            LotteryData data = GetData(LotteryType.Hero_GoldLottery);
            int sumTimes = data.SumTime;
            if(sumTimes == 0)
            {
                return internal_median;
            }
            int remain = sumTimes % internal_median;
            return internal_median - remain;
        }

        public int GetLotteryTime_TenTimes(LotteryType type)
        {
            // When the entry is missing, a warning is logged and 0 is returned.
            LotteryData data = GetData(type);
            if (data != null)
            {
                return data.SumTime_TenTimes;
            }
            Log.Warning("LotteryData Is Not Exist , lotteryType: " + type);
            return 0;
        }

        private long GetSid(LotteryType type)
        {
            // Returns 0 when no entry has the type, which SendLotteryInner logs as an error.
            for (int i = 0; i < m_DataDic.Count; i++)
            {
                if (m_DataDic[i].Type == type)
                {
                    return m_DataDic[i].Sid;
                }
            }
            return 0;
        }

        public int GetFreeTime(LotteryType type)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                return data.FreeTime;
            }
            return 0;
        }

        public int GetRemainTime(LotteryType type)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                // This is meaningful only when a cap is set. With a max of 0 and a TodayTime of 3,
                // the result is −3.
                return data.GetMaxTime() - data.TodayTime;
            }
            return 0;
        }

        public int GetMaxTime(LotteryType type)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                return data.GetMaxTime();
            }
            return 0;
        }

        public int GetGiftSid(LotteryType type)
        {
            LotteryData data = GetData(type);
            if(data != null)
            {
                // Returns 0 when the entry is missing. Checkitemdataforlist compares award sids
                // against this value.
                return data.GetGiftId();
            }
            return 0;
        }

        public int GetNextTime(LotteryType type)
        {
            LotteryData data = GetData(type);
            if (data != null)
            {
                return data.NextTime;
            }
            return 0;
        }

        public int GetSummonItemNum(LotteryType type)
        {
            LotteryData data = GetData(type);
            // Returns 0 when the entry is missing or has no ticket item configured. Otherwise it
            // returns the bag count of that item.
            if(data != null && data.GetItemID() != 0)
            {
                return BagManager.Inst.GetItemDataCountBySid(data.GetItemID());
            }
            return 0;
        }


        public bool IfNeedShowFeature(int quality)
        {
            // Quality 3 and above returns true.
            if (quality >= 3)
                return true;
            else
                return false;
        }

        public string GetEffectPath(int quality)
        {
            // Only qualities 3, 4 and 5 map to a path, and any other quality gives an empty
            // string.
            string path = "";
            if (quality == 3)
            {
                // 炫彩特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzise_effect";
            }
            else if (quality == 5)
            {
                // 神话特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzihong_effect";
            }
            else if (quality == 4)
            {
                // 传说特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzicheng_effect";
            }
            return path;
        }

        public string GetLoopEffectPath(int quality)
        {
            // Uses the same quality mapping as GetEffectPath, pointing at the looping variants,
            // with an empty string for other qualities.
            string path = "";
            if (quality == 3)
            {
                // 炫彩循环特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzise_1_effect";
            }
            else if (quality == 5)
            {
                // 神话循环特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzihong_1_effect";
            }
            else if (quality == 4)
            {
                // 传说循环特效
                path = "Effect/Ui_effect/jiusi_effect/jiusigzicheng_1_effect";
            }
            return path;
        }
    }

    /// <summary>
    /// Plain data holder with public fields and no behaviour of its own.
    /// </summary>
    public class WorshipRecord
    {
        public int m_nMultiple;
        public string m_nType;
        public int m_nBasicValue;
        public int m_nValue;
        public AwardData m_Award;
    }
}
