/*
 * Shows one map town's patrol, task and donate tabs in a single window. OnAwake caches the UI
 * children. OnStart reads the start arguments: the town tile data, an optional starting tab and an
 * optional map view. ShowPanel then fills the top panel and hands the tab list and OnTagChange to
 * the tab manager. Each tab change shows the matching child panel and calls OnRefreshView, which
 * picks the top panel and reloads that tab's content. Task data is requested from the server only
 * when the model says it is stale. The patrol button goes through formation selection, a state
 * check and a network request. A global event refreshes the window until OnDestroy removes the
 * handler.
 */
namespace GameLib
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using HonorCore;
	using HonorCore.Enent;
	using HonorCore.Misc;
	using HonorCore.Net;
	using HonorCore.Net.Erl;
	using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorFore.Asset;


	public class MapTownTaskWindow : AorWindowBase

	{
		private Text textTitle;   //标题

		private Text cityInfo;    //城市名和等级
		private Slider cityExpSlider;  //城市经验滑块
		private Text  cityExpInfo;    //城市经验信息

		private AorButton helpBtn;       //帮助按钮
		private List<Transform> techItemList;        //城市科技列表

		private PageTagManager phm;   //选项卡管理

		private MyScrollList taskList;//任务滑块
		private MyScrollList donateList; //贡献滑块

		private Transform m_Confirm;    //父物体
		private Text InfoTip2;    //文本
		private Text InfoTip1;   //文本

		private List<ShowType> ShowTypeList; //显示类型的种类
		private List<string> ShowTypeNameList;  //显示类型的文本名字
		private ShowType nowShowType; //现在显示的类型

		private MapTileTownData tileData;  //城市数据
		private MiniMapTownData showData;  //小地图城市数据


		private Transform TopPanel1;  //父物体
		private Transform TopPanel2;  //父物体

		private AorButton mGoToPatrolBtn; //派遣以及跳转按钮
		private AorText mGotoPatrolNum; //派遣协防部队数量
		/// <summary>
		/// Read from showData on every access, so it is only valid after ShowPanel sets showData,
		/// and it follows the new record after UpdateTownData replaces it.
		/// </summary>
		private MapTownLvConfig townLvConfig { get { return showData.GetCurrTownLvConfig(); }}
		private Text _townNameText; //城市名
		private Text _lvText;  //等级文本
		private MapTileView mapView;  //地图视图
		/// <summary>
		/// ShowPanel and all refresh methods use these cached references, so this lookup by
		/// hierarchy path must run before any of them.
		/// </summary>
		public override void OnAwake()
		{
			base.OnAwake();
			mTran = this.transform;
			m_Confirm = mTran.Find("Confirm");
			mTran.Find("Confirm/Background/btnClose/close").GetComponent<AorButton>().onClick.AddListener(Close);
			textTitle = UIUtils.GetChild<Text>(m_Confirm,"Background/Txt_Title");
			_lvText = UIUtils.GetChild<Text>(m_Confirm, "Lv/Txt_Level");
			TopPanel1 = m_Confirm.Find("TopPanel1");
			TopPanel2 = m_Confirm.Find("TopPanel2");
			cityInfo = TopPanel1.Find("Name").GetComponent<Text>();
			cityExpSlider = TopPanel1.Find("Slider").GetComponent<Slider>();
			InfoTip1 = TopPanel1.Find("ListTip").GetComponent<Text>();
			cityExpInfo = cityExpSlider.transform.Find("Num").GetComponent<Text>();

			_townNameText = TopPanel2.Find("TownName").GetComponent<Text>();
			InfoTip2 = TopPanel2.Find("ListTip").GetComponent<Text>();

			helpBtn = m_Confirm.Find("HelpBtn").GetComponent<AorButton>();
			techItemList = new List<Transform>();

			taskList = m_Confirm.Find("Task/TaskList").GetComponent<MyScrollList>();
			phm = m_Confirm.Find("TopPageTagPref").GetComponent<PageTagManager>();
			donateList = m_Confirm.Find("Donate/DonationList").GetComponent<MyScrollList>();
			mGotoPatrolNum = UIUtils.GetChild<AorText>(m_Confirm, "Patrol/PartolBtn/number");
			mGoToPatrolBtn = UIUtils.GetChild<AorButton>(m_Confirm, "Patrol/PartolBtn");
		}

		/// <summary>
		/// The order of ShowTypeList sets each tab's index. ShowTypeNameList and the icon lists in
		/// ShowPanel are read with the same index, so all of them must keep the Patrol, Task,
		/// Donate order.
		/// </summary>
		public MapTownTaskWindow()
		{
			ShowTypeList = new List<ShowType>(){ShowType.Patrol,ShowType.Task,ShowType.Donate}; 
			ShowTypeNameList = new List<string> { Lang.get("MapTownTaskWindow_TagName1"), Lang.get("MapTownTaskWindow_TagName2"), Lang.get("MapTownTaskWindow_TagName3") };
		}
		/// <summary>
		/// OnTagChange finds each tab's panel by the member's name under Confirm, so a child named
		/// Task, Donate or Patrol must exist for every member.
		/// </summary>
		public enum ShowType
		{
			Task,
			Donate,
			Patrol,
		}

		public void Close()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTaskWindow, null);
		}

		Transform mTran;
		protected override void OnStart()
		{
			base.OnStart();
			// args[0] must be the MapTileTownData. args[1], when present, is unboxed as a
			// ShowType: {town, ShowType.Donate} opens on tab index 2. args[2] is an optional
			// MapTileView that is passed on to the formation window.
			object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownTaskWindow);
			MapTileTownData args0 = args[0] as MapTileTownData;
			nowShowType = ShowTypeList[0];
			//如果传来的参数有第二个，意思就是需要转到的页面就是ShowType这一页
			if (args.Length > 1)
			{
				nowShowType = (ShowType)args[1];
			}
			if (args.Length > 2)
			{
				mapView = args[2] as MapTileView;
			}
			ShowPanel(args0);
			InitBtnEvent();
			// OnDestroy removes this handler, so the event only refreshes a live window.
			Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapTownTaskWindow, OnRefresh);
		}
		private void OnRefresh(params object[] args)
		{
			OnRefreshView();
		}
		void ShowPanel(MapTileTownData _tileData)
		{
			// showData is derived from the tile data, and RefreshTopPanel and townLvConfig both
			// read it.
			tileData = _tileData;
			showData = tileData.GetMiniMapData();
			RefreshTopPanel();
			//左上角导航页
			phm.needInitCallBack = true;
			List<string> normallist = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.Patrol, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.TownTask, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.TownDonate, TagState.UnSelect) };
			List<string> touchlist = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.Patrol, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.TownTask, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.TownDonate, TagState.Select) };
			// The selected index comes from the starting type: Task gives IndexOf 1, and no second
			// argument gives 0 (Patrol).
			phm.InitData(ShowTypeNameList, normallist, touchlist, OnTagChange, null, new Vector2(2.5f, -104), ShowTypeList.IndexOf(nowShowType), false);
		}


		private void InitBtnEvent()
		{
			UIUtils.JustAddOneButtonEvent(mGoToPatrolBtn, GoToPatrolBtn);
		}

		private void GoToPatrolBtn()
		{
			// CanCheck gates the flow here and again inside the callback, because the patrol state
			// can change while the player is choosing a formation.
			if (!tileData.mPatrolData.CanCheck())
				return;
			//皇城派遣跳转协防
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, new CallBack<int>((formationIndex) => {
				// formationIndex is the key the formation window returns, and it is used both for
				// the lookup and for the explore request.
				FormationData selectData = FormationManager.Instance.FormationDic[formationIndex];
				MapFuncMenuManage.Inst.ForamtionStateCheck(selectData, PlayerMapFunc.Patrol, new CallBack(() =>
				{
					if (!tileData.mPatrolData.CanCheck())
						return;
					// Only after the server replies does the code close the formation picker and
					// this window, mark the formation as marching, and raise the local used-patrol
					// count that RefreshPatrolPanel reads.
					GameNetBase.getNet<MapNet>().ArmyToMapExplore(formationIndex, tileData.Config.id, (msg)=> {
						//因为无论是跳转过来还是主动过来，只要派遣过去，就需要关闭下面那个窗口
						Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
						ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTaskWindow);
						FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
						MapCityDefenceInfoModel.Inst.usePatrolCount+=1;
						OnRefreshView();
					});
				}));
			}), tileData,mapView,PlayerMapFunc.ChengChiRenWu);
		}


		/// <summary>
		/// 选项卡的点击回码按钮
		/// </summary>
		/// <param name="index"></param>
		/// <param name="newobj"></param>
		/// <param name="oldobj"></param>
		void OnTagChange(int index, GameObject newobj, GameObject oldobj)
		{
			// The tab index selects the title and the current type from the two parallel lists.
			textTitle.text = ShowTypeNameList[index];
			nowShowType = ShowTypeList[index];
			for (int i = 0; i < ShowTypeList.Count; i++)
			{
				var type = ShowTypeList[i];
				var tran = m_Confirm.Find(type.ToString());
				// Exactly one tab panel stays active: the one whose position matches the clicked
				// index.
				tran.gameObject.SetActive(i == index);
			}
			OnRefreshView();
		}

		//按照当前选择的类型得到不同的文本
		void OnRefreshView()
		{
			// Patrol and Donate use TopPanel2 and InfoTip2, while Task uses TopPanel1 with the
			// city experience bar and InfoTip1.
			switch (nowShowType)
			{
				case ShowType.Patrol:
					TopPanel1.gameObject.SetActive(false);
					TopPanel2.gameObject.SetActive(true);
					// This clears any leftover donate text; RefreshPatrolPanel then writes the
					// patrol tip.
					InfoTip2.text = "";
					RefreshPatrolPanel();
					break;
				case ShowType.Task:
					TopPanel1.gameObject.SetActive(true);
					TopPanel2.gameObject.SetActive(false);
					// The tip shows today's claimed task count against the daily maximum.
					InfoTip1.text = Lang.get("Map_TownTask_Tip2", MapTownTaskModel.Inst.TodayGetTaskNum(), MapTownTaskModel.Inst.MaxCanGetCount);
					GetTownTask(); //从服务器获得数据，现在可以领取的数据
					break;

				case ShowType.Donate:
					TopPanel1.gameObject.SetActive(false);
					TopPanel2.gameObject.SetActive(true);
					int MaxDonateCount = PlayerModel.Inst.GetTownMaxDonateCount(); //获得当前阶级的最大数量
					int curDonateCount = PlayerModel.Inst.TownDonateCount; 	
					InfoTip2.text = Lang.get("Map_TownDonate_Tip8", curDonateCount, MaxDonateCount);
					RefreshDonateList();
					break;
			}
		}


		/// <summary>
		/// The slider uses the current level's segment as its maximum and the progress beyond that
		/// level as its value. A town at max level shows the max-level text instead of the numbers.
		/// It also calls OnRefreshView, so the active tab reloads whenever the top panel does.
		/// </summary>
		void RefreshTopPanel()
		{
			_townNameText.text = showData.config.name;
			cityInfo.text = showData.config.name;
			_lvText.text = Lang.get("Sociaty_TownInfo_Patrol_Desc_3",showData.Lv);
			cityExpSlider.maxValue = showData.GetCurrentLVSegment;
			cityExpSlider.value = showData.GetCurrentLVBeyond;
			if (showData.Lv < showData.config.maxlevel)
			{
				cityExpInfo.text = Lang.get("Common_Num_1", showData.GetCurrentLVBeyond, showData.GetCurrentLVSegment);
			}
			else
			{
				cityExpInfo.text = Lang.get("Common_ReachMaxLevel");
			}
			OnRefreshView();
			UIUtils.JustAddOneButtonEvent(helpBtn, () =>
			{
				var desc = "";
				// nowShowType is read when the button is clicked, so the help text follows the tab
				// that is open at that moment.
				switch (nowShowType)
				{
					case ShowType.Task:
						desc = Lang.getLang("CityTownTaskDesc");
						break;
					case ShowType.Donate:
						desc = Lang.getLang("CityTownDonateDesc");
						break;
					case ShowType.Patrol:
						desc = Lang.getLang("CityTownPatrolDesc");
						break;
				}

				List<string> oneDescList = new List<string>();
				oneDescList.Add(desc);
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownTaskInfoWindow, ELoadType.Default, oneDescList);
			});
		}
		
		List<float> itemGridTempSize = new List<float>() { 116, 237 };
		Vector3 tempItemPos = Vector3.zero;
		/// <summary>
		/// 刷新城池任务列表
		/// </summary>
		void RefreshTaskList()
		{
			List<TownTaskData> taskTownList = MapTownTaskModel.Inst.GetTownTaskList(showData.config.id);
			// With no tasks, the scroll list is left untouched.
			if (taskTownList.Count == 0) return;  //任务列表为0是直接返回
			taskList.StartUpdataDragInfo(taskTownList.Count, (item, index) =>
			{
				// Each row is bound lazily by index as the scroll list creates or reuses items
				// from the given prefab path.
				item.GetComponent<MapTownTaskItem>().SetData(taskTownList[index], taskList);  //为每一行的任务给相应的值
			}, "TSUprefabs/MapTownTaskWindow/MapTownTaskItem");
		}

