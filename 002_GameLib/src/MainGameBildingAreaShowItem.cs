/*
 * Stores the area data for one building slot in the main view and caches the lock button under
 * BuildingStateHint/UnLock during OnAwake. Init saves the data and raises a global main-view
 * refresh.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
	public class MainGameBildingAreaShowItem : HonorFore.App.MonoSwitch
	{
		private Transform mTran;
		private Transform mLockTran;
		private AorButton mLockBtn;

	    private MajorBuildAreaItemData mAreaData;
		public override void OnAwake()
		{
			base.OnAwake();
			mTran = transform;
			
			mLockTran = mTran.Find("BuildingStateHint/UnLock");

			mLockBtn = mLockTran.GetComponent<AorButton>();
		}
		
		public void Init(MajorBuildAreaItemData _data)
		{
			mAreaData = _data;
            // Init raises RefreshMainViewUpgrade on every call, so initialising several items
            // fires it once per item.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMainViewUpgrade);
        }

		private void InitBtnEvent()
		{
			UIUtils.JustAddOneButtonEvent(mLockBtn, LockBtnOnClick);
		}

		private void LockBtnOnClick()
		{

		}
	}
}
