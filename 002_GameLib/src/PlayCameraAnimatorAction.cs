/*
 * Plays a named animator clip on the story camera through StoryPlayerCtrl after the sample's
 * delay. The completion callback is passed to PlayCameraAnimat, so that call decides when the step
 * finishes. Length equals Delay, and a jump is measured against it.
 */
namespace GameLib
{
    using HonorCore.Misc;
    using UnityEngine;

    public class PlayCameraAnimatorAction : StoryAction
    {
        protected PlayCameraAnimatorActionSample sample;
        public override void setData(StorySample sample)
        {
            this.sample = sample as PlayCameraAnimatorActionSample;
        }

        public override void Excute()
        {
            base.Excute();
            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    // The third argument is the time the jump lands past the delay. For example,
                    // Delay 2 and GotoLength 5 pass 3, and IsPlay is forwarded as is.
                    StoryPlayerCtrl.Instance.PlayCameraAnimat(sample.AnimatorPath, sample.AnimatName, GotoLength - Length, IsPlay, actionCompleteCallBack);
                }
                else
                {
                    // When IsPlay is false, a jump that lands before the delay returns without
                    // playing or completing.
                    if (!IsPlay)
                    {
                        return;
                    }
                    // Only the rest of the delay is waited. For example, Delay 4 and GotoLength 1
                    // wait 3 before playing from 0.
                    StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(()=> 
                    { 
                        StoryPlayerCtrl.Instance.PlayCameraAnimat(sample.AnimatorPath, sample.AnimatName, 0, true, actionCompleteCallBack);
                    }, sample.Delay - GotoLength));
                }
                return;
            }
            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
            {
                StoryPlayerCtrl.Instance.PlayCameraAnimat(sample.AnimatorPath, sample.AnimatName, 0, true, actionCompleteCallBack);
            }, sample.Delay));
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
                return sample.Delay;
            }
        }
    }
}
