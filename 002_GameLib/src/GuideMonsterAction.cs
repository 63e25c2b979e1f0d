/*
 * Moves the map to the dummy monster point kept in MapModel. The map's callback then dispatches
 * the monster-guide event and finishes the step. Execute returns false when the condition fails
 * and true in every other case.
 */
namespace GameLib
{
    using UnityEngine;
    using HonorFore.App;
    public class GuideMonsterAction : GuideAction
    {
        public GuideMonsterAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            // Without a map controller or view, Execute returns true but never sets IsCanNext, so
            // this path does not advance the step.
            if (MapViewController.Instance == null || MapViewController.Instance.mapView == null)
            {
                return true;
            }
            SetMask();
            SetWait(true);
            // The map goes to the guide's monster; the step then announces it and ends.
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MapLocateTo, (int)MapModel.Instance.DummyMonsterPoint.x, (int)MapModel.Instance.DummyMonsterPoint.y,
                MapJumpType.None, new HonorCore.Misc.CallBack(delegate { OnMapToCall(); OnCompelete(); }));
            return true;
        }
        private void OnMapToCall()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.MonsterGuide);
        }
        /// <summary>
        /// Sets IsCanNext and the index before it clears the wait set in Execute.
        /// </summary>
        private void OnCompelete()
        {
            IsCanNext = true;
            SetIndex();
            SetWait(false);
        }
    }
}
