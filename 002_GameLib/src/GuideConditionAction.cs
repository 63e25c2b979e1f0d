/*
 * Condition step that checks one game-state rule, chosen by the first config parameter, and
 * records the result in IsCanNext. The rule's arguments come from later Param rows. Some checks
 * cache a BattleController or a UI transform across calls, so the game usually satisfies a
 * condition through repeated polling rather than in a single call.
 */
using HonorCore.Config;
using HonorFore.GUI.AorUI;
using System;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 条件指引 
    /// </summary>
    public class GuideConditionAction : GuideAction
    {
        private GuideConditionType m_Type;
        BattleController m_Battle;
        AorUIManager m_AorUI;
        RectTransform m_TargetTran;

        public GuideConditionAction(GuideActionConfig config, int index = 0)
            : base(config, index)
        {
            // Param[0][0] must name a GuideConditionType, or Enum.Parse throws in the constructor.
            m_Type = (GuideConditionType)Enum.Parse(typeof(GuideConditionType), config.Param[0][0]);
            m_AorUI = Main.Inst.GetManager<AorUIManager>();
        }

        public override bool Execute()
        {
            // Shows the mask before evaluating and bypasses the base Execute gate. The returned
            // value is mostly true, so callers read IsCanNext for the outcome.
            SetMask();
            return Condition();
        }

        /// <summary>
        /// 检查条件是否达成
        /// </summary>
        /// <returns></returns>
        public override bool Condition()
        {
            // Nested conditions are checked first, and a false result leaves this step's flag
            // unchanged.
            if (!base.Condition())
            {
                return false;
            }

            switch (m_Type)
            {
                case GuideConditionType.CheckRole:// 是否已获得某个英雄
                    // Param[1][0] is a role sid; the flag is true only while the bag holds that
                    // role.
                    RoleData roleData = BagManager.Inst.GetRoleBySID(StringUtils.Str2Long(Config.Param[1][0]));
                    if (roleData != null)
                    {
                        IsCanNext = true;
                    }
                    else
                    {
                        IsCanNext = false;
                    }
                    break;
                case GuideConditionType.CheckRoleTheBattle:
                    if(LevelFormationView.Instance==null)
                    {
                        // This is the only case that returns false for its own check; it does so
                        // when no formation view exists.
                        return false;
                    }
                    IsCanNext= LevelFormationView.Instance.CheckRoleIsBattle(StringUtils.Str2Long(Config.Param[1][0]));
                    break;
                case GuideConditionType.CheckStory:// 剧情节点    PlotType     ------完成节点
                    if (StoryNodeManager.Instance != null)
                    {
                        PlotType plotType = (PlotType)Enum.Parse(typeof(PlotType), Config.Param[1][0]);
                        // Param[1][0] names a PlotType and Param[2][0] is the node id. If there is
                        // no StoryNodeManager, the flag keeps its previous value.
                        IsCanNext = StoryNodeManager.Instance.StoryIsCompelete(plotType, StringUtils.Str2Long(Config.Param[2][0]));
                    }
                    break;
                case GuideConditionType.CheckLongSkill://是否能进行长技能施放
                    if (m_Battle == null)
                    {
                        // The first call only caches the battle page's controller, and the skill
                        // is checked from the next call on. A missing skill view leaves the flag
                        // unchanged.
                        if(ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage)!=null)
                        {
                            m_Battle = ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>();
                        }
                    }
                    else
                    {
                        if(m_Battle.GetSKillView(StringUtils.Str2Long(Config.Param[1][0]))!=null)
                        {
                            IsCanNext = m_Battle.GetSKillView(StringUtils.Str2Long(Config.Param[1][0])).IsCanCast;
                        }
                    }
                    break;
                case GuideConditionType.CheckBattleEnd://战斗是否结束
                    if (m_Battle == null)
                    {
                        if (ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage ) != null)
                        {
                            m_Battle = ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>();
                        }
                    }
                    else
                    {
                        // As with the skill check, the battle end is read only once a controller
                        // has been cached on an earlier call.
                        IsCanNext = m_Battle.m_BattleManager.IsEnd;
                    }
                    break;
                case GuideConditionType.CheckRoot:// 按钮节点   路径    ------出现
                    if (m_TargetTran == null)
                    {
                        // Param[1][0] is a path under the AorUI manager's transform, looked up
                        // only while nothing is cached.
                        m_TargetTran = (RectTransform)m_AorUI.transform.Find(Config.Param[1][0]);
                    }

                    if (m_TargetTran != null && m_TargetTran.gameObject.activeInHierarchy)
                    {
                        // The cache is cleared so a later check looks the path up again. Nested
                        // conditions are reset, then the flag is set true, which reports progress
                        // once.
                        m_TargetTran = null;
                        ResetTag();
                        IsCanNext = true;
                    }
                    break;
            }
            // Unknown condition types fall through without changing the flag.
            return true;
        }
    }
}
