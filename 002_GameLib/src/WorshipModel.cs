using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// 祭坛膜拜: an offering to one of the four resources (WorshipConfig by WorshipResType id)
    /// gives that resource. The day's offerings are limited by the VIP level; free ones go first,
    /// then each costs premium currency.
    /// </summary>
    public class WorshipModel : ModelBase
    {
        private static WorshipModel instance;

        public static WorshipModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WorshipModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The resource chosen in the worship window.
        /// </summary>
        public WorshipResType CurOpType = WorshipResType.Forage;

        private Dictionary<WorshipResType, int> mFreeTimes = new Dictionary<WorshipResType, int>();
        private Dictionary<WorshipResType, int> mUsedTimes = new Dictionary<WorshipResType, int>();

        /// <summary>
        /// The day's offerings: [type id, free offerings left, offerings made] per type.
        /// </summary>
        public void UpdateInfo(ErlArray data)
        {
            for (int i = 0; i < data.Value.Length; i++)
            {
                ErlArray row = data.Value[i] as ErlArray;
                if (row == null || row.Value.Length < 3)
                {
                    continue;
                }
                WorshipResType type = (WorshipResType)StringUtils.Str2Int(row.Value[0].GetValueString());
                mFreeTimes[type] = StringUtils.Str2Int(row.Value[1].GetValueString());
                mUsedTimes[type] = StringUtils.Str2Int(row.Value[2].GetValueString());
            }
        }

        public int GetFreeTime(WorshipResType type)
        {
            int times;
            return mFreeTimes.TryGetValue(type, out times) ? times : 0;
        }

        /// <summary>
        /// Offerings a day at the player's VIP level.
        /// </summary>
        public int GetMaxTime()
        {
            VipConfig config = VIPModel.Inst.GetCurrentBaseConfig();
            return config == null ? 0 : config.WorshipIngotCount;
        }

        public int GetRemainTime(WorshipResType type)
        {
            int used;
            mUsedTimes.TryGetValue(type, out used);
            return Math.Max(GetMaxTime() - used, 0);
        }

        public long GetWorshipCost(WorshipResType type)
        {
            WorshipConfig config = GetConfig(type);
            return config == null ? 0 : config.cost;
        }

        /// <summary>
        /// The amount an offering gives (the first baseMount row, [resource, amount]); percent is
        /// the second row, [chance in percent, multiple], or null.
        /// </summary>
        public int GetCurrentWorshipBaseMountByType(WorshipResType type, out int[] percent)
        {
            percent = null;
            WorshipConfig config = GetConfig(type);
            if (config == null || config.baseMount == null || config.baseMount.Length == 0)
            {
                return 0;
            }
            if (config.baseMount.Length > 1 && config.baseMount[1].Length > 1)
            {
                percent = config.baseMount[1];
            }
            return config.baseMount[0].Length > 1 ? config.baseMount[0][1] : 0;
        }

        /// <summary>
        /// The name of the resource the offering gives.
        /// </summary>
        public string ConvertWorshipTypeToNameString(WorshipResType type)
        {
            ItemConfig config = GetResConfig(type);
            return config == null ? "" : config.name;
        }

        public List<string> WorshipTypeListToNameList(List<WorshipResType> list)
        {
            return list.ConvertAll(ConvertWorshipTypeToNameString);
        }

        public List<string> WorshipTypeListToIconList(List<WorshipResType> list)
        {
            return list.ConvertAll(type =>
            {
                ItemConfig config = GetResConfig(type);
                return config == null ? "" : config.icon;
            });
        }

        /// <summary>
        /// Makes an offering, free when one is left, else for premium currency. The callback gets
        /// the multiple and the awards ([multiple, awards] in the reply).
        /// </summary>
        public void SendWorshipExecuse(WorshipResType type, CallBack<int, ErlArray> callBack)
        {
            if (GetRemainTime(type) <= 0)
            {
                return;
            }
            bool isFree = GetFreeTime(type) > 0;
            long cost = GetWorshipCost(type);
            if (!isFree && !PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, (int)cost, true))
            {
                return;
            }
            GameNetBase.getNet<WorshipNet>().SendWorshipExecute((int)type, array =>
            {
                int used;
                mUsedTimes.TryGetValue(type, out used);
                mUsedTimes[type] = used + 1;
                if (isFree)
                {
                    mFreeTimes[type] = GetFreeTime(type) - 1;
                    // The altar's bubble and the tabs' red points read the free offerings left.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Altar);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.WorshipFree_ByType);
                }
                else
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, (int)cost);
                }
                int mul = array.Value.Length > 0 ? StringUtils.Str2Int(array.Value[0].GetValueString()) : 1;
                ErlArray awards = array.Value.Length > 1 ? array.Value[1] as ErlArray : null;
                if (callBack != null)
                {
                    callBack(mul, awards);
                }
            });
        }

        private WorshipConfig GetConfig(WorshipResType type)
        {
            return ConfigManager.Instance.GetConfigFromDic<WorshipConfig>((long)type);
        }

        /// <summary>
        /// The resource of the worship type, Forage to Res_Forage and so on.
        /// </summary>
        private ItemConfig GetResConfig(WorshipResType type)
        {
            ResType res = (ResType)Enum.Parse(typeof(ResType), "Res_" + type.ToString());
            return ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)res);
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = null;
        }
    }
}
