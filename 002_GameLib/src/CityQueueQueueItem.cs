/*
 * Drives one slot button in the city's queue bar. InitData stores a state code, an optional
 * running queue entry and an optional temporary queue record, then sets the icon, effect and click
 * handler to match. It also starts OnTimer, which refreshes the countdown text. State 0 is a
 * normal slot showing a busy or idle icon, and state 2 is an add-slot button. A busy slot's click
 * offers an ingot-paid instant finish, a free one reports to the caller, and the add button offers
 * an item or a VIP route.
 */
using System;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
namespace GameLib
{
	public class CityQueueQueueItem : MonoSwitch
	{
		private const string mIdleInnerIcon = "button_architecture_02";

		private const string mInQueueInnerIcon = "button_architecture_01";

		private AorButton mClickBtn;

		private GameObject mAddEffectObj;

		private AorImage mInnerIcon;

		private Text mWriting;

		/// <summary>
		/// Slot mode from InitData: 0 is a normal queue slot, 2 the add-slot button; OnTimer and
		/// the click handlers read it after InitData returns.
		/// </summary>
		private int mState;

		/// <summary>
		/// Running queue entry for this slot, or null when the slot is free; it picks the icon,
		/// effect, countdown source and click action.
		/// </summary>
		private MSGQueueItemData mItemData;

		/// <summary>
		/// Temporary queue record whose countdown shows while a state-0 slot has no entry; OnTimer
		/// drops it once the countdown goes negative.
		/// </summary>
		private TempQueueInfo m_TempQueueInfo;

		private GameObject mAddInnerIcon;

		/// <summary>
		/// Effect instance spawned into AddEffect, kept so OnDestroy can destroy it.
		/// </summary>
		private GameObject effect;

		public override void OnAwake()
		{
			this.mClickBtn = base.transform.GetComponent<AorButton>();
			this.mAddEffectObj = base.transform.Find("AddEffect").gameObject;
			this.mInnerIcon = base.transform.Find("InnerIcon").GetComponent<AorImage>();
			this.mWriting = base.transform.Find("Writing").GetComponent<Text>();
			this.mAddInnerIcon = base.transform.Find("AddInnerIcon").gameObject;
		}

