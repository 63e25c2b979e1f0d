/*
 * Drives the barracks recruitment window. OnStart finds the UI nodes under "Window#", wires the
 * buttons and global events, then loads the cost-item prefab asynchronously, and that load's
 * callback makes the first RefreshView call. RefreshView shows one of three panels based on
 * BarracksModel.Inst.RecruitType. The idle panel lets the player pick a count and recruit with
 * items or diamonds, the recruiting panel is refreshed every second by a timer, and the harvest
 * panel shows a full bar. chooseCount is shared by the slider, the +/- buttons, RefreshCost and
 * both recruit buttons. Each path that changes it calls RefreshCost so the labels and cost rows
 * stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
	public class BarracksWindow : AorWindowBase
	{
        #region 界面
        //兵营各状态页面
        private Transform beforePanel;
        private Transform afterPanel;
        private Transform endPanel;
        //按钮
        private AorButton m_close;
		private AorButton rightBtn;
		private AorButton leftBtn;
		private AorButton afterRightBtn;
		private AorButton afterLeftBtn;
		private AorButton afterItemSpeedBtn; 
		private AorButton beforeSliderAddBtn;
		private AorButton beforeSliderRemoveBtn;
		private AorButton endHarvestBtn;
        
		//兵营必备Panel
		private Text buildingName;							//建筑名字
		private Text buildingLv;                            //等级
		//消耗组
		private GameObject m_objCostFab;
		private Transform resCostGrid;						//消耗组
		//空闲PAnel
		private Text costTimeLabel;							//消耗时间
		private Text costRmbLabel;							//所需钻石
		//正在补充panel
		private Text surplusTimeLabel;						//剩余时间
		private Text surplusTimeCostLabel;					//完成剩余时间需要的钻石
        private AorText text_recruitLimit;
		//等待收取panel
		private Text recruitingTip;							//正在补充Tip
		private Text endTip;								//收取完成Tip

		//slider
		private Slider slider;
		private Slider slider_Time;
		private Slider slider_Time2;

        private AorText text_ChooseCount;
        private AorText text_soldierNum;
        #endregion
        /// <summary>
        /// Pooled cost-row components. RefreshCost grows this list on demand and never removes from
        /// it; rows beyond the current cost list are hidden rather than destroyed.
        /// </summary>
        private List<ResCostItem> m_barrackCostList = new List<ResCostItem>();
        /// <summary>
        /// Number of soldiers chosen for the next recruit. In the idle panel it follows the slider,
        /// whose range is 0..CanRecruitNum.
        /// </summary>
        private int chooseCount = 0;
		protected override void OnStart ()
		{
			base.OnStart();

            // Every later lookup is relative to this child. A wrong path makes Find return null,
            // and the chained GetComponent call then throws.
            Transform tran = transform.Find("Window#");
            buildingName = tran.Find("Background/Txt_Title").GetComponent<Text>();
            buildingLv = tran.Find("Lv/Txt_Level").GetComponent<Text>();
            buildingName.text = BuildingManager.Inst.GetBuildingName(BuildingSID.Barrack);
            buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
            text_recruitLimit = tran.Find("text/text_recruitLimit").GetComponent<AorText>();
            text_soldierNum = tran.Find("soldierNum/text_soldierNum").GetComponent<AorText>();
            beforePanel = tran.Find("Before");
            leftBtn = beforePanel.Find("leftBtn/leftBtn").GetComponent<AorButton>();
            leftBtn.onClick.AddListener(LeftBtnClick);
            rightBtn = beforePanel.Find("rightBtn/rightBtn").GetComponent<AorButton>();
            rightBtn.onClick.AddListener(RightBtnClick);
            beforeSliderAddBtn = beforePanel.Find("addBtn").GetComponent<AorButton>();
            beforeSliderAddBtn.onClick.AddListener(AddBtnClick);
            beforeSliderRemoveBtn = beforePanel.Find("removeBtn").GetComponent<AorButton>();
            beforeSliderRemoveBtn.onClick.AddListener(RemoveBtnClick);
            slider = beforePanel.Find("Slider").GetComponent<Slider>();
            costTimeLabel = beforePanel.Find("rightBtn/Cost").GetComponent<Text>();
            costRmbLabel = beforePanel.Find("leftBtn/Cost").GetComponent<Text>();
            text_ChooseCount = beforePanel.Find("chooseCount").GetComponent<AorText>();

            afterPanel = tran.Find("After");
            m_close = tran.Find("closeBtn/close").GetComponent<AorButton>();
            m_close.onClick.AddListener(Close);
            afterRightBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
            afterRightBtn.onClick.AddListener(AfterRightBtnClick);
            afterLeftBtn = afterPanel.Find("Btn_UpgradeImmediate/Btn_UpgradeImmediate").GetComponent<AorButton>();
            afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);
            afterItemSpeedBtn = afterPanel.Find("Btn_UpgradeItemSpeed").GetComponent<AorButton>();
            afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);
            slider_Time = afterPanel.Find("Slider").GetComponent<Slider>();
            surplusTimeLabel = afterPanel.Find("surplusTime").GetComponent<Text>();
            surplusTimeCostLabel = afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();    //完成剩余时间需要的钻石
            // The diamond cost label under the instant-finish button is forced visible here,
            // whatever active state the prefab was saved with.
            surplusTimeCostLabel.gameObject.SetActive(true);
            recruitingTip = afterPanel.Find("Tip").GetComponent<Text>();

            endPanel = tran.Find("End");
            slider_Time2 = endPanel.Find("Slider").GetComponent<Slider>();
            endHarvestBtn = endPanel.Find("Btn_Harvest").GetComponent<AorButton>();
            // Harvesting is handled entirely by BarracksModel.HarvestBarrack; this window adds no
            // confirmation or local state change for it.
            endHarvestBtn.onClick.AddListener(BarracksModel.Inst.HarvestBarrack);
            endTip = endPanel.Find("Tip").GetComponent<Text>();

            resCostGrid = beforePanel.Find("costItem/title/Grid");

            // Events are registered before the prefab load starts; the first RefreshView comes
            // from the load callback, not from OnStart itself.
            SetEvent();
            InitLoadCommonostItem();
        }
        private void InitLoadCommonostItem()
        {
		    AorLoadObj("CommRes/Common/Items/ResCostItem", (obj) =>
		    {
		        // The window can be destroyed while the load is pending. Unity's overloaded ==
		        // makes this == null true for a destroyed component, so the callback stops instead
		        // of touching dead UI.
		        if(this == null ||  obj == null)
		            return;
			m_objCostFab = obj as GameObject;
			m_objCostFab.SetActive(false);
			RefreshView();
               
			// Re-enables AorButton input globally once the window content has been built.
			AorButton.IsDisableAllBtn = false;
            if (BarracksModel.Inst.IsRecruit)
            {
                GameAudioManager.Inst.PlayAudioByID(24);  //处于兵训练状态 进入兵营音效2
            }
		});
	}
		private void InitCostPrefab(UnityEngine.Object obj, string path)
		{	
        }
        
        
		#region 按钮监听相关
		private void SetEvent()
		{
            // The first three events all go to OnQueueOver, which filters them by queue type
            // before refreshing.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            // Resource changes refresh the whole view so the red/purple affordability colours
            // track the player's balance.
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshView);
		}

		/// <summary>
		/// Rebuilds the slider from the model each time the idle panel is shown, with range
		/// 0..CanRecruitNum, whole-number steps and value chooseCount. SliderValueChange is then
		/// called once by hand to set the button grey states and costs. Replacing onValueChanged
		/// with a new event drops earlier listeners, so repeated calls leave a single
		/// SliderValueChange listener.
		/// </summary>
		private void InitSlider()
		{
			slider.minValue = 0;
			slider.maxValue = BarracksModel.Inst.Data.CanRecruitNum;
			slider.wholeNumbers = true;
			slider.value = chooseCount;
			SliderValueChange(chooseCount);
			slider.onValueChanged = new Slider.SliderEvent();
			slider.onValueChanged.AddListener(SliderValueChange);
        }
        #endregion

        #region 按钮逻辑
        private void OnQueueOver(params object[] objs)
        {
            // With no arguments the view always refreshes. Otherwise objs[0] is read as the queue
            // type. A BuildingUpgrade event refreshes only when objs[1] is a boxed long equal to
            // 32401, the same value passed to BarrackRecruit, and any type other than Barrack is
            // ignored. For example, (BuildingUpgrade, 32401L) refreshes and (BuildingUpgrade, 5L)
            // returns.
            if (objs != null && objs.Length > 0)
            {
                if (MSGQueueType.BuildingUpgrade == (MSGQueueType)objs[0])
                {
                    if ((long)objs[1] != 32401L)
                        return;
                }
                else if (MSGQueueType.Barrack != (MSGQueueType)objs[0])
                    return;
            }
            RefreshView();
            // After the view refresh, other listeners are told to update their soldier counts.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
        }
        //vip免费刷新
        private void OnReceiveVipFreeReachUpdate(params object[] args)
        {
            // args[0] must exist and be a MSGQueueType; only Barrack queue events refresh this
            // window.
            MSGQueueType type = (MSGQueueType)args[0];
            if (type== MSGQueueType.Barrack)
            {
                RefreshView();
            }
        }
        //关闭界面
        private void Close()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.BarracksWindow);
		}

		/// <summary>
		/// 滑动条改变后执行调用
		/// </summary>
		/// <param name="value"></param>
		private void SliderValueChange(float value)
		{
			//折中Bug解决代码
			if (value == slider.maxValue)
			{
				// At the maximum only the add button is greyed, and at zero (tested with a small
				// float tolerance) only the remove button. Only the middle branch re-enables both.
				// If CanRecruitNum is 0, a value of 0 equals maxValue, so the first branch wins.
				UIUtils.SetButtonGray(beforeSliderAddBtn, true, false, true);
			}
			else if (value <= 0.0001f)
			{
				UIUtils.SetButtonGray(beforeSliderRemoveBtn, true, false, true);
			}
			else
			{
				UIUtils.SetButtonGray(beforeSliderAddBtn, false, true, true);
				UIUtils.SetButtonGray(beforeSliderRemoveBtn, false, true, true);
			}
			// Truncates the float; wholeNumbers, set in InitSlider, already keeps it whole.
			chooseCount = (int)value;
			RefreshCost();
		}

		/// <summary>
		/// 使用道具征兵
		/// </summary>
		private void LeftBtnClick()
		{
            // Checks run in this order: drill-ground storage full, already recruiting (ignored
            // silently), nothing chosen.
            if (DrillGroundModel.Inst.IsBeyondStorageLimit)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"));
                return;
            }
            if (BarracksModel.Inst.IsRecruit)
                return;            
            
			if (chooseCount <= 0)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"));
				return;
			}
			// The diamond price converts both the item cost and the recruit time for chooseCount
			// into diamonds; it is the same figure RefreshCost shows on costRmbLabel.
			List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
			long time = BarracksModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
			int cost = GameUtils.GetTimeAndResChangeRmb(time, costList);
			if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost))
				return;
			GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", cost, Lang.get("Barrack_Summon")),
				Lang.get("Common_Title"), "", (os) =>
				{
					// Mode 1 is the diamond path. On success the soldiers are added to the idle
					// count and the diamonds are deducted on the client at once. Events then
					// refresh the soldier counts, this window, the barracks red point and the
					// drill ground.
					GameNetBase.getNet<BuildingNet>().BarrackRecruit(32401L, chooseCount, 1, 
                        (startTime)=> 
					    {
						    PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish1", chooseCount), 0.5f);
						    DrillGroundModel.Inst.Data.IdleSoldierCount += chooseCount;
						    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
                            GameAudioManager.Inst.PlayAudioByID(24);    //处于兵训练状态 进入兵营音效2
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.Barracks_Update);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SolderGotoDrillGround);
					    });
				});
		}

		private void AddBtnClick()
		{
			// In Unity, assigning slider.value raises onValueChanged, so SliderValueChange also
			// runs and updates the grey states. The lines below repeat its count and cost update.
			if (slider.value < BarracksModel.Inst.Data.CanRecruitNum)
			{
				slider.value += 1;
				chooseCount = (int)slider.value;
				RefreshCost();
			}
		}

		private void RemoveBtnClick()
		{
			// Mirrors AddBtnClick, with the lower bound 0 instead of CanRecruitNum.
			if (slider.value > 0)
			{
				slider.value -= 1;
				chooseCount = (int)slider.value;
				RefreshCost();
			}
		}

		/// <summary>
		/// 消耗M4消耗道具征兵
		/// </summary>
		private void RightBtnClick()
		{
             
            // Unlike the diamond path, the recruiting check comes after the count check and shows
            // Barrack_Tip1 instead of returning silently.
            if (DrillGroundModel.Inst.IsBeyondStorageLimit)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"));
                return;
            }
            if (chooseCount <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"));
                return;
            }

            if (!BarracksModel.Inst.IsRecruit)
			{				
                List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
                if (!BagManager.Inst.CheckItemCountEnough(costList, true))
                    return;
                // Mode 0 starts a timed recruit. The reply is read as an ErlArray whose first two
                // values are parsed as start time and needed time. The new Barrack queue entry
                // stores the soldier count in SID, which RefreshPBH and RefreshEndPanel later
                // display. Items leave the bag only after the reply arrives.
                GameNetBase.getNet<BuildingNet>().BarrackRecruit(32401L, chooseCount, 0,
                    (msg) =>
                    {
                        GameAudioManager.Inst.PlayAudioByID(24);    //处于兵训练状态 进入兵营音效2
                        MSGQueueItemData data = new MSGQueueItemData();
                        data.QueueType = MSGQueueType.Barrack;
                        data.DisplayTitle = Lang.get("Barrack_Tip2");
                        data.SID = chooseCount;
                        data.FinishIsNeedMove = false;
                        ErlArray arr = msg as ErlArray;
                        data.StartTime = int.Parse(arr.Value[0].GetValueString());
                        data.NeedTime = int.Parse(arr.Value[1].GetValueString());
                        MSGQuequeManager.Inst.AddToMSGQueue(data);
                        BagManager.Inst.RemoveItemData(costList);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartSummon"));
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                    });
            }
			else
				PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip1"));
		}

		/// <summary>
		/// 征兵取消队列
		/// </summary>
		private void AfterRightBtnClick()
		{
			// IsRecruit is checked before opening the dialog and again in its callback, because
			// the state can change while the dialog is open. The last argument passed to
			// ShowConfirmView is the queue's end time, StartTime + NeedTime.
			if (!BarracksModel.Inst.IsRecruit)
				return;
			PopViewManager.Instance.ShowConfirmView(Lang.get("Barrack_Cancel_Tip"), 
				"", "",(os)=>
					{
                        if (!BarracksModel.Inst.IsRecruit)
                            return;
						MSGQuequeManager.Inst.CancleQueue(BarracksModel.Inst.GetQueueBarracks.QueueType, BarracksModel.Inst.GetQueueBarracks.SID, -1, 
                            () => { Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum); });
					}, null, BarracksModel.Inst.GetQueueBarracks.StartTime + BarracksModel.Inst.GetQueueBarracks.NeedTime);
		}

		/// <summary>
		/// 使用钻石完成征兵
		/// </summary>
		private void AfterLeftBtnClick()
		{
            // During a guide the finish is requested directly, with no diamond prompt.
            if (TriggerGuideModel.Instance.IsInGuide)
            {
                BarracksModel.Inst.SpeedUpRecruitFinish(null);
                return;
            }
            
            // The price in the prompt is taken from surplusTimeCostLabel, last set by RefreshPBH,
            // rather than recomputed here.
            GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", surplusTimeCostLabel.text.Trim(), Lang.get("Barrack_Summon")),
                Lang.get("Common_Title"), "", (os) => { BarracksModel.Inst.SpeedUpRecruitFinish(null); });
        }
        /// <summary>
        /// 使用加速道具
        /// </summary>
        private void AfterItemSpeedBtnClick()
        {
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Barrack, BuildingSpeedOnType.BuildingFunction);
        }
        #endregion
        #region 刷新逻辑
		/// <summary>
		/// 刷新兵营状态Panel
		/// </summary>
		public void RefreshView(params object[] args)
		{
			// The Idle branch resets chooseCount to what the current items can recruit, stops the
			// progress timer and rebuilds the slider. The InRecruit branch refreshes at once and
			// then every second. The WaitHavest branch shows the harvest panel.
			switch (BarracksModel.Inst.RecruitType)
			{
				case BarrackRecruitType.Idel:
					beforePanel.gameObject.SetActive(true);
					afterPanel.gameObject.SetActive(false);
					endPanel.gameObject.SetActive(false);
					chooseCount = BarracksModel.Inst.Data.GetCurrentUseItemCanRecruitCount();
					TimerManager.RemoveTimer(RefreshPBH);
					// InitSlider calls SliderValueChange, which runs RefreshCost a second time
					// with the same chooseCount.
					RefreshCost();
					InitSlider();
					break;
				case BarrackRecruitType.InRecruit:
					beforePanel.gameObject.SetActive(false);
					afterPanel.gameObject.SetActive(true);
					endPanel.gameObject.SetActive(false);
					RefreshPBH();
					// Runs RefreshPBH every second while recruiting; the Idle branch and OnDestroy
					// remove it.
					TimerManager.AddTimer(1f, RefreshPBH, false, false);
					break;
				case BarrackRecruitType.WaitHavest:
					beforePanel.gameObject.SetActive(false);
					afterPanel.gameObject.SetActive(false);
					endPanel.gameObject.SetActive(true);
					RefreshEndPanel();
					break;
			}
			buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
            text_recruitLimit.text = BarracksModel.Inst.OnceRecruitLimit.ToString();
            int soldierNum = DrillGroundModel.Inst.Data.TotalSoldierCount;
         
            int maxStorage = DrillGroundModel.Inst.Data.CurrentSolderMaxStorage;
            // The current count is red only when it exceeds storage. For example, 120/100 is red
            // and 100/100 is purple.
            text_soldierNum.text = ColorTools.HandlerTextAddColor(soldierNum > maxStorage ? ColorTools.Color_NewRed : ColorTools.Color_NewPurple, soldierNum.ToString()) + "/" + maxStorage;
        }
        /// <summary>
        /// 刷新消耗部分
        /// </summary>
        public void RefreshCost()
		{
            // Shows chosen/maximum, for example "5/20", with the maximum coloured purple.
            text_ChooseCount.text = string.Format("{0}/{1}", chooseCount, ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, BarracksModel.Inst.Data.CanRecruitNum.ToString()));
            List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(chooseCount);
           
            // Rows are reused by index, and a new one is cloned only when the cost list is longer
            // than any before it. For example, with 3 pooled rows and 2 costs, rows 0 and 1 are
            // refilled and row 2 is hidden.
            for (int i = 0; i < costList.Count; ++i)
            {
                if (m_barrackCostList.Count <= i)
                {
                    GameObject obj = UIUtils.AddChild(m_objCostFab, resCostGrid);
                    m_barrackCostList.Add(obj.GetComponent<ResCostItem>());
                }
                m_barrackCostList[i].InitCostData(ItemData.GetNewItemData(costList[i].sid, null, (int)costList[i].count));
            }
            for (int i = costList.Count; i < m_barrackCostList.Count;++i)
            {
                m_barrackCostList[i].gameObject.SetActive(false);
            } 
            long time = BarracksModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
			costTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(time);
			int cost =GameUtils.GetTimeAndResChangeRmb(time, costList);
            // The diamond price turns red when the player's balance cannot cover it.
            costRmbLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
        }
		/// <summary>
		/// 刷新正在补充界面
		/// </summary>
		public void RefreshPBH()
		{
            // Returns quietly when there is no barracks queue entry, leaving the labels unchanged.
            if (BarracksModel.Inst.GetQueueBarracks == null)
                return;
			var item = BarracksModel.Inst.GetQueueBarracks;
			// Progress counts elapsed time plus the time already removed from the original
			// duration. For example, OriginNeedTime 100, NeedTime 80 and SpendTime 30 give (30 +
			// 20) / 100 = 0.5.
			slider_Time.value = (item.SpendTime + (item.OriginNeedTime - item.NeedTime)) / (float)item.OriginNeedTime;

			//剩余时间
			surplusTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(item.LeftTime);
			// Priced from the remaining time only; the items for this recruit were removed from
			// the bag when it started (see RightBtnClick).
			int cost = GameUtils.GetTimeAndResChangeRmb(item.LeftTime);
            surplusTimeCostLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ?
                ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
			recruitingTip.text = Lang.get("Barrack_RecruitingTip", ColorTools.HandlerTextAddColor( ColorTools.Color_NewGreen, item.SID.ToString()));
		}
		/// <summary>
		/// 刷新收获界面
		/// </summary>
		public void RefreshEndPanel()
		{
            if (BarracksModel.Inst.GetQueueBarracks == null)
                return;
			var item = BarracksModel.Inst.GetQueueBarracks;
			// The harvest state always shows a full bar, whatever the slider's range is.
			slider_Time2.value = slider_Time2.maxValue;
			endTip.text = Lang.get("Barrack_Harvest", ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, item.SID.ToString()));
		}
        #endregion
        /// <summary>
        /// Stops the progress timer and removes the global event handlers so they no longer call
        /// into this destroyed window.
        /// </summary>
        protected override void OnDestroy()
		{
			base.OnDestroy();
            TimerManager.RemoveTimer(RefreshPBH);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueOver);
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshView);
        }
	}
}
