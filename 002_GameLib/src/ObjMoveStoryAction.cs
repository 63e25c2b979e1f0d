/*
 * Moves the first object in TargetObj from cmx.From through the points in cmx.To. Several points
 * use a linear local path; a single point uses a plain local move. Completion is reported from the
 * tween's OnComplete. NPC models loop cmx.AnimaClip during the move and return to a standing loop
 * in Exit. Length is cmx.Delay plus the sum of cmx.Time, and a seek jumps the tween to GotoLength
 * - cmx.Delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	//物体移动
	public class ObjMoveStoryAction: CreatGameObjBaseAction<ObjMoveStorySample>
	{	
		
        /// <summary>
        /// Set in Move only for NPC models and read back in Exit.
        /// </summary>
        ModelView Ctrl;

        float noteTime;
		
		public override void Enter()
		{
			base.Enter();
            noteTime = Time.time;
		}
        
		
		public override void Excute(){
            base.Excute();
            if (TargetObj != null && TargetObj.Count > 0)
            {
                
                Move();
            }
            else
            {
                actionCompleteCallBack();
            }
		}

        /// <summary>
        /// Sum of all segment times, used as the duration of the whole path. For example, Time {1,
        /// 0.5, 2} gives 3.5.
        /// </summary>
        public float MoveTime
        {
            get
            {
                float totaltime = 0;
                for (int i = 0; i < cmx.Time.Length; i++)
                {
                    totaltime += cmx.Time[i];
                }
                return totaltime;
            }
        }

        void Move()
		{
            TargetObj[0].SetActive(true);
            ModelTypeEnum ModelType = (ModelTypeEnum)cmx.ModelType;
            if (ModelType == ModelTypeEnum.NPC)
            {
                Ctrl = TargetObj[0].GetComponent<ModelView>();
                // An empty AnimaClip leaves the current animation running.
                if (cmx.AnimaClip != "")
                {
                    Ctrl.PlayAnim(cmx.AnimaClip, WrapMode.Loop);
                }
            }
            // The object is placed at From first, so both tween kinds start from the sampled
            // point.
            TargetObj[0].transform.localPosition = cmx.From;

            if (cmx.To.Count > 1)
            {
                List<Vector3> to = new List<Vector3>();
                to.AddRange(cmx.To);
                Vector3 sourcepos = TargetObj[0].transform.localPosition;
                // The path runs through the cmx.To points over MoveTime with linear segments and
                // path resolution 10. SetLookAt(0.05f) keeps the object facing slightly ahead
                // along the path.
                Tweener tween = TargetObj[0].transform.DOLocalPath(to.ToArray(), MoveTime, PathType.Linear, PathMode.Full3D, 10).SetLookAt(0.05f).OnComplete(actionCompleteCallBack);
                if (IsGoto)
                {
                    if(GotoLength >= Length){
                        // At or past the end, Length - cmx.Delay equals MoveTime, so this jumps to
                        // the path's end and plays.
                        tween.Goto(Length - cmx.Delay,true);
                    }else{
                        // For example, Delay 1 and GotoLength 2.5 put the object 1.5 seconds along
                        // the path; IsPlay decides whether it continues from there.
                        tween.Goto(GotoLength - cmx.Delay,IsPlay);
                    }
                    
                    IsGoto = false;
                }
            }
            else
            {
                if (cmx.IsLook)
                {
                    // IsLook applies only to the single-point move. It turns the object once,
                    // before moving, to face the target converted to a world position.
                    TargetObj[0].transform.LookAt(StoryPlayerCtrl.Instance.StoryRootToWorldPos(cmx.To[0]));
                }
                // A single target uses only Time[0] as the move's duration.
                Tweener tween = TargetObj[0].transform.DOLocalMove(cmx.To[0], cmx.Time[0]).OnComplete(actionCompleteCallBack).SetEase(Ease.Linear);
                if (IsGoto)
                {
                    if (GotoLength >= Length)
                    {
                        tween.Goto(Length - cmx.Delay, true);
                    }
                    else
                    {
                        tween.Goto(GotoLength - cmx.Delay, IsPlay);
                    }
                    IsGoto = false;
                }
            }
		}

        public override void Exit()
        {
            ModelTypeEnum ModelType = (ModelTypeEnum)cmx.ModelType;
            if (ModelType == ModelTypeEnum.NPC)
            {
                if (Ctrl != null)
                {
                    // Falls back to "stand" when the model has no "idle" animation.
                    Ctrl.PlayAnim(Ctrl.IsHasAnimation("idle") ? "idle" : "stand", WrapMode.Loop);
                }
            }
        }

        public override float Length
        {
            get
            {
                float totaltime = 0;
                for (int i = 0; i < cmx.Time.Length; i++)
                {
                    totaltime += cmx.Time[i];
                }
                // For example, Delay 0.5 and Time {1, 2} give a Length of 3.5.
                return cmx.Delay + totaltime;
            }
        }



    }
}
