/*
 * Moves the story camera in local space from Sample.From to Sample.To over Sample.Time, after
 * Sample.Delay, and reports completion from the tween's OnComplete. Length is Delay plus Time. A
 * seek past the end completes the move at once, and a seek inside the move jumps the tween
 * forward. A seek before the delay schedules the move for the remaining delay, but only while
 * playing.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机的移动
    public class CamMoveStoryAction : CamStoryAction <CamMoveStorySample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    TargetCam.transform.localPosition = Sample.From;
                    // Complete(true) lands on Sample.To and fires the completion callback
                    // immediately.
                    TargetCam.transform.DOLocalMove(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack).Complete(true);
                }
                else
                {
                    if (GotoLength >= Sample.Delay)
                    {
                        TargetCam.transform.localPosition = Sample.From;
                        // Jumps the tween by the time spent past the delay. For example, Delay 0.5
                        // and GotoLength 1.2 put the camera 0.7 seconds into the move.
                        TargetCam.transform.DOLocalMove(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack).Goto(GotoLength - Sample.Delay,IsPlay);
                    }
                    else
                    {
                        // A paused seek before the delay returns without scheduling the move or
                        // reporting completion.
                        if (!IsPlay) { return; }
                        StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>{
                            if(TargetCam != null)
                            {
                                TargetCam.transform.localPosition = Sample.From;
                                TargetCam.transform.DOLocalMove(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack);
                            }
                        }, Sample.Delay-GotoLength));
                    }
                }
            }
            else
            {

                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                if (TargetCam != null)
                {
                    // The camera is placed at From first, so the tween always starts at the
                    // sampled point rather than wherever the camera was.
                    TargetCam.transform.localPosition = Sample.From;
                    TargetCam.transform.DOLocalMove(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack);
                }
                }, Sample.Delay));
            }
        }

        public override float Length
        {
            get
            {
                return Sample.Delay + Sample.Time;
            }
        }

    }
}
