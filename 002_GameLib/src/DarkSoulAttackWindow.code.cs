/*
 * Shows a window for the dark soul attack guild activity: the boss name and level, a per-second
 * countdown, the player's own rank row, a scrolling ranking of the other players, and a go button
 * whose action depends on the activity state. OnAwake only looks up child widgets. OnStart fetches
 * the activity data, draws the window once, then subscribes RefreshView to
 * DarkSoulAttack_StateChange so each state change redraws it. RefreshView restarts OnTimer, which
 * counts leftTime down and calls RefreshView again once the count goes negative. The reward help
 * panel is built on its first opening, and OnDestroy removes the timer and the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Game;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore;
using HonorFore.App;
using HonorFore.GUI;
using HonorFore.GUI.AorUI.Animtion;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using Object = UnityEngine.Object;

namespace GameLib
{
	public class DarkSoulAttackWindow : AorWindowBase
	{
		/// <summary>
		/// Set in OnStart and read by every later method, so RefreshView and the button handlers
		/// depend on OnStart having run.
		/// </summary>
		private ActivitySociatyData_DarkSoul darkSoulData;
		private AorButton gotoButton;
		private AorText gotoText;
		private AorText text_leftTime;
		/// <summary>
		/// Seconds left, seeded by RefreshView and decremented once per OnTimer tick; a negative
		/// value triggers a full refresh.
		/// </summary>
		private long leftTime;
		private AorText text_name;
		private MyScrollList scrollList;
		private AorButton closeButton;
		private AorButton btn_awardHelpInfo;
		private AorText myRank;
		private AorText myScore;
		private AorText myAwardBox;
		/// <summary>
		/// Shown by AwardHelpInfoView; a click on its own button fades its root out and then
		/// deactivates it.
		/// </summary>
		private GameObject rankAwardInfoView;
		private AorText awardDesc;
		private MyScrollList rankAwardScrollList;

		public override void OnAwake()
		{
			base.OnAwake();
			scrollList = transform.Find("root/scrollList").GetComponent<MyScrollList>();
			closeButton = transform.Find("root/closeBtn/close").GetComponent<AorButton>();
			gotoButton = transform.Find("root/btn_Goto").GetComponent<AorButton>();
			gotoText = gotoButton.transform.Find("text_desc").GetComponent<AorText>();
			text_leftTime = transform.Find("root/text_leftTime").GetComponent<AorText>();
			text_name = transform.Find("root/text_name").GetComponent<AorText>();
			btn_awardHelpInfo = transform.Find("root/Btn_helpInfo").GetComponent<AorButton>();
			myRank = transform.Find("root/myRank/text_myRanking").GetComponent<AorText>();
			myScore = transform.Find("root/myRank/text_myScore").GetComponent<AorText>();
			myAwardBox = transform.Find("root/myRank/text_myAwardBox").GetComponent<AorText>();
			rankAwardInfoView = transform.Find("root/AwardHelpInfoView").gameObject;
			// Starts hidden so the help panel only appears after the help button is pressed.
			rankAwardInfoView.SetActive(false);
			awardDesc = rankAwardInfoView.transform.Find("root/Award/AwardDesc").GetComponent<AorText>();
			rankAwardScrollList = rankAwardInfoView.transform.Find("root/Award/RankAward/RankScrollList").GetComponent<MyScrollList>();
		}

		protected override void OnStart()
		{
			base.OnStart();
			// The lookup must yield an ActivitySociatyData_DarkSoul, because RefreshView
			// dereferences the result straight away.
			darkSoulData = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
			RefreshView();
			// Registered after the first draw; the event passes the new ActivityState as its first
			// argument, and RefreshView uses it in place of the stored state.
			Main.Inst.GlobalEvent.AddEvent(eName.DarkSoulAttack_StateChange, RefreshView);
			closeButton.onClick.AddListener(delegate()
			{
				ShowWindowManager.Instance.CloseUI(Def.eWindowType.DarkSoulAttackWindow, null);
			});
			gotoButton.onClick.AddListener(OnGotoBtnClick);
			btn_awardHelpInfo.onClick.AddListener(AwardHelpInfoView);
			rankAwardInfoView.GetComponent<AorButton>().onClick.AddListener(delegate()
			{
				// SetActive(false) runs only in the fade's completion callback, so the panel stays
				// visible while the animation plays.
				if (rankAwardInfoView.activeInHierarchy)
				{
					rankAwardInfoView.transform.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio, delegate
					{
						rankAwardInfoView.SetActive(false);
					});
				}
			});
			var redPointPref = gotoButton.transform.Find("RedPointPref").GetComponent<RedPointPref>();
			redPointPref.Init(RedPointType.DarkSoulWindow_Call);
		}

		/// <summary>
		/// Called with no arguments from OnStart and OnTimer, and with the new state from the
		/// state-change event.
		/// </summary>
		private void RefreshView(params object[] args)
		{
			var state = darkSoulData.State;
			if (args.Length > 0)
			{
				state = (ActivityState)args[0];
			}
			text_name.text = Lang.@get("ActivityMonstaerDes", darkSoulData.Config.name, darkSoulData.DarkSoulArmyLv);
			leftTime = darkSoulData.ActivityShortInfo.GetLeftTimeCountDown();
			text_leftTime.text = darkSoulData.ActivityShortInfo.LeftTimeCountDownContent;
			// Removing before adding keeps a single one-second OnTimer registration however often
			// the view refreshes.
			TimerManager.RemoveTimer(OnTimer);
			TimerManager.AddTimer(1f, OnTimer);
			gotoText.text = state == ActivityState.AttackingBoss ? Lang.@get("ActivityTips_3") : Lang.@get("ActivityTips_2");
			// Grayed in every state except OnGoing and AttackingBoss, the two states in which
			// OnGotoBtnClick moves the map.
			UIUtils.SetButtonGray(gotoButton, state != ActivityState.OnGoing && state != ActivityState.AttackingBoss);

			// The callback treats the first list entry as the player's own record and the
			// remaining entries as the ranking in the list.
			RankModel.Inst.GetDarkSoulRankDatas(true, delegate (List<RankData> data)
			{
				// Placeholders when there is no own record: rank "-", score 0 and zero boxes.
				if (data.Count == 0 || data[0] == null)
				{
					myRank.text = Lang.@get("MyAttackRank_5") + "-";
					myScore.text = Lang.@get("MyAttackRank_6") + "0";
					myAwardBox.text = Lang.@get("MyAttackRank_7") + "0";
				}
				else
				{
					var myRankData = data[0] as DarkSoulAttackRankData;
					myRank.text = Lang.@get("MyAttackRank_5") + myRankData.Order;
					myScore.text = Lang.@get("MyAttackRank_6") + myRankData.Score;
					myAwardBox.text = Lang.@get("MyAttackRank_7") + ActivityModel.Inst.GetDarkSoulAwardBoxNum(true, myRankData.Order)[0].num;
				}
				// Dropping the own record makes index 0 of the scroll list the first ranked
				// player; a null first entry is removed as well.
				if (data.Count != 0)
					data.RemoveAt(0);

				scrollList.StartUpdataDragInfo(data.Count, delegate (Transform _transform, int _index)
				{
					// A fresh wrapper is built for each cell the list requests; it binds that
					// transform's texts and fills them.
					var item = new DarkSoulRankItem(_transform);
					item.UpdateRankData(data[_index] as DarkSoulAttackRankData);
				});
			});
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, "active_darkSoulAttack");
		}

		private void OnGotoBtnClick()
		{
			// Uses the stored state, not the one carried by the last event; Ended does nothing.
			switch (darkSoulData.State)
			{
				case ActivityState.Ended:
					break;
				case ActivityState.BossDead:
				case ActivityState.BossRunAway:
					PopViewManager.Instance.ShowFloatView(Lang.@get("ActivityTips_4"), 0.5f, 0f, false);
					break;
				case ActivityState.AttackingBoss:
					FunctionGuide.Instance.GuideMapView_Pos(darkSoulData.MapTileBossData.u, darkSoulData.MapTileBossData.v, null, MapJumpType.JustShowSelect);
					PlayerPrefsManager.Instance.Set_OperateDarkSoulActivity(true);
					break;
				case ActivityState.OnGoing:
					// Only members whose Position is at or below Vice_President7 may start the
					// call; higher values only get a tip.
					if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President7)
					{
						PopViewManager.Instance.ShowFloatView(Lang.@get("ActivityTips_5"), 0.5f, 0f, false);
					}
					else
					{
						// Two chained map jumps: first to the player's city, then, in that jump's
						// callback, to a free tile chosen near the city. The move window opens
						// only after the second jump finishes, and only if one is not already
						// open.
						FunctionGuide.Instance.GuideMapView_Pos(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY, delegate
						{
							var tileMapData = MapModel.Instance.GetMapViewCotroller().mapView;
							var randPos = RandCallPos(tileMapData);
							FunctionGuide.Instance.GuideMapView_Pos(Convert.ToInt32(randPos.x), Convert.ToInt32(randPos.y), delegate
							{
								if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.MapCityMoveWin))
								{
									ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCityMoveWin, ELoadType.Default, tileMapData, Convert.ToInt32(randPos.x), Convert.ToInt32(randPos.y), 1f, true);
								}
							}, MapJumpType.JustShowSelect);
						}, MapJumpType.JustShowSelect);
					}
					break;
				case ActivityState.Readying:
					PopViewManager.Instance.ShowFloatView(Lang.@get("ActivityTips_7"), 0.5f, 0f, false);
					break;
			}
		}


		/// <summary>
		/// Searches outward from the player's city for a tile whose sprite id passes IsNonePoint,
		/// probing offsets (i,0), (i,i) and (0,i) in that order for each ring i. For example, with
		/// the city at (100,100), ring 1 checks (101,100), then (101,101), then (100,101). In the
		/// second pass, i = 0 probes the city tile itself. The first match is returned; if none
		/// matches, the city position is returned.
		/// </summary>
		private Vector2 RandCallPos(MapTileView mapTileView)
		{
			var newPos = MapModel.Instance.myCityMapPos;
			var mirrored = false;
			for (int i = 1; i <= 5; i++)
			{
				var posV1 = newPos + new Vector2(i, 0);

				var tileMapDataV1 = MapModel.Instance.FindTileMapData((int)posV1.x, (int)posV1.y);

				if (TileMapData.IsNonePoint(tileMapDataV1.spriteId))
				{
					return posV1;
				}

				var posV2 = newPos + new Vector2(i, i);

				var tileMapDataV2 = MapModel.Instance.FindTileMapData((int)posV2.x, (int)posV2.y);
				if (TileMapData.IsNonePoint(tileMapDataV2.spriteId))
				{
					return posV2;
				}

				var posV3 = newPos + new Vector2(0, i);

				var tileMapDataV3 = MapModel.Instance.FindTileMapData((int)posV3.x, (int)posV3.y);
				if (TileMapData.IsNonePoint(tileMapDataV3.spriteId))
				{
					return posV3;
				}

				// The first time ring 5 fails, i becomes -5, so the loop runs once more with i from
				// -4 to 5 and also probes tiles on the negative side.
				if (i == 5 && !mirrored)
				{
					mirrored = true;
					i = -i;
				}
			}
			return newPos;
		}

		/// <summary>
		/// Runs once a second. For example, leftTime 2 shows 1, then 0, and the next tick reaches
		/// -1, which calls RefreshView to reseed the countdown from the activity data.
		/// </summary>
		private void OnTimer()
		{
			leftTime--;
			if (leftTime >= 0)
				text_leftTime.text = darkSoulData.ActivityShortInfo.GetLeftTimeCountDownDes(leftTime);
			else
				RefreshView();
		}

		/// <summary>
		/// Opens the reward help panel; its text and list are built only when the award list has no
		/// items yet, which makes that the first call.
		/// </summary>
		private void AwardHelpInfoView()
		{
			rankAwardInfoView.SetActive(true);

			if (rankAwardScrollList.Items.Count == 0)
			{
				var allActivityConfigs = new List<DarkSoulMonsterConfig>();

				// Loads every DarkSoulMonsterConfig; the grouping below relies on their order,
				// because ranges are built from consecutive ids.
				ConfigManager.Instance.GetConfigDic(allActivityConfigs);
				var sbStr = new StringBuilder();
				var lastQuality = 0;
				var minRanking = 1;
				var row = 0;

				// Groups consecutive configs by the quality of the first item in their first kill
				// award and writes one line per group. For example, ids 1 to 4 with qualities A,
				// A, B, B emit a 1 to 2 line for box A at i = 2 and a 3 to 4 line for box B at the
				// last entry, leaving row = 2.
				for (var i = 0; i < allActivityConfigs.Count; i++)
				{
					var awardConfig =
				ConfigManager.Instance.GetConfigFromDic<AwardConfig>(
					allActivityConfigs[i].KillAwardSid[0][2]).ParseAwardDataList()[0];

					var quality = awardConfig.GetItemData.baseData.quality;

					if (i == 0)
					{
						lastQuality = quality;
						minRanking = (int)allActivityConfigs[0].id;
					}
					if (quality != lastQuality || i == allActivityConfigs.Count - 1)
					{
						// The lower bound is the group's first id; the upper bound is the previous
						// id, or the current id for the last config. GetEmpty pads each bound so
						// short numbers line up.
						sbStr.Append(Lang.get("DarkSoulArmyAwardTips", minRanking + GetEmpty(minRanking),
							   (i == allActivityConfigs.Count - 1 ? allActivityConfigs[i].id : allActivityConfigs[i].id - 1)
							   + GetEmpty((int)allActivityConfigs[i].id - 1), Lang.get("AwardBox_" + lastQuality))).Append((i == allActivityConfigs.Count - 1 ? "" : "\n"));

						lastQuality = quality;
						minRanking = (int)allActivityConfigs[i].id;
						row++;
					}
				}
				awardDesc.text = sbStr.ToString();

				var awardRectTrans = rankAwardScrollList.transform as RectTransform;
				var otherTrans = rankAwardInfoView.transform.Find("root/Award") as RectTransform;

				// Shrinks the reward list by the height the description lines take: row font
				// heights plus the spacing between rows. For example, 2 rows at font size 20 with
				// spacing 4 remove 44 units.
				var interval = (row - 1) * awardDesc.Spacing + row * awardDesc.fontSize;
				awardRectTrans.sizeDelta -= new Vector2(0f, interval);
				// Rebuilds the parent layout immediately so the new sizes apply before the list
				// fills.
				LayoutRebuilder.ForceRebuildLayoutImmediate(otherTrans);

				// One row per kill award of the current config; columns 0 and 1 of each entry give
				// the rank range, shown as a pair when they differ.
				rankAwardScrollList.StartUpdataDragInfo(darkSoulData.DarkSoulConfig.KillAwardSid.Length,
					delegate (Transform _transform, int _index)
				{
					var minNum = darkSoulData.DarkSoulConfig.KillAwardSid[_index][0];
					var maxNum = darkSoulData.DarkSoulConfig.KillAwardSid[_index][1];

					_transform.Find("Ranking").GetComponent<AorText>().text = minNum < maxNum ? Lang.get("KeyValuePair", minNum, maxNum) : minNum.ToString();
					// The box count is looked up for the lower bound of the range.
					_transform.Find("BoxNum").GetComponent<AorText>().text = ActivityModel.Inst.GetDarkSoulAwardBoxNum(true, (int)minNum)[0].num.ToString();
				});
			}
			// Plays the same animation call as the close path but with no completion callback, so
			// the panel stays active.
			rankAwardInfoView.transform.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio);
		}

		/// <summary>
		/// Returns padding by digit count so rank numbers align: 1 to 9 get four spaces, 10 to 99
		/// get two, and zero, negative values or values above 99 get none.
		/// </summary>
		private string GetEmpty(int lv)
		{
			var whitespace = "";
			if (lv > 99)
			{
				whitespace = "";
			}
			else if (lv >= 10)
			{
				whitespace = "  ";
			}
			else if (lv > 0)
			{
				whitespace = "    ";
			}
			return whitespace;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			TimerManager.RemoveTimer(OnTimer);
			// Removing the timer stops ticks after the window is gone; the event removal pairs
			// with the subscription made in OnStart.
			Main.Inst.GlobalEvent.RemoveEvent(eName.DarkSoulAttack_StateChange);
		}

		/// <summary>
		/// Binds one ranking cell's four texts and its box icon; a new instance is created per cell
		/// callback and is not kept.
		/// </summary>
		private class DarkSoulRankItem
		{
			private AorText ranking;
			private AorText name;
			private AorText score;
			private AorText awardBoxNum;
			private AorRawImage awardBoxImg;

			public DarkSoulRankItem(Transform transform)
			{
				ranking = transform.Find("text1").GetComponent<AorText>();
				name = transform.Find("text2").GetComponent<AorText>();
				score = transform.Find("text3").GetComponent<AorText>();
				awardBoxNum = transform.Find("text4").GetComponent<AorText>();
				awardBoxImg = awardBoxNum.transform.Find("boxImage").GetComponent<AorRawImage>();
			}

			public void UpdateRankData(DarkSoulAttackRankData data)
			{
				ranking.text = data.Order.ToString();
				name.text = data.PlayerName;
				score.text = data.Score.ToString();
				var awardData = ActivityModel.Inst.GetDarkSoulAwardBoxNum(true, data.Order)[0];
				// The icon loads through a callback and is resized to its native size once loaded.
				awardBoxImg.LoadImage(awardData.GetItemData.baseData.alphaIcon, (image) => image.SetNativeSize());
				awardBoxNum.text = "X" + awardData.num;
			}
		}
	}
}
