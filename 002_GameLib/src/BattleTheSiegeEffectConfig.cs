/*
 * Config for siege-battle scene effects: creation interval and count ranges, flight speed
 * multipliers, two health trigger percentages and a list of launch point ids. pointArray resolves
 * those ids into BattleTheSiegePointConfig rows through ConfigManager. The two query methods then
 * test or filter those rows by pointType.
 */
using System.Collections.Generic;
using HonorCore.Config;
using BattleSystem;
namespace GameLib
{
    /// <summary>
    /// 攻城战场景特效
    /// </summary>
    public class BattleTheSiegeEffectConfig : Config
    {
        /// <summary>
        /// 最短创建时间间隔
        /// </summary>
        public readonly float minCreateTime;
        /// <summary>
        /// 最长创建时间间隔
        /// </summary>
        public readonly float maxCreateTime;
        /// <summary>
        /// 最短创建数量
        /// </summary>
        public readonly int minCreateCount;
        /// <summary>
        ///  最长创建数量
        /// </summary>
        public readonly int maxCreateCount;
        /// <summary>
        /// 发射坐标
        /// </summary>
        public readonly long[] mPointArray;
        /// <summary>
        /// 特效飞行倍数
        /// </summary>
        public readonly float[][] percentageSpeedUp;
        /// <summary>
        /// 攻城血量减速开始百分比
        /// </summary>
        public readonly int triggerPercentage;
        /// <summary>
        /// 停止发射侠客道具技能 百分比
        /// </summary>
        public readonly int stopTriggerPercentage;
 
        /// <summary>
        /// 特效初始位置
        /// </summary>
        public BattleTheSiegePointConfig[] pointArray
        {
            // Builds a new array and repeats one lookup per id on every read, keeping the order
            // and length of mPointArray. GetEffectTypeAlwayIsJuma reads this property in both its
            // loop condition and its body, so each iteration rebuilds the whole array.
            get
            {
                BattleTheSiegePointConfig[] tempArray = new BattleTheSiegePointConfig[mPointArray.Length];
                for ( int i = 0; i < mPointArray.Length; i++ )
                {
                    tempArray[i] = ConfigManager.Instance.GetConfigFromDic<BattleTheSiegePointConfig>( mPointArray[i] );
                }
                return tempArray;
            }
        }

        /// <summary>
        /// 获取发射器是否为懒武器
        /// </summary>
        /// <returns></returns>
        public bool GetEffectTypeAlwayIsJuma()
        {
            // Starts as true, so an empty mPointArray returns true. Any point whose pointType is
            // not Juma sets it to false, and the loop always runs to the end.
            bool mBool = true;
            for (int i = 0; i < pointArray.Length; i++)
            {
                BattleTheSiegePointConfig mConfig = pointArray[i];
                if (mConfig.pointType != EBattleRoleType.Juma)
                {
                    mBool = false;
                }
            }
            return mBool;
        }

        /// <summary>
        /// 根据发射器的发射模式获取对应的位置。
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public List<BattleTheSiegePointConfig> GetPointByEBattleRoleType( EBattleRoleType _type )
        {
            // Returns a new list in mPointArray order, or an empty list if no point matches. An id
            // listed twice adds its row twice.
            List<BattleTheSiegePointConfig> mList = new List<BattleTheSiegePointConfig>();
            foreach( var item in pointArray )
            {
                if ( item.pointType == _type )
                {
                    mList.Add( item );
                }
            }
            return mList;
        }
    }
}
