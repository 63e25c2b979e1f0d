/*
 * Activates every object in TargetObj and rotates each to the local Euler angles cmx.Euler with a
 * fixed 0.2 second DOTween rotation. Completion is reported once that time has passed. Length is
 * cmx.Delay plus 0.2.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	// 改变朝向类事件
	public class TurnBodyStoryAction : CreatGameObjBaseAction <TurnBodyStorySample>
	{

        public override void Excute()
        {
            base.Excute(); //必须调用

            if (TargetObj != null && TargetObj.Count > 0)
            {
                for (int i = 0; i < TargetObj.Count; i++)
                {
                    TargetObj[i].SetActive(true);
                    TargetObj[i].transform.DOLocalRotate(cmx.Euler,0.2f);
                }
                // Time past the delay at the seek point. For example, Delay 1 and GotoLength 1.3
                // give 0.3, which counts as a finished turn and completes at once.
                float runtime = GotoLength - cmx.Delay;
                if (IsGoto)
                {
                    if (runtime >=0.2f)
                    {
                        actionCompleteCallBack();
                    }
                    else
                    {

                        // A paused seek inside the turn schedules no completion.
                        if (IsPlay)
                            StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() => { actionCompleteCallBack(); }, runtime));
                    }
                    IsGoto = false;
                }
                else
                {
                    // Matches the 0.2 second rotation started above.
                    StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() => { actionCompleteCallBack(); }, 0.2f));
                }
            }
            else
            {
                actionCompleteCallBack();
            }
        }





        public override float Length
        {
            get
            {
                return cmx.Delay + 0.2f;
            }
        }
      


	}
}
