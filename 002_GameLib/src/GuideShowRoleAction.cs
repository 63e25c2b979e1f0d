/*
 * Opens the hero summon window as a guide step, for the role whose id is in Param[0][0]. The first
 * Execute that passes Condition starts one async open and calls SetWait(true). m_IsInOpen blocks
 * further opens until the window's callback runs; the callback sets IsCanNext, calls SetIndex and
 * calls SetWait(false).
 */
using HonorCore.Config;
using HonorCore.Misc;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class GuideShowRoleAction : GuideAction
    {
        private RoleConfig m_RoleConfig;
        private HeroSummonWindowController m_ShowWindow;
        public GuideShowRoleAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_RoleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(StringUtils.Str2Long(Config.Param[0][0]));
        }

        /// <summary>
        /// True while the async open is pending.
        /// </summary>
        private bool m_IsInOpen = false;
        public override bool Execute()
        {
            if (!Condition()) return false;
            SetMask();
            if (m_ShowWindow == null)
            {
                if(!m_IsInOpen)
                {
                    m_IsInOpen = true;
                    SetWait(true);
                    CallBack func = () =>
                    {
                        IsCanNext = true;
                        m_IsInOpen = false;
                        SetIndex();
                        SetWait(false);
                    };
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroSummonWindow, ELoadType.Async, m_RoleConfig, func);
                }
            }
            return true;
        }
    }
}
