using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Represents the delegate function of send Aside.
    /// </summary>
    public class GuideAsideAction : GuideAction
    {
        /// <summary>
        /// Determines whether or not the unit is currently in open.
        /// </summary>.
        private bool m_IsInOpen;

        /// <summary>
        /// Initializes a new instance of the GuideAsideAction class.
        /// </summary>.
        /// <param name="config">The configuration.</param>.
        /// <param name="index">The index.</param>.
        public GuideAsideAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }

        /// <summary> Executes this object.</summary>  
        /// <returns> true if it succeeds, false if it fails.</returns>.
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            SetMask();

            // The window is opened only when none is showing and no open request is pending, so
            // repeated Execute calls open it once.
            if (GuideAsideWindow.Instance == null && !m_IsInOpen)
            {
                m_IsInOpen = true;
                SetWait(true);
                // Runs when the window calls back: it clears the pending flag, advances the step
                // and ends the wait.
                CallBack callBack = new CallBack(() =>
                {
                    IsCanNext = true;
                    m_IsInOpen = false;
                    SetIndex();
                    SetWait(false);
                });
                
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.GuideAsideWindow, ELoadType.Default, AsideType.Normal, this, callBack);
            }

            return true;
        }
                
        /// <summary>
        /// Dispose of this object's resources.
        /// </summary>   
        public override void Dispose()
        {
            base.Dispose();

            // Closing here keeps the narration window from remaining open after the action is
            // disposed.
            if (GuideAsideWindow.Instance != null)
            {
                GuideAsideWindow.Instance.Close();
            }
        }
    }
}
