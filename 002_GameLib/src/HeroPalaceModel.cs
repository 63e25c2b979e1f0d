using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// The hero palace: the player's palace groups (unlocked in config order), each with its
    /// palaces and the heroes stationed in them. Palace levels and opened slots belong to the
    /// palace, so they change in every group alike.
    /// </summary>
    public class HeroPalaceModel : ModelBase
    {
        /// <summary>
        /// Where the group window is opened from (eGroupSelctType holds the level formation).
        /// </summary>
        public enum HERO_MANAGE_TYPE
        {
            GROUPAGER = 1,      //部队阵容管理
        }

        private static HeroPalaceModel instance;

        public static HeroPalaceModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HeroPalaceModel();
                }
                return instance;
            }
        }

        public List<HeroPalaceGroupData> mGroupDatas = new List<HeroPalaceGroupData>();
        public long mCurGroupID;
        public long mCurPalaceID;
        public string mCurDropDownHeroUID = "";

        private List<HeroPalaceGroupConfig> m_config;

        /// <summary>
        /// The group configs in id order.
        /// </summary>
        public List<HeroPalaceGroupConfig> config
        {
            get
            {
                if (m_config == null)
                {
                    m_config = new List<HeroPalaceGroupConfig>();
                    ConfigManager.Instance.GetConfigDic<HeroPalaceGroupConfig>(m_config);
                    m_config.Sort((a, b) => a.id.CompareTo(b.id));
                }
                return m_config;
            }
        }

        /// <summary>
        /// The "card_hall" data: one entry a group unlocked.
        /// </summary>
        public void InitData(ErlArray array)
        {
            mGroupDatas.Clear();
            for (int i = 0; array != null && i < array.Value.Length; i++)
            {
                mGroupDatas.Add(ReadGroupData(array.Value[i] as ErlArray));
            }
            if (mGroupDatas.Count > 0 && FindGroupDataByID(mCurGroupID) == null)
            {
                mCurGroupID = mGroupDatas[0].baseConfig.id;
            }
        }

        /// <summary>
        /// A group: [group id, name, state, palaces]; a palace: [palace id, level, slots], a slot
        /// holding a hero uid, 0 for an open empty slot or -1 for a locked one.
        /// </summary>
        public HeroPalaceGroupData ReadGroupData(ErlArray array)
        {
            long id = StringUtils.Str2Long(array.Value[0].GetValueString());
            string name = array.Value[1].GetValueString();
            int state = StringUtils.Str2Int(array.Value[2].GetValueString());
            List<HeroPalaceData> palaces = new List<HeroPalaceData>();
            ErlArray palaceArray = array.Value[3] as ErlArray;
            for (int i = 0; palaceArray != null && i < palaceArray.Value.Length; i++)
            {
                ErlArray palace = palaceArray.Value[i] as ErlArray;
                ErlArray slotArray = palace.Value[2] as ErlArray;
                long[] slots = new long[slotArray.Value.Length];
                for (int j = 0; j < slots.Length; j++)
                {
                    slots[j] = StringUtils.Str2Long(slotArray.Value[j].GetValueString());
                }
                palaces.Add(new HeroPalaceData(StringUtils.Str2Long(palace.Value[0].GetValueString()), StringUtils.Str2Int(palace.Value[1].GetValueString()), slots));
            }
            return new HeroPalaceGroupData(name, true, id, palaces, state);
        }

        public HeroPalaceGroupData FindGroupDataByID(long groupId)
        {
            return mGroupDatas.Find(group => group.baseConfig.id == groupId);
        }

        public HeroPalaceData FindPalaceDataByID(long groupId, long palaceId)
        {
            HeroPalaceGroupData group = FindGroupDataByID(groupId);
            return group == null ? null : group.mHeroPalaceDatas.Find(palace => palace.mBaseConfig.id == palaceId);
        }

        private void ForEachPalace(long palaceId, Action<HeroPalaceData> action)
        {
            for (int i = 0; i < mGroupDatas.Count; i++)
            {
                HeroPalaceData palace = mGroupDatas[i].mHeroPalaceDatas.Find(data => data.mBaseConfig.id == palaceId);
                if (palace != null)
                {
                    action(palace);
                }
            }
        }

        /// <summary>
        /// A slot of the palace was bought open.
        /// </summary>
        public void OpenPalaceDataPos(int palaceId, int index)
        {
            ForEachPalace(palaceId, palace =>
            {
                if (index < palace.mRoleArr.Length && palace.mRoleArr[index] == -1)
                {
                    palace.mRoleArr[index] = 0;
                }
            });
        }

        public void UpdataPalaceLevel(long palaceId, int level)
        {
            ForEachPalace(palaceId, palace => palace.Level = level);
        }

        /// <summary>
        /// The palace is below its top level and the player holds what its next level costs
        /// (rows [sid, count], resources or items).
        /// </summary>
        public bool GetPalaceIsCanUpByPalaceID(long palaceId)
        {
            HeroPalaceData palace = FindPalaceDataByID(mCurGroupID, palaceId);
            if (palace == null || palace.isMaxLevel)
            {
                return false;
            }
            int[][] cost = palace.GetCostConfig(palace.Level).cost;
            for (int i = 0; cost != null && i < cost.Length; i++)
            {
                if (GameUtils.IdInEnum<ResType>(cost[i][0]))
                {
                    if (!PlayerModel.Inst.CheckCoinEnough((ResType)cost[i][0], cost[i][1], false))
                    {
                        return false;
                    }
                }
                else if (BagManager.Inst.GetItemDataCountBySid(cost[i][0]) < cost[i][1])
                {
                    return false;
                }
            }
            return true;
        }

        public bool PalaceIsCanUpLevel()
        {
            HeroPalaceGroupData group = FindGroupDataByID(mCurGroupID);
            return group != null && group.mHeroPalaceDatas.Exists(palace => GetPalaceIsCanUpByPalaceID(palace.mBaseConfig.id));
        }

        /// <summary>
        /// The palace has an empty open slot and a hero of a fitting soldier type is free (not
        /// stationed anywhere in the group).
        /// </summary>
        public bool GroupIsHavePalaceCanSetHero(long groupId, long palaceId)
        {
            HeroPalaceGroupData group = FindGroupDataByID(groupId);
            HeroPalaceData palace = FindPalaceDataByID(groupId, palaceId);
            if (group == null || palace == null || Array.IndexOf(palace.mRoleArr, 0L) < 0)
            {
                return false;
            }
            List<RoleData> roles = BagManager.Inst.GetRoleData();
            for (int i = 0; i < roles.Count; i++)
            {
                RoleData role = roles[i];
                long uid = StringUtils.Str2Long(role.uid);
                bool fits = palace.mBaseConfig.commanderType == null || palace.mBaseConfig.commanderType.Length == 0 ||
                    Array.IndexOf(palace.mBaseConfig.commanderType, role.baseConfig.commanderType) >= 0;
                if (fits && !group.mHeroPalaceDatas.Exists(data => Array.IndexOf(data.mRoleArr, uid) >= 0))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GroupIsCanSetHero()
        {
            HeroPalaceGroupData group = FindGroupDataByID(mCurGroupID);
            return group != null && group.mHeroPalaceDatas.Exists(palace => GroupIsHavePalaceCanSetHero(mCurGroupID, palace.mBaseConfig.id));
        }

        /// <summary>
        /// Adds the percentage attributes the group's palaces give (rows [property, "n%"]).
        /// </summary>
        public void AddPercentAttributeValue(Dictionary<PropType, double> dic, long groupId)
        {
            HeroPalaceGroupData group = FindGroupDataByID(groupId);
            for (int i = 0; group != null && i < group.mHeroPalaceDatas.Count; i++)
            {
                string[][] attrs = group.mHeroPalaceDatas[i].GetAddBaseAttribute();
                for (int j = 0; attrs != null && j < attrs.Length; j++)
                {
                    if (attrs[j].Length < 2 || !GameUtils.CheckIsPercentAttr(attrs[j][1]))
                    {
                        continue;
                    }
                    PropType type = (PropType)Enum.Parse(typeof(PropType), attrs[j][0]);
                    dic[type] += GameUtils.GetValue(attrs[j][1]);
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = new HeroPalaceModel();
        }
    }
}
