/*
 * Wraps one inventory entry, an ItemConfig row looked up by sid plus a uid and a count, and offers
 * rules for selling, using and breaking it down. GetNewItemData is the factory: it checks which
 * config table holds the sid and builds an ItemData, RoleData or EquipData to match, and
 * GetItemDataByLong applies it to a list of sids. Constructors fill baseData through the virtual
 * NewBasdData, so subclasses can supply their own config type. Most members read fields of
 * baseData, so they throw NullReferenceException if no config row was found for the sid.
 */
using System;
using System.Collections.Generic;
using GameLib;
using HonorCore.Config;
using HonorCore.Net.Erl;
using UnityEngine;
using Object = System.Object;

namespace GameLib
{
    public class ItemData : System.ICloneable
    {

        private CompoundConfig _compoundConfig;

        /// <summary>
        /// Returns null for any item that is not a part, and otherwise loads the compound config
        /// keyed by baseData.roleId on first access and caches it.
        /// </summary>
        public CompoundConfig CompoundConfig
        {
            get
            {
                {
                    if (!IsPart)
                    {
                        return null;
                    }

                    if (null != _compoundConfig)
                    {
                        return _compoundConfig;
                    }
					// If the lookup gives null, nothing is cached, so the next get repeats the
					// lookup.
					_compoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(baseData.roleId);
                    return _compoundConfig;
                }
            }
        }

        public bool IsPart
        {
            get
            {
                // Child types 6 and 7 count as parts; CompoundConfig relies on this test.
                return 7 == baseData.childType || 6 == baseData.childType;
            }
        }

        private bool _isSameHero;
        /// <summary>
        /// Any assignment, whatever the value, only triggers a check. For a card_part item that is
        /// not yet marked, the flag becomes true when BagManager has a role whose uid is
        /// baseData.roleId as a string; once true it never goes back to false.
        /// </summary>
        public bool IsSameHero
        {
            get
            {
                return _isSameHero;
            }
            set
            {
                // GetHashCode on an enum value returns its underlying integer, so this compares
                // against card_part's int value.
                if (!_isSameHero && ItemChildType.card_part.GetHashCode() == baseData.childType)
                {
                    _isSameHero = null != BagManager.Inst.GetRoleDataByUid(baseData.roleId.ToString());
                }
            }
        }
        /// <summary>
        /// True for the five box child types listed; data and its baseData must be non-null.
        /// </summary>
        public static bool IsBox(ItemData data)
        {
            ItemChildType type = (ItemChildType)data.baseData.childType;
            return type == ItemChildType.lock_Box || type == ItemChildType.box_goods || type == ItemChildType.box_Res || type == ItemChildType.level_box_goods || type == ItemChildType.lv_Lock_Box;
        }

        public long sid;        //Basedata的key,用于查找Basedata数据，唯一值
        public string uid;      //用于查找物品数据

        private int _count;
        public int count
        {
            get
            {
                return _count;
            }
            set {
                _count = value;
            }
        }
        public int UseUpNum
        {
            get { return m_UseUpNum; }
            set { m_UseUpNum = value; }
        }

        public ItemConfig baseData;

        public string name
        {
            get { return baseData.name; }
        }

        /// <summary>
        /// Only material-bag items or child type 203 can be sold, and only when propValue is
        /// non-null and non-empty.
        /// </summary>
        public bool CanSell
        {
            get
            {
                if (ItemBagType.material == GetBagType || 203 == baseData.childType)
                {
                    if (null != baseData.propValue)
                    {
                        return 0 != baseData.propValue.Length;
                    }
                }
                return false;
            }

        }

        public bool IsNew
        {
            get { return m_bNew; }
            set
            {
                m_bNew = value;
               
            }
        }

        private int m_UseUpNum;
        bool m_bNew = false;

        protected ItemData()
        {

        }

        /// <summary>
        /// NewBasdData is virtual, so when a RoleData or EquipData is built, this call runs the
        /// subclass override before the subclass constructor body has run.
        /// </summary>
        protected ItemData(long sid, string uid = null, int count = 1)
        {
            this.sid = sid;
            this.uid = uid;
            this.count = count;
            baseData = NewBasdData(sid);
           
        }

        /// <summary>
        /// Builds from a network array: element 0 is parsed as the sid and used to load baseData,
        /// and sid is then set from baseData.id; uid is left null.
        /// </summary>
        public ItemData(ErlArray array)
        {
            baseData = NewBasdData(long.Parse(array.Value[0].GetValueString()));
            sid = baseData.id;
            // The `as` cast gives null when element 1 is not an ErlInt, and reading Value then
            // throws NullReferenceException.
            count = (array.Value[1] as ErlInt).Value;
        }

        public virtual FightProperty fightPro()
        {
            return null;
        }

        public T GetBaseData<T>()where T:ItemConfig
        {
            return baseData as T;
        }

        public virtual ItemConfig NewBasdData(long sid)
        {
            return ConfigManager.Instance.GetConfigFromDic<ItemConfig>(sid);
        }

