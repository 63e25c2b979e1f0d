/*
 * Generic base for the camera actions. setData stores the sample typed as T. Enter binds TargetCam
 * to StoryPlayerCtrl's StoryPlayCamera before the base entry runs. SetStoryCameraState pushes the
 * sample's StoryCameraState flag onto the controller.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	// 摄像机类事件
	public class CamStoryAction<T> : StoryAction where T:StorySample
	{
		
		protected T Sample = null;
		public Camera TargetCam = null;
		public override void setData (StorySample sample)
		{
			// The `as` cast gives null for any sample that is not a T, so setData must be given
			// the matching sample type.
			Sample = sample as T;
		}

		public override void Excute ()
		{
			base.Excute ();
		}

        public override void Enter()
        {
            // Assigned before base.Enter() so the camera field is already set while the base entry
            // logic runs.
            TargetCam = StoryPlayerCtrl.Instance.StoryPlayCamera;
            base.Enter();
        }

        protected override void SetStoryCameraState()
        {
            base.SetStoryCameraState();
            // A StoryCameraState of -1 leaves the controller's flag unchanged; 1 sets it true, and
            // any other value sets it false.
            if (Sample.StoryCameraState == -1)
            {
                return;
            }
            if(StoryPlayerCtrl.Instance != null)
            {
                StoryPlayerCtrl.Instance.StorCameraState = Sample.StoryCameraState == 1;
            }
        }

    }
}
