/*
 * Holds the restraint coefficients for each soldier kind as a config record, and turns a battle
 * role into one of them. GetFactor maps the target's armsType to an item number with GetItem, then
 * GetValue returns the field for that number. Types that are not listed map to item 0, and
 * GetValue turns that into 1. GetItem only yields 0 to 5, so GetFactor never returns Brandreth or
 * Drum.
 */
using System;
using HonorCore.Config;
using UnityEngine;
using GameLib;

namespace BattleSystem
{
    /// <summary>
    /// 兵种克制配置
    /// </summary>
    [Serializable]
    public class ArmyRestrainConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 枪兵
        /// </summary>
        public readonly Double Lancer;
        /// <summary>
        /// 骑兵
        /// </summary>
        public readonly Double Rider;
        /// <summary>
        /// 步兵
        /// </summary>
        public readonly Double Foot;
        /// <summary>
        /// 弓兵
        /// </summary>
        public readonly Double Archer;
        /// <summary>
        /// 器械
        /// </summary>
        public readonly Double Mangonel;
        /// <summary>
        /// 战车
        /// </summary>
        public readonly Double Brandreth;
        /// <summary>
        /// 鼓兵
        /// </summary>
        public readonly Double Drum;

        /// <summary>
        /// 获取兵种克制系数
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public double GetFactor( BattleRole target )
        {
            // Example: a Shooter target gives item 4, so the factor returned is Archer.
            var item = GetItem(target);
            return GetValue(item);
        }

        /// <summary>
        /// Public and static, so other code can read the item number without a config instance; any
        /// armsType not listed falls out of the switch and returns 0.
        /// </summary>
        public static int GetItem( BattleRole caster )
        {
            SoldierType type = caster.Data.armsType;
            switch (type)
            {
                case SoldierType.Defense:
                    return 1;
                case SoldierType.Attack:
                    return 2;
                case SoldierType.Assault:
                    return 3;
                case SoldierType.Shooter:
                    return 4;
                case SoldierType.Magic:
                    return 5;
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Items 6 and 7 exist here, but GetItem never produces them.
        /// </summary>
        double GetValue( int item )
        {
            switch (item)
            {
                case 1:
                    return Lancer;
                case 2:
                    return Rider;
                case 3:
                    return Foot;
                case 4:
                    return Archer;
                case 5:
                    return Mangonel;
                case 6:
                    return Brandreth;
                case 7:
                    return Drum;
                default:
                    break;
            }
            // Any other item, including 0 from GetItem, returns 1 instead of a field value.
            return 1;
        }
    }


}
