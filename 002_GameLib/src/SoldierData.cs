/*
 * Holds one soldier belonging to a hero: its config id, star level, owner ids and awakening
 * values, with the soldier and hero configs looked up on first access and cached. Upgrade checks
 * compare StarLv with config.MaxStar and check costs from SoldierModel against BagManager or
 * PlayerModel holdings. IsUpStar and IsAwaken chain these with short-circuit &&, so later checks
 * run only when earlier ones pass. Attribute totals are built by summing per-star attribute
 * strings up to a clamped star and then adding feature attributes, which are cached once. The
 * compare and arrow flags are only stored here for callers to read.
 */
using HonorCore.Config;
namespace GameLib {
    public class SoldierData {
        /// <summary>
        /// 战士ID
        /// </summary>
        private int m_Sid;
        /// <summary>
        /// 星级等级
        /// </summary>
        private int m_StarLv;
        /// <summary>
        /// 佣兵的主人ID
        /// </summary>
        private long m_HeroSid;
        /// <summary>
        /// 猎手UID
        /// </summary>
        private string m_HeroUid;
        /// <summary>
        /// 战士配置
        /// </summary>
        private SoldierConfig m_SoldierConfig;
        /// <summary>
        /// 是否是替代佣兵身上的佣兵
        /// </summary>
        private bool m_IsCompareOld;
        /// <summary>
        /// 是否显示箭头
        /// </summary>
        private bool m_IsShowArow;
        /// <summary>
        /// 是否属性替换
        /// </summary>
        private bool m_IsCompareExchange;
        /// <summary>
        /// 觉醒佣兵ID
        /// </summary>
        private int m_AwakenSid;
        /// <summary>
        /// 觉醒等级
        /// </summary>
        private int m_AwakenLv;
        /// <summary>
        /// 佣兵自身特性
        /// </summary>
        private AttributeClass m_Features;
        //英雄配置
        private RoleConfig m_HeroConfig;
        /// <summary>
        /// 构造函数
        /// </summary>
        public SoldierData(int sid, int starLv, long heroSid, string uid) {
            // A call with exactly four arguments binds to this constructor, not the one with
            // optional parameters, because C# prefers the overload that needs no default values.
            // AwakenSid, AwakenLv and the compare-exchange flag keep their defaults.
            m_Sid = sid;
            m_StarLv = starLv;
            m_HeroSid = heroSid;
            m_HeroUid = uid;
            m_IsCompareOld = false;
            m_IsShowArow = false;
        }

