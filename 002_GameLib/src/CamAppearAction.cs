/*
 * Snaps the story camera to the sampled local position, rotation and field of view after
 * Sample.Delay seconds, then reports completion. Length is that delay alone. A seek (IsGoto) at or
 * past the delay applies the pose at once. An earlier seek schedules the pose for the rest of the
 * delay, but only while playing.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机位置变化
    public class CamAppearAction : CamStoryAction <CamAppearStorySample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (IsGoto)
            {
                IsGoto = false;
                if (GotoLength >= Length)
                {
                    TargetCam.transform.localPosition = Sample.Pos;
                    TargetCam.transform.localRotation = Quaternion.Euler(Sample.Rot);
                    TargetCam.fieldOfView = Sample.FieldView;
                    actionCompleteCallBack();
                }
                else
                {
                    // When paused and seeking before the delay, this returns without scheduling
                    // the pose or calling the completion callback.
                    if (!IsPlay) { return; }
                    // Waits only what is left of the delay after the seek point. For example,
                    // Delay 2 and GotoLength 0.5 wait 1.5 seconds.
                    StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>{
                        // The camera may be gone when the coroutine fires; then both the pose and
                        // the completion callback are skipped.
                        if(TargetCam != null)
                        {
                            TargetCam.transform.localPosition = Sample.Pos;
                            TargetCam.transform.localRotation = Quaternion.Euler(Sample.Rot);
                            TargetCam.fieldOfView = Sample.FieldView;
                            actionCompleteCallBack();
                        }
                    }, Sample.Delay-GotoLength));
                }
            }
            else
            {

                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                if (TargetCam != null)
                {
                    TargetCam.transform.localPosition = Sample.Pos;
                    TargetCam.transform.localRotation = Quaternion.Euler(Sample.Rot);
                    TargetCam.fieldOfView = Sample.FieldView;
                    actionCompleteCallBack();
                }
                }, Sample.Delay));
            }
        }

        public override float Length
        {
            get
            {
                return Sample.Delay;
            }
        }


    }
}
