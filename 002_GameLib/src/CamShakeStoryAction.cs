/*
 * Shakes the story camera's position with DOTween for Sample.Time seconds at strength
 * Sample.Level, starting after Sample.Delay, and reports completion from the tween's OnComplete.
 * Length is Delay plus Time. A seek past the end completes at once without creating any shake. A
 * seek inside the shake starts it part-way through. A seek before the delay schedules the shake
 * for the remaining delay, but only while playing.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机震动
    public class CamShakeStoryAction : CamStoryAction <CamShakeStorySample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    actionCompleteCallBack();
                }
                else
                {
                    if (GotoLength >= Sample.Delay)
                    {
                        // Time already spent shaking. For example, Delay 1 and GotoLength 1.4
                        // start 0.4 seconds into the shake.
                        float runtime = GotoLength - Sample.Delay;
                        // The fixed arguments are DOTween's vibrato 10, randomness 90, snapping
                        // off and fade-out on, so the shake weakens towards its end.
                        TargetCam.transform.DOShakePosition(Sample.Time, Sample.Level, 10, 90, false, true).OnComplete(actionCompleteCallBack).Goto(runtime,IsPlay);
                    }
                    else
                    {
                        // A paused seek before the delay schedules nothing and does not complete.
                        if (!IsPlay) { return; }
                        StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>{
                            if(TargetCam != null)
                            {
                                TargetCam.transform.DOShakePosition(Sample.Time, Sample.Level, 10, 90, false, true).OnComplete(actionCompleteCallBack);
                            }
                        }, Sample.Delay-GotoLength));
                    }
                }
            }
            else
            {

                // Normal play waits the full Sample.Delay, and the null check skips the shake if
                // the camera is gone by then.
                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                if (TargetCam != null)
                {
                    TargetCam.transform.DOShakePosition(Sample.Time, Sample.Level, 10, 90, false, true).OnComplete(actionCompleteCallBack);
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
