using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// The pushed help gift: one offer at a time (the "push_gift_active" data), bought with
    /// platform goods or with points.
    /// </summary>
    public class LimitTimeGiftHelpModel : LimitTimeGiftModelBase
    {
        private static LimitTimeGiftHelpModel instance;

        public static LimitTimeGiftHelpModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LimitTimeGiftHelpModel();
                }
                return instance;
            }
        }

        public LimitTimeHelpGiftData Data { get; private set; }

        public string ActivityID
        {
            get { return Data == null ? "" : Data.ActivityID; }
        }

        /// <summary>
        /// The first of the offer's goods the store sells; null when none is sold.
        /// </summary>
        public Json_Goods Good
        {
            get
            {
                for (int i = 0; Data != null && i < Data.GoodIDList.Count; i++)
                {
                    Json_Goods good = GetData(Data.GoodIDList[i]);
                    if (good != null)
                    {
                        return good;
                    }
                }
                return null;
            }
        }

        public void InitData(ErlArray array)
        {
            Data = new LimitTimeHelpGiftData();
            Data.Init(array);
        }

        public void GetPushGiftData(ErlArray array)
        {
            if (Data == null)
            {
                Data = new LimitTimeHelpGiftData();
            }
            Data.GetPushGiftData(array);
        }

        public void PushGiftActiveNextItem(ErlArray array)
        {
            if (Data == null)
            {
                Data = new LimitTimeHelpGiftData();
            }
            Data.PushGiftActiveNextItem(array);
        }

        /// <summary>
        /// An offer is running and has not ended.
        /// </summary>
        public bool IsOpen()
        {
            return Data != null && Data.State && Data.EndTime > TimeKit.GetNowUnixTime();
        }

        /// <summary>
        /// Points the offer costs (0: it is bought with goods).
        /// </summary>
        public int NeedMoney()
        {
            return Data == null ? 0 : Data.NeenMoney;
        }

        public override void SendGetSdkGoodList()
        {
            Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, OnReceiveSdkGoodList);
        }

        public override void OnReceiveSdkGoodList(params object[] args)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, OnReceiveSdkGoodList);
            nGoodList = args[0] as List<Json_Goods>;
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = new LimitTimeGiftHelpModel();
        }
    }
}
