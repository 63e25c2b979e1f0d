/*
 * Deactivates every non-null object in TargetObj and reports completion at once. With a null list
 * it only completes.
 */
using UnityEngine;
using DG.Tweening;
using HonorCore.Misc;

namespace GameLib
{
	// 销毁物体类事件
	public class DisappearStoryAction : CreatGameObjBaseAction <GameObjDisappearStorySample>
	{

		public override void Excute()
		{ 
			base.Excute(); //必须调用
		
			if (TargetObj != null) {
				for (int i = 0; i < TargetObj.Count; i++) {
					if (TargetObj[i] != null) {
						TargetObj[i].SetActive (false);
					}
				}
				actionCompleteCallBack();
			}else{
				actionCompleteCallBack(); 
			}
		}



	}
}
