/*
 * Holds a guide step for m_WaitTime, parsed from Param[0][0], by starting a TimerManager timer on
 * the first Execute that passes Condition. m_IsInWait stops later calls from adding timers until
 * the callback runs; it sets IsCanNext, calls SetIndex and calls SetWait(false).
 */
using System;
using HonorCore.Time;

namespace GameLib
{
    public class GuideWaitTimeAction : GuideAction
    {
        public bool IsCanWait
        {
            get { return m_Steps == null || Index == m_Steps.Index; }
        }

        private float m_WaitTime = 0;
        public GuideWaitTimeAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_WaitTime = StringUtils.Str2Float(config.Param[0][0]);       
        }

        private bool m_IsInWait = false;
        public override bool Execute()
        {
            if (!Condition()) { return false; }
            SetMask();
            if (!m_IsInWait)
            {
                SetWait(true);
                m_IsInWait = true;
                TimerManager.AddTimer(m_WaitTime, () =>
                {
                    IsCanNext = true;
                    m_IsInWait = false;
                    SetIndex();
                    SetWait(false);
                }, true, false);
            }
            return true;
        }
    }

}
