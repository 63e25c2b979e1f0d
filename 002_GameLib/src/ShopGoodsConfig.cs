namespace GameLib
{
    /// <summary>
    /// discount is stored scaled by 10000. The Discount property turns it into a fraction.
    /// </summary>
    public class ShopGoodsConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 该商品表对应的物品ID
        /// </summary>
        public readonly long goodsId;
        /// <summary>
        /// 物品数量
        /// </summary>
        public readonly int count;
        /// <summary>
        /// 显示类型
        /// </summary>
        public readonly int[] showType;
        /// <summary>
        /// 购买所需的货币类型
        /// </summary>
        public readonly int priceType;
        /// <summary>
        /// 购买所需的货币数量
        /// </summary>
        public readonly int[] price;
        /// <summary>
        /// 购买限制
        /// </summary>
        public readonly int[] limitCount;
        /// <summary>
        /// 排序
        /// </summary>
        public readonly int sort;
        /// <summary>
        /// 折扣[10,000] 最高10000
        /// </summary>
        public readonly int discount;

        /// <summary>
        /// vip等级限购
        /// </summary>
        public readonly int vipLevelLimit;

        public readonly int cityID;
        /// <summary>
        /// 商品折扣
        /// </summary>
        public float Discount
        {
            get
            {
                // The float division keeps the fraction, so 8500 becomes 0.85. Integer division
                // would give 0.
                return discount / 10000f;
            }
        }


        /// <summary>
        ///通过物品ID直接获取存在配置表内的id
        /// </summary>
        /// <param name="_itemId"></param>
        /// <returns></returns>
        public static long GetShopGoodsIdByItemId(long _itemId)
        {
            // Linear scan that returns the first row whose goodsId matches. If several goods share
            // an item id, later rows are never found.
            long[] _allID = HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<ShopGoodsConfig>();

            foreach (var id in _allID)
            {
                ShopGoodsConfig _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(id);

                if (_config.goodsId == _itemId)
                {
                    return _config.id;
                }
            }
            // 0 means no match, so callers must treat 0 as "not found".
            return 0;
        }

    }
}
