/*
 * Runs one configured guide as an ordered list of actions built from the config's Steps, plus
 * gating condition actions taken from ConditionId. Condition decides whether the guide may start;
 * Execute is polled repeatedly and returns true only once the index has moved past the last
 * action. Novice guides use ForceExecute, which moves strictly forward; other guides use
 * TriggerExecute, which also looks one action ahead and can step back to an earlier action. While
 * SetIsWait(true) is in effect, neither path advances.
 */
using HonorCore.Config;
using System.Collections.Generic;
using UnityEngine;
namespace GameLib
{
  public class GuideStepsConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// Read by position in Condition: player level, sociaty level, LordMansion level, a passed
        /// level id and a finished task id, where 0 skips that check.
        /// </summary>
        public readonly int[] AllLvCondition;
        public readonly long[] ConditionId;
        public readonly long[] Steps;
        public readonly bool IsBreak;
        public readonly long NextId;
        public readonly string desc;
    }
    /// <summary>
    /// 引导步骤
    /// </summary>
    public class GuideSteps
    {
        private GuideStepsConfig m_Config;
        public GuideStepsConfig Config { get { return m_Config; } }

        public long NextId { get { return m_Config.NextId; } }

        public bool IsNovice = false;
        public List<GuideAction> ActionList;

        int m_Index;
        public int Index { get { return m_Index; } private set { m_Index = value; } }

        bool m_IsWait = false;

        public List<GuideConditionAction> ConditionList;

        public GuideSteps(GuideStepsConfig config)
        {
            m_Config = config;
            ActionList = new List<GuideAction>();
            for (int i = 0; i < config.Steps.Length; i++)
            {
                // Each action receives its step id, its position in the list and this owner.
                ActionList.Add(GuideAction.Creat(config.Steps[i], i, this));
            }
            if (m_Config.ConditionId != null && m_Config.ConditionId.Length > 0)
            {
                ConditionList = new List<GuideConditionAction>();
                for (int i = 0; i < m_Config.ConditionId.Length; i++)
                {
                    var conditionConfig = ConfigManager.Instance.GetConfigFromDic<GuideActionConfig>(m_Config.ConditionId[i]);
                    // Ids with no config, or whose config action is not "condition", are skipped.
                    if (conditionConfig == null || conditionConfig.Action != "condition")
                    {
                        continue;
                    }
                    ConditionList.Add(GuideAction.Creat(m_Config.ConditionId[i]) as GuideConditionAction);
                }
            }
        }

        public bool Condition()
        {
            // Each condition is executed and then asked IsCanNext; the first one that refuses
            // makes the guide fail, and an empty list passes.
            if (ConditionList != null && ConditionList.Count > 0)
            {
                for (int i = 0; i < ConditionList.Count; i++)
                {
                    ConditionList[i].Execute();
                    if (!ConditionList[i].IsCanNext)
                    {
                        return false;
                    }
                }
            }
            // A non-empty array is read at indices 0 to 4, so it needs at least five entries.
            if (m_Config.AllLvCondition != null && m_Config.AllLvCondition.Length > 0)
            {
                if (m_Config.AllLvCondition[0] != 0)
                {
                    if (PlayerModel.Inst.Lv < m_Config.AllLvCondition[0]) return false;
                }
                if (m_Config.AllLvCondition[1] != 0)
                {
                    // Fails when the player has no sociaty, or when its level is below the
                    // required one.
                    if (!SociatySystemModel.Inst.HasSociaty() || (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Level < m_Config.AllLvCondition[1])) return false;
                }
                if (m_Config.AllLvCondition[2] != 0)
                {
                    if (BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion) < m_Config.AllLvCondition[2]) return false;
                }
                if (m_Config.AllLvCondition[3] != 0)
                {
                    // The check is skipped entirely while LevelModel.Instance is null.
                    if (LevelModel.Instance != null && !LevelModel.Instance.OnHasPassed(m_Config.AllLvCondition[3])) return false;
                }
                if (m_Config.AllLvCondition[4] != 0)
                {
                    if (!TaskSystemModel.Inst.IsTaskFinishByTaskId(m_Config.AllLvCondition[4])) return false;
                }
            }
            return true;
        }

        public bool Execute()
        {
            if (IsNovice)
            {
                return ForceExecute();
            }
            else
            {
                return TriggerExecute();
            }
        }

        bool ForceExecute()
        {
            if (m_IsWait) return false;
            // Reaching the end returns true without running another action.
            if (m_Index >= ActionList.Count)
            {
                return true;
            }
            // After the current action executes and allows moving on, all earlier actions are
            // reset and the index moves past it: success at index 2 resets 0 and 1 and sets the
            // index to 3.
            if (ActionList[Index].Execute())
            {
                if (!ActionList[Index].IsCanNext) return false;
                for (int i = 0; i < Index; i++)
                {
                    ActionList[i].ResetTag();
                }
                Index = ActionList[Index].Index + 1;
            }
            return false;
        }

        bool TriggerExecute()
        {
            // The end check comes before the wait check, so a finished guide still reports
            // completion while waiting.
            if (m_Index >= ActionList.Count)
            {
                return true;
            }
            if (m_IsWait) return false;
            if (ActionList[Index].Execute())
            {
                for (int i = 0; i < Index; i++)
                {
                    ActionList[i].ResetTag();
                }
                if (!ActionList[Index].IsCanNext) return false;
                // The index only moves once the following action also executes successfully; the
                // last action moves the index straight past the end.
                if (m_Index + 1 < ActionList.Count)
                {
                    if (ActionList[Index + 1].Execute())
                    {
                        Index = ActionList[Index].Index + 1;
                    }
                }
                else
                {
                    Index = ActionList[Index].Index + 1;
                }
            }
            else
            {
                // On failure the search walks back from the current index, skipping talk actions
                // and the action at index 0, and resumes at the first one that executes: at index
                // 3, with 2 a talk action and 1 succeeding, the index becomes 1.
                for (int i = Index; i >= 0; i--)
                {
                    if (ActionList[i].GuideType != GudieTypeEnum.talk && ActionList[i].Index != 0)
                    {
                        if (ActionList[i].Execute())
                        {
                            Index = i;
                            break;
                        }
                    }
                }
            }
            return false;
        }

        public void SetIsWait(bool type)
        {
            m_IsWait = type;
        }

        /// <summary>
        /// Writes the index with no bounds check; a value at or beyond the action count makes the
        /// next Execute report completion.
        /// </summary>
        public void SetIndex(int index)
        {
            m_Index = index;
        }

        public void Dispose()
        {
            if (ActionList != null)
            {
                for (int i = 0; i < ActionList.Count; i++)
                {
                    ActionList[i].Dispose();
                }
            }
        }
    }
}
