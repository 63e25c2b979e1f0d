using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// The recharge store: the goods (from the SDK, or the RechargeConfig table without one),
    /// the cumulative recharge awards, the month cards and the limited gift packs bought and still
    /// cooling down. Buying goes through the platform's billing; the client only asks for it.
    /// </summary>
    public class RechargeModel : ModelBase
    {
        private static RechargeModel instance;

        public static RechargeModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RechargeModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set while a limited pack's pay success is to be swallowed (see SDKHandler.pay_success).
        /// </summary>
        public bool noNeedTimeHandler;

        private List<Json_Goods> m_goodsList = new List<Json_Goods>();
        private List<LimitcuLiBao> m_libaoList = new List<LimitcuLiBao>();
        private Dictionary<string, int> m_monthCardEndTime = new Dictionary<string, int>();

        /// <summary>
        /// All recharged so far, in the goods' rate units.
        /// </summary>
        public int SumRateNum { get; private set; }

        /// <summary>
        /// Id of the last cumulative recharge award taken (0 for none); awards go in id order.
        /// </summary>
        public long GetAwardSid { get; private set; }

        #region 商品
        public void SendGetSdkGoodList()
        {
            Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetGoodListSuccess, OnGetSdkGoodList);
            SDKHandler.inst.SendSDKMsg(SDKHandler.SEND_GET_GOODS_LIST, CommonModel.Inst.CurServerId.ToString());
        }

        private void OnGetSdkGoodList(params object[] args)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetGoodListSuccess, OnGetSdkGoodList);
            m_goodsList = args[0] as List<Json_Goods>;
        }

        public void CreateGoodsByLocalData()
        {
            m_goodsList = new List<Json_Goods>();
            List<RechargeConfig> configs = new List<RechargeConfig>();
            ConfigManager.Instance.GetConfigDic<RechargeConfig>(configs);
            for (int i = 0; i < configs.Count; i++)
            {
                RechargeConfig config = configs[i];
                Json_Goods goods = new Json_Goods();
                goods.Init(config.id.ToString(), config.name, config.amount, config.rate, config.desc1, config.desc2, config.firstDouble, config.visible, config.type, config.giftCount, config.groomType);
                m_goodsList.Add(goods);
            }
        }

        public Json_Goods GetData(string id)
        {
            return m_goodsList.Find(goods => goods.ID == id);
        }

        public List<Json_Goods> GetDatasByType(RechargeItemType type)
        {
            return m_goodsList.FindAll(goods => goods.Type == (int)type && goods.IsVisible);
        }

        /// <summary>
        /// Asks the platform to charge for the goods (the SDK's pay window); without the SDK the
        /// game server is asked, and it grants only what a paid order backs.
        /// </summary>
        public void SendBuyItem(Json_Goods goods)
        {
            if (Main.Inst.IsSDK)
            {
                SDKHandler.inst.SendBuyGood(CommonModel.Inst.CurServerId.ToString(), CommonModel.Inst.CurServerName, goods.ID, goods.Amount, "1", goods.IsFirstDouble ? "1" : "0");
            }
            else
            {
                GameNetBase.getNet<RechargeNet>().SendRecharge(goods.ID);
            }
        }

        /// <summary>
        /// The "cash" data of the extra user info: [recharged sum, last award id taken].
        /// </summary>
        public void InitUserCashData(ErlArray array)
        {
            SumRateNum = StringUtils.Str2Int(array.Value[0].GetValueString());
            GetAwardSid = StringUtils.Str2Long(array.Value[1].GetValueString());
        }

        /// <summary>
        /// The goods already bought once: these lose their first-purchase double.
        /// </summary>
        public void OnReceiveResetFirstCashState(ErlArray array)
        {
            List<string> bought = new List<string>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                bought.Add(array.Value[i].GetValueString());
            }
            for (int i = 0; i < m_goodsList.Count; i++)
            {
                RechargeConfig config = ConfigManager.Instance.GetConfigFromDic<RechargeConfig>(StringUtils.Str2Long(m_goodsList[i].ID));
                m_goodsList[i].setIfFirstDouble(!bought.Contains(m_goodsList[i].ID) && (config == null || config.firstDouble));
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.RechargeSucceed);
        }
        #endregion

        #region 累计充值奖励
        private List<RechargeAwardConfig> GetAwardConfigs()
        {
            List<RechargeAwardConfig> configs = new List<RechargeAwardConfig>();
            ConfigManager.Instance.GetConfigDic<RechargeAwardConfig>(configs);
            configs.Sort((a, b) => a.id.CompareTo(b.id));
            return configs;
        }

        public RechargeAwardConfig GetNextRechargeAward()
        {
            return GetAwardConfigs().Find(config => config.id > GetAwardSid);
        }

        public RechargeAwardConfig GetLastRechargeAward()
        {
            List<RechargeAwardConfig> configs = GetAwardConfigs();
            return configs.Count == 0 ? null : configs[configs.Count - 1];
        }

        public bool CheckHasRechargeAwardNotGet()
        {
            return GetNextRechargeAward() != null;
        }

        /// <summary>
        /// Only the next award in order can be taken, once enough was recharged.
        /// </summary>
        public bool CheckHasRechargeAwardEnableGet(int id)
        {
            RechargeAwardConfig next = GetNextRechargeAward();
            return next != null && next.id == id && SumRateNum >= next.cash;
        }

        public void SendGetRechargeAward(int id, CallBack callBack)
        {
            GameNetBase.getNet<RechargeNet>().SendGetCashAward(id, (ErlArray array) =>
            {
                GetAwardSid = id;
                GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(array), AwardCloseType.AutoClose);
                Main.Inst.GlobalEvent.DispatchEvent(eName.Recharge_GetAward);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        #endregion

        #region 月卡
        public MonthCardConfig GetMonthCardConfig(string id)
        {
            List<MonthCardConfig> configs = new List<MonthCardConfig>();
            ConfigManager.Instance.GetConfigDic<MonthCardConfig>(configs);
            return configs.Find(config => config.key == id);
        }

        /// <summary>
        /// The month cards: [card id, end time in seconds] each.
        /// </summary>
        public void OnReceiveGetMonthCardState(ErlArray array)
        {
            for (int i = 0; array != null && i < array.Value.Length; i++)
            {
                ErlArray card = array.Value[i] as ErlArray;
                UpdateMonthCardState(card.Value[0].GetValueString(), card.Value[1].GetValueString());
            }
        }

        public void UpdateMonthCardState(string id, string endTime)
        {
            m_monthCardEndTime[id] = StringUtils.Str2Int(endTime);
            Main.Inst.GlobalEvent.DispatchEvent(eName.Recharge_MonthCardUpdate);
        }

        /// <summary>
        /// The days a bought card still runs; empty for a card not running.
        /// </summary>
        public string GetMonthCardTimeDesc(Json_Goods goods)
        {
            int endTime;
            int left = m_monthCardEndTime.TryGetValue(goods.ID, out endTime) ? endTime - TimeKit.GetSecondTime() : 0;
            if (left <= 0)
            {
                return "";
            }
            return Lang.get("MonthCard_LeftDay", (left + 86399) / 86400);
        }

        public void SendGetMonthCardAward(string id, CallBack callBack)
        {
            GameNetBase.getNet<RechargeNet>().SendGetMonthCardAward(id, (ErlArray array) =>
            {
                GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(array), AwardCloseType.AutoClose);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        #endregion

        #region 限时礼包
        public LimitcuLiBao GetLimitcuLiBaoData(RechargeType type, string sid)
        {
            return m_libaoList.Find(libao => libao.m_nType == type && libao.m_nSid == sid);
        }

        public bool IsExistLimitcuLiBaoData(RechargeType type, string sid)
        {
            return GetLimitcuLiBaoData(type, sid) != null;
        }

        public void AddLimitcuLibaoData(LimitcuLiBao libao)
        {
            if (!m_libaoList.Contains(libao))
            {
                m_libaoList.Add(libao);
            }
        }

        /// <summary>
        /// Called when a pack's cooldown ends.
        /// </summary>
        public void RemoveLimitcuLibaoData(LimitcuLiBao libao)
        {
            m_libaoList.Remove(libao);
            Main.Inst.GlobalEvent.DispatchEvent(eName.RechargeCDFinish, libao.m_nType, libao.m_nSid);
        }

        /// <summary>
        /// Stops the pack's cooldown and forgets it.
        /// </summary>
        public void RemoveEventForReChangeCheck(RechargeType type, string sid)
        {
            LimitcuLiBao libao = GetLimitcuLiBaoData(type, sid);
            if (libao != null)
            {
                libao.SetTimeClose();
                m_libaoList.Remove(libao);
            }
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            for (int i = 0; i < m_libaoList.Count; i++)
            {
                m_libaoList[i].SetTimeClose();
            }
            instance = new RechargeModel();
        }
    }
}
