using HonorCore.Misc;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Starts background music after the delay and reports completion at once, so the step's length
    /// is only its delay.
    /// </summary>
    public class PlayBgMusicStoryAction : StoryAction
    {
        protected PlayBgMusicStorySample sample;

        public override void setData(StorySample sample)
        {
            this.sample = sample as PlayBgMusicStorySample;
        }

        public override void Excute()
        {
            base.Excute();
            float delay = sample.Delay;
            if (IsGoto)
            {
                IsGoto = false;
                // A skip that reaches or passes the delay completes the step without starting the
                // music.
                if (GotoLength >= Length)
                {
                    actionCompleteCallBack();
                    return;
                }
                delay = Length - GotoLength;
            }
            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(()=> {
                StoryPlayerCtrl.Instance.PlayBgMusic(sample.AudioId);
                actionCompleteCallBack();
            },delay));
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
