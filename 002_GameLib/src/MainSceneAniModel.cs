/*
 * Singleton model for the main-scene NPC display data. It holds timed animation entries, the
 * gather-square patrol config, wall guard configs and two lists of soldier type ids read from
 * global settings. The constructor loads the patrol and guard configs, splits the patrol entries
 * by typeId and parses the soldier id strings. CalculateShowSolderNum turns a formation's soldier
 * fill into 1 to 5 figures for display. Dispose clears data and drops the instance, so the next
 * Inst access rebuilds everything from config.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Time;
using HonorFore.Scene;
using HonorFore.App;
using HonorCore.Misc;

namespace GameLib
{
	///又名tick机显示数据,主要用来显示主场景的小人移动
    public class AniQueueItem
    {
        /// <summary>
        /// The patrol config id, which is also this entry's key in itemDic.
        /// </summary>
        public long SID;
        /// <summary>
        /// 开始时间
        /// </summary>
        public int StartTime;
        /// <summary>
        /// 事件持续时间
        /// </summary>
        public int NeedTime;
        public AniQueueItem(long _SID, int _StartTime, int _NeedTime)
        {
            this.SID = _SID;
            this.StartTime = _StartTime;
            this.NeedTime = _NeedTime;
        }
    }

    /// <summary>
    /// 又名tick机显示数据
    /// </summary>
    public class MainSceneAniModel : ModelBase
    {
        static private MainSceneAniModel instance;
        static public MainSceneAniModel Inst
        {
            get
            {
                // Created on first access. Dispose nulls the field, so a later access builds a
                // fresh instance.
                return instance ?? (instance = new MainSceneAniModel());
            }
        }
        public Dictionary<long, AniQueueItem> itemDic = new Dictionary<long, AniQueueItem>();  //主城大厅buff区域小人

        /// <summary>
        /// 创建npc动画巡逻时间
        /// </summary>
        public List<NpcPatrolConfig> configAniList;
        /// <summary>
        /// 校场NPC动画时间类型NPc动画时间
        /// </summary>
        public NpcPatrolConfig gatherConfig;
        /// <summary>
        /// 城墙护卫点
        /// </summary>
        public List<NpcGuardConfig> configGuardList;
        /// <summary>
        /// 用这个字段控制传进来的兵id是否显示
        /// </summary>
        public int[] solderType;
        /// <summary>
        /// 用这个字段控制随机添加的兵的id是否显示，
        /// 现在的需求是只显示大师像兵
        /// </summary>
        public int[] solderRandomType;
        private MainSceneAniModel()
        {
            configAniList = new List<NpcPatrolConfig>();
            ConfigManager.Instance.GetConfigDic<NpcPatrolConfig>(configAniList);
            configGuardList = new List<NpcGuardConfig>();
            ConfigManager.Instance.GetConfigDic<NpcGuardConfig>(configGuardList);


            for (int i = 0; i < configAniList.Count; i++)
            {
                switch (configAniList[i].typeId)
                {
                    // typeId 1 entries get a queue item that starts now and uses the config's
                    // duration. For typeId 2 the last such entry is kept as gatherConfig, and
                    // other types are ignored. Dictionary.Add throws if an id repeats.
                    case 1: // 动作类型

                        AniQueueItem newItem = new AniQueueItem(configAniList[i].id, TimeKit.GetSecondTime(), configAniList[i].needTime);
                        itemDic.Add(newItem.SID, newItem);
                        break;
                    case 2: // 集合广场
                        gatherConfig = configAniList[i];
                        break;
                    default:
                        break;
                }
            }
			// Both settings are split on '+' and each part goes through StringUtils.ToInt.
			// Example: a value of "3+7" becomes [3, 7].
			string[] randomTypes = GameUtils.GetGlobalDef(GlobalDef.SolderRandomType).Split('+');
			string[] drillGround = GameUtils.GetGlobalDef(GlobalDef.SolderDrillGroundType).Split ('+');
			solderRandomType = new int[randomTypes.Length];
			for(int i = 0;i < randomTypes.Length;++ i)
			{
				solderRandomType[i] = StringUtils.ToInt(randomTypes[i]);
			}
			solderType = new int[drillGround.Length];
			for (int i = 0;i < drillGround.Length;++ i)
			{
				solderType[i] = StringUtils.ToInt(drillGround[i]);
			}
        }

        /// <summary>
        /// 计算校场阵型总兵力
        /// </summary>
        /// <param name="index">阵型编号</param>
        /// <returns>返回该阵型下的兵数(当兵数大于0时，最低要显示一个新兵</returns>
        public float CalculateShowSolderNum(int index)
        {
            // Formation keys start at 1, so index 0 reads formation 1. A missing formation, one
            // that is not idle, or zero soldiers or capacity all give 0.
            if (FormationManager.Instance.FormationDic.ContainsKey(index + 1))
            {
                FormationData formationData = FormationManager.Instance.FormationDic[index + 1];
                //非空闲状态返回0
                if (formationData.CurrentState != FormationState.Idle)
                    return 0;
                int soilderNum = formationData.GetSoldierInFormation(false);
                int soilderMaxNum = formationData.GetMaxSoilderCount();
                if (soilderNum == 0 || soilderMaxNum == 0)
                    return 0;
                // The division is integer division before conversion to float, so the fraction is
                // truncated. Example: 7 of 20 gives 35/20 = 1, 3 of 20 gives 0 which the clamp
                // raises to 1, and a full formation gives 5.
                float result = soilderNum * 5 / soilderMaxNum;
                result = Mathf.Clamp(result, 1, 5);
                return result;
            }
            return 0;
        }
        public override void Dispose()
        {
            base.Dispose();
            itemDic.Clear();
            configAniList.Clear();
            gatherConfig = null;
            instance = null;
        }
    }
}
