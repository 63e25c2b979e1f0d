/*
 * Hospital window with two states. The before panel lets the player choose how many wounded to
 * treat and pay either with items and time or instantly with Res_Rmb. The after panel shows the
 * running treatment's progress, with cancel and speed-up buttons. RefreshView picks the panel from
 * InvalidesModel.IsTreatment: the before state resets the choice to the largest affordable count
 * and rebuilds the slider and costs, while the after state polls the queue through a timer. Global
 * events for queue changes, hospital upgrades and free-speed updates trigger RefreshView, and
 * OnDestroy removes them along with the timer.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameLib
{
	/// <summary>
	/// 医院UI
	/// </summary>
	public class InvalidesWindow : AorWindowBase
	{
		/// <summary>
		/// Color used for the troop count inside the in-progress tip.
		/// </summary>
		private readonly Color _color = new Color(0.2196078f, 0.7803922f, 0.5450981f);
		
        private Transform beforePanel;
        private Transform afterPanel;
        private Transform InfoPanel;
        private AorRawImage imgBg;

        private AorButton m_close;
        private AorButton rightBtn;
        private AorButton leftBtn;
        private AorButton afterRightBtn;
        private AorButton afterLeftBtn;
        private AorButton afterItemSpeedBtn;
		private AorButton sliderAddBtn;
        private AorButton sliderReduceBtn;

        private Text buildingName;
        private Text buildingLv;
        private Text costTimeLabel;
        private Text costRmbLabel;
        private Text surplusTimeLabel;
        private Text surplusTimeCostLabel;
		private Text curChooseText;
		private List<Text> infoTrans;
		private Text recruitingTip;


        private Slider slider;
		private Slider slider_Time;

		/// <summary>
		/// Troops currently selected. It is kept in step with the slider and read by both treat
		/// buttons and the cost display.
		/// </summary>
		private int chooseCount;
		/// <summary>
		/// Template for cost rows that RefreshCostResItems clones. It stays null until the load in
		/// OnStart completes.
		/// </summary>
		private GameObject costResItemTemp;
		/// <summary>
		/// Pool of cost rows, grown as needed and reused by index.
		/// </summary>
		private List<ResCostItem> allUpgradingCostItems = new List<ResCostItem>();

		private UnityEngine.UI.LayoutGroup layoutGroup_costRes;

		/// <summary>
		/// Set when guide 5300 is running. It pins the slider range and value to 25 until the treat
		/// button is pressed.
		/// </summary>
		private bool m_IsGuide;

        public override void OnAwake()
        {
            base.OnAwake();

            var _Window = transform.Find("Window#");


            buildingName = _Window.Find("Background/Txt_Title").GetComponent<Text>();
			buildingLv = _Window.Find("Lv/Txt_Level").GetComponent<Text>();

            buildingName.text = BuildingManager.Inst.GetBuildingName(BuildingSID.Invalides);

            //1
            beforePanel = _Window.Find("Before");
            
            // The grid that new cost rows are parented to.
            layoutGroup_costRes = beforePanel.Find("CostPanel/title/costItemGrid").GetComponent<GridLayoutGroup>();

			leftBtn = beforePanel.Find("leftBtn/leftBtn").GetComponent<AorButton>();
			leftBtn.onClick.AddListener(LeftBtnClick);

			rightBtn = beforePanel.Find("rightBtn").GetComponent<AorButton>();
            rightBtn.onClick.AddListener(RightBtnClick);
            slider = beforePanel.Find("Slider").GetComponent<Slider>();
			costTimeLabel = beforePanel.Find("rightBtn/Cost").GetComponent<Text>();
			costRmbLabel = beforePanel.Find("leftBtn/leftBtn/Cost").GetComponent<Text>();
		    sliderAddBtn = beforePanel.transform.Find("addBtn").GetComponent<AorButton>();
		    sliderReduceBtn = beforePanel.transform.Find("reduceBtn").GetComponent<AorButton>();
		    sliderAddBtn.onClick.AddListener(AddBtnClick);
		    sliderReduceBtn.onClick.AddListener(RemoveBtnClick);

			curChooseText = beforePanel.Find("SumNum").GetComponent<Text>();

			//2
			afterPanel = _Window.Find("After");

            //1
            m_close = _Window.Find("Background/closeBtn/close").GetComponent<AorButton>();
            m_close.onClick.AddListener(Close);

            afterRightBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
            afterRightBtn.onClick.AddListener(AfterRightBtnClick);
            afterLeftBtn = afterPanel.Find("Btn_UpgradeImmediate/Btn").GetComponent<AorButton>();
            afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);
            afterItemSpeedBtn = afterPanel.Find("Btn_UpgradeItemSpeed/Btn").GetComponent<AorButton>();
            afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);
            slider_Time = afterPanel.Find("Slider").GetComponent<Slider>();

            surplusTimeLabel = afterPanel.Find("surplusTime").GetComponent<Text>();
            surplusTimeCostLabel = afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();
            recruitingTip = afterPanel.Find("Tip").GetComponent<Text>();
		    

			InfoPanel = _Window.Find("InfoGrid");
			infoTrans = new List<Text>();
			// Only one info line, Text1, is looked up, so infoTrans holds a single entry.
			for (int i = 1; i <= 1; i++)
			{
				var go = UIUtils.GetChild<Text>(InfoPanel, string.Format("Text{0}", i));
				infoTrans.Add(go);
			}

			// The guide is triggered only when at least 25 troops can be treated, matching the 25
			// that guide mode selects.
			if (InvalidesModel.Inst.Data.CanTreatNum >= 25)
			{
				Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5300L);
				if (TriggerGuideModel.Instance.IsGuidingById(5300))
				{
					m_IsGuide = true;
				}
			}
		}

        protected override void OnStart()
        {
            base.OnStart();
            SetEvent();
            AorLoadObj("CommRes/Common/Items/ResCostItem", (obj) =>
            {
                // The callback can arrive after the window is destroyed. Unity's overloaded null
                // check on this catches that case, and the loaded object is discarded.
                if (this == null || obj == null)
                {
                    Object.Destroy(obj);
                    return;
                }
                costResItemTemp = obj as GameObject;
                costResItemTemp.SetActive(false);
                // The first refresh runs only once the template exists, and button input is
                // re-enabled afterwards.
                RefreshView();
                AorButton.IsDisableAllBtn = false;
            });
        }

        private void SetEvent()
        {
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Invalides_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
			AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime,OnReceiveVipFreeReachUpdate);
		}

		/// <summary>
		/// 初始化兵量选择进度条
		/// </summary>
		private void InitSlider()
		{
			slider.minValue = 0;
			// In guide mode the range is fixed at 25 regardless of CanTreatNum.
			slider.maxValue = m_IsGuide ? 25 : InvalidesModel.Inst.Data.CanTreatNum;
			slider.wholeNumbers = true;
			slider.value = m_IsGuide ? 25 : chooseCount;
			SliderValueChange(m_IsGuide ? 25 : chooseCount);
			// Replacing the event drops listeners left by earlier calls, since each RefreshView
			// runs InitSlider again. The manual SliderValueChange above already synced chooseCount
			// for the starting value.
			slider.onValueChanged = new Slider.SliderEvent();
			slider.onValueChanged.AddListener(SliderValueChange);
		}

		/// <summary>
		/// 建造队列倒计时完成
		/// </summary>
		/// <param name="objs"></param>
		private void OnQueueOver(params object[] objs)
		{
			// With no arguments the view refreshes unconditionally. Building-upgrade events count
			// only for the hospital's SID, and other queue events only for the Invalides type.
			if (objs != null && objs.Length > 0)
			{
				if (MSGQueueType.BuildingUpgrade == (MSGQueueType)objs[0])
				{
					if ((long)objs[1] != (long)BuildingSID.Invalides)
					{
						return;
					}
				}
				else if (MSGQueueType.Invalides != (MSGQueueType)objs[0])
				{
					return;
				}
			}
			RefreshView();
		}

		private void OnReceiveVipFreeReachUpdate(params object[] args)
		{
			// Free-speed updates for other queues are ignored.
			var queueType = (MSGQueueType)args[0];
			if (queueType == MSGQueueType.Invalides)
			{
				RefreshView();
			}
		}
		
        //关闭
        private void Close()
        {
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.InvalidesWindow);
        }

		private void SliderValueChange(float value)
		{
			// At either end the matching step button is grayed. RefreshCost below then sets both
			// buttons' state again from chooseCount.
			if (value == slider.maxValue)
			{
				UIUtils.SetButtonGray(sliderAddBtn, true, false);
			}
			else if (value <= 0.0001)
			{
				UIUtils.SetButtonGray(sliderReduceBtn, true, false);
			}
			else
			{
				UIUtils.SetButtonGray(sliderAddBtn, false, true);
				UIUtils.SetButtonGray(sliderReduceBtn, false, true);
			}

			// Truncates the whole-number slider value, then recomputes the costs.
			chooseCount = (int)value;
			RefreshCost();
		}
		
		/// <summary>
		/// 左按钮-> 立即治疗
		/// </summary>
		private void LeftBtnClick()
		{
			// Instant treatment cannot start while a timed one is running.
			if (InvalidesModel.Inst.IsTreatment)
			{
				HonorCore.Log.Warning("正在治疗中，点击无效");
				return;
			}
			if (chooseCount <= 0)
			{
				// The hint chosen depends on whether any wounded exist at all.
				PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0 ? Lang.get("Invalides_Tip4") : Lang.get("Invalides_Tip3"));
				return;
			}
			var itemCount = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
			var time = InvalidesModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
			// The price covers both the treatment time and the items. This path therefore deducts
			// only Res_Rmb locally and no bag items.
			var cost = GameUtils.GetTimeAndResChangeRmb(time, itemCount);
			if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost))
			{
                return;
			}

			var _buildName = Lang.get("BuildingUpgradeBar_Invalides");
			var message = Lang.get("Tip_CostRmbSpeedUp2", cost, _buildName);
			GameUtils.UseRmbTips(message,Lang.get("Common_Title"), "", (args) =>
			{
				// Mode 1 asks the server for an instant treatment. No queue entry is made, and
				// TreatOver applies the selected count at once.
				GameNetBase.getNet<BuildingNet>().BarrackRecruit((long)BuildingSID.Invalides, chooseCount, 1, (startTime) =>
				{
					GameAudioManager.Inst.PlayAudioByID(10034L);
					InvalidesModel.Inst.TreatOver(chooseCount);
					PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
					AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.Invalides_Update);
				});
			});
		}

		/// <summary>
		/// 右按钮-> 治疗
		/// </summary>
		private void RightBtnClick()
		{
			// Pressing treat ends guide mode, so later refreshes use the real CanTreatNum.
			m_IsGuide = false;
			if (chooseCount <= 0)
			{
				PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0 ? Lang.get("Invalides_Tip4") : Lang.get("Invalides_Tip3"));
				return;
			}
			if (!InvalidesModel.Inst.IsTreatment)
			{
				var costList = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
				// The bag check runs before the request, but items are removed only after the
				// server answers.
				if (!BagManager.Inst.CheckItemCountEnough(costList)) return;
				GameNetBase.getNet<BuildingNet>().BarrackRecruit((long)BuildingSID.Invalides, chooseCount, 0, (msg) =>
				{
					GameAudioManager.Inst.PlayAudioByID(10034L);
					var msgqueueitemdata = new MSGQueueItemData();
					msgqueueitemdata.QueueType = MSGQueueType.Invalides;
					msgqueueitemdata.DisplayTitle = Lang.get("Invalides_Tip2");
					// SID carries the troop count, which TreatCount and the in-progress tip read
					// back.
					msgqueueitemdata.SID = chooseCount;
					var times = msg as ErlArray;
					// The reply is an array of start time and needed duration, parsed from their
					// string form.
					msgqueueitemdata.StartTime = int.Parse(times.Value[0].GetValueString());
					msgqueueitemdata.NeedTime = int.Parse(times.Value[1].GetValueString());
					MSGQuequeManager.Inst.AddToMSGQueue(msgqueueitemdata);
					BagManager.Inst.RemoveItemData(costList);
					PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartCure"));
					AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Invalides);
				});
			}
			else
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Tip1"));
			}
		}
		
		
		/// <summary>
		/// 取消
		/// </summary>
		private void AfterRightBtnClick()
		{
			if (!InvalidesModel.Inst.IsTreatment) return;
			// The last argument passed to the confirm view is the treatment's end time, start plus
			// needed duration.
			PopViewManager.Instance.ShowConfirmView(Lang.get("Invalides_Cancel_Tip"), "", "", args =>
			{
				// Checked again because the treatment may have ended while the dialog was open.
				if (!InvalidesModel.Inst.IsTreatment) return;
				MSGQuequeManager.Inst.CancleQueue(InvalidesModel.Inst.GetQueueInvalides.QueueType, InvalidesModel.Inst.GetQueueInvalides.SID);
		    }, null, InvalidesModel.Inst.GetQueueInvalides.StartTime + InvalidesModel.Inst.GetQueueInvalides.NeedTime);
		}
		
		/// <summary>
		/// 立即升级
		/// </summary>
		private void AfterLeftBtnClick()
		{
			var _buildName = Lang.get("BuildingUpgradeBar_Invalides");
			// The message shows the label text computed by RefreshPBH. SpeedUpTreat recomputes the
			// price from the queue and checks it.
			var message = Lang.get("Tip_CostRmbSpeedUp2", surplusTimeCostLabel.text.Trim(), _buildName);
			GameUtils.UseRmbTips(message,Lang.get("Common_Title"), "", (args) =>
			{
				InvalidesModel.Inst.SpeedUpTreat();
            });
			
		}

	    private void AfterItemSpeedBtnClick()
	    {
            // Hands off to the shared building speed-up flow for the hospital.
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Invalides, BuildingSpeedOnType.BuildingFunction);
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public void RefreshView()
		{
			var isTreatment = InvalidesModel.Inst.IsTreatment;
			beforePanel.gameObject.SetActive(!isTreatment);
			afterPanel.gameObject.SetActive(isTreatment);
			// While treating, the progress is drawn now and then redrawn by a timer registered
			// with interval 1.
			if (isTreatment)
			{
				RefreshPBH();
				TimerManager.AddTimer(1, RefreshPBH);
			}
			else
			{
				// Otherwise the timer stops, and the selection resets to the most that wounded
				// count, treatment limit and bag items allow. Every refresh therefore discards the
				// player's slider choice.
				TimerManager.RemoveTimer(RefreshPBH);
				chooseCount = InvalidesModel.Inst.Data.GetMaxTreatNum_ResLimit();
				RefreshCost();
				// Runs after RefreshCost, and InitSlider calls SliderValueChange, which runs
				// RefreshCost again.
				InitSlider();
			}
			
			buildingLv.text = Lang.get("Common_Level", InvalidesModel.Inst.Data.LV);
			
			// Shows the wounded count against the boosted storage limit.
			infoTrans[0].text = Lang.get("Invalides_Num1", InvalidesModel.Inst.Data.NowWoundedCount,InvalidesModel.Inst.Data.GetStorageSoldierMaxNum(true));
		}

		/// <summary>
		/// 刷新消耗品
		/// </summary>
		public void RefreshCost()
		{
			// The same cap as the slider's maximum, so the add button grays exactly at the end.
			var maxValue = m_IsGuide ? 25 : InvalidesModel.Inst.Data.CanTreatNum;
			sliderAddBtn.SetGrayWithInteractable(chooseCount >= maxValue);
			sliderReduceBtn.SetGrayWithInteractable(chooseCount <= 0);
			curChooseText.text = Lang.get("Invalides_Num2", chooseCount, maxValue);
			var time = InvalidesModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
			costTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(time);
			var itemCount = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
			// The same Res_Rmb price as the instant button, with the label's color picked by
			// whether the player can afford it.
			var cost = GameUtils.GetTimeAndResChangeRmb(time, itemCount);
			costRmbLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
			BriefTextPicHandler.ShowLabel(costRmbLabel);
			
			RefreshCostResItems();
		}

		/// <summary>
		/// 添加按钮
		/// </summary>
		private void AddBtnClick()
		{
			// Changing slider.value also fires SliderValueChange, which sets chooseCount and
			// refreshes costs as well.
			if (slider.value < slider.maxValue)
			{
				slider.value += 1;
				chooseCount = (int)slider.value;
				RefreshCost();
			}
		}

		/// <summary>
		/// 减掉按钮
		/// </summary>
		private void RemoveBtnClick()
		{
			if (slider.value > 0)
			{
				slider.value -= 1;
				chooseCount = (int)slider.value;
				RefreshCost();
			}
		}

		/// <summary>
		/// 刷新升级消耗的所有资源
		/// </summary>
		private void RefreshCostResItems()
		{
			var list = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
			for (int i = 0; i < list.Count; i++)
			{
				// A row is created only when the list outgrows the pool; existing rows are reused
				// by index.
				if (i + 1 > allUpgradingCostItems.Count)
				{
					var item = UIUtils.AddChild(costResItemTemp, layoutGroup_costRes.transform).GetComponent<ResCostItem>();
					allUpgradingCostItems.Add(item);
				}
				allUpgradingCostItems[i].InitCostData(list[i], true);
			}
		}

		/// <summary>
		/// 刷新伤兵治疗进度条
		/// </summary>
		public void RefreshPBH()
		{
			// Returns early when the timer fires after the queue entry is gone.
			if (InvalidesModel.Inst.GetQueueInvalides == null) return;
			var data = InvalidesModel.Inst.GetQueueInvalides;
			// Fraction of the needed time already spent, so 30 of 120 gives 0.25.
			slider_Time.value = (float)data.SpendTime / data.NeedTime;
			surplusTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(data.LeftTime);
			// Res_Rmb price of the remaining time, colored by affordability like the before panel.
			var cost = GameUtils.GetTimeAndResChangeRmb(data.LeftTime);
			surplusTimeCostLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
			BriefTextPicHandler.ShowLabel(surplusTimeCostLabel);
			var coloredSid = ColorTools.HandlerTextAddColor(_color, data.SID.ToString());
			// The tip shows the SID, which is the troop count set when the treatment started.
			recruitingTip.text = Lang.get("Invalides_RecruitingTip", coloredSid);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removes the polling timer and the four handlers that SetEvent added.
			TimerManager.RemoveTimer(RefreshPBH);
			AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, OnQueueOver);
			AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueOver);
			AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
			AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime,OnReceiveVipFreeReachUpdate);
        }
    }
}
