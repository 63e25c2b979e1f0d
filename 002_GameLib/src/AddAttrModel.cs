using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// Attribute bonuses the player has from VIP, sociaty technology, buffs and the city skin. Each
    /// source names AddAttrConfig rows with a level index; a row's ConstantAttr, PercentAttr and
    /// FinalAddAttr entries are {AddAttrType name, value at level index 0, at 1, ...}. Percent
    /// values are in ten-thousandths. A value becomes (value + constant) * (1 + percent / 10000)
    /// + final.
    /// </summary>
    public class AddAttrModel : ModelBase
    {
        private static AddAttrModel _instance;
        public static AddAttrModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AddAttrModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Sums of one source: [0] constant, [1] percent, [2] final, by attribute type.
        /// </summary>
        private Dictionary<AddAttrSource, Dictionary<AddAttrType, double>[]> m_SourceValues = new Dictionary<AddAttrSource, Dictionary<AddAttrType, double>[]>();
        private bool m_Listening;

        /// <summary>
        /// Reads every source and from then on reads a source again when it announces a change
        /// (eName.AddAttrRecalculate, source), telling listeners through eName.AddAttrUpdate.
        /// </summary>
        public void Init()
        {
            foreach (AddAttrSource source in Enum.GetValues(typeof(AddAttrSource)))
            {
                Recalculate(source);
            }
            if (!m_Listening)
            {
                m_Listening = true;
                AppMain.Instance.GlobalEvent.AddEvent(eName.AddAttrRecalculate, OnRecalculate);
            }
        }

        private void OnRecalculate(params object[] args)
        {
            if (args != null && args.Length > 0 && args[0] is AddAttrSource)
            {
                Recalculate((AddAttrSource)args[0]);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrUpdate, args);
            }
        }

        private void Recalculate(AddAttrSource source)
        {
            var values = new Dictionary<AddAttrType, double>[] { new Dictionary<AddAttrType, double>(), new Dictionary<AddAttrType, double>(), new Dictionary<AddAttrType, double>() };
            foreach (KeyValuePair<long, int> attr in GetSourceAttrs(source))
            {
                AddAttrConfig config = ConfigManager.Instance.GetConfigFromDic<AddAttrConfig>(attr.Key);
                if (config == null)
                {
                    continue;
                }
                AddValues(values[0], config.ConstantAttr, attr.Value);
                AddValues(values[1], config.PercentAttr, attr.Value);
                AddValues(values[2], config.FinalAddAttr, attr.Value);
            }
            m_SourceValues[source] = values;
        }

        private static List<KeyValuePair<long, int>> GetSourceAttrs(AddAttrSource source)
        {
            switch (source)
            {
                case AddAttrSource.Vip:
                    return VIPModel.Inst.AttrIdDic;
                case AddAttrSource.SocialTech:
                    return SociatySystemModel.Inst.TechAddAttrDic;
                case AddAttrSource.ResSkin:
                    return ResSkinModel.Inst.GetMineSkinAttrList();
                case AddAttrSource.Buff:
                    return BuffModel.Instance.GetBuffAttrList();
                default:
                    return new List<KeyValuePair<long, int>>();
            }
        }

        private static void AddValues(Dictionary<AddAttrType, double> values, string[][] entries, int lvIndex)
        {
            if (entries == null)
            {
                return;
            }
            foreach (string[] entry in entries)
            {
                AddAttrType type;
                if (entry.Length < 2 || !Enum.TryParse(entry[0], out type))
                {
                    continue;
                }
                // A level past the last value keeps the last value.
                double value = entry[Math.Min(lvIndex + 1, entry.Length - 1)].Str2Double();
                double old;
                values.TryGetValue(type, out old);
                values[type] = old + value;
            }
        }

        private double Sum(int kind, AddAttrType type, List<AddAttrSource> sources)
        {
            double sum = 0;
            foreach (var pair in m_SourceValues)
            {
                double value;
                if ((sources == null || sources.Contains(pair.Key)) && pair.Value[kind].TryGetValue(type, out value))
                {
                    sum += value;
                }
            }
            return sum;
        }

        public double GetFinalValueAfterAttrInfluence(double value, AddAttrType type)
        {
            return GetFinalValueAfterAttrInfluence(value, new List<AddAttrType> { type });
        }

        public double GetFinalValueAfterAttrInfluence(double value, List<AddAttrType> types)
        {
            double constant = 0, percent = 0, final = 0;
            foreach (AddAttrType type in types)
            {
                constant += Sum(0, type, null);
                percent += Sum(1, type, null);
                final += Sum(2, type, null);
            }
            return (value + constant) * (1 + percent / 10000d) + final;
        }

        /// <summary>
        /// A queue's time after its speed bonus: time / (1 + percent / 10000), rounded up.
        /// </summary>
        public int GetTimeAfterSpeed(MSGQueueType queueType, int time)
        {
            AddAttrType type;
            switch (queueType)
            {
                case MSGQueueType.BuildingUpgrade:
                    type = AddAttrType.UpgradeSpeed_Building;
                    break;
                case MSGQueueType.Barrack:
                    type = AddAttrType.Summon_Speed;
                    break;
                case MSGQueueType.Invalides:
                    type = AddAttrType.WoundedSoilder_RecoverSpeed;
                    break;
                default:
                    return time;
            }
            return (int)Math.Ceiling(time / (1 + Sum(1, type, null) / 10000d));
        }

        /// <summary>
        /// The sources to count: the given ones, or every source when sources is null.
        /// </summary>
        public List<AddAttrSource> GetAllfluenceListForSource(List<AddAttrSource> sources)
        {
            if (sources != null)
            {
                return new List<AddAttrSource>(sources);
            }
            return new List<AddAttrSource>((AddAttrSource[])Enum.GetValues(typeof(AddAttrSource)));
        }

        private static AddAttrType GetCollectType(ResType resType)
        {
            switch (resType)
            {
                case ResType.Res_Wood: return AddAttrType.ColBenefit_Wood;
                case ResType.Res_Iron: return AddAttrType.ColBenefit_Iron;
                case ResType.Res_Mineral: return AddAttrType.ColBenefit_Mineral;
                case ResType.Res_Forage: return AddAttrType.ColBenefit_Forage;
                case ResType.Res_Money: return AddAttrType.ColBenefit_Coin;
                default: return AddAttrType.None;
            }
        }

        /// <summary>
        /// The collect bonus of the given sources on a map resource: Key the constant, Value the
        /// percent (ten-thousandths), the resource's own kind and ColBenefit_All together. The
        /// bonuses are the player's; the town does not change them.
        /// </summary>
        public KeyValuePair<double, double> GetAddAttrInTown(ResType resType, long townSid, List<AddAttrSource> sources)
        {
            AddAttrType type = GetCollectType(resType);
            double constant = Sum(0, type, sources) + Sum(0, AddAttrType.ColBenefit_All, sources);
            double percent = Sum(1, type, sources) + Sum(1, AddAttrType.ColBenefit_All, sources);
            return new KeyValuePair<double, double>(constant, percent);
        }

        /// <summary>
        /// A collect rate after the sources' bonuses; with additionOnly, just what they add.
        /// </summary>
        public double GetFinalCollectRateAfterInfluence(int rate, ResType resType, long townSid, List<AddAttrSource> sources, bool additionOnly)
        {
            KeyValuePair<double, double> add = GetAddAttrInTown(resType, townSid, sources);
            double final = (rate + add.Key) * (1 + add.Value / 10000d);
            return additionOnly ? final - rate : final;
        }

        private static AddAttrType GetHeroType(PropType type)
        {
            switch (type)
            {
                case PropType.attack: return AddAttrType.HeroAttr_Attack_All;
                case PropType.defence: return AddAttrType.HeroAttr_Defence_All;
                case PropType.soldier_num: return AddAttrType.HeroAttr_SoilderNum;
                case PropType.crit: return AddAttrType.HeroAttr_Crit;
                case PropType.tenacity: return AddAttrType.HeroAttr_Tough;
                case PropType.AttackSpeed: return AddAttrType.HeroAttr_Speed;
                case PropType.harmAdd: return AddAttrType.HeroAttr_AddAllHarm;
                default: return AddAttrType.None;
            }
        }

        /// <summary>
        /// The constant bonus every hero gets on a property.
        /// </summary>
        public double GetHeroAttrConstantByType(PropType type, RoleConfig config)
        {
            AddAttrType attr = GetHeroType(type);
            return attr == AddAttrType.None ? 0 : Sum(0, attr, null);
        }

        /// <summary>
        /// The percent bonus every hero gets on a property, as a fraction (0.05 for 5%).
        /// </summary>
        public double GetHeroAttrPercentByType(PropType type, RoleConfig config)
        {
            AddAttrType attr = GetHeroType(type);
            return attr == AddAttrType.None ? 0 : Sum(1, attr, null) / 10000d;
        }

        public override void Dispose()
        {
            if (m_Listening)
            {
                AppMain.Instance.GlobalEvent.RemoveEvent(eName.AddAttrRecalculate, OnRecalculate);
            }
            _instance = null;
        }
    }
}
