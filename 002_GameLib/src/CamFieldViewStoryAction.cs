/*
 * Tweens the story camera's field of view from Sample.From to Sample.To over Sample.Time, starting
 * after Sample.Delay. DOTween's OnComplete reports completion, and Length is Delay plus Time. A
 * seek splits three ways by the seek point. Past the whole action, the tween is built and
 * completed at once. Inside the tween, it is built and jumped forward. Before the delay, it is
 * scheduled for the remaining delay, but only while playing.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机视野变化
    public class CamFieldViewStoryAction : CamStoryAction <CamFieldViewSample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    TargetCam.fieldOfView = Sample.From;
                    // Complete(true) jumps to the end value and fires OnComplete, so the callback
                    // runs before Excute returns.
                    TargetCam.DOFieldOfView(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack).Complete(true);
                }
                else
                {
                    if (GotoLength >= Sample.Delay)
                    {
                        // Time already spent inside the tween. For example, Delay 1, Time 2 and
                        // GotoLength 2.5 give runtime 1.5.
                        float runtime = GotoLength - Sample.Delay;
                        // This tween's duration is Sample.Time, so seeking to runtime
                        // lands at the matching point along it.
                        TargetCam.fieldOfView = Sample.From;
                        // With IsPlay true the tween keeps playing from the seek point; otherwise
                        // it stays paused there.
                        TargetCam.DOFieldOfView(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack).Goto(runtime,IsPlay);
                    }
                    else
                    {
                        // A paused seek before the delay schedules nothing and does not complete
                        // here.
                        if (!IsPlay) { return; }
                        StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>{
                            if(TargetCam != null)
                            {
                                TargetCam.fieldOfView = Sample.From;
                                TargetCam.DOFieldOfView(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack);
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
                    // The value is reset to From before each tween, so the tween starts from the
                    // sampled value whatever the camera showed before.
                    TargetCam.fieldOfView = Sample.From;
                    TargetCam.DOFieldOfView(Sample.To, Sample.Time).OnComplete(actionCompleteCallBack);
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
