/*
 * Places and activates the objects in TargetObj for a create-model sample. Excute calls
 * DelayRunAppear for each index and then reports completion straight away, so the action ends in
 * the same call. With a null TargetObj it only completes. DelayRunAppear may first re-parent the
 * object under a mount point, chosen per ModelType. It then always applies the sample's per-index
 * position, scale and rotation and activates the object.
 */
using System;
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	// 创建物体类事件
	public class CreatGameObjAction : CreatGameObjBaseAction <CreateModelSample>
    {

		/// <summary>
		/// Typed reference set in setData after the base call. It is null if the sample is not a
		/// CreateModelSample.
		/// </summary>
		protected CreateModelSample Sample = null;

        /// <summary>
        /// Overwritten for each NPC index, so after Appear it refers to the last NPC's ModelView.
        /// </summary>
        protected ModelView Ctrl;

        public override void setData(StorySample sample)
		{
			base.setData(sample);
            Sample = sample as CreateModelSample;
        }

		public override void Excute()
		{
			base.Excute(); //必须调用

			if (TargetObj != null) {
				Appear();
			} else {
				actionCompleteCallBack();
			}
		}
	
        void Appear()
        {
            for (int i = 0; i < TargetObj.Count; i++)
            {
                DelayRunAppear(i);
            }
            // DelayRunAppear schedules nothing, so every object is placed and activated before
            // completion is reported.
            actionCompleteCallBack();
        }


		public void DelayRunAppear(int index)
		{
            

            switch ((ModelTypeEnum)Sample.ModelType)
            {
                case ModelTypeEnum.NPC:
                    // MountPoint "-1" means no mount. Otherwise it reads "host" or
                    // "host,childPath". The first part names the host object, and the optional
                    // second part is looked up under it with Transform.Find. Any further
                    // comma-separated parts are ignored.
                    if (Sample.MountPoint != "-1")//绑定的话先绑定
                    {
                        string[] Targetname = Sample.MountPoint.Split(',');
                        // NPC mounts look among story game objects first and fall back to NPCs.
                        GameObject targetOne = StoryPlayerCtrl.Instance.GetGameObj(Targetname[0]);
                        if (targetOne == null)
                        {
                            targetOne = StoryPlayerCtrl.Instance.GetNpc(Targetname[0]);
                        }
                        Transform TargetThree = null;
                        if (targetOne != null)
                        {
                            // For NPCs the object is re-parented only when a child part is given
                            // and found; a bare host name leaves the parent unchanged.
                            if (Targetname.Length > 1)
                            {
                                TargetThree = targetOne.transform.Find(Targetname[1]);
                            }
                            if (TargetThree != null)
                            {
                                // Passing false keeps local values. The resets below are then
                                // overridden for position, scale and rotation by the per-index
                                // values applied after the switch.
                                TargetObj[index].transform.SetParent(TargetThree, false);
                                TargetObj[index].transform.localPosition = Vector3.zero;
                                TargetObj[index].transform.localScale = Vector3.one;
                                TargetObj[index].transform.localRotation = Quaternion.identity;
                            }
                        }
                        
                    }
                    Ctrl = TargetObj[index].GetComponent<ModelView>();
                    if (Ctrl != null)
                    {
                        Ctrl.PlayAnim("stand", WrapMode.Loop);
                    }
                    break;
                case ModelTypeEnum.GAMEOBJ:
                    if (Sample.MountPoint != "-1") //绑定的话先绑定
                    {
                        string[] Targetname = Sample.MountPoint.Split(',');
                        // GAMEOBJ and EFFECT look the host up only among NPCs. With a bare host
                        // name they parent directly under it. A child name that is not found
                        // clears targetOne, so nothing is re-parented.
                        GameObject targetOne = StoryPlayerCtrl.Instance.GetNpc(Targetname[0]);
                        if (Targetname.Length >1 && targetOne != null)
                        {
                            Transform child = targetOne.transform.Find(Targetname[1]);
                            targetOne = child != null ? child.gameObject : null;
                        }
                        if (targetOne != null)
                        {
                            TargetObj[index].transform.SetParent(targetOne.transform, false);
                            TargetObj[index].transform.localPosition = Vector3.zero;
                            TargetObj[index].transform.localScale = Vector3.one;
                            TargetObj[index].transform.localRotation = Quaternion.identity;
                        }
                    }
                    break;
                case ModelTypeEnum.EFFECT:
                    if (Sample.MountPoint != "-1") //绑定的话先绑定
                    {
                        string[] Targetname = Sample.MountPoint.Split(',');
                        GameObject targetOne = StoryPlayerCtrl.Instance.GetNpc(Targetname[0]);
                        if (Targetname.Length > 1 && targetOne != null)
                        {
                            Transform child = targetOne.transform.Find(Targetname[1]);
                            targetOne = child != null ? child.gameObject : null;
                        }
                        if (targetOne != null)
                        {
                            TargetObj[index].transform.SetParent(targetOne.transform, false);
                            TargetObj[index].transform.localPosition = Vector3.zero;
                            TargetObj[index].transform.localScale = Vector3.one;
                            TargetObj[index].transform.localRotation = Quaternion.identity;
                        }
                    }
                    break;
                case ModelTypeEnum.FULLSCREEN_EFFECT:

                    // Full-screen effects are never mounted and get only the common placement
                    // below.
                    break;
            }


			// Runs for every model type after any re-parenting. When a mount was found,
			// GetPos(index) is therefore an offset from the mount point; otherwise it is relative
			// to the object's existing parent.
			TargetObj[index].transform.localPosition = Sample.GetPos(index);
            TargetObj[index].transform.localScale = Sample.GetScale(index);
			TargetObj[index].transform.localEulerAngles = Sample.GetRot(index);
			TargetObj[index].SetActive (true); //设置当前游戏物体为启用

        }


	}
}
