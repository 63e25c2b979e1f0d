/*
 * Singleton state for the growth fund. ParseData rebuilds one GrowUpFundData per GrowUpFundsConfig
 * entry from a server array, marks the claimed ones and totals the counted rewards.
 * OnGetListByType and both CheckHasFundEnableGet overloads read that list, and each entry's
 * CanGetAward reads Bought and ServerBuyCount back from this instance. BuyFunds and GetAward send
 * requests through ActivityNet, patch the same state in their callbacks, and then dispatch
 * GrowUpFundUpdate.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorCore.Net;
using HonorFore.Asset;

namespace GameLib
{
    public class GrowUpFundsModel : ModelBase
    {
        public static readonly GrowUpFundsModel Instance = new GrowUpFundsModel();

        public List<GrowUpFundData> GrowUpFundDataList = new List<GrowUpFundData>();

        /// <summary>
        /// Holds the config ids reported as claimed by the last ParseData and is used only to set
        /// each entry's Got.
        /// </summary>
        private List<Int64> GotList = new List<Int64>();

        public bool Bought = false;

        public int ServerBuyCount;

        public int TotalDiamondCount = 0;
        public int GotDiamondCount = 0;
        /// <summary>
        /// The result is total minus claimed, e.g. 300 total with 100 claimed gives 200. Both
        /// counters include only entries with propSid 90101 and Type 0.
        /// </summary>
        public int RemainDiamondCount
        {
            get
            {
                return TotalDiamondCount - GotDiamondCount;
            }
        }

        private int m_nPrice;
        public int Price
        {
            get
            {
                return m_nPrice;
            }
        }

        private int m_nVipLvLimit;
        public int VipLvLimit
        {
            get
            {
                return m_nVipLvLimit;
            }
        }


        public void OpenPanel()
        {
            // Fund info is requested first, and the view opens only in the request's callback.
            GameNetBase.getNet<ActivityNet>().GetFundsInfo(() =>
            {           
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.GrowUpFundsView, ELoadType.Sync);
            });
        }

        /// <summary>
        /// Expects erlArray as [boughtFlag, claimedIdArray, serverBuyCount], where a flag of 1
        /// means bought. Price and VIP limit come from purchase config id 1.
        /// </summary>
        public void ParseData(ErlArray erlArray)
        {
            GrowUpFundsPurchaseConfig config = ConfigManager.Instance.GetConfigFromDic<GrowUpFundsPurchaseConfig>(1);
            m_nPrice = config.price;
            m_nVipLvLimit = config.vipLv;
            Bought = StringUtils.Str2Int(erlArray.Value[0].GetValueString()).Equals(1);
            // Lists and counters are reset before rebuilding, so repeated calls replace the state
            // instead of accumulating it.
            GotList.Clear();
            GrowUpFundDataList.Clear();
            ErlArray listArray = erlArray.Value[1] as ErlArray;
            int count = listArray.Value.Length;
            for (int i = 0; i < count; i++)
            {
                GotList.Add(StringUtils.Str2Long(listArray.Value[i].GetValueString()));
            }


            TotalDiamondCount = 0;
            GotDiamondCount = 0;
            // Every GrowUpFundsConfig entry gets a data object, whether or not it has been
            // claimed.
            long[] ids = ConfigManager.Instance.GetConfigSidDic<GrowUpFundsConfig>();
            for (int i = 0; i < ids.Length; i++)
            {
                GrowUpFundsConfig fundsConfig = ConfigManager.Instance.GetConfigFromDic<GrowUpFundsConfig>(ids[i]);
                GrowUpFundData data = new GrowUpFundData();
                data.mGrowUpFundsConfig = fundsConfig;
                data.Got = GotList.Contains(fundsConfig.id);

                if(data.mGrowUpFundsConfig.propSid == 90101L && data.mGrowUpFundsConfig.Type == 0)
                {
                    TotalDiamondCount += data.mGrowUpFundsConfig.count;
                    if (data.Got)
                    {
                        GotDiamondCount += data.mGrowUpFundsConfig.count;
                    }
                }
                GrowUpFundDataList.Add(data);
            }
            ServerBuyCount = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
        }

        public List<GrowUpFundData> OnGetListByType(int type)
        {
            List<GrowUpFundData> valueList = new List<GrowUpFundData>();

            int count = GrowUpFundDataList.Count;
            for (int i = 0; i < count; i++)
            {
                if (GrowUpFundDataList[i].mGrowUpFundsConfig.Type.Equals(type))
                {
                    valueList.Add(GrowUpFundDataList[i]);
                }
            }
            // Unclaimed entries come first, then entries in ascending id. The Got comparison is
            // weighted by 10 so it outweighs the id comparison: unclaimed id 5 against claimed id
            // 3 gives -10 + 1 = -9, so id 5 sorts first.
            valueList.Sort((a, b) =>
            {
                return a.Got.CompareTo(b.Got) * 10 + a.mGrowUpFundsConfig.id.CompareTo(b.mGrowUpFundsConfig.id);
            });
            return valueList;
        }

       

        /// <summary>
        /// True if any entry of this type is unclaimed and currently claimable. Each call builds
        /// and sorts a new list.
        /// </summary>
        public bool CheckHasFundEnableGet(int type)
        {
            List<GrowUpFundData> list = OnGetListByType(type);

            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].Got && list[i].CanGetAward)
                {
                    return true;
                    
                }
            }
            return false;
        }


        /// <summary>
        /// Same test as above, run over entries of every type without sorting.
        /// </summary>
        public bool CheckHasFundEnableGet()
        {
            List<GrowUpFundData> list = GrowUpFundDataList;
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].Got && list[i].CanGetAward)
                {
                    return true;

                }
            }
            return false;
        }

        public void BuyFunds(CallBack callBack)
        {
            // Runs as the callback of ActivityNet.BuyFunds. It updates state and deducts Price
            // from Res_Rmb locally, then dispatches the event before invoking the caller's
            // callback, so both see the new state.
            CallBack buyFundsCallBack = new CallBack(() =>
            {
                ServerBuyCount++;
                Bought = true;
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, m_nPrice);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_BuySucceed"), 0.5f, 0, false);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.GrowUpFundUpdate);
                if(callBack != null)
                {
                    callBack.Invoke();
                }

            });

            GameNetBase.getNet<ActivityNet>().BuyFunds(buyFundsCallBack);
            

        }

        public void GetAward(int sid, CallBack callBack)
        {
            CallBack getCallback = new CallBack(() =>
            {
                // Matches sid against the config id as an Int64.
                GrowUpFundData data =  GrowUpFundDataList.Find((v) => { return v.mGrowUpFundsConfig.id.Equals( (Int64)sid);});
                data.Got = true;

                // Uses the same rule as ParseData, so RemainDiamondCount drops by exactly this
                // reward's count.
                if(data.mGrowUpFundsConfig.propSid == 90101L && data.mGrowUpFundsConfig.Type == 0)
                {
                    GotDiamondCount += data.mGrowUpFundsConfig.count;
                }

                // The reward is added to the bag locally and shown in the award window.
                ItemData item = ItemData.GetNewItemData(data.mGrowUpFundsConfig.propSid, null, data.mGrowUpFundsConfig.count);
                GameLib.BagManager.Inst.AddItemData(item, false);
                GetAwardManager.Instance.ShowGetAwardWindow(new List<ItemData>() { item }, AwardCloseType.AutoClose);
                PopViewManager.Instance.ShowFloatView(Lang.get("Recharge_Tip_7"), 0.5f, 0, false);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.GrowUpFundUpdate);
                if (callBack != null)
                {
                    callBack.Invoke();
                }

            });

            GameNetBase.getNet<ActivityNet>().GetFunds(sid, getCallback);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Only the entry list is cleared; Bought and the counters keep their values until the
            // next ParseData.
            GrowUpFundDataList.Clear();
        }

        void AnotherDay(params object[] args)
        {
            GrowUpFundDataList.Clear();
        }
    }
}
