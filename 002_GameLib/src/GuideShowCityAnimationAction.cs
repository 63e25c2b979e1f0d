/*
 * Plays the main game controller's city animation as a guide step. The guide waits until the
 * animation's callback sets IsCanNext and advances the index.
 */
namespace GameLib
{
    using UnityEngine;
    using HonorCore.Misc;

    public class GuideShowCityAnimationAction : GuideAction
    {
        public GuideShowCityAnimationAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            // A missing controller returns true without setting IsCanNext.
            if (MainGameController.Instance == null)
            {
                return true;
            }
            SetMask();
            SetWait(true);
            MainGameController.Instance.ShowCityAnimation(new CallBack(OnCompelete));
            return true;
        }
        private void OnCompelete()
        {
            IsCanNext = true;
            SetIndex();
            SetWait(false);
        }
    }
}
