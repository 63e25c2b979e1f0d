/*
 * Opens the role-selection window as one guide step and holds the guide waiting until the window's
 * open callback frees it.
 */
using HonorFore.Asset;
namespace GameLib
{
    public class GuideCreateRoleAction : GuideAction
    {
        public GuideCreateRoleAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }

        public override bool Execute()
        {
            if (!Condition()) {return false;}
            SetMask();
            SetWait(true);
            // The callback ignores the window argument; it marks the step done, advances the index
            // and releases the wait set just above.
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.RoleSelectPage, (window)=> {
                IsCanNext = true;
                SetIndex();
                SetWait(false);
            }, ELoadType.Default);
            return true;
        }

        private bool IsCanExecute
        {
            get 
            {
                return m_Steps == null || Index == m_Steps.Index;
            }
        }
    }
}
