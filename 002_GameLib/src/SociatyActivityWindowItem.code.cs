/*
 * Drives one cell in the guild activity list. The constructor looks up the cell's child widgets,
 * wires the help button to the description window and the box icon to a reward popup, and grays
 * the background when the guild level is below the activity's limit. For the dark soul script it
 * also fills the popup from the first kill award, lets the cell open DarkSoulAttackWindow only at
 * a high enough guild level, draws the countdown and subscribes to DarkSoulAttack_StateChange.
 * Each item runs its own per-second OnTimer, and the window keeps the items so it can unhook them
 * on destroy.
 */
using System;
using System.Collections.Generic;
using Game;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore;
using HonorFore.GUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
	public partial class SociatyActivityWindow
	{
		/// <summary>
		/// Activities in list order; entry i here feeds cell i of the scroll list.
		/// </summary>
		private List<SociatyActivityData> allActivityData = new List<SociatyActivityData>();

		/// <summary>
		/// Every constructed item, kept so OnDestroy can remove its timer and event handler.
		/// </summary>
		private List<SociatyActivityItem> _sociatyActivityItems = new List<SociatyActivityItem>();

		private class SociatyActivityItem
		{
			private Transform _transform;
			private AorButton btn_activity;
			private AorButton Btn_HelpInfo;

			private AorText
				text_name,
				text_bossDes,
				text_leftTime;
			/// <summary>
			/// Seconds left, seeded by RefreshDarkSoulItemData and decremented by OnTimer.
			/// </summary>
			private long leftTime;
			private AorRawImage activityBg;
			private AorRawImage awardBoxImg;

			private SociatyActivityData activityData;
			private GameObject awardPart;
			private AorButton emptyButton;

			public SociatyActivityItem(GameObject obj, SociatyActivityData _activityData)
			{
				_transform = obj.transform;
				activityData = _activityData;

				Btn_HelpInfo = _transform.Find("Btn_helpInfo").GetComponent<AorButton>();

				awardPart = _transform.Find("awardItems").gameObject;
				awardPart.SetActive(false);

				emptyButton = awardPart.transform.Find("emptyButton").GetComponent<AorButton>();
				// Clearing first leaves one close handler on the button even if the same cell
				// object is set up again.
				emptyButton.onClick.RemoveAllListeners();
				emptyButton.onClick.AddListener(delegate()
				{
					awardPart.SetActive(false);
				});


				text_leftTime = _transform.Find("leftTime").GetComponent<AorText>();
				activityBg = _transform.Find("activityBg").GetComponent<AorRawImage>();
				activityBg.LoadImage(activityData.Icon);
				awardBoxImg = _transform.Find("Btn_AwardBox").GetComponent<AorRawImage>();

				btn_activity = _transform.GetComponent<AorButton>();
				Btn_HelpInfo.onClick.RemoveAllListeners();
				Btn_HelpInfo.onClick.AddListener(delegate ()
				{
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyActivityDescriptionWindow, ELoadType.Default, activityData, true);
				});

				text_name = _transform.Find("name").GetComponent<AorText>();
				text_name.text = activityData.Config.tittle;

				text_bossDes = _transform.Find("text_bossDes").GetComponent<AorText>();

				// Only the dark soul script gets rewards, a countdown and click handling; other
				// script names get just the name text and the shared handlers below.
				switch (activityData.ScriptName)
				{
					case "active_darkSoulAttack":
						var darkSoulData = activityData as ActivitySociatyData_DarkSoul;

						// The reward shown is the first item of the award whose id sits in column
						// 2 of the first kill award row.
						var awardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(
									darkSoulData.DarkSoulConfig.KillAwardSid[0][2]).ParseAwardDataList()[0];

						awardBoxImg.LoadImage(awardConfig.GetItemData.baseData.alphaIcon, (image) => image.SetNativeSize());

						awardPart.transform.Find("title").GetComponent<AorText>().text = Lang.get("ActivityTips_1", Lang.get("AwardBox_" + awardConfig.GetItemData.baseData.quality));
						awardPart.transform.Find("text").GetComponent<AorText>().text = Lang.get("AwardBoxDes_" + awardConfig.GetItemData.baseData.quality);


						btn_activity.onClick.RemoveAllListeners();
						btn_activity.onClick.AddListener(delegate ()
						{
							// The level is checked at click time, so a guild that levels up while
							// the list is open can enter without reopening it.
							if (SociatySystemModel.Inst.MySociatyData.Level < activityData.SociatyLvLimit)
							{
								PopViewManager.Instance.ShowFloatView(Lang.get("Sociaty_Condition_5", activityData.SociatyLvLimit), 0.5f, 0f, false);
								return;
							}
							ShowWindowManager.Instance.OpenUI(Def.eWindowType.DarkSoulAttackWindow, ELoadType.Default);
						});
						// Draws once with the current state before subscribing, so the cell is
						// filled even if no event fires.
						RefreshDarkSoulItemData(new object[] { darkSoulData.State });
						Main.Inst.GlobalEvent.AddEvent(eName.DarkSoulAttack_StateChange, RefreshDarkSoulItemData);
						break;
				}

				awardBoxImg.GetComponent<AorButton>().onClick.RemoveAllListeners();
				awardBoxImg.GetComponent<AorButton>().onClick.AddListener(delegate ()
				{
					awardPart.SetActive(true);
				});

				activityBg.SetGray(SociatySystemModel.Inst.MySociatyData.Level < activityData.SociatyLvLimit);
			}

			/// <summary>
			/// Ignores its arguments; it rereads the boss name, level and countdown from the
			/// activity data and restarts the single one-second timer.
			/// </summary>
			public void RefreshDarkSoulItemData(params object[] args)
			{
				var darkSoulData = activityData as ActivitySociatyData_DarkSoul;

				text_bossDes.text = Lang.get("ActivityMonstaerDes", darkSoulData.Config.name, darkSoulData.DarkSoulArmyLv);

				leftTime = activityData.ActivityShortInfo.GetLeftTimeCountDown();
				text_leftTime.text = activityData.ActivityShortInfo.LeftTimeCountDownContent;
				TimerManager.RemoveTimer(OnTimer);
				TimerManager.AddTimer(1f, OnTimer);
			}

			/// <summary>
			/// When leftTime drops below zero, for example from 0 to -1, the countdown is reseeded
			/// through RefreshDarkSoulItemData.
			/// </summary>
			public void OnTimer()
			{
				leftTime--;
				if (leftTime >= 0)
					text_leftTime.text = activityData.ActivityShortInfo.GetLeftTimeCountDownDes(leftTime);
				else
					RefreshDarkSoulItemData();
			}
		}
	}
}
