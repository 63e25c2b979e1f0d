/*
 * Pauses or resumes the battle as a guide step, pausing when Param[0][0] is "1". The first Execute
 * that passes Condition only finds and caches the BattleController on the battle page window. A
 * later call sets Pause on its battle manager and sets IsCanNext, so the step needs at least two
 * calls.
 */
using GameLib;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.events;
using UnityEngine;

namespace GameLib
{
    public class GudiePlayOrPauseBattle : GuideAction
    {
        private BattleController m_Battle;
        private bool m_IsPause;
        public GudiePlayOrPauseBattle(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_IsPause = Config.Param[0][0] == "1";
        }

        public override bool Execute()
        {
            if (!Condition()) { return false; }
            SetMask();
            if (m_Battle == null)
            {
                m_Battle = ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>();
            }
            else
            {
                // The battle manager may still be null; the call then returns true without setting
                // IsCanNext, and a later call tries again.
                if (m_Battle.m_BattleManager != null)
                {
                    m_Battle.m_BattleManager.Pause = m_IsPause;
                    IsCanNext = true;
                }
            }
            return true;
        }
    }
}
