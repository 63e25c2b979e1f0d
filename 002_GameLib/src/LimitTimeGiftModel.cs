using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The limited-time gift packs: their activities and the goods the platform sells for them.
    /// </summary>
    public class LimitTimeGiftModel : LimitTimeGiftModelBase
    {
        private static LimitTimeGiftModel instance;

        public static LimitTimeGiftModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LimitTimeGiftModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The goods come with the SDK's limited-time goods list.
        /// </summary>
        public override void SendGetSdkGoodList()
        {
            Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetLimitTimeGoodsSuccess, OnReceiveSdkGoodList);
        }

        public override void OnReceiveSdkGoodList(params object[] args)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetLimitTimeGoodsSuccess, OnReceiveSdkGoodList);
            nGoodList = args[0] as List<Json_Goods>;
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = new LimitTimeGiftModel();
        }
    }
}
