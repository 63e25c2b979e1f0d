/*
 * Shows one map town in three tabs: town details, patrolling armies and defending armies. OnAwake
 * caches child UI references, and OnStart reads the town from the start arguments and builds the
 * tab bar, whose OnTagChange callback drives RefreshView. A patrol or defence tab opens only when
 * the town has armies in that state or that tab is already the one shown; otherwise the tab bar
 * goes back to the last shown tab and a tip appears. Both army tabs share mArmyDataList and one
 * scroll list, whose rows TeamItemInit fills. A queue-change event handler is added in OnStart and
 * removed in OnDisable, and it refreshes the view when relevant armies or the town change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
	//城镇驻军界面
	public class MapTownTeamWindow : AorWindowBase
	{
		/// <summary>
		/// 展示内容枚举类型
		/// </summary>
		private enum ShowType
		{
			/// <summary>
			/// 检查
			/// </summary>
			Examine,

			/// <summary>
			/// 巡逻中
			/// </summary>
			Patrol,

			/// <summary>
			/// 防守中
			/// </summary>
			Defence
		}

		/// <summary>
		/// 分页按钮对应ShowType列表
		/// </summary>
		List<ShowType> ShowTypeList = new List<ShowType>() {ShowType.Examine, ShowType.Patrol, ShowType.Defence};

		/// <summary>
		/// Last index.
		/// </summary>
		private int lastIndex; //0为检查,1为巡逻,2为防守

		/// <summary>
		/// The now type of the show.
		/// </summary>
		private ShowType nowShowType; //当前显示类型

		private Transform mTran;

		/// <summary>
		/// 驻军部队数量说明
		/// </summary>
		private AorText mDefencerNum;

		/// <summary>
		/// 城镇位置列表
		/// </summary>
		private List<Vector2> mCityPos;

		/// <summary>
		/// 巡逻军队数量
		/// </summary>
		private AorText mPatrolNum;

		/// <summary>
		/// Shows the per-hour patrol experience after attribute bonuses, set in
		/// OnRefreshPatrolView.
		/// </summary>
		private AorText mPatrolExpCount; //总经验 
		/// <summary>
		/// The town being shown, taken from the first start argument; mCityPos and mSpecialtyList
		/// are derived from it.
		/// </summary>
		private MapTileTownData mCityData;
		private AorButton mCloseBtn;
		/// <summary>
		/// Each row component set up by TeamItemInit is appended here.
		/// </summary>
		private List<MapTownTeamItem> mTeamList;
		/// <summary>
		/// Armies of the active army tab, sorted by start time; TeamItemInit indexes into it, so it
		/// must be set before the scroll list is filled.
		/// </summary>
		private List<MapArmyData> mArmyDataList;
		/// <summary>
		/// One scroll list serves both the patrol and the defence tab; it is hidden on the details
		/// tab.
		/// </summary>
		private MyScrollList mTownTeamList;
		private Transform mPatrolInfo;
		private Transform mDefenceInfo;
		private Transform mTownInfo;
		/// <summary>
		/// Tab bar whose tab indexes follow the order of ShowTypeList.
		/// </summary>
		private PageTagManager mPag;
		private AorText mTopText;
		private AorText text_Lv;

		//城镇信息界面成员
		private AorImage mTownInfoImage;

		private AorText mInfluenceText;
		private AorText AffiliationText;
		/// <summary>
		/// Its maximum is the barracks capacity for the town's type and level, and its value is the
		/// current barracks count.
		/// </summary>
		private Slider BarracksNumSlider;
		private AorText BarracksNumText;
		private AorText DefenceInfo;
		private AorText TroopInfo;
		//城镇特产List
		private MyScrollList mSpecialtyScroll;
		//数据来自重写的城镇表
		private List<ItemData> mSpecialtyList;
		//外城墙血量滑动条
		private Slider wallExternalSilder;
		//外城墙血量文本
		private Text wallExternalText;
		//内城墙血量滑动条
		private Slider wallInteriorSlider;
		//内城墙血量文本
		private Text wallInteriorText;
		//前置城镇文本
		private AorText mFrontCityText;
		//等级文本
		private AorText mLevelText;
		//占城影响政绩文本
		private AorText mAttackInfluenceText;

		/// <summary>
		/// 城镇特殊信息界面
		/// </summary>
		private GameObject tipsPanel; //特殊信息界面
		private AorButton tipsBtn; //特殊信息按钮
		private AorButton tips_CloseBtn; //关闭

		//锁定状态
		private bool isLock = false;

		/// <summary>
		/// Every path looked up here must exist in the window's prefab, because the cached
		/// references are used without null checks.
		/// </summary>
		public override void OnAwake()
		{
			base.OnAwake();
			mTran = transform;
			text_Lv = mTran.Find("Lv/Txt_Level").GetComponent<AorText>();
			mTownInfo = mTran.Find("TownInfo");
			mFrontCityText = UIUtils.GetChild<AorText>(mTownInfo, "Attack/frontCity");
			mLevelText = UIUtils.GetChild<AorText>(mTownInfo, "Attack/level");
			mAttackInfluenceText = UIUtils.GetChild<AorText>(mTownInfo, "Attack/influence");
			mTownInfoImage = UIUtils.GetChild<AorImage>(mTownInfo, "townImage");
			tipsBtn = mTownInfo.Find("Information").GetComponent<AorButton>();
			tipsPanel = mTownInfo.Find("Tips").gameObject;
			tips_CloseBtn = tipsPanel.transform.Find("closeBtn").GetComponent<AorButton>();
			mInfluenceText = UIUtils.GetChild<AorText>(mTownInfo, "Information/InfluenceText");
			AffiliationText = UIUtils.GetChild<AorText>(mTownInfo, "Information/AffiliationText");
			BarracksNumSlider = UIUtils.GetChild<Slider>(mTownInfo, "Information/BarracksNum/Slider");
			BarracksNumText = UIUtils.GetChild<AorText>(mTownInfo, "Information/BarracksNum/Slider/Text");
			DefenceInfo = UIUtils.GetChild<AorText>(mTownInfo, "Information/DefenceInfo");
			TroopInfo = UIUtils.GetChild<AorText>(mTownInfo, "Information/TroopInfo");
			mSpecialtyScroll = UIUtils.GetChild<MyScrollList>(mTownInfo, "SpcialGoods/ScrollRect");
			wallExternalSilder = mTownInfo.Find("wallExternalSilder").GetComponent<Slider>();
			wallExternalText = wallExternalSilder.transform.Find("Num").GetComponent<Text>();
			wallInteriorSlider = mTownInfo.Find("wallInteriorSlider").GetComponent<Slider>();
			wallInteriorText = wallInteriorSlider.transform.Find("Num").GetComponent<Text>();
			mPatrolInfo = mTran.Find("PatrolInfo");
			mPatrolNum = UIUtils.GetChild<AorText>(mPatrolInfo, "Num");
			mPatrolExpCount = UIUtils.GetChild<AorText>(mPatrolInfo, "ExpNum");
			mDefenceInfo = mTran.Find("DenfenceInfo");
			mDefencerNum = UIUtils.GetChild<AorText>(mDefenceInfo, "Num");
			mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "btn_close/close");
			mTownTeamList = UIUtils.GetChild<MyScrollList>(mTran, "Panel/ScrollRect");
			mTownTeamList.ItemLoadType = ScrollItemLoadType.Single;
			mPag = UIUtils.GetChild<PageTagManager>(mTran, "TopPageTagPref");
			mTopText = UIUtils.GetChild<AorText>(mTran, "Background/Txt_Title");
		}

		protected override void OnStart()
		{
			base.OnStart();
			var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownTeamWindow);
			// The town must be read first, because the position list, the specialty list and the
			// tab setup below all use it.
			mCityData = args[0] as MapTileTownData;
			mCityPos = MapUtils.GetMapCityPosListVec(mCityData);
			//从重写的配置表中拿到城镇特产列表数据
			mSpecialtyList = ItemData.GetItemDataByLong(mCityData.Config.townSpecialtyItem);
			// mSpecialtyList is set before this call because the town details tab reads it
			// whenever it refreshes.
			InitShowPanel();
			InitBtnEvent();
			InitGlobalEvent();
			//城镇信息界面的一些按钮点击小尝试操作
			tipsBtn.onClick.AddListener(() =>
			                            {
				                            tipsPanel.gameObject.SetActive(true);
			                            });
			tips_CloseBtn.onClick.AddListener(() =>
			                                  {
				                                  tipsPanel.gameObject.SetActive(false);
			                                  });
		}

		/// <summary>
		/// 按钮事件
		/// </summary>
		private void InitBtnEvent()
		{
			UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseBtnOnClick);
		}

		/// <summary>
		/// 初始化展示界面
		/// </summary>
		private void InitShowPanel()
		{
			text_Lv.text = Lang.get("Common_Level_4", mCityData.Lv.ToString());
			mPag.needInitCallBack = true;
			var normalIconsName = new List<string>()
			                      {
				                      GameUtils.GetTagIconName(NewTagIconType.CheckView, TagState.UnSelect),
				                      GameUtils.GetTagIconName(NewTagIconType.Patrol, TagState.UnSelect),
				                      GameUtils.GetTagIconName(NewTagIconType.Garrison, TagState.UnSelect),
			                      };
			var SelectIconsName = new List<string>()
			                      {
				                      GameUtils.GetTagIconName(NewTagIconType.CheckView, TagState.Select),
				                      GameUtils.GetTagIconName(NewTagIconType.Patrol, TagState.Select),
				                      GameUtils.GetTagIconName(NewTagIconType.Garrison, TagState.Select),
			                      };
			// The three empty labels give icon-only tabs, and entry i of each icon list belongs to
			// tab i: check, patrol, garrison, in the same order as ShowTypeList.
			mPag.InitData(new List<string>() {"", "", ""},
			              normalIconsName,
			              SelectIconsName, OnTagChange, null, new Vector2(0, -106f), 0, false,
			              @"Atlas/NewTagIcon/NewTagIconAtlas_RGB");
			// The town type name comes from a key built from spriteId, so spriteId 3 looks up
			// "SociatyCityType3", and the result is combined with the configured town name.
			mTopText.text = Lang.get("Common_Replace_1", Lang.get(string.Format("SociatyCityType{0}", mCityData.spriteId)),
			                         mCityData.Config.name);
		}

		/// <summary>
		/// 页签改变内容
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="newObj">New object.</param>
		/// <param name="oldObj">Old object.</param>
		private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
		{
			// Index must be 0 to 2, matching ShowTypeList.
			nowShowType = ShowTypeList[index];
			RefreshView();
		}

		private void RefreshView()
		{
			switch (nowShowType)
			{
				case ShowType.Examine: //检查
					mPatrolInfo.gameObject.SetActive(false);
					mDefenceInfo.gameObject.SetActive(false);
					mTownInfo.gameObject.SetActive(true);
					mTownTeamList.gameObject.SetActive(false);
					OnRefreshTownInfoView();
					// lastIndex holds the last tab that was actually shown, so a refused army tab
					// can send the tab bar back to it.
					lastIndex = (int)nowShowType;
					break;

				case ShowType.Patrol: //巡逻
					// The ?. turns a missing list into a false comparison, so null counts as no
					// armies. The lastIndex check lets an already open patrol tab refresh even
					// after its last army leaves, so it shows an empty list and does not bounce
					// away.
					if ((MapFuncMenuManage.Inst.GetArmyData(mCityData.GetCityPosStr(), FormationState.Patrol)?.Count > 0 ||
					     lastIndex == (int)nowShowType))
					{
						mPatrolInfo.gameObject.SetActive(true);
						mDefenceInfo.gameObject.SetActive(false);
						mTownInfo.gameObject.SetActive(false);
						mTownTeamList.gameObject.SetActive(true);
						OnRefreshPatrolView();
						lastIndex = (int)nowShowType;
					}
					else
					{
						// Sends the tab bar back to the last shown tab and shows a floating tip
						// explaining why this tab could not open.
						mPag.TagClick(lastIndex);
						PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTeamWindow_Patrol_Tips"));
					}

					break;
				case ShowType.Defence: //驻守
					// Defence armies are looked up by the integer town position turned to a
					// string, while patrol armies use GetCityPosStr.
					if ((MapFuncMenuManage.Inst.GetArmyData(mCityData.GetCityPosInt().ToString(),
					                                        FormationState.Mapcity_Defense)?.Count > 0 || lastIndex == (int)nowShowType))
					{
						mPatrolInfo.gameObject.SetActive(false);
						mDefenceInfo.gameObject.SetActive(true);
						mTownInfo.gameObject.SetActive(false);
						mTownTeamList.gameObject.SetActive(true);
						OnRefreshDefenceView();
						lastIndex = (int)nowShowType;
					}
					else
					{
						mPag.TagClick(lastIndex);
						PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTeamWindow_Defence_Tips"));
					}

					break;
			}
		}

		/// <summary>
		/// 初始化全局事件
		/// </summary>
		private void InitGlobalEvent()
		{
			//队伍发生变化时刷新界面
			Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnRefreshView);
		}

		/// <summary>
		/// 点击关闭按钮事件
		/// </summary>
		private void CloseBtnOnClick()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTeamWindow);
		}

		/// <summary>
		/// 当收到服务器推送消息时“队伍发生变化时刷新界面”
		/// </summary>
		/// <param name="msgs"></param>
		private void OnRefreshView(params object[] msgs)
		{
			// msgs[0] carries the queue type, and for army messages msgs[2] carries the
			// MapArmyData.
			switch ((MSGQueueType)msgs[0])
			{
				case MSGQueueType.Formation:
				case MSGQueueType.OtherArmyState:
					var armydata = msgs[2] as MapArmyData;
					if (armydata == null) return;
					// && binds tighter than ||, so this reads as: a defending or patrolling army
					// whose end position is in this town, or a returning army whose start position
					// is in this town. For example, an army leaving this town refreshes the view
					// so it drops off the list.
					if (((armydata.State == FormationState.Mapcity_Defense) ||
					     (armydata.State == FormationState.Patrol)) && mCityPos.Contains(armydata.endPos) ||
					    ((armydata.State == FormationState.March_GoBack) && mCityPos.Contains(armydata.startPos)))
					{
						if ((MSGQueueType)msgs[0] == MSGQueueType.OtherArmyState)
						{
							// For another player's army, the garrison's fight value and player
							// name are fetched first and copied onto armydata before the view
							// refreshes.
							FormationManager.Instance.GetGarrisonFriendArmy(armydata, (obj) =>
							                                                          {
								                                                          var info =
									                                                          obj as OtherFormationData;
								                                                          armydata.fightValue =
									                                                          info.FightValue.ToString();
								                                                          armydata.userName =
									                                                          info.PlayerName;
								                                                          // The reply can arrive after the window is
								                                                          // destroyed; Unity's overloaded == makes a destroyed
								                                                          // component equal null, so the refresh is skipped.
								                                                          if (this == null) return;
								                                                          RefreshView();
							                                                          });
						}
						else
						{
							RefreshView();
						}
					}

					break;
				case MSGQueueType.MapCityState:
					// Town state changes refresh the details panel even when another tab is on
					// screen.
					OnRefreshTownInfoView();
					break;
			}
		}

		/// <summary>
		/// 根据筛选条件刷新城镇信息界面
		/// </summary>
		private void OnRefreshTownInfoView()
		{
			// The town picture is loaded only once; later refreshes keep the sprite already set.
			if (mTownInfoImage.sprite == null)
			{
				var imageName = string.Format("city_{0}", mCityData.spriteId);
				mTownInfoImage.LoadImage("Atlas/CityTownIcon/RGBA/CityTownIcon_RGBA", imageName, texture => { texture.SetNativeSize(); });
			}

			wallExternalSilder.gameObject.SetActive(true);
			wallExternalText.text = Lang.get("Map_WallHp_Desc", GameUtils.NumToFormatString(mCityData.externalDefenceData.NowWallHp),
			                                 GameUtils.NumToFormatString(mCityData.externalDefenceData.MaxWallHp));
			// Both wall sliders use the maximum wall HP as their range and the current HP as their
			// value, for example 3000 of 5000.
			wallExternalSilder.maxValue = mCityData.externalDefenceData.MaxWallHp;
			wallExternalSilder.value = mCityData.externalDefenceData.NowWallHp;
			wallInteriorSlider.gameObject.SetActive(true);
			wallInteriorText.text = Lang.get("Map_WallHp_Desc", GameUtils.NumToFormatString(mCityData.interiorDefenceData.NowWallHp),
			                                 GameUtils.NumToFormatString(mCityData.interiorDefenceData.MaxWallHp));
			wallInteriorSlider.maxValue = mCityData.interiorDefenceData.MaxWallHp;
			wallInteriorSlider.value = mCityData.interiorDefenceData.NowWallHp;
			mInfluenceText.text = mCityData.Config.Power.ToString();
			// An empty army group short name shows the "none" text; otherwise the name is shown in
			// brackets.
			AffiliationText.text = string.IsNullOrEmpty(mCityData.armGroupSimpleName)
				? Lang.get("Common_Null")
				: Lang.get("Common_Bracket", mCityData.armGroupSimpleName);
			// Shows the number of fighting armies in the outer defence against the maximum number
			// of NPC defenders.
			DefenceInfo.text = Lang.get("Common_Num_1", mCityData.externalDefenceData.fightArmyInfo.Count,
			                            mCityData.externalDefenceData.NpcDefencerMaxNum);
			TroopInfo.text = mCityData.GetNpcTroopsNum().ToString();
			// Capacity comes from the level config, keyed by the town type from the mini-map data.
			var barracksCapacity = mCityData.LvConfig.GetTownLvAttrValue(mCityData.GetMiniMapData().TownType, TownLvAttrType.BarracksCapacity);
			BarracksNumSlider.maxValue = barracksCapacity;
			BarracksNumSlider.value = mCityData.BarracksNum;
			BarracksNumText.text = Lang.get("MapCityInfoWindowController_5", mCityData.BarracksNum, barracksCapacity);
			var conditionNames = mCityData.Config.GetConditionName();
			var sb = new System.Text.StringBuilder();
			// The prerequisite town names are joined with commas, so ["A","B"] gives "A,B", and a
			// null or empty array gives the "none" text.
			if (conditionNames == null || conditionNames.Length == 0) sb.Append(Lang.get("Common_Null"));
			else
			{
				for (var i = 0; i < conditionNames.Length; i++)
				{
					sb.Append(conditionNames[i]);
					if (i != conditionNames.Length - 1) sb.Append(",");
				}
			}

			mFrontCityText.text = Lang.get("MapTownTeamWindow_Front_Desc", sb.ToString());
			// An attack army group level of zero or below shows the "none" text instead of a
			// level.
			mLevelText.text = mCityData.Config.atkArmyGroupLv <= 0
				? Lang.get("Common_Null")
				: Lang.get("MapTownTeamWindow_Level_Desc", mCityData.Config.atkArmyGroupLv);
			mAttackInfluenceText.text = Lang.get("MapTownTeamWindow_Influence_Desc", mCityData.Config.AttackTownPower);
			//应用重写的城镇表数据
			mSpecialtyScroll.StartUpdataDragInfo(mSpecialtyList.Count, InitSpecialtyItem);
		}

		/// <summary>
		/// 初始化城镇特产滚动列表
		/// </summary>
		/// <param name="tran"></param>
		/// <param name="index"></param>
		private void InitSpecialtyItem(Transform tran, int index)
		{
			var itemPref = tran.GetComponent<ItemPref>();
			itemPref.SetData(mSpecialtyList[index]);
			// Specialty items are shown unselected and without their names.
			itemPref.SetSelect(false, false);
			itemPref.ShowName(false);
		}

		/// <summary>
		/// 刷新城镇巡逻界面
		/// </summary>
		private void OnRefreshPatrolView()
		{
			// Guards against a call that arrives after the window has been destroyed.
			if (this == null) return;
			mArmyDataList = MapFuncMenuManage.Inst.GetArmyData(mCityData.GetCityPosStr(), FormationState.Patrol);
			// The hourly patrol experience comes from the level config for the town's map show
			// type. It is then raised by the Sociaty_City_PatrolExp bonus and truncated to int, so
			// 12.7 shows as 12.
			var data = mCityData.LvConfig.GetTownLvAttrValue((TileDataType)mCityData.Config.mapShowType, TownLvAttrType.PatrolExpPerHour);
			int dataInt = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(data, AddAttrType.Sociaty_City_PatrolExp);
			mPatrolExpCount.text = Lang.get("Common_Time_Hour", dataInt);
			// With no patrol list, the scroll list is emptied and the count shows 0 of the patrol
			// maximum.
			if (mArmyDataList == null)
			{
				mTownTeamList.StartUpdataDragInfo(0, TeamItemInit);
				mPatrolNum.text = Lang.get("Common_Num_1", 0, mCityData.GetMaxNumPatrol());
			}
			else
			{
				// The sorted copy replaces the field, so row i in TeamItemInit is the army with
				// the i-th earliest start time.
				mArmyDataList = mArmyDataList.OrderBy(p => p.startTime).ToList();
				mPatrolNum.text = Lang.get("Common_Num_1", mArmyDataList.Count, mCityData.GetMaxNumPatrol());
				mTownTeamList.StartUpdataDragInfo(mArmyDataList.Count, TeamItemInit);
			}
		}

		/// <summary>
		/// 刷新城镇驻守界面
		/// </summary>
		private void OnRefreshDefenceView()
		{
			// Same destroyed-window guard as in the patrol view.
			if (this == null) return;
			mArmyDataList = MapFuncMenuManage.Inst.GetArmyData(mCityData.GetCityPosInt().ToString(),
			                                                   FormationState.Mapcity_Defense);
			// With no defence list, the scroll list is emptied and the count shows 0 of the
			// defender maximum.
			if (mArmyDataList == null)
			{
				mTownTeamList.StartUpdataDragInfo(0, TeamItemInit);
				mDefencerNum.text = Lang.get("Common_Num_1", 0, mCityData.GetMaxNumDefencer());
			}
			else
			{
				mArmyDataList = mArmyDataList.OrderBy(p => p.startTime).ToList();
				mDefencerNum.text = Lang.get("Common_Num_1", mArmyDataList.Count, mCityData.GetMaxNumDefencer());
				mTownTeamList.StartUpdataDragInfo(mArmyDataList.Count, TeamItemInit);
			}
		}

		/// <summary>
		/// 当要被关闭时候Disable执行
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			// Removes the handler that InitGlobalEvent added, so queue events stop reaching this
			// window once it is disabled.
			Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnRefreshView);
		}

		/// <summary>
		/// 队伍列表显示
		/// </summary>
		private void TeamItemInit(Transform tran, int index)
		{
			if (mTeamList == null)
			{
				mTeamList = new List<MapTownTeamItem>();
			}

			// Rows can be reused by the scroll list, so an existing MapTownTeamItem is kept and
			// one is added only on first use.
			var item = tran.gameObject.GetComponent<MapTownTeamItem>();
			if (item == null)
			{
				item = tran.gameObject.AddComponent<MapTownTeamItem>();
			}

			// The army state follows the active tab: Patrol gives Patrol, and any other tab gives
			// Mapcity_Defense.
			item.Init(mArmyDataList[index], mCityData,
			          nowShowType == ShowType.Patrol ? FormationState.Patrol : FormationState.Mapcity_Defense);
			mTeamList.Add(item);
		}
	}
}
