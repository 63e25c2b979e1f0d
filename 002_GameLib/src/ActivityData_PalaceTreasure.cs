/*
 * Keeps the client state of a draw-wheel activity. The info payload supplies the draw parameters,
 * wheel items and exchange cost. When it also has a dynamic part, it supplies the award history,
 * the player's points and today's draw count. The history is kept newest-first and capped; records
 * from later draws go through AddRecordAward, which shares the trimming in CutRecord with the
 * initial load. An integral shop is fetched from the server on first request and cached. A
 * day-change handler registered during info load resets the draw count, and Dispose removes it.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Enent;
using HonorCore.Net;

namespace GameLib
{
    /// <summary>
    /// One shop entry, built from the server reply in GetShopDatas.
    /// </summary>
    public class PalaceTreasureShopData
    {
        public int NeedCostIntegral;
        public ItemData ShopItemData;
        public int HasBuyCount;
        public int MaxBuyCount;

        public PalaceTreasureShopData(ItemData _ItemDta,int _CostIntegral,int _MaxBuyCount,int _HasBuyCount)
        {
            ShopItemData = _ItemDta;
            NeedCostIntegral = _CostIntegral;
            MaxBuyCount = _MaxBuyCount;
            HasBuyCount = _HasBuyCount;
        }

        /// <summary>
        /// Purchases still allowed: a limit of 5 with 2 bought gives 3. No lower bound is applied.
        /// </summary>
        public int CanBuyCount
        {
            get { return MaxBuyCount - HasBuyCount; }
        }
    }

    public class PalaceTreasureRecord
    {
        public ItemData GetAward;
        public int TimeStamp;
        public PalaceTreasureRecord(int _TimeStamp,ItemData _GetItemData)
        {
            TimeStamp = _TimeStamp;
            GetAward = _GetItemData;
        }
        public PalaceTreasureRecord(int _TimeStamp, AwardData _GetItemData)
        {
            TimeStamp = _TimeStamp;
            GetAward = _GetItemData.GetItemData;
        }
    }
    public class ActivityDataPalaceTreasure : ActivityDataBase
    {



        public int PerDrawGetIntegral;
        public int PerOnceDrawCostRmb;
        public int PerTenDrawCostRmb;
        public int PerDayMaxDrawCount;
        public int CurHasDrawCount;
        public int OwnedIntegral;
        public List<ItemData> TurnplateItems = new List<ItemData>();
        public List<PalaceTreasureRecord> Record = new List<PalaceTreasureRecord>();
        /// <summary>
        /// The first call requests the shop from the server and caches the built list. Later calls
        /// pass back the cached list at once, so the callback may run synchronously or after the
        /// reply. Nothing shown clears the cache.
        /// </summary>
        public void GetShopDatas(CallBack<List<PalaceTreasureShopData>> _CallBack)
        {
            if (mShopDatas == null)
            {
                GameNetBase.getNet<ActivityNet>().GetPalaceTreasureIntegralShopData(this.sid, (_Ret)=> {
                    mShopDatas = new List<PalaceTreasureShopData>();

                    // The reply holds four parallel arrays: items, point costs, purchase limits
                    // and purchases made. Index i of each describes the same entry, so the last
                    // three arrays must be at least as long as the item list.
                    var _ItemdsData = _Ret.Value[0] as ErlArray;

                    var _ItemIdDatas = PlayerModel.Inst.ParseAward(_ItemdsData, 1);
                    var _MaxCostIntegral = _Ret.Value[1] as ErlArray;

                    var _MaxBuyCount = _Ret.Value[2] as ErlArray;

                    var _HasBuyCount= _Ret.Value[3] as ErlArray;


  
                    for (int i=0;i< _ItemIdDatas.Count;i++)
                    {
                        mShopDatas.Add(new PalaceTreasureShopData(_ItemIdDatas[i].GetItemData, StringUtils.Str2Int(_MaxCostIntegral.Value[i].GetValueString())
                            , StringUtils.Str2Int(_MaxBuyCount.Value[i].GetValueString()),StringUtils.Str2Int( _HasBuyCount.Value[i].GetValueString())));
                    }
                    _CallBack(mShopDatas);
                });
            }
            else _CallBack(mShopDatas);
            
        }

        /// <summary>
        /// Each award is inserted at the front with one shared timestamp, which keeps the newest
        /// first. The list is then trimmed to the cap.
        /// </summary>
        public void AddRecordAward(List<AwardData> _Data)
        {
            int _TimeStamp = TimeKit.GetSecondTime();
            for(int i=0;i< _Data.Count;i++)
            {
                PalaceTreasureRecord _UsingData = new PalaceTreasureRecord(_TimeStamp, _Data[i].GetItemData);
                Record.Insert(0,_UsingData);

            }
            CutRecord();
        }

        public void CutRecord()
        {
            // Removes entries from the tail down to index maxRecordNum. With 52 records and a cap
            // of 50, indices 51 and 50 go, which drops the oldest.
            for(int i= Record.Count-1;i>maxRecordNum-1;i--)
            {
                Record.RemoveAt(i);
            }
        }


        List<PalaceTreasureShopData> mShopDatas;
        /// <summary>
        /// Upper bound on Record length, applied by CutRecord.
        /// </summary>
        int maxRecordNum = 50;

        public int ExchageCostRmb;
        public long mExchageLeftDataSID;
        public ActivityDataPalaceTreasure()
        {
        }


        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnCrossDay);
            Main.Inst.GlobalEvent.RemoveEvent(eName.DarkSoulAttack_StateChange, OnCrossDay);
        }


        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            // Removing before adding stops repeated info loads from registering the handler twice.
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnCrossDay);
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnCrossDay);

            var xArray = erlArray.Value[0] as ErlArray;
            var Info = xArray.Value[1] as ErlArray;

      
            var CanUseItems = Info.Value[0] as ErlArray;
            var ParamArray = Info.Value[1] as ErlArray;
 
            var ExchageData= Info.Value[2] as ErlArray;

            var BaseExchageAwardSID= ExchageData.Value[0] as ErlArray;
            // The exchange data keeps only the sid of the first award entry and, below, the amount
            // of the first cost entry.
            mExchageLeftDataSID = PlayerModel.Inst.ParseAward(BaseExchageAwardSID, 1)[0].sid;
            var BaseExchageCostRmb = ExchageData.Value[1] as ErlArray;
            ExchageCostRmb = PlayerModel.Inst.ParseAward(BaseExchageCostRmb, 1)[0].num;
 

            // Without a dynamic part the method returns here. The draw parameters, wheel items,
            // records, points and draw count then keep their earlier values.
            if(erlArray.Value.Length <2) return;
            var DynamicInfo = erlArray.Value[1] as ErlArray; ;
        

            PerDrawGetIntegral = StringUtils.Str2Int(ParamArray.Value[0].GetValueString());
            // PerOnceDrawCostRmb is taken from parameter slot 1, and PerTenDrawCostRmb from slot 2
            // further down.
            var TenDrawCostRmbData= PlayerModel.Inst.ParseAward(ParamArray.Value[1] as ErlArray, 1);
            PerOnceDrawCostRmb = TenDrawCostRmbData[0].num;
            var OnceDrawCostRmbData = PlayerModel.Inst.ParseAward(ParamArray.Value[2] as ErlArray, 1);
            PerDayMaxDrawCount = StringUtils.Str2Int(ParamArray.Value[3].GetValueString());

             PerTenDrawCostRmb = OnceDrawCostRmbData[0].num;

            var UsingItem = PlayerModel.Inst.ParseAward(CanUseItems, 1);
            TurnplateItems.Clear();
            for (int i=0;i< UsingItem.Count;i++)
            {
                TurnplateItems.Add(UsingItem[i].GetItemData);
            }

            var RecordArray= DynamicInfo.Value[0] as ErlArray;
            // Server records are appended after any already in Record. Each pair of a timestamp
            // and an award list expands to one record per award, all sharing that timestamp.
            for (int i=0;i< RecordArray.Value.Length;i++)
            {
                var Data = RecordArray.Value[i] as ErlArray;
                int TimeStamp = StringUtils.Str2Int(Data.Value[0].GetValueString());
                var RecordData = PlayerModel.Inst.ParseAward(Data.Value[1] as ErlArray, 1);
                for(int j=0;j< RecordData.Count;j++)
                {
                    PalaceTreasureRecord _UsingData = new PalaceTreasureRecord(TimeStamp, RecordData[j].GetItemData);
                    Record.Add(_UsingData);
                }
                  
            }

            CutRecord();

            OwnedIntegral = StringUtils.Str2Int(DynamicInfo.Value[1].GetValueString());
            int ServerTimeStamp = StringUtils.Str2Int(DynamicInfo.Value[2].GetValueString());
           
            // The stored day value is compared with today's day of year. On a mismatch the stored
            // count is dropped, so a stored 120 read on day 121 gives 0 draws.
            int NowDayStamp = TimeKit.GetNowDateTime().DayOfYear;            
            if(ServerTimeStamp!= NowDayStamp) CurHasDrawCount = 0;
            else CurHasDrawCount = StringUtils.Str2Int(DynamicInfo.Value[3].GetValueString());

        }

        /// <summary>
        /// Handler for the global day-change event.
        /// </summary>
        void OnCrossDay(params object[] _Args)
        {
            CurHasDrawCount = 0;
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
 
        }
    }
}
