using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// The buff items of the mall: using one from the bag, or buying and using it at once.
    /// </summary>
    public class MainBuffModel : ModelBase
    {
        private static MainBuffModel m_Instance;

        public static MainBuffModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MainBuffModel();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// How many buff goods the mall sells.
        /// </summary>
        public int GetBuffSumCount()
        {
            return ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff).Count;
        }

        public void SendUseBuff(long itemSid, CallBack callBack)
        {
            GameNetBase.getNet<MainBuffNet>().SendUseBuff(itemSid, callBack);
        }

        /// <summary>
        /// Buys one of the shop's goods and uses the item it gives.
        /// </summary>
        public void SendBuyAndUseBuff(Def.ShopType shopType, long goodsId, long itemSid, CallBack callBack)
        {
            PropUseManager.Inst.BuyAndUseProp(shopType, goodsId, itemSid, 1, delegate
            {
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
