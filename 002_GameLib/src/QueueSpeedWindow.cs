/*
 * A Unity UI window for speeding up one running queue entry (a building upgrade or dismantle, or a
 * building's function queue) with speed-up items, Res_Rmb currency, or a free finish once an
 * upgrade's time falls inside the VIP free window. OnStart reads the speed-up type and building
 * area id from the window manager's start args. RefreshView then finds the queue entry, loads the
 * candidate items, picks a default item and sets the item count, and the window closes itself
 * whenever no entry or no item is found. A one-second timer drives OnBarTimer, which redraws the
 * progress bar and switches between the paid buttons and the free button. The count input, slider
 * and +/- buttons all go through UpdateCostNum; OnDestroy removes the timer and the global event
 * listeners that OnStart added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using System;
using HonorCore.Time;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// Chooses which queue RefreshView reads, whether the VIP free time is subtracted
    /// (BuildingUpgrade only) and which branch the item button takes.
    /// </summary>
    public enum BuildingSpeedOnType
    {
        BuildingUpgrade, // 建筑升级
        BuildingDismantle,// 拆除
        BuildingFunction,
        /// <summary>
        /// RefreshView's switch has no case for this value, so curQueueMsgData keeps whatever it
        /// held before; on the first refresh that is null and the window closes.
        /// </summary>
        TechResearch,
    }

    /// <summary>
    /// The window's state lives in the fields below and is read by every handler. curQueueMsgData
    /// must be set by RefreshView before the timer, the buttons or the count helpers run.
    /// </summary>
    public class QueueSpeedWindow : AorWindowBase
    {
        /// <summary>
        /// 加速类型
        /// </summary>
        private BuildingSpeedOnType CurSpeedUpType { get; set; }

        /// <summary>
        /// Candidate speed-up items, plus one trailing copy of the last item added by
        /// RefreshItemListData. That extra slot is drawn as the shop entry cell rather than as a
        /// usable item.
        /// </summary>
        List<SpeedItemTypeData> mAllItemDatas = new List<SpeedItemTypeData>();
        private MSGQueueItemData curQueueMsgData;
        private BuildingItemData curBuildingItemData;
        /// <summary>
        /// Area id of the building, passed to BuildingManager when an upgrade or dismantle is
        /// finished with currency.
        /// </summary>
        private long curAreaBuildingSid;


        private AorButton mCloseBtn;
        private AorButton mUseItemBtn;
        private AorButton mUseFreeBtn;
        private AorImage mUseItemImage;
        private AorText mUseItemDesc;
        private AorButton mUseRmbBtn;
        private AorText mRmbCostText;
        private MyScrollList mMyScrollList;
        private ProgressBarHandler mProgressBar;
        private AorText mProgressCountDown;


        /// <summary>
        /// Index into mAllItemDatas. It must stay inside the list, because curSelectedItemData
        /// indexes the list directly.
        /// </summary>
        private int curSelectItemIndex = 0;

        /// <summary>
        /// List indexing throws if curSelectItemIndex is out of range; RefreshItemListData resets
        /// the index each time the list is rebuilt.
        /// </summary>
        private SpeedItemTypeData curSelectedItemData
        {
            get { return mAllItemDatas[curSelectItemIndex]; }
        }

        /// <summary>
        /// Number of the selected item to spend. UpdateCostNum keeps it between 1 and
        /// curMaxSelectNum.
        /// </summary>
        private int curCostItemNum = 1;
        private InputField inputCurCostNum;
        private AorText mFreeTimeText;

        //=== 加速数量滑动的
        private Transform costSliderPanel;
        private Slider selectNumSlider;
        private AorButton addBtn;
        private AorButton reduceBtn;
        AorButton moveLeftBtn;
        AorButton moveRightBtn;
        /// <summary>
        /// The smaller of how many of the item the player owns and how many are needed to finish.
        /// For example, owning 4 when 6 are needed gives 4.
        /// </summary>
        private int curMaxSelectNum
        {
            get { return Mathf.Min(curSelectedItemData.ItemData.count, GetDefaultSelectNum()); }
        }
        /** and by easy to trigger some guide */
        GameObject m_GuideEffect;
        /// <summary>
        /// Set once in OnAwake from the trigger guide state; GuideFreeBtn only shows the pointer
        /// effect while this is true.
        /// </summary>
        bool m_IsGuide;

        /// <summary>
        /// Looks up every child control by a fixed hierarchy path, so renaming or moving a child in
        /// the prefab breaks these lookups. Only the input field listeners are wired here; all
        /// other listeners are added in OnStart.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mCloseBtn = transform.Find("root/CloseBtn").GetComponent<AorButton>();
            mUseItemBtn = transform.Find("root/BtnPanel/useItemBtn/Btn").GetComponent<AorButton>();
            mUseFreeBtn = transform.Find("root/BtnPanel/freeItemBtn/Btn").GetComponent<AorButton>();
            mUseItemImage = mUseItemBtn.GetComponent<AorImage>();
            mUseItemDesc = mUseItemBtn.transform.Find("Desc").GetComponent<AorText>();
            mFreeTimeText = transform.transform.Find("root/BtnPanel/useItemBtn/TimeText").GetComponent<AorText>();
            mUseRmbBtn = transform.Find("root/BtnPanel/userRmbBtn/Btn").GetComponent<AorButton>();
            mRmbCostText = transform.transform.Find("root/BtnPanel/userRmbBtn/Cost").GetComponent<AorText>();
            mMyScrollList = transform.Find("root/queueSpeedItemView").GetComponent<MyScrollList>();
            mProgressBar = transform.Find("root/queueSpeedProgressBar").GetComponent<ProgressBarHandler>();
            mProgressCountDown = mProgressBar.transform.Find("CountDown").GetComponent<AorText>();

            costSliderPanel = transform.Find("root/costSliderPanel");
            selectNumSlider = costSliderPanel.Find("Slider").GetComponent<Slider>();
            addBtn = costSliderPanel.Find("add").GetComponent<AorButton>();
            reduceBtn = costSliderPanel.Find("reduce").GetComponent<AorButton>();
            inputCurCostNum = costSliderPanel.Find("inputField_lv").GetComponent<InputField>();

            moveLeftBtn = transform.Find("root/moveLeftBtn").GetComponent<AorButton>();
            moveRightBtn = transform.Find("root/moveRightBtn").GetComponent<AorButton>();

            // Clears a lone minus sign as soon as it is typed, so the field never starts a
            // negative entry.
            inputCurCostNum.onValueChanged.AddListener((str) =>
            {
                if (str == "-")
                {
                    inputCurCostNum.text = "";
                }                
            });
            // Parsed text goes through UpdateCostNum, which clamps it. Text that does not parse is
            // ignored and leaves curCostItemNum unchanged.
            inputCurCostNum.onEndEdit.AddListener((str) =>
            {
                int num;
                if (int.TryParse(str, out num))
                {
                    UpdateCostNum(num);
                }
            });

            //基础建造时增加建造按钮功能的指引
            m_IsGuide = TriggerGuideModel.Instance.IsGuidingById(5900);
        }

        /// <summary>
        /// Start args are args[0], the BuildingSpeedOnType, and args[1], a long building area id.
        /// The cast fails if the caller passes other types.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            // The building SID and area SID come from the area model and are held for the window's
            // lifetime; all later queue lookups use curBuildingItemData.SID.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.QueueSpeedWindow);
            CurSpeedUpType = (BuildingSpeedOnType)args[0];
            var buildingAreaModel = BuildingManager.Inst.GetMatchBuildingAreaModel((long)args[1]);
            curAreaBuildingSid = buildingAreaModel.BuildingAreaSID;
            curBuildingItemData = buildingAreaModel.BuildingItemData;

            mCloseBtn.onClick.AddListener(OnClose);

            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshViewEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
            Main.Inst.GlobalEvent.AddEvent(CityDefenceMakeType.MakeOver, RefreshByCityDefence);
            // RefreshView runs before the first OnBarTimer call, because OnBarTimer returns early
            // until curQueueMsgData is set.
            RefreshView();

            OnBarTimer();
            // OnBarTimer is called once now so the bar is filled at once, and then registered with
            // the TimerManager at a 1.0 second interval. OnDestroy removes it again.
            TimerManager.AddTimer(1.0f, OnBarTimer, false, false);

            // This is a static flag shared by all AorButtons, so setting it here re-enables
            // buttons across the whole UI, not only in this window.
            AorButton.IsDisableAllBtn = false;
            mUseItemBtn.onClick.AddListener(UseItemBtnOnClick);
            mUseFreeBtn.onClick.AddListener(UseFreeBtnOnClick);
            mUseRmbBtn.onClick.AddListener(UseRmbBtnOnClick);

            addBtn.onClick.AddListener(AddCostNum);
            reduceBtn.onClick.AddListener(ReduceCostNum);
            selectNumSlider.onValueChanged.AddListener(costNumSliderOnValueChanged);

            // Clamping keeps the index inside the list. Because moving right can reach the
            // trailing copy, that slot selects the same item data as the one before it.
            moveLeftBtn.onClick.AddListener(() =>
            {
                curSelectItemIndex = Mathf.Clamp(curSelectItemIndex - 1, 0, mAllItemDatas.Count - 1);
                GameAudioManager.Inst.PlayAudioByID(113);

                ItemOnClick();
                mMyScrollList.ResetItemListShow(curSelectItemIndex);
            });
            moveRightBtn.onClick.AddListener(() =>
            {
                curSelectItemIndex = Mathf.Clamp(curSelectItemIndex + 1, 0, mAllItemDatas.Count - 1);
                GameAudioManager.Inst.PlayAudioByID(113);

                ItemOnClick();
                mMyScrollList.ResetItemListShow(curSelectItemIndex);
            });
        }

        /// <summary>
        /// _Args[0] is read as an int action type and _Args[1] as a long SID. Any event routed here
        /// must send them in that order and with those types.
        /// </summary>
        private void RefreshViewEvent(params object[] _Args)
        {
            int actionType = (int)_Args[0];
            long sid = (long)_Args[1];
            if (curBuildingItemData != null)
            {
                // Because && binds tighter than ||, this refreshes when an upgrade or dismantle
                // event carries this building's SID, or when the building SID equals the action
                // type. The second case is how function queues, keyed by SID cast to MSGQueueType,
                // get matched.
                if ((actionType == (int)MSGQueueType.BuildingUpgrade || actionType == (int)MSGQueueType.BuildingDismantle)
                    && sid == curBuildingItemData.SID || curBuildingItemData.SID == actionType)
                    RefreshView();
            }
        }

        /// <summary>
        /// Closes the window when the city defence event's first argument equals this building's
        /// SID.
        /// </summary>
        private void RefreshByCityDefence(params object[] _Args)
        {
            int actionType = (int)_Args[0];
            if (curBuildingItemData != null)
            {
                if (curBuildingItemData.SID == actionType)
                    OnClose();
            }
        }

        /// <summary>
        /// Rebuilds everything from the current queue state: it finds the entry, refills the item
        /// list, then resets the count to the amount needed to finish.
        /// </summary>
        private void RefreshView()
        {
            switch (CurSpeedUpType)
            {
                case BuildingSpeedOnType.BuildingUpgrade:
                    curQueueMsgData = MSGQuequeManager.Inst.GetMSGQueue(curBuildingItemData.SID, new List<MSGQueueType>() { MSGQueueType.BuildingUpgrade });
                    break;
                case BuildingSpeedOnType.BuildingDismantle:
                    curQueueMsgData = MSGQuequeManager.Inst.GetMSGQueue(curBuildingItemData.SID, new List<MSGQueueType>() { MSGQueueType.BuildingDismantle });
                    break;
                case BuildingSpeedOnType.BuildingFunction:
                    // For function buildings the SID itself is cast to a queue type, and only the
                    // first entry of that type is used.
                    List<MSGQueueItemData> queueList = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType)curBuildingItemData.SID);
                    if (queueList != null && queueList.Count > 0)
                    {
                        curQueueMsgData = queueList[0];
                    }
                    break;
            }
            // A null entry means the queue has nothing left to speed up, so the window closes
            // instead of drawing stale data.
            if (curQueueMsgData == null)
            {
                OnClose();
                return;
            }
            RefreshItemListData();
            // RefreshItemListData has already closed the window when it found no items; this
            // return only stops the count update.
            if (mAllItemDatas.Count <= 0) return;
            UpdateCostNum(GetDefaultSelectNum());
        }

        /// <summary>
        /// Item count needed to cover the remaining time, rounded up. Example: LeftTime 3700 s, VIP
        /// free time 300 s and item SpeedTime 600 s gives ceil(3400 / 600) = 6 for upgrades. Other
        /// types skip the subtraction, so they get ceil(3700 / 600) = 7.
        /// </summary>
        private int GetDefaultSelectNum()
        {
            return Mathf.CeilToInt((float)(curQueueMsgData.LeftTime - (CurSpeedUpType == BuildingSpeedOnType.BuildingUpgrade ? MSGQuequeManager.Inst.VipCanFreeSpeedTime : 0)) / (float)curSelectedItemData.SpeedTime);
        }

        /// <summary>
        /// Runs every second. It redraws the progress and countdown, and decides whether the free
        /// button or the item and currency buttons are shown.
        /// </summary>
        private void OnBarTimer()
        {
            if (curQueueMsgData == null) return;
            // Progress as a percentage of the original duration. For example, 900 s left of 3600 s
            // gives (1 - 0.25) * 100 = 75.
            mProgressBar.LoadedBytes = (1 - (float)curQueueMsgData.LeftTime / (float)curQueueMsgData.OriginNeedTime) * 100;
            // The countdown shows the remaining time, followed in green by the time the chosen
            // items would remove (count times SpeedTime). For example, 3 items of 600 s show 30
            // minutes.
            mProgressCountDown.text = curCostItemNum > 0 ? TimeUtils.ConvertSecondSTo_h_m_s(curQueueMsgData.LeftTime) + " - " + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, TimeUtils.ConvertSecondSTo_h_m_s(curCostItemNum * curSelectedItemData.SpeedTime)) : TimeUtils.ConvertSecondSTo_h_m_s(curQueueMsgData.LeftTime);

            // Once an upgrade's remaining time is within the VIP free time, only the free button
            // stays available. Other speed-up types never reach this branch.
            if (curQueueMsgData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime && CurSpeedUpType == BuildingSpeedOnType.BuildingUpgrade)
            {
                // Each activeSelf check avoids calling SetActive on every tick when the state has
                // not changed.
                if (mUseRmbBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseRmbBtn.transform.parent.gameObject.SetActive(false);
                }
                if (mUseItemBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseItemBtn.transform.parent.gameObject.SetActive(false);
                }
                if (!mUseFreeBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseFreeBtn.transform.parent.gameObject.SetActive(true);
                }
                GuideFreeBtn();
                mRmbCostText.text = "0";
            }else
            {
                if (!mUseRmbBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseRmbBtn.transform.parent.gameObject.SetActive(true);
                }
                if (!mUseItemBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseItemBtn.transform.parent.gameObject.SetActive(true);
                }

                if (mUseFreeBtn.transform.parent.gameObject.activeSelf)
                {
                    mUseFreeBtn.transform.parent.gameObject.SetActive(false);
                }



                // The displayed currency cost covers only the time beyond the VIP free window for
                // upgrades, and the full remaining time for the other types.
                int todoRmb = GameUtils.GetTimeAndResChangeRmb(CurSpeedUpType == BuildingSpeedOnType.BuildingUpgrade ? curQueueMsgData.LeftTime - MSGQuequeManager.Inst.VipCanFreeSpeedTime : curQueueMsgData.LeftTime);
                // The cost is drawn in red when CheckCoinEnough reports too little Res_Rmb, and in
                // purple otherwise.
                mRmbCostText.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, todoRmb, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, todoRmb.ToString());
            }
        }

        /// <summary>
        /// Replaces the item list from QueueSpeedUpModel, appends the extra entry slot, chooses the
        /// default selection and binds every scroll cell.
        /// </summary>
        private void RefreshItemListData()
        {
            mAllItemDatas.Clear();

            // The model's list replaces the field, so the Clear above acts only on the previous
            // list object.
            mAllItemDatas = QueueSpeedUpModel.Instance.GetAllSpeedUpItemData(CurSpeedUpType, (MSGQueueType)curBuildingItemData.SID);

            // With no usable items the window cannot do anything, so it closes.
            if (mAllItemDatas.Count <= 0)
            {
                OnClose();
                return;
            }

            // Duplicating the last item makes Count one larger, which gives the scroll list a
            // trailing cell for the shop entry. This must happen before FilterDefaultSelectedItem,
            // which skips the last index.
            SpeedItemTypeData speedItem = mAllItemDatas[mAllItemDatas.Count - 1];
            mAllItemDatas.Add(speedItem);
            curSelectItemIndex = FilterDefaultSelectedItem();
            string circlePath = "Texture/BuildingFunctionCircle/case_add_bg";
            // The callback runs per cell as the list fills, with _Index counting from 0.
            // curSelectItemIndex is passed so the list can open at the selected cell.
            mMyScrollList.StartUpdataDragInfo(mAllItemDatas.Count, (_Transform, _Index) =>
            {
                // The last cell gets no item data and a plus-circle image instead, and works only
                // as a link.
                if (_Index == mAllItemDatas.Count - 1)
                {
                    ItemPref _ItemPref = _Transform.GetComponent<ItemPref>();
                    _ItemPref.SetData(null);
                    AorRawImage _UsedItemImage = _Transform.Find("ItemPref/icon").GetComponent<AorRawImage>();
                    _UsedItemImage.LoadImage(circlePath);
                    // A click opens the army group shop when the player belongs to a guild-like
                    // group (HasSociaty); otherwise it shows a float tip.
                    _ItemPref.SetClick((_GetObject) =>
                    {
                        if (SociatySystemModel.Inst.HasSociaty())
                        {
                            ShopMallModel.Inst.OpenPanel(Def.ShopType.ArmyGroup);
                        }
                        else
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("RankList_NotInSociaty"));
                        }
                       
                    }, true);
                     
                }
                else
                {
                    ItemPref _ItemPref = _Transform.GetComponent<ItemPref>();
                    _ItemPref.SetData(mAllItemDatas[_Index].ItemData);
                    _ItemPref.ShowName(true, false, TimeUtils.GetTimeFormatForChinese(mAllItemDatas[_Index].SpeedTime, 1, 1) + Lang.get("Common_Speed"));
                    _ItemPref.SetClick((_GetObject) =>
                    {
                        curSelectItemIndex = _Index;
                        ItemOnClick();
                        GameAudioManager.Inst.PlayAudioByID(113);
                    }, true);
                    // Called each time a real cell is bound, so highlighting and the count are
                    // re-applied as cells appear.
                    ItemOnClick();
                }
            }, "CommRes/Common/Items/BagItem", curSelectItemIndex);
        }

        /// <summary>
        /// Highlights every visible cell whose item sid matches the selection, then resets the
        /// count to the amount needed to finish; UpdateCostNum clamps that amount to what the
        /// player owns.
        /// </summary>
        private void ItemOnClick()
        {
            for (int i = 0; i < mMyScrollList.Items.Count; i++)
            {
                if (mMyScrollList.Items[i] == null) continue;
                ItemPref item = mMyScrollList.Items[i].GetComponent<ItemPref>();
                // Cells with no item data, such as the shop entry cell, are skipped before the sid
                // comparison.
                if (item.CurrentItemData == null) continue;
                item.SetSelect(item.CurrentItemData.sid == curSelectedItemData.ItemData.sid);
            }
            int defaultNum = GetDefaultSelectNum();

            UpdateCostNum(defaultNum);
        }

        /// <summary>
        /// Sets NeedTime to zero on the shared queue entry object and closes; no request is sent
        /// from this method.
        /// </summary>
        private void UseFreeBtnOnClick()
        {
            curQueueMsgData.NeedTime = 0;
            OnClose();
        }

        /// <summary>
        /// Spends curCostItemNum of the selected item through QueueSpeedUpModel. The callback
        /// supplies the updated entry and the time still left.
        /// </summary>
        private void UseItemBtnOnClick()
        {
            if (curSelectedItemData == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip3"));
                return;
            }
            switch (CurSpeedUpType)
            {
                // Function queues always send the request, whatever the remaining time.
                case BuildingSpeedOnType.BuildingFunction:
                    QueueSpeedUpModel.Instance.UseSpeedUpItem(CurSpeedUpType, curBuildingItemData.SID, curQueueMsgData, curSelectedItemData.ItemData.sid, curCostItemNum, (MSGQueueItemData queueMsgData, int leftNeedTime) =>
                    {
                        // Replaces the entry with the one returned. It closes when no time is
                        // left, otherwise it redraws the bar and rebuilds the view so the counts
                        // match the new time.
                        curQueueMsgData = queueMsgData;
                        if (leftNeedTime <= 0)
                        {
                            OnClose();
                        }
                        else
                        {
                            OnBarTimer();
                            RefreshView();
                        }
                        PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip6"));
                    });
                    break;
                default:
                    // Upgrade queues send only while the remaining time is above the VIP free
                    // time, and other queues while any time is left. At or below that point the
                    // free button is the way to finish.
                    if (curQueueMsgData.LeftTime > (curQueueMsgData.QueueType == MSGQueueType.BuildingUpgrade ? MSGQuequeManager.Inst.VipCanFreeSpeedTime : 0))
                    {
                        QueueSpeedUpModel.Instance.UseSpeedUpItem(CurSpeedUpType, curBuildingItemData.SID, curQueueMsgData, curSelectedItemData.ItemData.sid, curCostItemNum, (MSGQueueItemData queueMsgData, int leftNeedTime) =>
                        {
                            curQueueMsgData = queueMsgData;
                            if (leftNeedTime <= 0)
                            {
                                OnClose();
                            }
                            else
                            {
                                OnBarTimer();
                                RefreshView();
                            }
                            PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip6"));
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Finishes the queue at once for Res_Rmb after a confirmation. When the remaining time is
        /// already within the free threshold, it finishes for free instead.
        /// </summary>
        private void UseRmbBtnOnClick()
        {
            // Upgrade entries may finish free once LeftTime is within the VIP free time. Other
            // entries only reach the free branch when LeftTime is 0 or less.
            int reChangeTime = curQueueMsgData.QueueType == MSGQueueType.BuildingUpgrade ? MSGQuequeManager.Inst.VipCanFreeSpeedTime : 0;
            int needRmb = 0;
            if (curQueueMsgData.LeftTime > reChangeTime)
            {
                switch (curQueueMsgData.QueueType)
                {
                    case MSGQueueType.BuildingUpgrade:
                        // The upgrade cost comes from BuildingAccountingCenter rather than from
                        // the time-based conversion used for the on-screen figure, so the two can
                        // differ.
                        int todoRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(curBuildingItemData.SID, true, MSGQueueType.BuildingUpgrade);
                        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, todoRmb, true))
                        {
                            return;
                        }
                        // The confirmation text includes the building's next level (LV + 1). The
                        // last argument is the queue's end time, StartTime + NeedTime.
                        GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip1", todoRmb, curBuildingItemData.GetName(), curBuildingItemData.LV + 1), "", "", (_Data) =>
                        {
                            BuildingManager.Inst.FinishUpgrade(curAreaBuildingSid, curBuildingItemData.SID, GameLib.BuildingOperatorType.DirectlyFinish, OnClose);
                        },null, curQueueMsgData.StartTime + curQueueMsgData.NeedTime);
                        break;
                    case MSGQueueType.BuildingDismantle:
                        needRmb = GameUtils.GetTimeAndResChangeRmb(curQueueMsgData.LeftTime);
                        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needRmb, true))
                        {
                            return;
                        }
                        GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip9", needRmb, curBuildingItemData.LV, curBuildingItemData.GetName()), "", "", (_Data) =>
                         {

                            // Dismantle finishes through BuildingManager with DirectlyFinish, and
                            // the window closes in that call's completion callback.
                            BuildingManager.Inst.FinishDismantle(curAreaBuildingSid , curBuildingItemData.SID, GameLib.BuildingOperatorType.DirectlyFinish, OnClose);

                         }, null, curQueueMsgData.StartTime + curQueueMsgData.NeedTime);
                        break;

                    default:
                        needRmb = GameUtils.GetTimeAndResChangeRmb(curQueueMsgData.LeftTime);
                        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needRmb, true))
                        {
                            return;
                        }
                        // The confirm callback is chosen by queue type. For any type other than
                        // Barrack, Invalides and Technology it stays null, and the confirmation is
                        // still shown.
                        CallBack<object[]> _CallBackResponse = null;
                        switch (curQueueMsgData.QueueType)
                        {
                            case MSGQueueType.Barrack:
                                _CallBackResponse = (_Data) =>
                                {
                                    BarracksModel.Inst.SpeedUpRecruitFinish((bool isSucc) =>
                                    {
                                        if (isSucc)
                                        {
                                            OnClose();
                                        }
                                    });
                                };
                                break;
                            case MSGQueueType.Invalides:
                                _CallBackResponse = (_Data) =>
                                {
                                    InvalidesModel.Inst.SpeedUpTreat((bool isSucc) =>
                                      {
                                          if (isSucc)
                                          {
                                              OnClose();
                                          }
                                      });

                                };
                                break;
                            case MSGQueueType.Technology:
                                _CallBackResponse = (_Data) =>
                                {
                                    TechnologyModel.Instance.SendGoldUpgradeFinish((isSucc) =>
                                    {
                                        if (isSucc)
                                        {
                                            OnClose();
                                        }
                                    });

                                };
                                break;
                        }
                        // The same confirmation is used for every queue type in this branch, with
                        // the price computed from LeftTime above.
                        GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp", needRmb), "", "", _CallBackResponse, null, curQueueMsgData.StartTime + curQueueMsgData.NeedTime);
                        break;
                }
            }
            else
            {
                // The queue is already within the free threshold, so NeedTime is zeroed on the
                // shared entry and the window closes without any cost.
                curQueueMsgData.NeedTime = 0;
                OnClose();
            }
        }

        /// <summary>
        /// 筛选一个默认加速物品
        /// </summary>
        /// <returns></returns>
        private int FilterDefaultSelectedItem()
        {
            // Returns the index in mAllItemDatas of the item with the smallest SpeedTime,
            // preferring items whose SpeedType matches the queue's type. For example, matching
            // items with SpeedTime 300, 60 and 3600 give the one with 60.
            int defaultSelectedItem = 0;

            List<SpeedItemTypeData> samMapTypeItems = new List<SpeedItemTypeData>();
            for (int i = 0; i < mAllItemDatas.Count; i++)
            {
                // Skips the trailing copy added by RefreshItemListData, so it is never counted
                // twice among the matching items.
                if (i == mAllItemDatas.Count - 1) continue;

                if (curQueueMsgData.QueueType == mAllItemDatas[i].SpeedType)
                {
                    samMapTypeItems.Add(mAllItemDatas[i]);
                }
            }

            // Falls back to the whole list when no item matches the queue type. That list still
            // holds the trailing copy.
            List<SpeedItemTypeData> filterList = (samMapTypeItems.Count > 0 ? samMapTypeItems : mAllItemDatas);
            if (filterList.Count > 0) // 去寻找最小时间的物品.
            {
                int leftTime = filterList[0].SpeedTime;

                // A strict less-than keeps the first item among equal times.
                for (int i = 1; i < filterList.Count; i++)
                {
                    if (filterList[i].SpeedTime < leftTime)
                    {
                        defaultSelectedItem = i;
                    }
                    leftTime = Mathf.Min(filterList[i].SpeedTime, leftTime);
                }
                // Maps the filtered index back to mAllItemDatas. IndexOf returns the first
                // occurrence, so the trailing copy resolves to the earlier entry that holds the
                // same data.
                defaultSelectedItem = mAllItemDatas.IndexOf(filterList[defaultSelectedItem]);
            }
            return defaultSelectedItem;
        }

        private void AddCostNum()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            UpdateCostNum(curCostItemNum + 1);
        }

        /// <summary>
        /// Going below 1 is blocked by the clamp in UpdateCostNum, not here.
        /// </summary>
        private void ReduceCostNum()
        {

            GameAudioManager.Inst.PlayAudioByID(113);

            UpdateCostNum(curCostItemNum - 1);
        }

        /// <summary>
        /// 更新加速数量
        /// </summary>
        /// <param name="num"></param>
        private void UpdateCostNum(int num, bool isUpdateSlider = true)
        {
            // This is the single place that changes the count. Every input (typing, slider,
            // buttons, item changes) ends here. It clamps the value, greys the +/- buttons at the
            // limits and writes the count back to the text field.
            curCostItemNum = Mathf.Clamp(num, 1, curMaxSelectNum);
            addBtn.SetGrayWithInteractable(curCostItemNum >= curMaxSelectNum);
            reduceBtn.SetGrayWithInteractable(curCostItemNum <= 1);
            inputCurCostNum.text = curCostItemNum.ToString();
            // The free-time hint appears only for upgrades, because only upgrades subtract the VIP
            // free time.
            mFreeTimeText.gameObject.SetActive(CurSpeedUpType == BuildingSpeedOnType.BuildingUpgrade ? true : false);
            mFreeTimeText.text =Lang.get("QueueSpeed_Tip7",TimeUtils.GetTimeChineseDescWithDay(MSGQuequeManager.Inst.VipCanFreeSpeedTime, true));
            // The slider listener passes false here, so setting the slider does not feed back into
            // its own handler.
            if (!isUpdateSlider) { return; }
            // The slider shows the count as a share of the maximum; for example, 3 of 6 gives 0.5.
            selectNumSlider.value = (float)curCostItemNum / (float)curMaxSelectNum;
        }

        /// <summary>
        /// 滑动条变化
        /// </summary>
        /// <param name="ratio"></param>
        private void costNumSliderOnValueChanged(float ratio)
        {
            // Snaps the slider up to the position for one item when it is dragged below it.
            // Setting value fires this listener again with 1/max, which passes this check and does
            // not loop.
            if (ratio < (1.0f / curMaxSelectNum - 0.001f))
            {
                selectNumSlider.value = 1.0f / curMaxSelectNum;
            }

            // Rounds up, so any position above zero selects at least one item; for example, ratio
            // 0.4 with a maximum of 6 gives ceil(2.4) = 3.
            int curNum = Mathf.CeilToInt(ratio * curMaxSelectNum);
            UpdateCostNum(curNum, false);
        }

        /// <summary>
        /// Every path that ends the window goes through the window manager here, so that OnDestroy
        /// can release the timer and the events.
        /// </summary>
        private void OnClose()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.QueueSpeedWindow);
        }

        /// <summary>
        /// Removes exactly the timer and three global events added in OnStart; without this they
        /// would keep calling into a destroyed window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            TimerManager.RemoveTimer(OnBarTimer);
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshViewEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
            Main.Inst.GlobalEvent.RemoveEvent(CityDefenceMakeType.MakeOver, RefreshByCityDefence);
        }

        /// <summary>
        /// 
        ///  基础建造时增加蓝色指示的效果
        /// </summary>
        void GuideFreeBtn()
        {
            // Loads the pointer effect asynchronously, at most once, and only while the guide is
            // active. OnBarTimer calls this every tick while the free button shows, so the null
            // check stops duplicate effects.
            if (m_IsGuide && m_GuideEffect == null)
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_shouzhi_effect/ui_zhishi_effect", (_Obj) =>
                {
                    if (_Obj == null) { return; }
                    // Unity's == treats a destroyed object as null, so a load that finishes after
                    // the window has closed destroys its result instead of attaching it.
                    if (this == null) { Destroy(_Obj); return; }
                    m_GuideEffect = _Obj;
                    _Obj.transform.SetParent(mUseFreeBtn.transform, false);
                    (_Obj.transform as RectTransform).anchoredPosition = new Vector2(84, 34);
                    // Ends the same trigger guide whose state OnAwake read, once the effect has
                    // been attached.
                    TriggerGuideModel.Instance.CloseTriggerGuideById(5900);
                });
            }
        }
    }
}
