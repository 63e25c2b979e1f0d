/*
 * Starts or stops an audio clip through StoryPlayerCtrl after a delay, then completes the action.
 * Length equals the sample's Delay. On a jump, a GotoLength at or past Length completes at once.
 * Otherwise only the remaining time is waited. For example, with Delay 3 and GotoLength 1, the
 * audio call fires after 2.
 */
using HonorCore.Misc;
using UnityEngine;

namespace GameLib
{
    public class PlayAudioStoryAction : StoryAction
    {
        protected PlayAudioStorySample sample;

        public override void setData(StorySample sample)
        {
            this.sample = sample as PlayAudioStorySample;
        }

        public override void Excute()
        {
            base.Excute();
            float delay = sample.Delay;
            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    actionCompleteCallBack();
                    return;
                }
                delay = Length - GotoLength;
            }
            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(()=> {
                // A StopOrPlay of 0 stops the clip; any other value plays it.
                if (sample.StopOrPlay == 0)
                {
                    StoryPlayerCtrl.Instance.StopAudio(sample.AudioId);
                }
                else
                {
                    StoryPlayerCtrl.Instance.PlayAudio(sample.AudioId);
                }
                // Completion fires right after the audio call, not when the clip ends.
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

        /// <summary>
        /// Only the delay counts toward the action's length, so the clip's duration is not
        /// included.
        /// </summary>
        public override float Length
        {
            get
            {
                return sample.Delay;
            }
        }
    }
}
