/*
 * Drives the barracks quick panel, which shows one of three sub-panels picked by the barracks
 * model's recruit state: a "Before" panel for choosing a soldier count and starting a recruit, an
 * "After" panel with countdown, speed-up and cancel, and an "End" panel for harvesting. OnStart
 * caches child widgets by path, subscribes to global events, then loads the cost-item prefab
 * asynchronously; the first full RefreshView runs only when that load returns. Global events and a
 * one-second timer call back into RefreshView and RefreshPBH. chooseCount is the shared selection
 * that the slider, the +/- buttons, the cost display and both recruit buttons read.
 */
namespace GameLib
{
    using HonorFore.App;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorCore.Time;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class BarracksQuickPanel_Mono : MonoSwitch
    {
        /// <summary>
        /// Pool of cost-item views under resCostGrid; RefreshCost grows it on demand and hides
        /// surplus entries rather than destroying them.
        /// </summary>
        private List<ResCostItem> m_barrackCostList = new List<ResCostItem>();
        private Transform beforePanel;
        private AorButton leftBtn;
        private Text costRmbLabel;
        private AorButton rightBtn;
        private AorButton beforeSliderAddBtn;
        private AorButton beforeSliderRemoveBtn;
        private Slider slider;
        private Text costTimeLabel;
        private AorText text_ChooseCount;
        private AorText text_recruitLimit_1;
        private Transform resCostGrid;
        private Transform afterPanel;
        private AorButton m_close;
        private AorButton afterRightBtn;
        private AorButton afterLeftBtn;
        private AorButton afterItemSpeedBtn;
        private Text buildingName;
        private Text buildingLv;
        private Slider slider_Time;
        private Text surplusTimeLabel;
        private Text surplusTimeCostLabel;
        private Text recruitingTip;
        private AorText text_recruitLimit_2;
        private Transform endPanel;
        private Slider slider_Time2;
        private AorButton endHarvestBtn;
        private Text endTip;
        private AorText text_recruitLimit_3;
        /// <summary>
        /// Prefab for the cost items; it stays null until the asynchronous load in InitLoadCostItem
        /// completes, and RefreshCost creates no items while it is null.
        /// </summary>
        private GameObject m_ObjCostFab;
        /// <summary>
        /// Every Find path below must match the window's hierarchy; a missing child throws here and
        /// leaves the panel unwired. SetEvent and InitLoadCostItem run last so that every widget
        /// they touch is already cached.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var windowPanel = transform.Find("Window#");
            this.buildingName = windowPanel.Find("Background/Txt_Title").GetComponent<Text>();
            this.buildingLv = windowPanel.Find("Lv/Txt_Level").GetComponent<Text>();
            this.buildingName.text = BuildingManager.Inst.GetBuildingName(BuildingSID.Barrack);
            this.buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
            this.beforePanel = windowPanel.Find("Before");
            this.leftBtn = this.beforePanel.Find("leftBtn/leftBtn").GetComponent<AorButton>();
            this.leftBtn.onClick.AddListener(LeftBtnClick);
            this.costRmbLabel = this.beforePanel.Find("leftBtn/Cost").GetComponent<Text>();
            this.rightBtn = this.beforePanel.Find("rightBtn/rightBtn").GetComponent<AorButton>();
            this.rightBtn.onClick.AddListener(RightBtnClick);
            this.beforeSliderAddBtn = this.beforePanel.Find("addBtn").GetComponent<AorButton>();
            this.beforeSliderAddBtn.onClick.AddListener(this.AddBtnClick);
            this.beforeSliderRemoveBtn = this.beforePanel.Find("removeBtn").GetComponent<AorButton>();
            this.beforeSliderRemoveBtn.onClick.AddListener(this.RemoveBtnClick);
            this.slider = this.beforePanel.Find("Slider").GetComponent<Slider>();
            this.costTimeLabel = this.beforePanel.Find("rightBtn/Cost").GetComponent<Text>();
            this.text_ChooseCount = this.beforePanel.Find("chooseCount").GetComponent<AorText>();
            this.text_recruitLimit_1 = this.beforePanel.Find("text/text_recruitLimit").GetComponent<AorText>();
            this.resCostGrid = this.beforePanel.Find("costItem/Grid");
            this.afterPanel = windowPanel.Find("After");
            this.m_close = windowPanel.Find("closeBtn/close").GetComponent<AorButton>();
            this.m_close.onClick.AddListener(Close);
            this.afterRightBtn = this.afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
            this.afterRightBtn.onClick.AddListener(AfterRightBtnClick);
            this.afterLeftBtn = this.afterPanel.Find("Btn_UpgradeImmediate/Btn_UpgradeImmediate").GetComponent<AorButton>();
            this.afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);
            this.afterItemSpeedBtn = this.afterPanel.Find("Btn_UpgradeItemSpeed").GetComponent<AorButton>();
            this.afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);
            this.slider_Time = this.afterPanel.Find("Slider").GetComponent<Slider>();
            this.surplusTimeLabel = this.afterPanel.Find("surplusTime").GetComponent<Text>();
            this.surplusTimeCostLabel = this.afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();
            this.recruitingTip = this.afterPanel.Find("Tip").GetComponent<Text>();
            this.text_recruitLimit_2 = this.afterPanel.Find("text/text_recruitLimit").GetComponent<AorText>();
            this.endPanel = windowPanel.Find("End");
            this.slider_Time2 = this.endPanel.Find("Slider").GetComponent<Slider>();
            this.endHarvestBtn = this.endPanel.Find("Btn_Harvest").GetComponent<AorButton>();
            // The harvest button calls the model directly, so this panel redraws only when one of
            // the subscribed events fires.
            this.endHarvestBtn.onClick.AddListener(BarracksModel.Inst.HarvestBarrack);
            this.endTip = this.endPanel.Find("Tip").GetComponent<Text>();
            this.text_recruitLimit_3 = this.endPanel.Find("text/text_recruitLimit").GetComponent<AorText>();
            this.SetEvent();
            this.InitLoadCostItem();
        }

        /// <summary>
        /// The load is asynchronous, so the callback may run after the panel is destroyed; the
        /// Unity null check on this stops it from touching destroyed widgets.
        /// </summary>
        private void InitLoadCostItem()
        {
            AorLoadObj("CommRes/Common/Items/ResCostItem", delegate(UnityEngine.Object objCostFab)
            {
                if (this == null || objCostFab == null) return;
                this.m_ObjCostFab = objCostFab as GameObject;
                m_ObjCostFab.SetActive(false);
                // This is the panel's first real draw; until now no sub-panel has been chosen from
                // the recruit state.
                this.RefreshView();
                // Clears the static flag on AorButton, which affects every AorButton and not just
                // this panel's.
                AorButton.IsDisableAllBtn = false;
                if (BarracksModel.Inst.IsRecruit)
                {
                    GameAudioManager.Inst.PlayAudioByID(24);
                }
            });
        }


        /// <summary>
        /// Every subscription here has a matching RemoveEvent in OnDestroy; adding one without the
        /// other leaves a handler pointing at a destroyed panel.
        /// </summary>
        private void SetEvent()
        {

            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueOver);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);

            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshView);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.RefreshSoliderNum, RefreshView);
        }



        /// <summary>
        /// Number of soldiers currently selected, kept in step with slider.value. RefreshView
        /// resets it when the barracks turns idle.
        /// </summary>
        private int chooseCount = 0;
        /// <summary>
        /// maxValue is read fresh from the model on each call. The onValueChanged event is replaced
        /// rather than added to, so repeated calls from RefreshView never stack duplicate
        /// listeners. SliderValueChange is called by hand so the labels match the value that was
        /// just set.
        /// </summary>
        public void InitSlider()
        {
            slider.minValue = 0;
            slider.maxValue = BarracksModel.Inst.Data.CanRecruitNum;
            slider.wholeNumbers = true;
            slider.value = chooseCount;
            SliderValueChange(chooseCount);
            slider.onValueChanged = new Slider.SliderEvent();
            slider.onValueChanged.AddListener(SliderValueChange);
        }

        /// <summary>
        /// Filters shared queue events. With no arguments it always refreshes. With BuildingUpgrade
        /// as the first argument, the second must be a long equal to the fixed value compared
        /// below. Any other queue type must be Barrack. The casts assume that argument layout; a
        /// second argument of another boxed type would throw.
        /// </summary>
        private void OnQueueOver(params object[] objs)
        {
            if (objs != null && objs.Length != 0)
            {
                if (MSGQueueType.BuildingUpgrade == (MSGQueueType)objs[0])
                {
                    if ((long)objs[1] != 32401)
                        return;
                }
                else if ((MSGQueueType)objs[0] != MSGQueueType.Barrack)
                {
                    return;
                }
            }
            this.RefreshView();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);//用于加速成功和购买资源成功时刷新士兵数字（士兵装备界面顶部士兵数量显示，）
        }

        /// <summary>
        /// Assumes args[0] is always a boxed MSGQueueType; an empty array would throw.
        /// </summary>
        void OnReceiveVipFreeReachUpdate(params object[] args)
        {
            MSGQueueType queueType = (MSGQueueType)args[0];
            if (MSGQueueType.Barrack != queueType)//不是招募士兵走下面的
            {
                return;
            }
            RefreshView();
        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BarracksWindow);
        }

        /// <summary>
        /// The slider is set to wholeNumbers, so the cast truncates nothing in practice.
        /// </summary>
        private void SliderValueChange(float value)
        {
            this.chooseCount = (int)value;
            RefreshCost();
        }


        /// <summary>
        /// Instant recruit paid in the premium currency. Guards run in order: storage limit,
        /// recruit already running (silent), zero count, then coin balance (silent return). Time
        /// and materials are both turned into one premium price by GetTimeAndResChangeRmb.
        /// </summary>
        private void LeftBtnClick()
        {
            if (DrillGroundModel.Inst.IsBeyondStorageLimit)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"), 0.5f, 0f);
                return;
            }
            if (BarracksModel.Inst.IsRecruit)
            {
                return;
            }
            if (this.chooseCount <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"), 0.5f, 0f);
                return;
            }
            List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(this.chooseCount);
            long costTime = BarracksModel.Inst.Data.CalcCostTimeWithNum(this.chooseCount);
            int cost = GameUtils.GetTimeAndResChangeRmb(costTime, costList);
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost))
            {
                return;
            }
            // The network request is sent only after the player confirms in this dialog. cost is
            // captured before the dialog opens, so the amount deducted on success is the price
            // that was shown.
            GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", cost, Lang.get("Barrack_Summon")), Lang.get("Common_Title"), "",
            delegate
            {
                // The third argument is 1 here and 0 in RightBtnClick, and that is the only
                // difference between the two requests. On success the idle soldier count and the
                // coin balance are changed locally instead of being reloaded.
                GameNetBase.getNet<BuildingNet>().BarrackRecruit(0x7e91, this.chooseCount, 1, delegate(object startTime)
                {
                    GameAudioManager.Inst.PlayAudioByID(24L);
                    DrillGroundModel.Inst.Data.IdleSoldierCount += this.chooseCount;
                    //招募士兵数量 chooseCount
                    PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish1", this.chooseCount), 0.5f, 0f);
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.Barracks_Update);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SolderGotoDrillGround);
                });
            });
        }

        /// <summary>
        /// The bound check uses the model's current CanRecruitNum, not slider.maxValue, so the two
        /// can disagree until InitSlider runs again.
        /// </summary>
        private void AddBtnClick()
        {
            // Example: with CanRecruitNum 5 and the slider at 4, the value becomes 5 and
            // RefreshCost then greys out the add button.
            if (this.slider.value < (float)BarracksModel.Inst.Data.CanRecruitNum)
            {
                this.slider.value++;
                this.chooseCount = (int)this.slider.value;
                RefreshCost();
            }
        }

        private void RemoveBtnClick()
        {
            if (this.slider.value > 0f)
            {
                this.slider.value--;
                this.chooseCount = (int)this.slider.value;
                RefreshCost();
            }
        }

        /// <summary>
        /// Timed recruit paid with items. It checks the bag before the request, and removes the
        /// items only in the success callback, so a failed request costs nothing.
        /// </summary>
        private void RightBtnClick()
        {
            if (DrillGroundModel.Inst.IsBeyondStorageLimit)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip5"), 0.5f, 0f);
                return;
            }
            if (this.chooseCount <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip4"), 0.5f, 0f);
            }
            else
            {
                if (!BarracksModel.Inst.IsRecruit)
                {
                    List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(this.chooseCount);
                    if (!BagManager.Inst.CheckItemCountEnough(costList))
                    {
                        return;
                    }
                    // The reply is expected to be an ErlArray whose first two elements are the
                    // start time and the needed time as integer strings; any other shape fails at
                    // the cast or at int.Parse.
                    GameNetBase.getNet<BuildingNet>().BarrackRecruit(0x7e91, this.chooseCount, 0, delegate(object msg)
                    {
                        GameAudioManager.Inst.PlayAudioByID(24L);
                        MSGQueueItemData queueData = new MSGQueueItemData();
                        queueData.QueueType = MSGQueueType.Barrack;
                        queueData.DisplayTitle = Lang.get("Barrack_Tip2");
                        // The queue's SID holds the recruited soldier count, and RefreshPBH and
                        // RefreshEndPanel print it in their tips.
                        queueData.SID = this.chooseCount;
                        queueData.FinishIsNeedMove = false;
                        var arr = msg as ErlArray;
                        queueData.StartTime = int.Parse(arr.Value[0].GetValueString());
                        queueData.NeedTime = int.Parse(arr.Value[1].GetValueString());
                        MSGQuequeManager.Inst.AddToMSGQueue(queueData);
                        BagManager.Inst.RemoveItemData(costList, true);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartSummon"), 0.5f, 0f);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                    });
                    return;
                }

                // Reached only when a recruit is already running.
                PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Tip1"), 0.5f, 0f);
            }
        }

        private void AfterRightBtnClick()
        {
            if (!BarracksModel.Inst.IsRecruit)
            {
                return;
            }
            // IsRecruit is checked again inside the callback because the queue may finish or
            // change while the dialog is open. The last argument gives the dialog the queue's end
            // time, StartTime plus NeedTime.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Barrack_Cancel_Tip"), "", "", btn =>
            {
                if (BarracksModel.Inst.IsRecruit)
                {
                    MSGQuequeManager.Inst.CancleQueue(BarracksModel.Inst.GetQueueBarracks.QueueType, BarracksModel.Inst.GetQueueBarracks.SID, -1L, delegate
                    {
                        this.RefreshView();
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                    });
                }
            }, null, (long)(BarracksModel.Inst.GetQueueBarracks.StartTime + BarracksModel.Inst.GetQueueBarracks.NeedTime));
        }

        /// <summary>
        /// During a guide, SpeedUpRecruitFinish runs at once with no premium-currency confirmation;
        /// otherwise the dialog quotes the price shown on the countdown panel's cost label.
        /// </summary>
        private void AfterLeftBtnClick()
        {
            if (TriggerGuideModel.Instance.IsInGuide)
            {
                BarracksModel.Inst.SpeedUpRecruitFinish(delegate(bool _IsSucess)
                {
                    if (_IsSucess)
                    {
                        RefreshView();
                    }
                });
                return;
            }
            // The price comes from the label text as last drawn by RefreshPBH, so it can be up to
            // one timer tick old.
            GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", new object[] { this.surplusTimeCostLabel.text.Trim(), Lang.get("Barrack_Summon") }),
                Lang.get("Common_Title"), "",
                delegate
                {
                    BarracksModel.Inst.SpeedUpRecruitFinish(delegate(bool _IsSucess)
                    {
                        if (_IsSucess)
                        {
                            RefreshView();
                        }
                    });
                });
        }

        /// <summary>
        /// Hands off to the shared guide flow for queue speed-up items, with no handling of its own
        /// here.
        /// </summary>
        private void AfterItemSpeedBtnClick()
        {
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Barrack, BuildingSpeedOnType.BuildingFunction);
        }

        /// <summary>
        /// Args are ignored, which lets the method serve directly as a global event handler. The
        /// switch turns on exactly one sub-panel. Idle also stops the countdown timer.
        /// </summary>
        public void RefreshView(params object[] args)
        {
            switch (BarracksModel.Inst.RecruitType)
            {
                case BarrackRecruitType.Idel:
                    this.beforePanel.gameObject.SetActive(true);
                    this.afterPanel.gameObject.SetActive(false);
                    this.endPanel.gameObject.SetActive(false);
                    TimerManager.RemoveTimer(RefreshPBH);
                    // Idle resets the selection to the model's default count instead of keeping
                    // the player's previous choice.
                    this.chooseCount = BarracksModel.Inst.Data.GetCurrentUseItemCanRecruitCount();
                    // RefreshCost runs here and again through InitSlider's SliderValueChange. The
                    // second pass uses the new slider bounds.
                    this.RefreshCost();
                    InitSlider();
                    break;
                case BarrackRecruitType.InRecruit:
                    this.beforePanel.gameObject.SetActive(false);
                    this.afterPanel.gameObject.SetActive(true);
                    this.endPanel.gameObject.SetActive(false);
                    // Drawn once right away so the countdown panel is never shown stale before the
                    // first one-second tick.
                    RefreshPBH();
                    TimerManager.AddTimer(1f, RefreshPBH, false, false);
                    break;
                case BarrackRecruitType.WaitHavest:
                    this.beforePanel.gameObject.SetActive(false);
                    this.afterPanel.gameObject.SetActive(false);
                    this.endPanel.gameObject.SetActive(true);
                    RefreshEndPanel();
                    break;
            }
            // These labels are shared by all states, so they are updated after the switch whatever
            // the state.
            this.buildingLv.text = Lang.get("Common_Level", BarracksModel.Inst.Data.LV);
            this.text_recruitLimit_1.text = BarracksModel.Inst.OnceRecruitLimit.ToString();
            this.text_recruitLimit_2.text = BarracksModel.Inst.OnceRecruitLimit.ToString();
            this.text_recruitLimit_3.text = BarracksModel.Inst.OnceRecruitLimit.ToString();
        }
        /// <summary>
        /// 刷新表现
        /// </summary>
        public void RefreshCost()
        {
            // The add and remove buttons are greyed at the range ends, 0 and CanRecruitNum.
            this.beforeSliderAddBtn.SetGrayWithInteractable((chooseCount >= BarracksModel.Inst.Data.CanRecruitNum));
            this.beforeSliderRemoveBtn.SetGrayWithInteractable((chooseCount <= 0));
            this.text_ChooseCount.text = string.Format("{0}/{1}", chooseCount, ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, BarracksModel.Inst.Data.CanRecruitNum.ToString()));

            List<ItemData> costList = BarracksModel.Inst.Data.CalcCostItemWithNum(this.chooseCount);
            // Reuses pooled items by index and creates only the missing ones. Example: three costs
            // with a pool of one reuse index 0 and add two items; three costs with a pool of five
            // reuse indices 0 to 2 and hide 3 and 4. If the prefab is not loaded yet the loop
            // stops early, and later indices have no item.
            for (int i = 0; i < costList.Count; i++)
            {
                if (this.m_barrackCostList.Count <= i)
                {
                    if (this.m_ObjCostFab == null)
                    {
                        break;
                    }
                    GameObject costItem = UIUtils.AddChild(this.m_ObjCostFab, this.resCostGrid);
                    this.m_barrackCostList.Add(costItem.GetComponent<ResCostItem>());
                }
                this.m_barrackCostList[i].InitCostData(ItemData.GetNewItemData(costList[i].sid, null, costList[i].count));
            }
            for (int i = costList.Count; i < this.m_barrackCostList.Count; i++)
            {
                this.m_barrackCostList[i].gameObject.SetActive(false);
            }
            // The time label and the premium price come from the same count. The price is shown
            // red when the balance is short and purple otherwise; the extra false argument is
            // passed only on these display checks and not on the click-time checks.
            long costTime = BarracksModel.Inst.Data.CalcCostTimeWithNum(this.chooseCount);
            this.costTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(costTime);
            int cost = GameUtils.GetTimeAndResChangeRmb(costTime, costList);
            this.costRmbLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
        }

        /// <summary>
        /// Runs every second while recruiting and returns early if the model has no queue entry.
        /// </summary>
        public void RefreshPBH()
        {
            if (BarracksModel.Inst.GetQueueBarracks == null)
            {
                return;
            }
            MSGQueueItemData queueBarracks = BarracksModel.Inst.GetQueueBarracks;
            // Progress counts time already spent plus any time cut by speed-ups. Example:
            // OriginNeedTime 100, NeedTime cut to 70, SpendTime 10 gives (10 + 100 − 70) / 100 =
            // 0.4.
            this.slider_Time.value = (float)(queueBarracks.SpendTime + queueBarracks.OriginNeedTime - queueBarracks.NeedTime) / queueBarracks.OriginNeedTime;
            this.surplusTimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s((long)queueBarracks.LeftTime);
            // The speed-up price is based only on the remaining time, not on any materials.
            int cost = GameUtils.GetTimeAndResChangeRmb(queueBarracks.LeftTime);
            this.surplusTimeCostLabel.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());
            this.recruitingTip.text = Lang.get("Barrack_RecruitingTip", queueBarracks.SID);
        }

        /// <summary>
        /// The bar is pinned to full, since this state only shows a finished recruit waiting for
        /// harvest.
        /// </summary>
        public void RefreshEndPanel()
        {
            if (BarracksModel.Inst.GetQueueBarracks == null)
            {
                return;
            }
            MSGQueueItemData queueBarracks = BarracksModel.Inst.GetQueueBarracks;
            this.slider_Time2.value = this.slider_Time2.maxValue;
            this.endTip.text = Lang.get("Barrack_Harvest", queueBarracks.SID);
        }

        /// <summary>
        /// Stops the countdown timer and removes every handler added in SetEvent, so neither can
        /// call into a destroyed panel.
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
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.RefreshSoliderNum, RefreshView);
        }
    }
}
