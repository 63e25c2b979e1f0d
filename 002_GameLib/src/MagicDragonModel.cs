using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The player's dragons, keyed by dragon sid (the MagicDragonConfig id), the dragon chosen in
    /// the dragon window and the crest refining costs.
    /// </summary>
    public class MagicDragonModel : ModelBase
    {
        // GlobalConfig rows of the crest refining costs: the item "sid+count", the diamond price
        // and the extra diamond price for 1, 2, ... locked slots, '+'-separated.
        private const long CREST_COST_ITEM_ID = 79;
        private const long CREST_COST_DIAMOND_ID = 80;
        private const long CREST_LOCK_COST_DIAMOND_ID = 81;

        private static MagicDragonModel m_Instance;

        public static MagicDragonModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MagicDragonModel();
                }
                return m_Instance;
            }
        }

        public Dictionary<long, MagicDragonData> BaseDatas = new Dictionary<long, MagicDragonData>();
        public List<MagicDragonData> mDragonList = new List<MagicDragonData>();
        public long mCurSelectID;
        /// <summary>
        /// Refines made today; the free refine is offered while it is 0.
        /// </summary>
        public int mFreeCrestCount;

        private List<MagicDragonConfig> m_BaseConfigs;

        /// <summary>
        /// Every dragon of the config, by id. The dragon window reorders the list in place.
        /// </summary>
        public List<MagicDragonConfig> BaseConfigs
        {
            get
            {
                if (m_BaseConfigs == null)
                {
                    m_BaseConfigs = new List<MagicDragonConfig>();
                    long[] sids = ConfigManager.Instance.GetConfigSidDic<MagicDragonConfig>();
                    for (int i = 0; i < sids.Length; i++)
                    {
                        m_BaseConfigs.Add(ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(sids[i]));
                    }
                    m_BaseConfigs.Sort((a, b) => a.id.CompareTo(b.id));
                }
                return m_BaseConfigs;
            }
        }

        public string[] mCostItem
        {
            get { return GetGlobalValue(CREST_COST_ITEM_ID).Split('+'); }
        }

        public string mCostDiamond
        {
            get { return GetGlobalValue(CREST_COST_DIAMOND_ID); }
        }

        public string[] mLockCostDiamond
        {
            get { return GetGlobalValue(CREST_LOCK_COST_DIAMOND_ID).Split('+'); }
        }

        private string GetGlobalValue(long id)
        {
            return ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(id).value;
        }

        /// <summary>
        /// True while some dragon is in no formation.
        /// </summary>
        public bool LeisureMagicDragon
        {
            get { return mDragonList.Exists(v => v.state == (int)MagicDragonState.Leave); }
        }

        public void AddMagicDragonData(MagicDragonData data)
        {
            MagicDragonData old;
            if (BaseDatas.TryGetValue(data.mSid, out old))
            {
                mDragonList.Remove(old);
            }
            BaseDatas[data.mSid] = data;
            mDragonList.Add(data);
        }

        /// <summary>
        /// Builds a dragon from a server record without keeping it (another player's dragon).
        /// </summary>
        public MagicDragonData InitMagicDragonData(ErlArray arr)
        {
            return new MagicDragonData(arr);
        }

        public MagicDragonData GetMagicDragonData(long sid)
        {
            MagicDragonData data;
            BaseDatas.TryGetValue(sid, out data);
            return data;
        }

        /// <summary>
        /// The dragon chosen in the dragon window; one not owned yet is shown at level 1.
        /// </summary>
        public MagicDragonData GetCurDragonData()
        {
            MagicDragonData data = GetMagicDragonData(mCurSelectID);
            if (data == null)
            {
                data = new MagicDragonData(mCurSelectID, 1, GetDragonConfigBySid(mCurSelectID));
            }
            return data;
        }

        public MagicDragonConfig GetDragonConfigBySid(long sid)
        {
            return ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(sid);
        }

        /// <summary>
        /// The dragon goes into the formation of that index; 0 takes it out of every formation.
        /// </summary>
        public void SetMagicDragonState(long sid, int formationIndex)
        {
            MagicDragonData data = GetMagicDragonData(sid);
            if (data != null)
            {
                data.state = formationIndex;
            }
        }

        /// <summary>
        /// True when the dragon is owned.
        /// </summary>
        public bool CheckOpenLock(long sid)
        {
            return BaseDatas.ContainsKey(sid);
        }

        /// <summary>
        /// True when the dragon is not owned and the bag holds the items its openCondition asks
        /// for ([item sid, count]).
        /// </summary>
        public bool isCanOpenLock(long sid)
        {
            if (CheckOpenLock(sid))
            {
                return false;
            }
            int[] condition = GetDragonConfigBySid(sid).openCondition;
            return BagManager.Inst.GetItemDataCountBySid(condition[0]) >= condition[1];
        }

        /// <summary>
        /// True when an owned dragon can level up, gain a star, raise a skill or refine for free.
        /// </summary>
        public bool CheckCurDrgonIsShowRed(long sid)
        {
            MagicDragonData data = GetMagicDragonData(sid);
            if (data == null)
            {
                return false;
            }
            return data.isCanUpLevel() || data.isCanUpStar() || data.IsCanUpSkill || data.isCanFreeCrest();
        }

        /// <summary>
        /// How many crest slots the player's VIP level lets lock.
        /// </summary>
        public int GetCurVIPCrestLockNumber()
        {
            return VIPModel.Inst.GetCurrentBaseConfig().lockNumber;
        }

        public int GetOpenLockMDCount()
        {
            return mDragonList.Count;
        }

        public int GetMDCountWithStar(int star)
        {
            return mDragonList.FindAll(v => v.star >= star).Count;
        }

        /// <summary>
        /// Sums the attributes of the level entry lvIndex of the ids: type 1 the dragon's own
        /// attributes, 2 the battle attributes, 3 the global ones.
        /// </summary>
        public Dictionary<string, int> GetDragonMergeAttribute(long[] attributeID, int lvIndex, int type)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            lvIndex = Mathf.Clamp(lvIndex, 0, attributeID.Length - 1);
            MagicDragonAllAttributeConfig config = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attributeID[lvIndex]);
            string[][] values = type == 1 ? config.attribute : (type == 2 ? config.battleAttribute : config.globalAttribute);
            for (int i = 0; i < values.Length; i++)
            {
                int value = (int)GameUtils.GetValue(values[i][1]);
                int old;
                result.TryGetValue(values[i][0], out old);
                result[values[i][0]] = old + value;
            }
            return result;
        }

        /// <summary>
        /// Adds the bonuses of every dragon to the dictionary. addType 1 gives the global bonuses,
        /// 2 the battle ones; part 1 takes every source, 2 the level and stars, 3 the crests and
        /// talents.
        /// </summary>
        public void AddBaseAttributeValue(Dictionary<PropType, double> dic, string[] addTag, int addType = 1, bool isPercent = false, int part = 1)
        {
            for (int i = 0; i < mDragonList.Count; i++)
            {
                AddBaseAttributeValue(mDragonList[i], dic, addTag, addType, isPercent, part);
            }
        }

        /// <summary>
        /// Adds the flat bonuses of one dragon.
        /// </summary>
        public void AddBaseAttributeValueByData(MagicDragonData data, Dictionary<PropType, double> dic, string[] addTag, int addType)
        {
            AddBaseAttributeValue(data, dic, addTag, addType, false, 1);
        }

        private void AddBaseAttributeValue(MagicDragonData data, Dictionary<PropType, double> dic, string[] addTag, int addType, bool isPercent, int part)
        {
            if (part != 3)
            {
                data.AddBaseAttributeValueByLevel(dic, addTag, addType, isPercent);
                // Star bonuses are flat global values.
                if (addType == 1 && !isPercent && data.star > 0)
                {
                    data.AddBaseAttributeValueByStar(dic, data);
                }
            }
            if (part != 2)
            {
                data.AddBaseAttributeValueByCrest(dic, addTag, addType, isPercent);
                data.AddBaseAttributeValueByTalent(dic, addTag, addType, isPercent);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