        /// <summary>
        /// The config tables are checked in this order: ItemConfig, then RoleConfig, then
        /// EquipConfig, and the first one holding the sid decides the type. A sid found in none of
        /// them gives null.
        /// </summary>
        public static ItemData GetNewItemData(long sid, string uid = null, int count = 1)
        {
            ItemData itemData = null;
            if (ConfigManager.Instance.Contains<ItemConfig>(sid))
            {
                itemData = new ItemData(sid, uid, count);
            }
            else if (ConfigManager.Instance.Contains<RoleConfig>(sid))
            {
                itemData = new RoleData(sid, uid, count);
            }
            else if (ConfigManager.Instance.Contains<EquipConfig>(sid))
            {
                itemData = new EquipData(sid, uid, count);
            }
            return itemData;
        }

        /// <summary>
        /// Returns null both when no config holds the sid and when the built object is not a T.
        /// </summary>
        public static T GetNewItemData<T>(long sid, string uid = null, int count = 1) where T : ItemData
        {
            return GetNewItemData(sid, uid, count) as T;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same baseData and cached
        /// CompoundConfig references.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return base.ToString() + "[name=" + name + ",sid=" + sid + ",uid=" + uid + ",count=" + count + "]";
        }

        /// <summary>
        /// Each useResult row is read as [queue type, amount]. A null useResult throws here, and
        /// Dictionary.Add throws ArgumentException when two rows name the same queue type.
        /// </summary>
        public Dictionary<MSGQueueType, int> GetQueueSpeedItemUseResult()
        {
            Dictionary<MSGQueueType, int> value = new Dictionary<MSGQueueType, int>();

            for (int i = 0; i < baseData.useResult.Length; i++)
            {
                MSGQueueType type = (MSGQueueType)int.Parse(baseData.useResult[i][0]);
                int num = int.Parse(baseData.useResult[i][1]);
                value.Add(type, num);
            }

            return value;
        }

        /// <summary>
        /// 分解
        /// </summary>
        /// <returns></returns>
        public virtual List<NeedItem> Resolve()
        {
            // Needs at least two entries: entry 0 is the item id and entry 1 the amount, cast to
            // int; any later entries are ignored, and a shorter or null array gives an empty list.
            List<NeedItem> result = new List<NeedItem>();
            if (null != baseData.resolveItem && baseData.resolveItem.Length > 1)
            {
                GameUtils.AddToNeedItemList(result, baseData.resolveItem[0], (int)baseData.resolveItem[1]);
            }
            return result;
        }

        /// <summary>
        /// 使用获得的道具
        /// </summary>
        /// <returns></returns>
        public List<NeedItem> UseItems()
        {
            // Each useResult row gives [item id, count], both parsed from strings; a null or empty
            // useResult gives an empty list, and a non-numeric field throws FormatException.
            List<NeedItem> result = new List<NeedItem>();
            if (null != baseData.useResult && baseData.useResult.Length > 0)
            {
                for (int i = 0; i < baseData.useResult.Length; i++)
                {
                    GameUtils.AddToNeedItemList(result, long.Parse(baseData.useResult[i][0]), int.Parse(baseData.useResult[i][1]));
                }
            }
            return result;
        }

        public ItemBagType GetBagType
        {
            get { return (ItemBagType)baseData.bagType; }
        }



        public bool IsResType
        {
            get
            {
                return GameUtils.IdInEnum<ResType>((int)sid);
            }
        }

        /// <summary>
        /// Order of checks: an onceUse of 0 blocks use, then no requirement allows it, then only
        /// lv_Lock_Box and trumpet check useRequirement[0] against the player level.
        /// </summary>
        public bool CanUse(bool _needNotice = false)
        {
            if (0 == baseData.onceUse)
            {
                return false;
            }
            if (null == baseData.useRequirement || 0 == baseData.useRequirement.Length)
            {
                return true;
            }

            ItemChildType ChildType = (ItemChildType)baseData.childType;
            switch (ChildType)
            {
                case ItemChildType.lv_Lock_Box:
                case ItemChildType.trumpet:
                    // Example: with a requirement of 20 and player level 15, this returns false
                    // and shows the PropUseManager_3 float message for 0.5 when _needNotice is
                    // true; at level 20 or more the item is usable.
                    if (baseData.useRequirement[0] > PlayerModel.Inst.Lv)
                    {
                        if (_needNotice)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("PropUseManager_3", baseData.useRequirement[0]), 0.5f);
                        }
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Equipment, part and material bags each have their own text key; every other bag type
        /// uses ItemTypeName_1.
        /// </summary>
        public virtual string GetTypeName()
        {
            string typeStr = Lang.get("ItemTypeName_1");
            if (GetBagType == ItemBagType.equipment)
            {
                typeStr = Lang.get("ItemTypeName_2");
            }
            else if (GetBagType == ItemBagType.part)
            {
                typeStr = Lang.get("ItemTypeName_3");
            }
            else if (GetBagType == ItemBagType.material)
            {
                typeStr = Lang.get("ItemTypeName_4");
            }
            return typeStr;
        }

        /// <summary>
        /// 通过long数组得到ItemData的List
        /// </summary>
        /// <param name="_config"></param>
        /// <returns></returns>
        public static List<ItemData> GetItemDataByLong(long[] _config)
        {
            List<ItemData> dataList = new List<ItemData>();
            // Each sid is built with count 1 and no uid; an unknown sid puts null into the list,
            // so the result has the same length and order as the input.
            for (int i = 0; i < _config.Length; i++)
            {
                ItemData data = GetNewItemData(_config[i], null, 1);
                dataList.Add(data);
            }

            return dataList;
        }
    }
}
