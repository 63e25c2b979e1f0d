/*
 * Provides VIP-level lookups over VipConfig, keyed by VIP level and driven by the player's current
 * level from PlayerModel. It returns configs for the current, previous and next level and finds
 * the next level that adds a building queue. It also keeps the attribute bonus list for the
 * current level and reports whether a VIP gift is still buyable for the activity red point. Access
 * goes through the lazily created Inst, and Dispose drops that instance so the next access builds
 * a fresh model.
 */
using HonorFore.App;
using HonorCore.Enent;
using HonorCore.Misc;
using static GameLib.Def;
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib{
	public class VIPModel : ModelBase{

        private static VIPModel mInst;
        public static VIPModel Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new VIPModel();
                }
                return mInst;
            }
        }
        private int mMaxVIPLV = -1;
        private int mHasRechargeIngot;
        public int HasRechargeIngot
        {
            get
            {
                return PlayerModel.Inst.GetHasConsumeVIPIngot();
            }
        }
        /// <summary>
        /// Computed once as the config count minus one, which treats levels as running from 0 to
        /// count - 1. With 11 configs, the maximum is 10.
        /// </summary>
        public int MaxVIPLV
        {
            get
            {
                if (mMaxVIPLV < 0)
                {
                    mMaxVIPLV = ConfigManager.Instance.GetConfigCount<VipConfig>() - 1;
                }
                return mMaxVIPLV;
            }
        }
        private List<KeyValuePair<long, int>> m_AttrIdDic = new List<KeyValuePair<long, int>>();
        public List<KeyValuePair<long, int>> AttrIdDic { get { return m_AttrIdDic; } }

        //------------------------------------------------公共函数-------------------------------------//
        public VIPModel()
        {

        }

        /// <summary>
        /// 刷新玩家的vip属性列表
        /// </summary>
        public void UpdateVipAttr()
        {
            // When a config exists for the current level, the list is replaced by one pair holding
            // its AttrAddition id with 0. An attribute recalculation is then dispatched with the
            // config's fight-value flag. With no config, neither the list nor the event changes.
            bool ifChange = false;
	
			var vip_lv = PlayerModel.Inst.VipLv;
            VipConfig config = ConfigManager.Instance.GetConfigFromDic<VipConfig>(vip_lv);
            if (config != null)
            {
                ifChange = config.ifChangeFightValue;
                m_AttrIdDic.Clear();
                if (config != null)
                {
                    long attrId = config.AttrAddition;
                    m_AttrIdDic.Add(new KeyValuePair<long, int>(attrId, 0));
                }
               
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Vip, ifChange);
            }
		}

        public VipConfig GetNextCanAddBuildingVipConfig()
        {
            // Scans upward from the current level to MaxVIPLV and returns the first config whose
            // BuildingQueue exceeds the current one, or null if none does. Example: current level
            // 2 with queue 1, level 3 with queue 1 and level 4 with queue 2 returns level 4.
            VipConfig _config = null;
            int lv = PlayerModel.Inst.VipLv;
            int curQueueCount = GetCurrentBaseConfig().BuildingQueue;
            while (lv <= MaxVIPLV)
            {                    
                VipConfig temp = GetBaseConfigBy(lv);
                if (temp.BuildingQueue > curQueueCount)
                {
                    _config = temp;
                    break;
                }                
                lv++;
            }

            return _config;
        }

        public VipConfig GetCurrentBaseConfig()
        {
            int index = PlayerModel.Inst.VipLv;
            return ConfigManager.Instance.GetConfigFromDic<VipConfig>(index);
        }

        public VipConfig GetPreBaseCoonfig()
        {
            int index = PlayerModel.Inst.VipLv - 1;
            // Clamped at 0, so level 0 returns its own config.
            index = index < 0 ? 0 : index;
            return ConfigManager.Instance.GetConfigFromDic<VipConfig>(index);
        }
        public VipConfig GetNextBaseConfig()
        {
            int index = PlayerModel.Inst.VipLv + 1;
            // Clamped at MaxVIPLV, so the top level returns its own config.
            index = index > MaxVIPLV ? MaxVIPLV : index;
            return ConfigManager.Instance.GetConfigFromDic<VipConfig>(index);
        }

        public VipConfig GetBaseConfigBy(int _QueryLV)
        {
            return ConfigManager.Instance.GetConfigFromDic<VipConfig>(_QueryLV);
        }

		private bool isShowOverForActivity = false;
        public bool IsCanShowAndOverForActivity
        {
			get{
				// True until SetShowOverForActivity is called, and even then only while a gift can
				// be bought.
				return !isShowOverForActivity && HasCanBuyVipGift ();
			}
        }
		public void SetShowOverForActivity()
		{
			isShowOverForActivity = true;
            Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityRedPointUpdate, "1004");
		}

		/// <summary>
		/// vip审核办法红点   
		/// </summary>
		public bool CheckShowRedPoint()
		{
			return IsCanShowAndOverForActivity;
		}
      
		/// <summary>
		/// 有没有可以购买的vip大礼包
		/// </summary>
		public bool HasCanBuyVipGift()
		{
			// Level 0 has no gifts. Otherwise each level from 1 to the current one is checked, and
			// the first buyable gift returns true. A missing VIP shop entry logs a warning and
			// returns false.
			int curVipLv = PlayerModel.Inst.VipLv;
			if (curVipLv == 0)
				return false;
			for (int i = 1; i <= curVipLv; i++) {
				VipConfig tempConfig = GetBaseConfigBy (i);
				ShopData temp = ShopModel.Instance.ShopDic [ShopType.VIP];
				if (temp == null) {
					HonorCore.Log.Warning ("Not Get VIPShop Info");
					return false;
				}
				if (temp.IsAbleToBuy (tempConfig.GiftBag)) {
					return true;
				}
			}
			return false;
		}

		public int GetWorldChatFreeTime()
		{
			var vip_lv = PlayerModel.Inst.VipLv;
			// Returns 0 when the current level has no config.
			VipConfig _config = ConfigManager.Instance.GetConfigFromDic<VipConfig>(vip_lv);
			if (_config != null) {
				return _config.worldChatTime;
			}
			return 0;
		}


        public override void Dispose()
        {
            // Clearing mInst makes the next Inst access create a new model.
            base.Dispose();
            m_AttrIdDic.Clear();
            mInst = null;
        }
    }
}
