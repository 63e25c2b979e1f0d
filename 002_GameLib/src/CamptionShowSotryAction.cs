/*
 * Shows a caption step of a story and optionally plays its voice line. setData keeps the sample
 * cast to the caption type. Excute either settles a jump or asks StoryPlayerCtrl to show the
 * caption after the sample's delay. SetStoryCameraState copies the sample's camera flag onto the
 * controller.
 */
namespace GameLib
{
    using HonorCore.Misc;
    using UnityEngine;

    public class CamptionShowSotryAction : StoryAction
    {
        protected CamptionShowStorySample sample;

        public override void setData(StorySample sample)
        {
            this.sample = sample as CamptionShowStorySample;
        }

        public override void Excute()
        {
            base.Excute();
            if (IsGoto)
            {
                IsGoto = false;
                // A jump at or past Length completes the action at once; a shorter jump returns
                // without completing it or showing the caption.
                if(GotoLength >= Length)
                {
                    actionCompleteCallBack();
                }              
               return;
            }
            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(()=>
            {
                // Completion is handed to ShowCamptions, so the step finishes when that call
                // invokes the callback.
                StoryPlayerCtrl.Instance.ShowCamptions(sample, actionCompleteCallBack);
                // A voiceId of 0 means no voice is played.
                if (sample.voiceId != 0)
                {
                    StoryPlayerCtrl.Instance.PlayAudio(sample.voiceId);
                }
            }
            ,sample.Delay));
        }

        protected override void SetStoryCameraState()
        {
            base.SetStoryCameraState();
            // A value of -1 leaves the camera state untouched. A value of 1 sets it true, and any
            // other value sets it false.
            if (sample.StoryCameraState == -1)
            {
                return;
            }
            if (StoryPlayerCtrl.Instance != null)
            {
                StoryPlayerCtrl.Instance.StorCameraState = sample.StoryCameraState == 1;
            }
        }
    }
}
