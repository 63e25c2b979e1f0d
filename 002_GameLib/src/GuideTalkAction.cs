namespace GameLib
{
    using UnityEngine;
    using HonorFore.GUI.AorUI.layout;
    using HonorCore.Misc;

    public class GuideTalkAction : GuideAction
    {
        private TriggerGuideTalkWindow m_TalkWindow;
        private bool m_IsInOpen;

        public GuideTalkAction(GuideActionConfig config, int index = 0)
            : base(config, index)
        {

        }

        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            SetMask();

            // m_IsInOpen covers the gap before the load callback sets m_TalkWindow, so repeated
            // Execute calls never open a second window.
            if (m_TalkWindow == null && !m_IsInOpen)
            {
                m_IsInOpen = true;

                SetWait(true);

                // Passed to the window; sets IsCanNext and clears the wait so the step can
                // advance.
                CallBack callBack = delegate()
                {
                    IsCanNext = true;
                    SetWait(false);
                };

                ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.TriggerGuideTalkWindow, delegate(AorWindowBase window)
                {
                    m_TalkWindow = window as TriggerGuideTalkWindow;
                    m_IsInOpen = false;
                }, ELoadType.Default, this, callBack);
            }
            
            // Stays true while loading, while open, or once finished.
            return m_TalkWindow != null || m_IsInOpen || IsCanNext;
        }

        public override void Dispose()
        {
            base.Dispose();

            if (m_TalkWindow != null)
            {
                m_TalkWindow.Close(null);
            }
        }
    }
}