/// <summary>
/// 城池任务切换按钮的时候回调
/// </summary>
		void GetTownTask()
		{
			// Only the Task case loads data, and the list is hidden on any other tab.
			taskList.gameObject.SetActive(nowShowType == ShowType.Task);
			switch (nowShowType)
			{
				case ShowType.Task:
					if (MapTownTaskModel.Inst.IsNeedRefreshTownTask(showData.config.id))  //是否需要重新请求
					{
						GameNetBase.getNet<TaskSystemNet>().GetTownTaskList(showData.config.id, (obj) =>
						{
							// The reply is stored in the model first, so RefreshTaskList reads the
							// fresh list through GetTownTaskList.
							MapTownTaskModel.Inst.InitTownTaskList(showData.config.id, obj as ErlArray);
							RefreshTaskList();
						});
					}
					else
					{
						RefreshTaskList();
					}
					break;
			}
		}


		/// <summary>
		/// 刷新城池的贡献列表
		/// </summary>
		private void RefreshDonateList()
		{
			donateList.gameObject.SetActive(nowShowType == ShowType.Donate);
			if (nowShowType != ShowType.Donate) return;
			// There is one row for each donatable resource type at the town's current level. Each
			// item gets the tile data, its index and this window.
			donateList.StartUpdataDragInfo(townLvConfig.DonateResType.Length, (item, index) =>
			{
				item.GetComponent<MapTownDonateItem>().SetData(tileData, index, this);
			}, "TSUprefabs/MapTownTaskWindow/MapDonationItem");
		}

		private void RefreshPatrolPanel()
		{
			if (MapCityDefenceInfoModel.Inst.patrolMaxNum == MapCityDefenceInfoModel.Inst.usePatrolCount)
			{
				// The remaining count is max minus used: patrolMaxNum 5 and usePatrolCount 2 show
				// "3" with 5.
				mGotoPatrolNum.text = Lang.get("Sociaty_TownInfo_Patrol_Desc_1",(MapCityDefenceInfoModel.Inst.patrolMaxNum - MapCityDefenceInfoModel.Inst.usePatrolCount).ToString(), MapCityDefenceInfoModel.Inst.patrolMaxNum);
			}
			else
			{
				mGotoPatrolNum.text = Lang.get("Sociaty_TownInfo_Patrol_Desc_1", (MapCityDefenceInfoModel.Inst.patrolMaxNum - MapCityDefenceInfoModel.Inst.usePatrolCount).ToString(), MapCityDefenceInfoModel.Inst.patrolMaxNum);
			}
			// The defenders already stationed are shown against the town's patrol capacity.
			InfoTip2.text = Lang.get("Sociaty_TownInfo_Patrol_Desc_2", tileData.interiorDefenceData.userArmyInfo.Count,
				tileData.GetMaxNumPatrol());
		}

		public void UpdateTownData()
		{
			// The town record is refetched by SID so the top panel shows the current level and
			// experience.
			showData = MapTownModel.Instance.TownDataS[showData.SID];
			RefreshTopPanel();
			// RefreshTopPanel has already run OnRefreshView, and this then redraws the visible
			// rows of the active list.
			if (nowShowType == ShowType.Donate)
			{
				donateList.RefreshAllShowItem();
			}
			if (nowShowType == ShowType.Task)
			{
				taskList.RefreshAllShowItem();
			}
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Pairs with the AddEvent in OnStart.
			Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapTownTaskWindow, OnRefresh);
		}
	}
}
