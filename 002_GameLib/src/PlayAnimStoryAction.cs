/*
 * Activates every object in TargetObj and plays cmx.AnimaClip with cmx.Wrap on each one that has a
 * ModelView. A cmx.Time of -1 completes the action at once, and Exit then leaves the clip running.
 * Any other Time holds completion for that many seconds, minus the part already passed in a seek,
 * and Exit pauses the models.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//播放动作
	public class PlayAnimStoryAction : CreatGameObjBaseAction <PlayAnimStorySample>
	{		

        ModelView Ctrl;


        public override void Excute()
		{
            base.Excute(); //必须调用
            if (TargetObj != null && TargetObj.Count > 0)
            {
                if (cmx.Time == -1)
                {
                    for (int i = 0; i < TargetObj.Count; i++)
                    {
                        TargetObj[i].SetActive(true);
                        // Overwritten on each pass; after the loop Ctrl refers to the last
                        // object's ModelView.
                        Ctrl = TargetObj[i].GetComponent<ModelView>();
                        if (Ctrl != null)
                        {
                            Ctrl.PlayAnim(cmx.AnimaClip, cmx.Wrap);
                        }
                    }
                    actionCompleteCallBack();
                }
                else
                {
                    for (int i = 0; i < TargetObj.Count; i++)
                    {
                        TargetObj[i].SetActive(true);
                        Ctrl = TargetObj[i].GetComponent<ModelView>();
                        if (Ctrl != null)
                        {
                            Ctrl.PlayAnim(cmx.AnimaClip, cmx.Wrap);
                        }
                    }
                    // Time already spent in the clip at the seek point. For example, Delay 1, Time
                    // 3 and GotoLength 2 give runtime 1, and completion is scheduled 2 seconds
                    // later.
                    float runtime = GotoLength - cmx.Delay;
                    if (IsGoto)
                    {
                        if (runtime >= cmx.Time)
                        {
                            actionCompleteCallBack();
                        }
                        else
                        {
                            
                            // A paused seek inside the clip schedules no completion.
                            if(IsPlay)
                                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() => { actionCompleteCallBack(); }, cmx.Time - runtime));
                        }
                        IsGoto = false;
                    }
                    else
                    {
                        // Normal play completes after the full cmx.Time.
                        StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() => { actionCompleteCallBack(); }, cmx.Time));
                    }
                }
            }
            else
            {
                actionCompleteCallBack();
            }
		}


        public override void Exit()
        {
            if (TargetObj != null && TargetObj.Count > 0)
            {
                // Only timed clips are paused on exit; -1 clips keep playing.
                if (cmx.Time != -1 )
                {
                    for (int i = 0; i < TargetObj.Count; i++)
                    {
                        Ctrl = TargetObj[i].GetComponent<ModelView>();
                        if (Ctrl != null)
                        {
                            Ctrl.OnPause();
                        }
                    }
                }
            }
        }


        public override float Length
        {
            get
            {
                return cmx.Delay + cmx.Time;
            }
        }

	}
}
