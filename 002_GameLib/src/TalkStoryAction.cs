/*
 * Shows a talk entry. After sample.Delay seconds it passes the TalkStorySample and the completion
 * callback to StoryPlayWindow.InitTalkStory, so the window decides when the action completes.
 * Length counts only the delay. A seek at or past the delay completes at once; any other seek does
 * nothing here.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	// 故事类事件
	public class TalkStoryAction : StoryAction
	{
    
        /// <summary>
        /// Shares its name with the setData parameter, hence the `this.` qualifier in the
        /// assignment.
        /// </summary>
        protected TalkStorySample sample;
        public override void setData(StorySample sample)
        {
            this.sample = sample as TalkStorySample;
        }

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                // A seek before the delay neither shows the talk nor completes.
                if (GotoLength >= Length)
                {
                    actionCompleteCallBack();
                }
            }
            else
            {

                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                    // If no StoryPlayWindow exists when the delay ends, the talk is not shown and
                    // the completion callback is never passed on.
                    if(StoryPlayWindow.Instance != null)
                    {
                        StoryPlayWindow.Instance.InitTalkStory(sample, actionCompleteCallBack);
                    }
                }, sample.Delay));
            }
           
        }

        protected override void SetStoryCameraState()
        {
            base.SetStoryCameraState();
            // As in the camera actions: -1 leaves the controller's flag alone, 1 sets it true, and
            // any other value sets it false.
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
