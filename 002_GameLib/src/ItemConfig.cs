using System;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Base class for RoleConfig, so its fields are inherited by the hero table too.
    /// </summary>
    public class ItemConfig : HonorCore.Config.Config
    {
        public readonly long roleId;
        /// <summary>
        /// 名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string name;

        /// <summary>
        /// 说明
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly String desc;

        /// <summary>
        /// ICON
        /// </summary>        
        public readonly String icon;

        /// <summary>
        /// // 品质  1蓝 2绿 3紫 4橙 5红 6金 7青 8彩紫 9彩黄 10粉
        /// </summary>
        public readonly int quality;

        /// <summary>
        /// 背包类型 (用CommonDefine.BagType)
        /// </summary>
        public readonly int bagType;

        /// <summary>
        /// 物品类型子分类
        /// </summary>
        public readonly int childType;

        /// <summary>
        /// 属性值, 格式<属性类型,数值>||[f_per]  //无参数代表目标属性
        /// </summary>
        public readonly string[][] propValue;

        /// <summary>
        /// cost 可堆叠最大数量
        /// </summary>
        public readonly int canPileNum;

        /// <summary>
        /// 使用物品获得物品，元素格式：id_num
        /// </summary>
        [Obsolete("使用roleId代替")]
        public readonly long[] compositeIds;

        /// <summary>
        /// 属性值, 格式<处理脚本名字,参数1,参数2,...,参数N>
        /// </summary>
        public readonly string[][] useResult;

        /// <summary>
        /// 排序值
        /// </summary>
        public readonly int sort;

        /// <summary>
        /// cost 作用buffid
        /// </summary>
        public readonly long buffId;

        /// <summary>
        /// 1 地图枢密掉落 2 副本枢密掉落 3活动副本
        /// </summary>
        public readonly int[] dropTypes;

        /// <summary>
        /// 枢密等级
        /// </summary>
        public readonly long[] dropLevels;

        /// <summary>
        /// 消耗品是否一次性被使用
        /// </summary>
        public readonly int onceUse;
        /// <summary>
        /// 消耗品能被使用的频率
        /// </summary>
        public readonly int usualUseCount;
        /// <summary>
        /// 分解后会掉落的物品
        /// </summary>
        public readonly long[] resolveItem;

        /// <summary>
        /// 使用条件
        /// </summary>
        public readonly long[] useRequirement;   

        /// <summary>
        /// 是否能回收出售 0:不能出售 1：可以回收出售
        /// </summary>
        public readonly int canDeal;

        /// <summary>
        /// 是否具有蒙版图 0没有 1有
        /// </summary>
        public readonly int HasAlpha;

        /// <summary>
        /// 能否堆叠
        /// </summary>
        public bool canDuiDie
        {
            get
            {
                // Only a stack limit above 1 counts as stackable. A limit of 0 or 1 does not.
                return canPileNum > 1;
            }
        }

        public string alphaIcon
        {
            get
            {
                // Derived name with the "_NoBack" suffix. Whether the asset exists depends on
                // HasAlpha.
                return icon + "_NoBack";
            }
        }

        public bool CanDeal
        {
            get
            {
                // Only the value 1 allows selling. Any other value reads as false.
                return canDeal.Equals(1);
            }
        }
    }
}
