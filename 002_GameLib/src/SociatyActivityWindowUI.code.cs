/*
 * Sets up the guild activity window. OnAwake finds the list and the close button. OnStart wires
 * the close action, loads the dark soul activity into allActivityData and has the scroll list
 * build one SociatyActivityItem per entry through InitActivityData. OnDestroy removes each item's
 * timer and state-change handler.
 */
using System;
using Game;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore;
using HonorFore.GUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using HonorFore.App;

namespace GameLib
{
	public partial class SociatyActivityWindow : AorWindowBase
	{
		private MyScrollList scrollList;
		private AorButton closeButton;

		public override void OnAwake()
		{
			base.OnAwake();
			scrollList = transform.Find("root/scrollList").GetComponent<MyScrollList>();
			closeButton = transform.Find("root/closeBtn/close").GetComponent<AorButton>();

		}

		protected override void OnStart()
		{
			base.OnStart();

			closeButton.onClick.AddListener(delegate()
			{
				// Asks the current guild panel to refresh before this window closes.
				HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eName.RefreshSociatyCurPanel);
				ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyActivityWindow, null);
			});
			var darkSoulDatas = ActivityModel.Inst.GetActivityListByType<ActivitySociatyData_DarkSoul>("active_darkSoulAttack");

			// Takes only the first dark soul activity, so the returned list must not be empty.
			allActivityData.Add(darkSoulDatas[0]);

			scrollList.StartUpdataDragInfo(allActivityData.Count, InitActivityData, null);
			Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyActivty);
		}

		/// <summary>
		/// Called by the scroll list for each cell index; the item is stored for teardown.
		/// </summary>
		private void InitActivityData(Transform _transform, int index)
		{
			var activityItem = new SociatyActivityItem(_transform.gameObject, allActivityData[index]);
			_sociatyActivityItems.Add(activityItem);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			_sociatyActivityItems.ForEach((itemData) =>
			{
				TimerManager.RemoveTimer(itemData.OnTimer);
				Main.Inst.GlobalEvent.RemoveEvent(eName.DarkSoulAttack_StateChange, itemData.RefreshDarkSoulItemData);
			});
		}
	}
}
