/*
 * Applies the screen change described by the sample through StoryPlayerCtrl.ChangeScreen. The call
 * happens immediately or after the sample's delay, and ChangeScreen receives the completion
 * callback. Length is Delay plus Time, the whole span from start to end of the change. On a jump,
 * the step completes only when the jump reaches that span; otherwise it returns having done
 * nothing.
 */
namespace GameLib
{
    using HonorCore.Misc;
    using UnityEngine;

    public class ScreenChangeAlphaStoryAction : StoryAction
    {
        protected ScreenChangeAlphaStorySample sample;
        public override void setData(StorySample sample)
        {
            this.sample = sample as ScreenChangeAlphaStorySample;
        }

        public override void Excute()
        {
            base.Excute();
            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    actionCompleteCallBack();
                }
                return;
            }
            // A zero or negative delay calls ChangeScreen right away instead of starting a
            // coroutine.
            if (sample.Delay <= 0)
            {
                StoryPlayerCtrl.Instance.ChangeScreen(sample, actionCompleteCallBack);
            }
            else
            {
                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(()=>
                {
                   StoryPlayerCtrl.Instance.ChangeScreen(sample,actionCompleteCallBack);
                },sample.Delay));
            }
        }

        protected override void SetStoryCameraState()
        {
            base.SetStoryCameraState();
            if (sample.StoryCameraState == -1)
            {
                return;
            }
            if (StoryPlayerCtrl.Instance != null)
            {
                StoryPlayerCtrl.Instance.StorCameraState = sample.StoryCameraState == 1;
            }
        }

        public override float Length
        {
            get
            {
                // For example, Delay 1 and Time 2 give 3, so a jump of 3 or more completes the
                // step without changing the screen.
                return sample.Delay + sample.Time;
            }
        }
    }
}
