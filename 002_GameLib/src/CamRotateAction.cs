/*
 * Orbits the story camera about the world up axis around Sample.Target. The target is converted
 * from story-root space to a world point through StoryPlayerCtrl. The camera first turns by
 * Sample.From degrees around that point. Then a DOTween float tween, running from 0 to Sample.Time
 * over Sample.Time seconds, drives further RotateAround calls at speed = (From - To) / Time
 * degrees per second. Length is Delay plus Time. Seeks split as in the other camera actions: past
 * the end, inside the rotation, or before the delay while playing.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机旋转
    public class CamRotateAction : CamStoryAction <CamRotateSample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    // The world target is computed once and captured by value in the setter
                    // closure, so every step orbits the same point.
                    Vector3 target = StoryPlayerCtrl.Instance.StoryRootToWorldPos(Sample.Target);
                    float sub = Sample.From-Sample.To;
                    // For example, From 30, To 90 and Time 2 give speed -30 degrees per second, so
                    // the tween adds a further -60 degrees over its run.
                    float speed = sub / Sample.Time;
                    // Holds the last value the setter received. The getter returns it, so the
                    // tween starts from 0 and each update turns by the difference only.
                    float tweenTime = 0.0f;
                    TargetCam.transform.RotateAround(target,Vector3.up,Sample.From);
                    // The tweened float is a clock only; each update rotates by speed times the
                    // change in the tween value, so the total angle reaches speed * Time.
                    DOTween.To(() => { return tweenTime; }, (float p) => {
                        TargetCam.transform.RotateAround(target,Vector3.up,speed*(p-tweenTime));
                        tweenTime = p;
                    }, Sample.Time, Sample.Time).OnComplete(actionCompleteCallBack).Complete(true);
                }
                else
                {
                    if (GotoLength >= Sample.Delay)
                    {
                        Vector3 target = StoryPlayerCtrl.Instance.StoryRootToWorldPos(Sample.Target);
                        float sub = Sample.From-Sample.To;
                        float speed = sub / Sample.Time;
                        float tweenTime = 0.0f;
                        TargetCam.transform.RotateAround(target,Vector3.up,Sample.From);
                        DOTween.To(() => { return tweenTime; }, (float p) => {
                            TargetCam.transform.RotateAround(target,Vector3.up,speed*(p-tweenTime));
                            tweenTime = p;
                        }, Sample.Time,Sample.Time).SetEase(Ease.Linear).OnComplete(actionCompleteCallBack).Goto(GotoLength - Sample.Delay,IsPlay);
                    }
                    else
                    {
                        // A paused seek before the delay schedules nothing and does not complete.
                        if (!IsPlay) { return; }
                        StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>{
                            if(TargetCam != null)
                            {
                                Vector3 target = StoryPlayerCtrl.Instance.StoryRootToWorldPos(Sample.Target);
                                float sub = Sample.From-Sample.To;
                                float speed = sub / Sample.Time;
                                float tweenTime = 0.0f;
                                TargetCam.transform.RotateAround(target,Vector3.up,Sample.From);
                                DOTween.To(() => { return tweenTime; }, (float p) => {
                                    tweenTime = p;
                                    // Here the step is speed * Time.deltaTime per update, so the
                                    // angle follows frame time rather than the change in the tween
                                    // value. tweenTime is still stored so the getter stays
                                    // current.
                                    TargetCam.transform.RotateAround(target,Vector3.up,speed*Time.deltaTime);
                                }, Sample.Time,Sample.Time).OnComplete(actionCompleteCallBack);
                            }
                        }, Sample.Delay-GotoLength));
                    }
                }
            }
            else
            {
                // Normal play runs the same setup after the full Sample.Delay, with the per-frame
                // deltaTime stepping used in the scheduled seek path.
                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                if (TargetCam != null)
                {
                    Vector3 target = StoryPlayerCtrl.Instance.StoryRootToWorldPos(Sample.Target);
                    float sub = Sample.From-Sample.To;
                    float speed = sub / Sample.Time;
                    float tweenTime = 0.0f;
                    TargetCam.transform.RotateAround(target,Vector3.up,Sample.From);
                    DOTween.To(() => { return tweenTime; }, (float p) => {
                        tweenTime = p;
                        TargetCam.transform.RotateAround(target,Vector3.up,speed*Time.deltaTime);
                    }, Sample.Time,Sample.Time).OnComplete(actionCompleteCallBack);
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
