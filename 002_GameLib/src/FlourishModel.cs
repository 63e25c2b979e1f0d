using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// City flourish. The current value is the player's (PlayerModel.FlourishPiont). The maximum
    /// is FlourishConfig row 1's initValue plus what the buildings add (each upgrade adds its
    /// level's flourish, a removed building takes its flourish back) plus the Flourish_Max bonus.
    /// The FlourishConfig rows are bands of the value in percent of the maximum
    /// (value = {from, to}); the band the city is in grants its attr and debuff.
    /// </summary>
    public class FlourishModel : ModelBase
    {
        private static FlourishModel _instance;
        public static FlourishModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FlourishModel();
                }
                return _instance;
            }
        }

        private int m_BuildingFlourish;

        public int FlourishPoint
        {
            get { return PlayerModel.Inst.FlourishPiont; }
        }

        public int MaxFlourishPoint
        {
            get
            {
                FlourishConfig config = ConfigManager.Instance.GetConfigFromDic<FlourishConfig>(1);
                int initValue = config == null ? 0 : config.initValue;
                return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(initValue + m_BuildingFlourish, AddAttrType.Flourish_Max);
            }
        }

        public void UpdateAtferBuilingUpgrade(int add)
        {
            m_BuildingFlourish += add;
            UpdateMaxPoint();
        }

        public void ReduceAtferBuilingUpgrade(int reduce)
        {
            m_BuildingFlourish = Math.Max(0, m_BuildingFlourish - reduce);
        }

        /// <summary>
        /// Tells the flourish views that the value or the maximum changed.
        /// </summary>
        public void UpdateMaxPoint()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.Flourish_Update);
        }

        /// <summary>
        /// Diamonds to fill the flourish up at once: the missing points times row 1's price.
        /// </summary>
        public int GetRecoverImmediateCost()
        {
            FlourishConfig config = ConfigManager.Instance.GetConfigFromDic<FlourishConfig>(1);
            int missing = Math.Max(0, MaxFlourishPoint - FlourishPoint);
            return config == null ? 0 : (int)Math.Ceiling(missing * config.price);
        }

        public void SendBuyFlourish()
        {
            GameNetBase.getNet<BuildingNet>().BuyFlourish(UpdateMaxPoint);
        }

        /// <summary>
        /// Points recovered an hour.
        /// </summary>
        public string GetRecoverSpeedDesc()
        {
            int interval = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv).FlourishRecoveryInterval;
            int perHour = interval > 0 ? 3600 / interval : 0;
            return Lang.get("Flourish_RecoverSpeed", (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(perHour, AddAttrType.Flourish_RecoverSpeed));
        }

        private List<FlourishConfig> GetConfigs()
        {
            List<FlourishConfig> configs = new List<FlourishConfig>();
            ConfigManager.Instance.GetConfigDic(configs);
            return configs;
        }

        /// <summary>
        /// The band the current flourish is in, or null.
        /// </summary>
        private FlourishConfig GetCurConfig()
        {
            int max = MaxFlourishPoint;
            int percent = max > 0 ? FlourishPoint * 100 / max : 0;
            foreach (FlourishConfig config in GetConfigs())
            {
                if (config.value != null && config.value.Length > 1 && percent >= config.value[0] && percent <= config.value[1])
                {
                    return config;
                }
            }
            return null;
        }

        private static string GetAttrText(long attrId)
        {
            AddAttrConfig config = attrId == 0 ? null : ConfigManager.Instance.GetConfigFromDic<AddAttrConfig>(attrId);
            return config == null ? "" : config.desc;
        }

        /// <summary>
        /// Every band: its range and what it grants, one line each.
        /// </summary>
        public List<string> GetAttrDesc()
        {
            List<string> list = new List<string>();
            foreach (FlourishConfig config in GetConfigs())
            {
                if (config.value != null && config.value.Length > 1)
                {
                    list.Add(Lang.get("Flourish_AttrRange", config.value[0], config.value[1], GetAttrText(config.attr) + GetAttrText(config.debuffId)));
                }
            }
            return list;
        }

        /// <summary>
        /// What the current band grants.
        /// </summary>
        public string GetCurAttrDesc()
        {
            FlourishConfig config = GetCurConfig();
            return Lang.get("Flourish_CurAttr", config == null ? "" : GetAttrText(config.attr) + GetAttrText(config.debuffId));
        }

        /// <summary>
        /// What the top band grants.
        /// </summary>
        public string GetMaxAttrDesc()
        {
            List<FlourishConfig> configs = GetConfigs();
            FlourishConfig top = configs.Count == 0 ? null : configs[configs.Count - 1];
            return Lang.get("Flourish_MaxAttr", top == null ? "" : GetAttrText(top.attr));
        }

        /// <summary>
        /// Key: title with the current and maximum value; Value: what the current band grants.
        /// </summary>
        public KeyValuePair<string, string> GetSumAttrDesc()
        {
            FlourishConfig config = GetCurConfig();
            return new KeyValuePair<string, string>(Lang.get("Flourish_SumAttr", FlourishPoint, MaxFlourishPoint),
                config == null ? "" : GetAttrText(config.attr) + GetAttrText(config.debuffId));
        }

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