		public void InitData(int _State, MSGQueueItemData _MsgQueueItemData, CallBack<bool, Vector3> _ClickCallBack, MSGQueueItemData _TempQueueItemData = null, TempQueueInfo queueInfo = null)
		{
			this.mItemData = _MsgQueueItemData;
			this.mState = _State;
			this.m_TempQueueInfo = queueInfo;
			// Removing before adding keeps repeated InitData calls from stacking timers; a new
			// delegate for the same method and instance compares equal, which the removal relies
			// on. The direct OnTimer call fills the text at once instead of waiting for the first
			// tick.
			TimerManager.RemoveTimer(new Action(this.OnTimer));
			this.OnTimer();
			TimerManager.AddTimer(1f, new Action(this.OnTimer), false, false);
			// Cleared for the same reason, since each call adds exactly one listener below.
			this.mClickBtn.onClick.RemoveAllListeners();
			switch (_State)
			{
			case 0:
				this.mInnerIcon.gameObject.SetActive(true);
				this.mAddInnerIcon.SetActive(false);
				// A slot with a running entry gets button_architecture_01, a free one
				// button_architecture_02; once loaded the image is resized to its sprite unless
				// the component was destroyed meanwhile.
				this.mInnerIcon.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", (this.mItemData == null) ? "button_architecture_02" : "button_architecture_01", delegate(AorImage image)
				{
					if (image == null || this == null)
					{
						return;
					}
					image.SetNativeSize();
				}, "Atlas/MainPage/RGBA/MainPageRGBAMat");
				this.mAddEffectObj.SetActive(this.mItemData != null);
				// The child-count check stops a second effect being spawned when InitData runs
				// again on a busy slot.
				if (this.mItemData != null && this.mAddEffectObj.transform.childCount == 0)
				{
					GameUtils.ShowEffect("Effect/uiEffect/UI_chengchijianshe_effect/ui_chengchijianshe_effect", 0f, this.mAddEffectObj.transform, false, true, true, delegate(GameObject effe)
					{
						// Unity's overloaded == makes this true once the component is destroyed,
						// so a late-loaded effect is destroyed instead of left orphaned.
						if (this == null)
						{
							if (effe != null)
							{
								UnityEngine.Object.Destroy(effe);
							}
						}
						else
						{
							this.effect = effe;
						}
					});
				}
				break;
			case 2:
				this.mInnerIcon.gameObject.SetActive(false);
				this.mAddInnerIcon.SetActive(true);
				break;
			}
			// Every state other than 2 takes this branch, including states with no case above,
			// whose icons are left as they were.
			if (_State != 2)
			{
				if (this.mItemData == null)
				{
					this.mClickBtn.onClick.AddListener(delegate
					{
						// mState is read at click time, so for any state but 0 the caller receives
						// false.
						_ClickCallBack.Invoke(this.mState == 0, base.transform.position);
					});
				}
				else
				{
					this.mClickBtn.onClick.AddListener(delegate
					{
						// The ingot cost is computed at click time, and the flow stops if
						// CheckCoinEnough fails.
						int needCoin = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(this.mItemData.SID, true, this.mItemData.QueueType);
						if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needCoin, true, ""))
						{
							return;
						}
						// Looked up before the confirm dialog and captured by it; only the upgrade
						// and dismantle branches use it.
						BuildingAreaItemData matchBuildingAreaModelByBuildingSID = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(this.mItemData.SID);
						// The last argument hands the tip the entry's end time, StartTime plus
						// NeedTime.
						GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", new object[]
						{
							needCoin,
							Lang.get("BuildingUpgrade_Upgrade", new object[0])
						}), Lang.get("BuildingUpgrade_Upgrade", new object[0]), "", delegate(object[] _Data)
						{
							// Queue types other than these three do nothing on confirm.
							if (this.mItemData.QueueType == MSGQueueType.Technology)
							{
								TechnologyModel.Instance.SendGoldUpgradeFinish(null);
							}
							else if (this.mItemData.QueueType == MSGQueueType.BuildingUpgrade)
							{
								BuildingManager.Inst.FinishUpgrade(matchBuildingAreaModelByBuildingSID.BuildingAreaSID, matchBuildingAreaModelByBuildingSID.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, null);
							}
							else if (this.mItemData.QueueType == MSGQueueType.BuildingDismantle)
							{
								BuildingManager.Inst.FinishDismantle(matchBuildingAreaModelByBuildingSID.BuildingAreaSID, matchBuildingAreaModelByBuildingSID.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, null);
							}
						}, null, (long)(this.mItemData.StartTime + this.mItemData.NeedTime), new object[0]);
					});
				}
			}
			else
			{
				this.mClickBtn.onClick.AddListener(delegate
				{
					// The item SID comes from global config entry 142; this bag entry is used both
					// for the count check and for the prop use.
					ItemData itemDataBySid = BagManager.Inst.GetItemDataBySid(StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(142L, null).value));
					// With no building temporary queue active and at least one such item owned,
					// the player is offered to use it. Otherwise the dialog names the next VIP
					// level that adds a building queue, and confirming leads to recharge.
					if (TempQueueManagement.Instance.GetTempQueueInfoByType(QueueTypeEnum.Building).Count == 0 && itemDataBySid.count > 0)
					{
						PopViewManager.Instance.ShowConfirmView(Lang.get("UseAddTempQueueItemTips", new object[]
						{
							ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(itemDataBySid.baseData.quality), itemDataBySid.name)
						}), "", "", delegate(object[] objs)
						{
							PropUseManager.Inst.UseProp(itemDataBySid, null, false);
						}, null, 0L, new object[0]);
						return;
					}
					VipConfig nextCanAddBuildingVipConfig = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
					PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", new object[]
					{
						nextCanAddBuildingVipConfig.id
					}), "", "", delegate(object[] _Data)
					{
						FunctionGuide.Instance.GuideRecharge(false, ELoadType.Default, true);
					}, null, 0L, new object[0]);
				});
			}
		}

		private void OnTimer()
		{
			int state = this.mState;
			if (state != 0)
			{
				if (state == 2)
				{
					this.mWriting.text = "";
				}
			}
			else if (this.mItemData == null)
			{
				if (this.m_TempQueueInfo != null)
				{
					// A negative countdown removes the record from TempQueueManagement and forgets
					// it; the text keeps its last value on that tick.
					if (this.m_TempQueueInfo.Countdown < 0L)
					{
						TempQueueManagement.Instance.DelTempQueueInfo(this.m_TempQueueInfo);
						this.m_TempQueueInfo = null;
						return;
					}
					this.mWriting.text = TimeUtils.ConvertSecondSTo_h_m_s(this.m_TempQueueInfo.Countdown);
				}
				else
				{
					this.mWriting.text = "";
				}
			}
			else
			{
				// A busy slot shows the entry's LeftTime in hours, minutes and seconds.
				this.mWriting.text = TimeUtils.ConvertSecondSTo_h_m_s(this.mItemData.LeftTime);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (this.effect != null)
			{
				UnityEngine.Object.Destroy(this.effect);
			}
			// Unregisters with an equal delegate so the timer no longer targets this component.
			TimerManager.RemoveTimer(new Action(this.OnTimer));
		}
	}
}
