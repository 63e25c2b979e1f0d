/*
 * Drives the infirmary quick panel: choosing how many wounded to treat, paying either with items
 * plus waiting time or instantly with premium currency, and then watching, cancelling or speeding
 * up a running treatment. OnStart caches widgets and wires buttons, then loads the cost item
 * prefab; only after the prefab arrives does it run RefreshView, subscribe to events and re-enable
 * buttons. RefreshView switches between the Before panel (no treatment) and the After panel
 * (treatment running). In the Before case it resets chooseCount and rebuilds the slider; in the
 * After case it starts a repeating RefreshPBH timer. OnDestroy removes that timer and every
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Time;
using HonorCore.Misc;
using System;
using System.Collections.Generic;
using GameLib;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    public class InvalidesQuickPanel_Mono : MonoSwitch
    {
        private Transform beforePanel;
        private Transform afterPanel;
        private Transform InfoPanel;
        private AorButton m_close;
        private AorButton rightBtn;
        private AorButton leftBtn;

        private AorButton afterRightBtn;
        private AorButton afterLeftBtn;
        private AorButton afterItemSpeedBtn;

        private Text buildingName;
        private Text buildingLv;
        private Text costTimeLabel;
        private Text costRmbLabel;
        private Text surplusTimeLabel;
        private Text surplusTimeCostLabel;
        private Text curChooseCount_Text;

        private List<Text> infoTrans;
        private Text recruitingTip;//正在招募的提示
        private Slider slider;
        private Slider slider_Time;

        /// <summary>
        /// Number of wounded selected for treatment. The slider and the plus and minus buttons set
        /// it; the cost display and both start buttons read it.
        /// </summary>
        int chooseCount = 0;
        private AorButton sliderAddBtn;
        private AorButton sliderReduceBtn;

        GameObject costResItemTemp;
        Transform costResGrid;
        protected override void OnStart()
        {
            base.OnStart();

            Transform root = base.transform.Find("Window#");
            buildingName = root.Find("Background/Txt_Title").GetComponent<Text>();
            buildingLv = root.Find("Lv/Txt_Level").GetComponent<Text>();
            buildingName.text = BuildingManager.Inst.GetBuildingName(BuildingSID.Invalides);
            beforePanel = root.Find("Before");
            leftBtn = beforePanel.Find("leftBtn/leftBtn").GetComponent<AorButton>();
            costRmbLabel = beforePanel.Find("leftBtn/Cost").GetComponent<Text>();
            costResGrid = beforePanel.Find("CostPanel/costItemGrid");
            leftBtn.onClick.AddListener(LeftBtnClick);
            rightBtn = beforePanel.Find("rightBtn/rightBtn").GetComponent<AorButton>();
            rightBtn.onClick.AddListener(RightBtnClick);

            slider = beforePanel.Find("Slider").GetComponent<Slider>();
            costTimeLabel = beforePanel.Find("rightBtn/Cost").GetComponent<Text>();

            curChooseCount_Text = beforePanel.Find("SumNum").GetComponent<Text>();

            sliderAddBtn = beforePanel.Find("addBtn").GetComponent<AorButton>();
            sliderReduceBtn = beforePanel.Find("reduceBtn").GetComponent<AorButton>();
            sliderAddBtn.onClick.AddListener(AddBtnClick);
            sliderReduceBtn.onClick.AddListener(RemoveBtnClick);


            afterPanel = root.Find("After");
            m_close = root.Find("closeBtn/close").GetComponent<AorButton>();
            m_close.onClick.AddListener(Close);
            afterRightBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
            afterRightBtn.onClick.AddListener(AfterRightBtnClick);
            afterLeftBtn = afterPanel.Find("Btn_UpgradeImmediate/Btn_UpgradeImmediate").GetComponent<AorButton>();
            afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);
            afterItemSpeedBtn = afterPanel.Find("Btn_UpgradeItemSpeed").GetComponent<AorButton>();
            afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);

            slider_Time = afterPanel.Find("Slider").GetComponent<Slider>();
            surplusTimeLabel = afterPanel.Find("surplusTime").GetComponent<Text>();
            surplusTimeCostLabel = afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();
            recruitingTip = afterPanel.Find("Tip").GetComponent<Text>();
            InfoPanel = root.Find("InfoGrid");
            infoTrans = new List<Text>();
            for (int i = 1; i <= 2; i++)
            {
                Text txt = UIUtils.GetChild<Text>(InfoPanel, string.Format("Text{0}", i), true);
                infoTrans.Add(txt);
            }
            // The callback checks this == null because the component may be destroyed before the
            // asynchronous load finishes, and Unity's overloaded equality reports destroyed
            // objects as null. Nothing refreshes or subscribes until the prefab exists, since
            // RefreshCostResItems instantiates it.
            AorLoadObj("CommRes/Common/Items/ResCostItem", obj =>
            {
                if (this == null || obj == null)
                {
                    Destroy(obj);
                    return;
                }

                costResItemTemp = obj as GameObject;
                costResItemTemp.SetActive(false);
                RefreshView();
                SetEvent();
                // Clears the global button-disable flag once the panel is ready.
                AorButton.IsDisableAllBtn = false;
            });
        }

        /// <summary>
        /// 事件绑定
        /// </summary>
        private void SetEvent()
        {
            // All three queue-related events go to OnQueueOver, which filters them by queue type.
            AppMain.Instance.GlobalEvent.AddEvent( eNameUI.Invalides_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueOver);//队列数据改变时
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);

            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            // A resource change reruns RefreshView, so the affordability colors and the
            // resource-limited default count stay current.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, this.RefreshView);
        }

        /// <summary>
        /// 初始化滚动条数据
        /// </summary>
        public void InitSlider()
        {
            // The slider range is 0 to CanTreatNum in whole steps, and its value is set while no
            // listener from this method is attached.
            slider.minValue = 0;
            slider.maxValue = InvalidesModel.Inst.Data.CanTreatNum;
            slider.wholeNumbers = true;
            slider.value = chooseCount;
            SliderValueChange(chooseCount);
            //底下这句代码这个是为了保证初始化的时候不会调用进度条的值改变函数
            slider.onValueChanged = new Slider.SliderEvent();
            slider.onValueChanged.AddListener(SliderValueChange);
        }

        /// <summary>
        /// 队列发生变化
        /// </summary>
        void OnQueueOver(params object[] objs)
        {
            // With no arguments the view always refreshes. A BuildingUpgrade event refreshes only
            // when objs[1] is id 32501, and any type other than BuildingUpgrade or Invalides is
            // ignored.
            if (objs != null && objs.Length > 0)
            {
                if ((MSGQueueType)objs[0] == MSGQueueType.BuildingUpgrade)
                {
                    if ((long)objs[1] != 32501L) { return; }
                }
                else if ((MSGQueueType)objs[0] != MSGQueueType.Invalides)
                {
                    return;
                }
            }
            RefreshView();
        }

        /// <summary>
        /// //接受到VIP的免费次数到达的消息
        /// </summary>
        private void OnReceiveVipFreeReachUpdate(params object[] args)
        {
            // Expects args[0] to be an MSGQueueType; only the Invalides type triggers a refresh.
            MSGQueueType type = (MSGQueueType)args[0];
            if (type == MSGQueueType.Invalides)
            {
                RefreshView();
            }
        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.InvalidesWindow);
        }

        private void SliderValueChange(float value)
        {
            // Truncates the slider's float value to int; wholeNumbers already keeps it integral.
            chooseCount = (int)value;
            RefreshCost();
        }

        private void LeftBtnClick()
        {
            // Instant treatment is refused while a treatment is already queued.
            if (InvalidesModel.Inst.IsTreatment)
            {
                Log.Error("正在治疗中，点击无效");
                return;
            }
            if (chooseCount <= 0)
            {
                // With nothing selected, shows Invalides_Tip4 when wounded exist and
                // Invalides_Tip3 when there are none.
                PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0 ? Lang.get("Invalides_Tip4") : Lang.get("Invalides_Tip3"), 0.5f);
            }
            else
            {
                List<ItemData> CostList = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
                long CostTime = InvalidesModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
                // The instant price converts both the timed duration and the item cost into
                // premium currency; the method stops here if the player lacks that amount.
                var rmbCount = GameUtils.GetTimeAndResChangeRmb(CostTime, CostList);
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, rmbCount, true))
                {
                    return;
                }
                GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", rmbCount, Lang.get("BuildingUpgradeBar_Invalides")), Lang.get("Common_Title"), "", (args) =>
                {
                    // Third argument 1 here versus 0 in RightBtnClick selects the instant request.
                    // chooseCount is read when the reply callback runs, not when the button was
                    // pressed. On success the wounded are treated locally, the currency is
                    // deducted and Invalides_Update fires, which reaches RefreshView through
                    // OnQueueOver.
                    GameNetBase.getNet<BuildingNet>().BarrackRecruit(32501L, chooseCount, 1, (startTime) =>
                    {
                        //--- 播井建建音效
                        GameAudioManager.Inst.PlayAudioByID(10034);
                        InvalidesModel.Inst.TreatOver(chooseCount);
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rmbCount);
                        HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent( eNameUI.Invalides_Update);
                    });
                });
            }
        }

        private void RightBtnClick()
        {
            if (chooseCount <= 0)
            {
                PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0 ? Lang.get("Invalides_Tip4") : Lang.get("Invalides_Tip3"), 0.5f);
            }
            else
            {
                // Timed treatment is started only when none is running: it checks item stock,
                // sends the request and builds a local queue entry from the server reply.
                if (!InvalidesModel.Inst.IsTreatment)
                {
                    List<ItemData> costList = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
                    if (!BagManager.Inst.CheckItemCountEnough(costList))
                    {
                        return;
                    }
                    GameNetBase.getNet<BuildingNet>().BarrackRecruit(32501L, chooseCount, 0, (msg) =>
                    {
                        //--- 播井建建音效
                        GameAudioManager.Inst.PlayAudioByID(10034);
                        #region --增加到队列
                        MSGQueueItemData itemData = new MSGQueueItemData();
                        itemData.QueueType = MSGQueueType.Invalides;
                        itemData.DisplayTitle = Lang.get("Invalides_Tip2");
                        // The queue entry's SID holds the treated count, which RefreshPBH later
                        // shows in the recruiting tip.
                        itemData.SID = (long)chooseCount;
                        // The reply is read as an ErlArray whose first two values, parsed from
                        // strings, are the start time and the needed duration.
                        var data = msg as ErlArray;
                        itemData.StartTime = int.Parse(data.Value[0].GetValueString());
                        itemData.NeedTime = int.Parse(data.Value[1].GetValueString());
                        MSGQuequeManager.Inst.AddToMSGQueue(itemData);
                        // Items are removed from the bag only after the server accepts the
                        // request.
                        BagManager.Inst.RemoveItemData(costList);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartCure"), 0.5f);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Invalides);
                        #endregion
                    });
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Tip1"), 0.5f);
                }
            }
        }

        /// <summary>
        /// Does nothing unless a treatment is running.
        /// </summary>
        private void AfterRightBtnClick()
        {
            if (!InvalidesModel.Inst.IsTreatment)
            {
                return;
            }
            PopViewManager.Instance.ShowConfirmView(Lang.get("Invalides_Cancel_Tip"), "", "", (object[] btn) =>
            {
                // Checked again inside the callback because the treatment may end while the dialog
                // is open. The dialog's last argument is the treatment end time, start time plus
                // needed time.
                if (!InvalidesModel.Inst.IsTreatment)
                {
                    return;
                }
                MSGQuequeManager.Inst.CancleQueue(InvalidesModel.Inst.GetQueueInvalides.QueueType, InvalidesModel.Inst.GetQueueInvalides.SID);
            }, null, InvalidesModel.Inst.GetQueueInvalides.StartTime + InvalidesModel.Inst.GetQueueInvalides.NeedTime);
        }

        private void AfterLeftBtnClick()
        {            
            // The price in the prompt is the label text from the last RefreshPBH, trimmed, not
            // recomputed here.
            GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", surplusTimeCostLabel.text.Trim(), Lang.get("BuildingUpgradeBar_Invalides")), Lang.get("Common_Title"), "", (args) =>
            {
                InvalidesModel.Inst.SpeedUpTreat();
            });           
        }

        /// <summary>
        /// 加速道具花费
        /// </summary>
        private void AfterItemSpeedBtnClick()
        {
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Invalides, BuildingSpeedOnType.BuildingFunction);
        }

        /// <summary>
        /// 点击进度条加号按钮
        /// </summary>
        private void AddBtnClick()
        {
            // Steps by one within the slider's range, then updates chooseCount and the cost
            // display.
            if (slider.value < slider.maxValue)
            {
                slider.value += 1;
                this.chooseCount = (int)slider.value;
                RefreshCost();
            }
        }

        /// <summary>
        /// 点击进度条减号按钮
        /// </summary>
        private void RemoveBtnClick()
        {
            // Stops at zero, so the selection never goes negative.
            if (slider.value > 0)
            {
                slider.value -= 1;
                this.chooseCount = (int)slider.value;
                RefreshCost();
            }
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public void RefreshView(params object[] args)
        {
            // The panels are mutually exclusive: Before while idle, After while a treatment runs.
            bool bTreatment = InvalidesModel.Inst.IsTreatment;
            beforePanel.gameObject.SetActive(!bTreatment);
            afterPanel.gameObject.SetActive(bTreatment);
            if (bTreatment)
            {
                RefreshPBH();
                // Registers RefreshPBH on the timer with interval argument 1, so the progress bar
                // and remaining time keep updating; the idle branch and OnDestroy remove it.
                TimerManager.AddTimer(1, RefreshPBH);
            }
            else
            {
                TimerManager.RemoveTimer(RefreshPBH);
                // Each idle refresh resets the selection to the most that current resources allow,
                // replacing any manual slider choice.
                this.chooseCount = InvalidesModel.Inst.Data.GetMaxTreatNum_ResLimit();
                RefreshCost();
                InitSlider();
            }
            buildingLv.text = Lang.get("Common_Level", InvalidesModel.Inst.Data.LV);
            infoTrans[0].text = Lang.get("Invalides_Num1", InvalidesModel.Inst.Data.NowWoundedCount,
                InvalidesModel.Inst.Data.GetStorageSoldierMaxNum(true));
        }

        public void RefreshCost()
        {
            int maxTreatNum = InvalidesModel.Inst.Data.CanTreatNum;
            // Plus is grayed at the maximum and minus at zero, e.g. with CanTreatNum 40 and
            // chooseCount 40 only minus stays usable.
            sliderAddBtn.SetGrayWithInteractable(chooseCount >= maxTreatNum);
            sliderReduceBtn.SetGrayWithInteractable(chooseCount <= 0);
            curChooseCount_Text.text = string.Format("{0}/{1}", chooseCount, ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, maxTreatNum.ToString()));

            long _cost_time = InvalidesModel.Inst.Data.CalcCostTimeWithNum(chooseCount);
            costTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(_cost_time);

            List<ItemData> costList = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
            var rmbCount = GameUtils.GetTimeAndResChangeRmb(_cost_time, costList);

            // The instant price is purple when the player can afford it and red when not.
            costRmbLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, rmbCount, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, rmbCount.ToString());
            RefreshCostResItems();
        }

        private List<ResCostItem> allUpgradingCostItems = new List<ResCostItem>();
        /// <summary>
        /// 刷新消耗信息
        /// </summary>
        private void RefreshCostResItems()
        {
            List<ItemData> costList = InvalidesModel.Inst.Data.CalcCostItemWithNum(chooseCount);
            for (int i = 0; i < costList.Count; i++)
            {
                // Cost rows are pooled: existing rows are reused in order, and a new row is
                // instantiated only when the cost list is longer than the pool.
                if (i + 1 > allUpgradingCostItems.Count)
                {
                    allUpgradingCostItems.Add(UIUtils.AddChild(costResItemTemp, costResGrid).GetComponent<ResCostItem>());
                }
                allUpgradingCostItems[i].InitCostData(costList[i], true);
            }
        }

        /// <summary>
        /// 刷新进度条
        /// </summary>
        public void RefreshPBH()
        {
            // Returns early when there is no infirmary queue entry, e.g. on a timer tick after the
            // treatment has ended.
            if (InvalidesModel.Inst.GetQueueInvalides == null)
            {
                return;
            }
            MSGQueueItemData itemData = InvalidesModel.Inst.GetQueueInvalides;
            // Multiplying by 1f makes the division floating point, e.g. 30 spent of 120 needed
            // gives 0.25.
            slider_Time.value = itemData.SpendTime * 1f / itemData.NeedTime;
            surplusTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(itemData.LeftTime);
            // The speed-up price counts only the remaining time; null means no item cost.
            int costRmb = GameUtils.GetTimeAndResChangeRmb(itemData.LeftTime, null);
            surplusTimeCostLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costRmb, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, costRmb.ToString());
            recruitingTip.text = Lang.get("Invalides_RecruitingTip", itemData.SID);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the timer and every handler added in SetEvent, so no callback reaches this
            // panel after it is destroyed.
            TimerManager.RemoveTimer(RefreshPBH);
            AppMain.Instance.GlobalEvent.RemoveEvent( eNameUI.Invalides_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueOver);//队列数据改变时
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, this.RefreshView);
        }
    }
}
