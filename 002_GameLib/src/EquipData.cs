/*
 * Models one equipment item on top of ItemData: it loads its EquipConfig by id, keeps the
 * strengthening level and worn state, and answers upgrade questions. CanStrengthMax caps the level
 * using the config and, where set, the player's level. CanStrength, OneKeyStrengthNum and
 * GetStrengthCost walk the per-level Money array of EquipStrengthConfig upward from the current
 * level, checking the running silver total against what the player holds. Resolve walks the same
 * array from level 0 to sum the silver already spent, then adds the config's fixed resolve item.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Config;
using UnityEngine;
namespace GameLib
{
    public class EquipData : ItemData
    {
        /// <summary>
        /// Current strengthening level; it indexes EquipStrengthConfig.Money, where Money[i] is the
        /// silver charged for the step taken at level i in the loops below.
        /// </summary>
        private int _intersify;
        //1 为穿 0 为没穿
        public int state;
        //装备的属性附属增益
        public List<string> TreasureOriginAttrOffset = new List<string>();

        public int quality
        {
            get
            {
                return baseData.quality;
            }
        }

        public EquipConfig baseConfig
        {
            get
            {
                return GetBaseData<EquipConfig>();
            }
        }
        private int starLv;
        public int StarLv
        {
            get
            {
                // Zero means not loaded yet: the value comes from the config on first read, so
                // assigning 0 makes the next read load it again.
                if (starLv == 0)
                {
                    starLv = GetBaseData<EquipConfig>().starLv;
                }
                return starLv;
            }
            set
            {
                starLv = value;
            }
        }

        public int intersify
        {
            get
            {
                return _intersify;
            }
            set
            {
                _intersify = value;
            }
        }

        public int CanStrengthMax
        {
            get
            {
                float value = GetBaseData<EquipConfig>().StrengthenMax;
                // A nonzero per-level cap limits the maximum to that value times the player's
                // level; e.g. StrengthenMax 50, StrengthenMaxForPlayer 2 and player level 20 give
                // min(50, 40) = 40. The float result is truncated to int on return.
                if (GetBaseData<EquipConfig>().StrengthenMaxForPlayer != 0)
                {
                    value = Mathf.Min(value, GetBaseData<EquipConfig>().StrengthenMaxForPlayer * PlayerModel.Inst.Lv);
                }

                return (int)value;
            }
        }

        protected EquipData() { }

        public EquipData(long sid, string uid = null, int count = 1): base(sid, uid, count)
        {            
        }

        public EquipData(int _sid, int _streng)
        {
            // Sets only sid and the strength level; no config is loaded by this constructor.
            sid = _sid;
            _intersify = _streng;
        }


        public EquipData(long sid, string uid, int streng, int count = 1)
        {
            this.count = 1;
            // sid is then taken from the loaded config's id rather than from the argument.
            baseData = NewBasdData(sid);
            this.sid = baseData.id;
            this.uid = uid;
            _intersify = streng;
        }


        public EquipData(ErlArray array)
        {
            count = 1;
            // Expects [config id, uid, strength level], each read as a string and parsed; a
            // non-numeric id or level makes Parse throw.
            baseData = NewBasdData(long.Parse(array.Value[0].GetValueString()));
            this.sid = baseData.id;
            this.uid = array.Value[1].GetValueString();
            _intersify = int.Parse(array.Value[2].GetValueString());
        }

        public override ItemConfig NewBasdData(long sid)
        {
            return ConfigManager.Instance.GetConfigFromDic<EquipConfig>(sid);
        }

        /// <summary>
        /// 装备能否强化升级
        /// 逻辑
        /// </summary>
        /// <returns></returns> 
        public bool CanStrength()
        {
            // Returns false when the level is at its cap, or when the silver for the single next
            // step, Money[_intersify], is more than the player holds.
            bool flag = true;
            //等级到达该等级最大值时
            if (_intersify >= CanStrengthMax)
            {
                flag = false;
                return flag;
            }
            //获取强化表中相应数据的银币
            EquipStrengthConfig strengthConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
            int money = strengthConfig.Money[_intersify];
            //是否有充盈的银币
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, money, false))
            {
                flag = false;
                return flag;
            }
            return flag;
        }

        public bool IsReachMaxLevel()
        {
            if (_intersify >= CanStrengthMax)
            {
                return true;
            }
            return false;
        }

        public List<NeedItem> GetStrengthCost(int intersify, int number = 1)
        {
            List<NeedItem> needItemList = new List<NeedItem>();
            //获取强化表中相应数据的银币
            EquipStrengthConfig strengthConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
            int result = 0;
            // Adds step costs from the current level for at most number steps, stopping at the
            // cap; the loop breaks right after the first running total the player can't pay, so
            // that total is what is returned. E.g. level 3, number 2, Money[3] = 10, Money[4] = 20
            // with 25 silver: 10 passes, 30 fails, cost 30.
            for (int i = _intersify; i < CanStrengthMax && i < _intersify + number; i++)
            {
                result += strengthConfig.Money[i];
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, result, false))
                {
                    break;
                }
            }
            GameUtils.AddToNeedItemList(needItemList, ResType.Res_Money.GetHashCode(), result);

            return needItemList;
        }

        //一键强化装备

        public int OneKeyStrengthNum()
        {
            int StrengthNumber = 0; //一键使用次数
            //获取强化表中相应数据的银币
            EquipStrengthConfig strengthConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
            int result = 0;
            // Counts how many consecutive steps from the current level the player can pay for in
            // total; e.g. Money 10, 20, 40 with 35 silver gives 2, since 10 and 30 pass and 70
            // fails.
            for (int i = _intersify; i < CanStrengthMax; i++)
            {
                result += strengthConfig.Money[i];
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, result, false))
                {
                    break;
                }
                StrengthNumber += 1;
            }
            return StrengthNumber;
        }


        public override List<NeedItem> Resolve()
        {
            List<NeedItem> needItemList = new List<NeedItem>();
            EquipStrengthConfig strengthConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
            int result = 0;
            // Sums the silver of every step below the current level, skipping indexes past the
            // Money array; e.g. level 3 with Money 10, 20, 30 gives 60.
            for (int i = 0; i < _intersify; i++)
            {
                if (strengthConfig.Money.Length > i)
                {
                    result += strengthConfig.Money[i];
                }
            }
            // The silver entry is added only when nonzero, so level 0 adds none; the config's
            // resolve item, id at index 0 and count at index 1, is added in every case.
            if (result != 0)
            {
                GameUtils.AddToNeedItemList(needItemList, ResType.Res_Money.GetHashCode(), result);
            }

            //额外物品 图纸类
            GameUtils.AddToNeedItemList(needItemList, baseConfig.resolveItem[0], (int)baseConfig.resolveItem[1]);

            return needItemList;
        }

        public override string GetTypeName()
        {
            string strs = Lang.get("ItemTypeName_1");
            // Items in the equipment bag show their equipment part name; items in any other bag
            // keep the generic item type text.
            if (GetBagType == ItemBagType.equipment)
            {
                strs = GameUtils.GetEquipTypeName((EquipPart)GetBaseData<EquipConfig>().equipPart);
            }
            return strs;
        }
    }
}