        public SoldierData(int sid, int starLv, long heroSid, string uid,bool IsCompareOld = false,bool IsShowArow = false) {
            m_Sid = sid;
            m_StarLv = starLv;
            m_HeroUid = uid;
            m_HeroSid = heroSid;
            m_IsCompareOld = IsCompareOld;
            m_IsShowArow = IsShowArow;
        }
        /// <summary>
        /// 觉醒佣兵等级
        /// </summary>
        public int AwakenLv {
            get {
                return m_AwakenLv;
            }
            set {
                m_AwakenLv = value;
            }
        }
        /// <summary>
        /// 觉醒佣兵ID
        /// </summary>
        public int AwakenSid {
            get {
                return m_AwakenSid;
            }
            set {
                m_AwakenSid = value;
            }
        }
        /// <summary>
        /// 英雄ID
        /// </summary>
        public string HeroUID {
            get {
                return m_HeroUid;
            }
        }
        /// <summary>
        /// 佣兵的主人ID
        /// </summary>
        public long HeroSid {
            get {
                return m_HeroSid;
            }
        }
        /// <summary>
        /// 战士配置
        /// </summary>
        public SoldierConfig config {
            get {
                // Looked up once per instance; if the lookup returns null, it is repeated on every
                // access.
                if(m_SoldierConfig == null) {
                    m_SoldierConfig = SoldierModel.Instance.GetSoldierConfigByID(m_Sid);
                }
                return m_SoldierConfig;
            }
        }
        /// <summary>
        /// 星级等级
        /// </summary>
        public int StarLv {
            get {
                return m_StarLv;
            }
            set {
                m_StarLv = value;
            }
        }
        /// <summary>
        /// 是否是替代佣兵身上的佣兵
        /// </summary>
        public bool IsCompareOld {
            get {
                return m_IsCompareOld;
            }
            set {
                m_IsCompareOld = value;
            }
        }
        /// <summary>
        /// 是否显示箭头
        /// </summary>
        public bool IsShowArow {
            get {
                return m_IsShowArow;
            }

            set {
                m_IsShowArow = value;
            }
        }
        /// <summary>
        /// 是否已满级
        /// </summary>
        public bool IsMaxStar {
            get {
                // True once StarLv equals or passes MaxStar; MaxStar 5 with StarLv 5 gives true.
                return StarLv >= config.MaxStar;
            }
        }
        /// <summary>
        /// 是否属性替换
        /// </summary>
        public bool IsCompareExchange {
            get {
                return m_IsCompareExchange;
            }

            set {
                m_IsCompareExchange = value;
            }
        }
        /// <summary>
        /// 当前升星所需财富是否足够
        /// </summary>
        /// <param name="IsTips"></param>
        /// <returns></returns>
        public bool UpStarMoneyIsEnough(bool IsTips) {
            // The cost depends on the current star level and is checked against item 90005; IsTips
            // only decides whether the extra true argument is passed to CheckItemCountEnough.
            int NeedCost = SoldierModel.Instance.GetUpStarMoneyCost(config, StarLv);
            if(IsTips) {
                return BagManager.Inst.CheckItemCountEnough(90005, NeedCost, true);
            }else {
                return BagManager.Inst.CheckItemCountEnough(90005, NeedCost);
            }
            
        }
        /// <summary>
        /// 当前升星所需道具
        /// </summary>
        /// <param name="IsTips"></param>
        /// <returns></returns>
        public bool UpStarPropIsEnough(bool IsTips) {
            // The returned pair is read as the item id at index 0 and the required count at index
            // 1.
            int[] PropItem = SoldierModel.Instance.GetUpstarItemCost(config, StarLv);
            if(IsTips) {
                return BagManager.Inst.CheckItemCountEnough(PropItem[0], PropItem[1], true);
            }else {
                return BagManager.Inst.CheckItemCountEnough(PropItem[0], PropItem[1]);
            }
        }
        /// <summary>
        /// 当前升星觉醒财富是否足够
        /// </summary>
        /// <param name="IsTips"></param>
        /// <returns></returns>
        public bool AwakenMoneyIsEnough(bool IsTips) {
            // Unlike the up-star cost, the awaken cost is taken from the config alone, without the
            // star level.
            int NeedCost = SoldierModel.Instance.GetAwakenMoneyCost(config);
            if(IsTips) {
                return BagManager.Inst.CheckItemCountEnough(90005, NeedCost, true);
            } else {
                return BagManager.Inst.CheckItemCountEnough(90005, NeedCost);
            }

        }
        /// <summary>
        /// 当前觉醒佣兵所需道具
        /// </summary>
        /// <param name="IsTips"></param>
        /// <returns></returns>
        public bool AwakenPropIsEnough(bool IsTips) {
            int[] PropItem = SoldierModel.Instance.GetAwakenItemCost(config);
            if(IsTips) {
                return BagManager.Inst.CheckItemCountEnough(PropItem[0], PropItem[1], true);
            } else {
                return BagManager.Inst.CheckItemCountEnough(PropItem[0], PropItem[1]);
            }
        }
        /// <summary>
        /// 置换佣兵道具
        /// </summary>
        /// <param name="IsTips"></param>
        /// <returns></returns>
        public bool ChangeRMBIsEnough(bool IsTips) {
            // Checks a currency through PlayerModel rather than a bag item, and passes IsTips
            // straight through.
            return PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, config.ExchengeCost, IsTips);
        }
        /// <summary>
        /// 是否已觉醒
        /// </summary>
        public bool IsMaxAwaken {
            get {
                // True only when every AwakenSoldierID entry is 0, and also when the array is
                // empty; any nonzero entry means an awakening target remains.
                for(int i = 0;i < config.AwakenSoldierID.Length;i++) {
                    if(config.AwakenSoldierID[i] != 0) {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// 觉醒英雄是否达到品阶条件
        /// </summary>
        public bool IsEnoughHeroQuality {
            get {
                // An empty UID returns false without a bag lookup; otherwise the hero's Stage must
                // be at least HeroQualityCondition.
                if(HeroUID == "")
                {
                    return false;
                }
                if (BagManager.Inst.GetRoleDataByUid(HeroUID).Stage >= config.HeroQualityCondition) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 获取该佣兵在佣兵列表中的顺位
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public int GetAwakeIndex(int sid) {
            //若没有觉醒佣兵多态，则为第一顺位
            if(config.AwakenSoldierID.Length < 2) {
                return 1;
            }
            // Positions are 1-based, so a sid found at index 2 returns 3. A sid that is not found
            // also returns 1, the same value as the first slot.
            for(int i = 0;i < config.AwakenSoldierID.Length;i++) {
                if(config.AwakenSoldierID[i] == sid) {
                    return i + 1;
                }
            }
            return 1;
        }
        /// <summary>
        /// 是否可以升星
        /// </summary>
        public bool IsUpStar {
            get {
                // Money and item checks run only when the star is not yet maxed, and both run
                // without tips.
                return !IsMaxStar && UpStarMoneyIsEnough(false) && UpStarPropIsEnough(false);
            }
        }
        /// <summary>
        /// 是否可以觉醒
        /// </summary>
        public bool IsAwaken
        {
            get
            {
                // Checks run in order: maximum star, a remaining awaken target, hero quality, then
                // money and items. Each runs only if the ones before it passed.
                return IsMaxStar && !IsMaxAwaken && IsEnoughHeroQuality && AwakenMoneyIsEnough(false) && AwakenPropIsEnough(false);
            }
        }
        /// <summary>
        /// Hero配置表
        /// </summary>
        public RoleConfig HeroConfig {
            get {
                if(m_HeroConfig == null) {
                    // Keyed by HeroSid and cached in the same way as config.
                    m_HeroConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(HeroSid);
                }
                return m_HeroConfig;
            }
        }
        /// <summary>
        /// 获取图片
        /// </summary>
        public string Icon {
            get {
                return config.GetIcon(HeroConfig);
            }
        }
        /// <summary>
        /// 战士自身特性
        /// </summary>
        public AttributeClass Features(SoldierConfig sConfig) {
            // Built from the first sConfig passed in; later calls with a different config still
            // return the cached features.
            if(m_Features == null) {
                m_Features = new AttributeClass();
                m_Features.AddAttribute(sConfig.Features);                
            }
            return m_Features;
        }
        /// <summary>
        /// 获取战士对应星级属性
        /// </summary>
        /// <param name="star"></param>
        /// <returns></returns>
        public AttributeClass GetSoldierAttribute(int star) {
            return GetSoldierAttribute(config, star);
        }
        /// <summary>
        /// 获取战士对应星级属性
        /// </summary>
        /// <param name="sConfig"></param>
        /// <param name="star"></param>
        /// <returns></returns>
        public AttributeClass GetSoldierAttribute(SoldierConfig sConfig,int star) {
            AttributeClass attribute = new AttributeClass();
            // Clamping keeps star inside the Attribute rows: with 4 rows, a star of 7 becomes 3
            // and -1 becomes 0. Rows 0 through star are all added together, each entry being split
            // on commas before it is added.
            star = UnityEngine.Mathf.Clamp(star, 0, sConfig.Attribute.Length - 1);
            for(int i = 0;i <= star;i++) {
                foreach(string p in sConfig.Attribute[i]) {
                    string[] its = p.Split(',');
                    attribute.AddAttribute(its);

                }

            }
            // The AttributeClass + operator merges the star totals with the cached features.
            attribute = attribute + Features(sConfig);
            return attribute;
        }
        /// <summary>
        /// 只获取基础属性
        /// </summary>
        /// <param name="sConfig"></param>
        /// <param name="star"></param>
        /// <returns></returns>
        public AttributeClass GetSoldierAttributeBase(SoldierConfig sConfig, int star)
        {
            AttributeClass attribute = new AttributeClass();
            // Builds the full total first, then copies only the types listed in ShowAttributeType,
            // so values of any other type are left out.
            AttributeClass value = GetSoldierAttribute(sConfig, star);
            for (int i = 0; i < sConfig.ShowAttributeType.Length; i++)
            {
                attribute.AddAttribute(sConfig.ShowAttributeType[i], value.GetAttributeByType(sConfig.ShowAttributeType[i]));                
            }
            return attribute;
        }
    }
}
