/*
 * After Sample.Delay seconds, replaces the story camera's culling mask with the sampled one and
 * chooses how the camera clears its background, then reports completion. Length is just the delay.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//摄像机改变culling mask
    public class CamCCMAction : CamStoryAction <CamCCMStroySample>
    {

        public override void Excute()
        {
            base.Excute(); //必须调用
            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
            {
                if (TargetCam != null)
                {
                    TargetCam.cullingMask = Sample.getCullingMask();
                    // Tests the GlobalProjectorLayer bit of the new mask. If that layer is left
                    // out, the camera clears to solid black. Otherwise it copies the clear flags
                    // and background colour of StoryPlayerCtrl's RoleCamera.
                    if ((Sample.getCullingMask() & (1 << LayerMask.NameToLayer("GlobalProjectorLayer")))==0)
                    {
                        TargetCam.clearFlags = CameraClearFlags.SolidColor;
                        TargetCam.backgroundColor = Color.black;
                    }
                    else
                    {
                        TargetCam.clearFlags = StoryPlayerCtrl.Instance.RoleCamera.clearFlags;
                        TargetCam.backgroundColor = StoryPlayerCtrl.Instance.RoleCamera.backgroundColor;
                    }
                    actionCompleteCallBack();
                }
            }, Sample.Delay));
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
