/*
 * Runs a Unity window that lists the city buildings, shows the building queue slots, and shows a
 * right-hand panel for the selected building with its next-level info, requirements, costs,
 * progress bar and action buttons. OnAwake caches the child nodes. InitLoadCostItemPath then loads
 * the cost-row prefab asynchronously, and only its callback wires the buttons, subscribes to
 * global events and calls InitData. Two fields carry the state: mCanUpgradeBuildings holds the
 * sorted list behind the left scroll list, and mBuildingItemAreaData holds the current selection.
 * Redraws flow from RefreshView to the scroll list's per-row callback RefreshBuildingItem, then to
 * RefreshRightPanel. OnDestroy removes each subscription and the progress timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// 城内快速队列界面
    /// </summary>
    public class CityQuickQueueWindow : AorWindowBase
    {
        #region 全局变量

        /// <summary>
        /// Current selection that the right panel, the button labels and every button handler read.
        /// It is set by ResetSelectedBuildingData (first sorted entry), by clicking a row, or by
        /// JumpItemCallBack. It stays null until InitData finds at least one building.
        /// </summary>
        private BuildingAreaItemData mBuildingItemAreaData;
        
        /// <summary>
        /// Backs the left scroll list by index. It is kept ordered by QuickQueueBuildingComparer.
        /// Queue events reconcile it against BuildingManager's list by BuildingAreaSID instead of
        /// replacing it.
        /// </summary>
        private List<BuildingAreaItemData> mCanUpgradeBuildings;
        
        /// <summary>
        /// Container and row template for the queue strip; RefreshQueueContent clears the container
        /// and clones the template once per row.
        /// </summary>
        private Transform mQueueContent;
        private GameObject mQueueItemmPref;

        private Text mTipContent;

        private MyScrollList mAllBuildingMyScrollList;

        /// <summary>
        /// Container for next-level property rows. The normal template shows one value; the icon
        /// template shows a value split on '+' into two texts (see AddPromoteItem).
        /// </summary>
        private Transform mSelectedBuildingDescrContent;
        private GameObject mBuildingDescrItem_normal;
        private GameObject mBuildingDescrItem_icon;
        //Right Panel 
        private Transform mRightPanelNode;
        /// <summary>
        /// Root of every action button. OnAwake hides it, and the first RefreshBuildingItem call
        /// shows it, so no button can be pressed before a row, and therefore a selection, exists.
        /// </summary>
        private GameObject mBtnS;
        /// <summary>
        /// Scrolling on this rect is switched on only when no building queue slot is idle
        /// (DisplayUpgradingBuildingS).
        /// </summary>
        private ScrollRect allRightConditionsPanelRect;
        private Transform mResCostDisplayGrid;

        private Transform mConditionDisplayGrid;
        /// <summary>
        /// Cost/condition row template. It is null until the asynchronous load in
        /// InitLoadCostItemPath completes, and every row in the condition and cost grids is cloned
        /// from it.
        /// </summary>
        private GameObject mBuildingUpgradeItemPref;
        private Text mBuildingIsInUpgradeDescr;
        private Text mBuildingIsInUpgradeDescr_1;
        private GameObject upgradeArrow;
       

        //upgrading progress bar
        private Slider mUpgradeProgress;
        private Text mUpgradeProgressLabel;

        /// <summary>
        /// Queue record of the selected building's running upgrade or dismantle. ShowBar assigns
        /// it, and the cancel, accelerate and help handlers and OnTimer read it. It is only
        /// refreshed when the selection is in progress.
        /// </summary>
        private MSGQueueItemData mUpgradeData;
        //Btns
        private AorButton mImmediatelyBtn;
        private Text mImmediatelyWriting;
        private Text mImmediatelyCost;

        private AorButton mUpgradeBtn;
        private AorText mUpgradeWriting;
        private AorText mUpgradeCost;
        private AorButton mCancleBtn;
        private AorButton mAccelerateBtn;
        private AorText mAccelerateWriting;
        private Text mAccelerateCost;
        private AorButton mSociatyHelpOrItemSpeedBtn;
        private Text mSociatyHelpOrItemSpeedWriting;
        private AorButton mCloseBtn;


        private MSGQueueType mShowType;

        private bool isFirst = true;

        #endregion

        #region 生命周期


        /// <summary>
        /// Looks up every node by fixed hierarchy path. If a child is renamed, Find returns null
        /// and the chained GetComponent call throws, so these paths must match the prefab.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mAllBuildingMyScrollList = this.transform.Find("CityQuickQueueLeftPanel").GetComponent<MyScrollList>();

            mRightPanelNode = this.transform.Find("CityQuickQueueRightPanel");
            mSelectedBuildingDescrContent = mRightPanelNode.Find("TopPanel/ScrollRect/Content").transform;
            mBuildingDescrItem_normal = mRightPanelNode.Find("TopPanel/ScrollRect/InfoItemPref_nor").gameObject;
            mBuildingDescrItem_icon = mRightPanelNode.Find("TopPanel/ScrollRect/InfoItemPref_icon").gameObject;

            allRightConditionsPanelRect = mRightPanelNode.Find("DownPanel/AllConditionsPanel").GetComponent<ScrollRect>();
            mConditionDisplayGrid = allRightConditionsPanelRect.transform.Find("Node/ConditionDisplayPanel");
            mResCostDisplayGrid = allRightConditionsPanelRect.transform.Find("Node/ResCostDisplayPanel");

            mBuildingIsInUpgradeDescr = mRightPanelNode.Find("DownPanel/IsInUpgradeWriting").GetComponent<Text>();
            // The AorText component is stored in a Text field, so AorText must be assignable to
            // Text; the same holds for mAccelerateCost below.
            mBuildingIsInUpgradeDescr_1 = mBuildingIsInUpgradeDescr.transform.Find("IsInUpgradeWriting_1").GetComponent<AorText>();
            upgradeArrow = mBuildingIsInUpgradeDescr_1.transform.Find("arrow").gameObject;

            mUpgradeProgress = mRightPanelNode.Find("UpgradeProgress").GetComponent<Slider>();
            mUpgradeProgressLabel = mUpgradeProgress.transform.Find("Label").GetComponent<Text>();

            mBtnS = this.transform.Find("CityQuickQueueBtnS").gameObject;
            // Hidden here so the buttons stay inert until RefreshBuildingItem renders a row with a
            // valid selection.
            mBtnS.SetActive(false);
            mCloseBtn = this.transform.Find("closeBtn/close").GetComponent<AorButton>();
            mImmediatelyBtn = mBtnS.transform.Find("btns_grid/ImmediatelyBtn/ImmediatelyBtn").GetComponent<AorButton>();
            mImmediatelyWriting = mImmediatelyBtn.transform.Find("Writing").GetComponent<Text>();
            mImmediatelyCost = mBtnS.transform.Find("btns_grid/ImmediatelyBtn/Cost").GetComponent<Text>();
            mImmediatelyCost.gameObject.SetActive(true);

            mUpgradeBtn = mBtnS.transform.Find("btns_grid/UpgradeBtn/UpgradeBtn").GetComponent<AorButton>();
            mUpgradeWriting = mUpgradeBtn.transform.Find("Writing").GetComponent<AorText>();
            mUpgradeCost = mBtnS.transform.Find("btns_grid/UpgradeBtn/Cost").GetComponent<AorText>();
            mCancleBtn = mBtnS.transform.Find("CancleBtn").GetComponent<AorButton>();

            mAccelerateBtn = mBtnS.transform.Find("btns_grid/AccelerateBtn/AccelerateBtn").GetComponent<AorButton>();
            mAccelerateCost = mBtnS.transform.Find("btns_grid/AccelerateBtn/Cost").GetComponent<AorText>();

            mAccelerateWriting = mAccelerateBtn.transform.Find("Writing").GetComponent<AorText>();
            mSociatyHelpOrItemSpeedBtn = mBtnS.transform.Find("btns_grid/SociatyHelpOrItemSpeedBtn").GetComponent<AorButton>();
            mSociatyHelpOrItemSpeedWriting = mSociatyHelpOrItemSpeedBtn.transform.Find("Writing").GetComponent<Text>();

            mQueueContent = this.transform.Find("CityQuickQueueQueuePanel/Content");
            mQueueItemmPref = this.transform.Find("CityQuickQueueQueuePanel/QueueItemPref").gameObject;

            // Listener wiring and data loading are deferred to the prefab load callback, because
            // condition and cost rows cannot be built without that template.
            InitLoadCostItemPath();
        }


        protected override void OnStart()
        {
            base.OnStart();
        }


        private void InitLoadCostItemPath()
        {
            // The callback returns early if the window was already destroyed (Unity's overloaded
            // == treats a destroyed component as null) or if the asset failed to load. In that
            // case no buttons are wired, no events are subscribed and InitData never runs.
            AorLoadObj("CommRes/Common/Items/ResCostItem", (_go) =>
            {
                if (this == null || _go == null)
                    return;
                mBuildingUpgradeItemPref = _go as GameObject;
                // The loaded template is kept inactive; UIUtils.AddChild clones it for each
                // condition or cost row.
                mBuildingUpgradeItemPref.SetActive(false);
                // Clears the global AorButton.IsDisableAllBtn flag once the asset is ready.
                AorButton.IsDisableAllBtn = false;

                mImmediatelyBtn.onClick.AddListener(OnImmediatelyBtn);
                mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
                mCancleBtn.onClick.AddListener(OnCancleBtn);
                mAccelerateBtn.onClick.AddListener(OnAccelerateBtn);
                mSociatyHelpOrItemSpeedBtn.onClick.AddListener(OnSociatyHelpOrItemSpeedBtn);
                mCloseBtn.onClick.AddListener(OnCloseBtn);

                // Events are subscribed before InitData fills mCanUpgradeBuildings. The handlers
                // run synchronously on the main thread, so none can observe the list half-built
                // within this callback.
                OnAddEvent();
                InitData();
            });
        }


        private void OnAddEvent()
        {
            // Handlers go onto two buses, AppMain.Instance.GlobalEvent and Main.Inst.GlobalEvent.
            // OnDestroy must remove each handler from the same bus it was added to. An upgrade
            // time-over takes the full reselect path through OnRefreshView.
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, OnRefreshView);

            Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshRightPanel);
            Main.Inst.GlobalEvent.AddEvent(eName.VipLVChange, RefreshQueueContent);
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshRightPanel);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.DismantleBuilded, DismantleBuilded);

            // Queue add, delete and state changes all go to RefreshDataEvent, which reconciles the
            // list without moving the selection.
            AppMain.Instance.GlobalEvent.AddEvent(QueueChangeEnum.Add, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.AddEvent(QueueChangeEnum.Del, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshDataEvent);
        }




        //btn对应的操作
        #region Btn操作
        private void OnUpgradeBtn()
        {
            // Checks run in a fixed order, and the first failure shows a message and returns:
            // prerequisite buildings, queue capacity, maximum level, then resources. Only after
            // all four pass is the server operation started.
            string _PreBuildingSname = null;
            int _PreBuildingLv;

            // The out parameters name the blocking prerequisite building and its required level,
            // and they feed the localized message below.
            var _IsCanLvup = mBuildingItemAreaData.BuildingItemData.IsCanPromoteLV(out _PreBuildingSname, out _PreBuildingLv);

            if (!_IsCanLvup)
            {
                var str = Lang.get("BuildingUpgrade_PreBuildingRequest", _PreBuildingSname, _PreBuildingLv);
                PopViewManager.Instance.ShowFloatView(str);
                GameAudioManager.Inst.PlayAudioByID(10005);
                return;
            }
           

            //建造队列已满
            if (MSGQuequeManager.Inst.GetUpgradeBuildingNum() >= BuildingManager.Inst.GetBuildingUpgradeQueueCount())
            {
                // The queue is full when the running upgrade count reaches BuildingManager's queue
                // capacity. This call returns null when no VIP level adds a building slot; then
                // only a plain "max queue" message appears. Otherwise a confirm dialog routes to
                // the recharge guide.
                VipConfig vipConfig = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
                if (vipConfig == null)
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"));
                else
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", vipConfig.id), "", "", (_Data) =>
                   {
                       FunctionGuide.Instance.GuideRecharge();
                   });
                }
                return;
            }
            //已达到最高等级
            if (mBuildingItemAreaData.BuildingItemData.LV >= mBuildingItemAreaData.BuildingItemData.GetMaxLV())
            {
                // Checked after queue capacity, so a maxed building in a full queue reports the
                // queue message first.
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"));
                GameAudioManager.Inst.PlayAudioByID(10005);
                return;
            }

            if (!BagManager.Inst.CheckItemCountEnough(mBuildingItemAreaData.BuildingItemData.GetUpgradeResourceCost()))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_ResourceCostNotEnough"));
                return;
            }

            // Computed before the upgrade starts. If the buffed upgrade time is at most the VIP
            // free-speed time (for example 240 s against a 300 s allowance), the upgrade is
            // finished for free as soon as the start callback returns.
            var isNextFree = mBuildingItemAreaData.BuildingItemData.GetUpgradeTimeAfterBuff() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime;


            // An empty area goes straight to a DirectlyFinish operation and skips the free-time
            // logic. An occupied area starts a NormalUpgrade whose callback either finishes it
            // through FinishUpgrade (when free) or just redraws. The inverted isNextFree is passed
            // as the last argument.
            if (mBuildingItemAreaData.IsEmptyArea())
                BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, OnOperateClick);
            else
                BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.NormalUpgrade, () =>
                {
                if (isNextFree)
                    BuildingManager.Inst.FinishUpgrade(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, OnOperateClick);
                else
                    RefreshView();
                }, !isNextFree);
        }

        /// <summary>
        /// Runs after a successful operation. It rebuilds the queue strip, re-fetches the whole
        /// list rather than reconciling it, re-sorts it, and then tries to keep the previous
        /// selection. If the fetched list is empty, the field holds the empty list, the old
        /// selection is kept and nothing is redrawn.
        /// </summary>
        private void OnOperateClick()
        {
            RefreshQueueContent();
            mCanUpgradeBuildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();
            if (mCanUpgradeBuildings.Count == 0)
            {
                return;
            }
            QuickSortBuildings();
            // The previous selection is saved before ResetSelectedBuildingData moves it to the
            // first sorted entry. JumpItemCallBack then restores it by building SID and scrolls to
            // it if it is still listed; if it is not listed, the first entry stays selected,
            // because the null callback does nothing.
            var _LastSelected = mBuildingItemAreaData;
            ResetSelectedBuildingData();

            // _LastSelected is null only when nothing was selected before, and then the fresh
            // first entry is used as the jump target.
            JumpItemCallBack((_LastSelected ?? mBuildingItemAreaData).BuildingItemData.SID, null);

            RefreshView();
        }


        /// <summary>
        /// Event adapter that ignores the event arguments and runs the post-operation reselect
        /// path.
        /// </summary>
        private void OnRefreshView(params object[] args)
        {
            OnOperateClick();
        }

        /// <summary>
        /// 对全部Building的排序
        /// </summary>
        private void QuickSortBuildings()
        {
            // Guards against running before InitData has assigned the list.
            if (mCanUpgradeBuildings == null)
                return;
            foreach (var _Data in mCanUpgradeBuildings)
            {
                var isInUpgrade = _Data.BuildingItemData.IsInUpgrade();
                var IsInDismantle = _Data.BuildingItemData.IsInDismantle();
                var canUpgrade = _Data.IsCanUpgrade();
            }
            // The comparer's sign decides the order; see QuickQueueBuildingComparer for the
            // priority rules.
            SortUtils.QuickSort(mCanUpgradeBuildings, QuickQueueBuildingComparer);
        }

        /// <summary>
        /// Pays gold ingots (Res_Rmb) to finish an upgrade at once. It repeats the prerequisite and
        /// max-level checks of OnUpgradeBtn but skips the queue-capacity and resource checks, and
        /// checks the ingot balance instead.
        /// </summary>
        private void OnImmediatelyBtn()
        {
            string _PreBuildingSname = null;
            int _PreBuildingLv;

            var _IsCanLvup = mBuildingItemAreaData.BuildingItemData.IsCanPromoteLV(out _PreBuildingSname, out _PreBuildingLv);

            if (!_IsCanLvup)
            {
                var str = Lang.get("BuildingUpgrade_PreBuildingRequest", _PreBuildingSname, _PreBuildingLv);

                PopViewManager.Instance.ShowFloatView(str);
                GameAudioManager.Inst.PlayAudioByID(10005);
                return;
            }

            if (mBuildingItemAreaData.BuildingItemData.LV >= mBuildingItemAreaData.BuildingItemData.GetMaxLV())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"));
                GameAudioManager.Inst.PlayAudioByID(10005);
                return;
            }
            //金币钻石判定
            var _CostRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, false, MSGQueueType.BuildingUpgrade);
            // The cost is computed with false as the second argument, while the accelerate paths
            // pass true. The trailing true here differs from the false used when only colouring
            // the price text.
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb, true))
                return;
            // The confirm message shows mImmediatelyCost.text, the colour-tagged price string
            // built in RefreshButtonS, rather than _CostRmb. That label is only current after the
            // right panel has been refreshed for this selection.
            GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", mImmediatelyCost.text, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("BuildingUpgrade_Upgrade"), "", (args) =>
            {
                BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, OnOperateClick);
            }, null);
        }

        /// <summary>
        /// Cancel is only visible while the selection is upgrading or dismantling (RefreshButtonS),
        /// and in that state ShowBar has set mUpgradeData. Upgrade and dismantle call different
        /// cancel operations. Both dialogs receive StartTime + NeedTime, the queue's end time.
        /// </summary>
        private void OnCancleBtn()
        {
            var IsInDismantle = mBuildingItemAreaData.BuildingItemData.IsInDismantle();
            if (!IsInDismantle)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingUpgrade_Tip1"), "", "", _Data =>
                {
                    BuildingManager.Inst.CancleUpgradeQueue(1, mBuildingItemAreaData.BuildingItemData.SID, mBuildingItemAreaData.BuildingAreaSID, RefreshView);
                }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CancleDismantle"), "", "", _Data =>
                {
                    BuildingManager.Inst.BuildingDismantleCancle(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, RefreshView);
                }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
            }
        }

        //加速
        private void OnAccelerateBtn()
        {
            // In the upgrade branch, a LeftTime above the VIP free threshold costs ingots; at or
            // below it (for example 120 s left with a 300 s allowance) the code only sets
            // mUpgradeData.NeedTime to 0 on the cached record. In the dismantle branch any
            // positive LeftTime costs ingots, because no free threshold applies.
            var IsInDismantle = mBuildingItemAreaData.BuildingItemData.IsInDismantle();
            if (!IsInDismantle)
            {
                // Uses the same threshold test as RefreshButtonS, so the "Free" label and this
                // branch agree.
                if (mUpgradeData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                {
                    var _CostRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, true,
                        MSGQueueType.BuildingUpgrade);
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb, true))
                        return;
                    GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", _CostRmb, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("BuildingUpgrade_Upgrade"), "",
                        _Data => { BuildingManager.Inst.FinishUpgrade(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, OnOperateClick); }, null,
                        mUpgradeData.StartTime + mUpgradeData.NeedTime);
                }
                else
                {
                    mUpgradeData.NeedTime = 0;
                }
            }
            else
            {
                if (mUpgradeData.LeftTime > 0)
                {
                    // The dismantle price is computed with MSGQueueType.BuildingDismantle and
                    // finished through FinishDismantle; the upgrade branch uses FinishUpgrade.
                    var _CostRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, true, MSGQueueType.BuildingDismantle);
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb, true))
                        return;
                    GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", _CostRmb, Lang.get("BuildingDismantle_BuildDismantle")), Lang.get("BuildingDismantle_BuildDismantle"), "",
                        _Data => { BuildingManager.Inst.FinishDismantle(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish, OnOperateClick); }, null,
                        mUpgradeData.StartTime + mUpgradeData.NeedTime);
                }
                else
                {
                    mUpgradeData.NeedTime = 0;
                }
            }
        }

        private void OnSociatyHelpOrItemSpeedBtn()
        {

            // Eligibility is queried with BuildingSpeedOnType.BuildingUpgrade, the same query
            // RefreshButtonS uses to label this button, so the label and the action agree. The
            // item-speed fallback maps the current queue type to the matching speed-on type.
            var isCanAskSociatyHelp = BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction((BuildingSID)mBuildingItemAreaData.BuildingItemData.SID, BuildingSpeedOnType.BuildingUpgrade);
            if (isCanAskSociatyHelp)
                BuildingManager.Inst.AskSociatyHelp((BuildingSID)mBuildingItemAreaData.BuildingItemData.SID, RefreshView);
            else
                FunctionGuide.Instance.GuideBuildingQueueSpeed((BuildingSID)mBuildingItemAreaData.BuildingItemData.SID, mUpgradeData.QueueType == MSGQueueType.BuildingUpgrade ? BuildingSpeedOnType.BuildingUpgrade : BuildingSpeedOnType.BuildingDismantle);

        }
        #endregion

        #region 数据相关的方法

        private void OnCloseBtn()
        {
            // Closing goes through ShowWindowManager; the event and timer cleanup happens in
            // OnDestroy.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityQuickQueueWindow, null);
        }


        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {

            // The queue strip does not depend on the building list, so it is drawn first. With an
            // empty list the method returns before any selection exists: the scroll list is never
            // started and the button group stays hidden.
            RefreshQueueContent();
            mCanUpgradeBuildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();
            if (mCanUpgradeBuildings.Count == 0)
            {
                return;
            }
            QuickSortBuildings();
            ResetSelectedBuildingData();
            RefreshBuldingsContent();
        }

        /// <summary>
        /// 刷新建造队列
        /// </summary>
        /// <param name="args"></param>
        private void RefreshQueueContent(params object[] args)
        {
            // Rebuilds every queue row on each call. Rows come in order: permanent VIP slots,
            // temporary queues, leftover records, then an optional extra row.
            UIUtils.ClearChildren(mQueueContent);
            // The number of permanent slots comes from the current VIP base config, so
            // RefreshQueueContent is also bound to the VipLVChange event.
            int _BuildingUpgradeNum = VIPModel.Inst.GetCurrentBaseConfig().BuildingQueue;

            // Holds both upgrade and dismantle records. Each matched record is removed from this
            // list, so it lands in exactly one row and whatever remains afterwards is unplaced.
            var Data = MSGQuequeManager.Inst.GetMSGQueueListByType(new List<MSGQueueType> { MSGQueueType.BuildingUpgrade, MSGQueueType.BuildingDismantle });
            for (int i = 0; i < _BuildingUpgradeNum; i++)
            {
                var QueueItem = UIUtils.AddChild(mQueueItemmPref, mQueueContent).GetComponent<CityQueueQueueItem>();
                // Slot positions are 1-based. With 2 slots and records at BuildingQueuePosIndex 1
                // and 2, row 0 takes position 1 and row 1 takes position 2. A slot with no record
                // gets null data.
                var index = Data.FindIndex(p => p.BuildingQueuePosIndex == i + 1);
                QueueItem.InitData(0, index != -1 ? Data[index] : null, ShowTips);
                if (index != -1)
                    Data.RemoveAt(index);
            }
            var TempQueueList = TempQueueManagement.Instance.GetTempQueueInfoByType(QueueTypeEnum.Building);
            for (int i = 0; i < TempQueueList.Count; i++)
            {
                var QueueItem = UIUtils.AddChild(mQueueItemmPref, mQueueContent).GetComponent<CityQueueQueueItem>();
                // Temporary queues are matched by comparing their QueueID with the same
                // BuildingQueuePosIndex field used for permanent slots.
                var index = Data.FindIndex(p => p.BuildingQueuePosIndex == TempQueueList[i].QueueID);
                QueueItem.InitData(0, index != -1 ? Data[index] : null, ShowTips, null, TempQueueList[i]);
                if (index != -1)
                    Data.RemoveAt(index);
            }
            // Records that matched no permanent or temporary slot still get their own rows, so no
            // running queue is dropped from the strip.
            if (Data.Count > 0)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    var QueueItem = UIUtils.AddChild(mQueueItemmPref, mQueueContent).GetComponent<CityQueueQueueItem>();
                    QueueItem.InitData(0, Data[i], ShowTips);
                }
            }
            // When a higher VIP level would add a slot, one more row is appended with 2 instead of
            // 0 as its first argument and no queue data.
            var _vipconfig = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
            if (_vipconfig == null)
                return;
            var item = UIUtils.AddChild(mQueueItemmPref, mQueueContent).GetComponent<CityQueueQueueItem>();
            item.InitData(2, null, ShowTips);
        }

        /// <summary>
        /// Handed to every queue row as its tip callback; the body is empty, so row tip requests
        /// produce nothing here.
        /// </summary>
        void ShowTips(bool _IsPermanent, Vector3 _Pos)
        {

        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="_Args"></param>
        private void RefreshDataEvent(params object[] _Args)
        {
            // Reconciles rather than replaces the list. For example, old [A,B,C] against fetched
            // [B,C,D] removes A, appends D and re-sorts. Entries that survive keep their old
            // objects. The selection is not reset, and only the visible rows are refreshed with
            // the new count.
            RefreshQueueContent();
            var _Buildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

            //删除不在指定位置的id
            for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--)
            {
                // Iterates backwards so that RemoveAt does not shift an unvisited element into the
                // current index.
                if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, _Buildings))
                    mCanUpgradeBuildings.RemoveAt(i);
            }
            //添加没在队列中的id
            for (int i = 0; i < _Buildings.Count; i++)
            {
                if (!IsInBuildings(_Buildings[i].BuildingAreaSID, mCanUpgradeBuildings))
                    mCanUpgradeBuildings.Add(_Buildings[i]);
            }
            //排序
            QuickSortBuildings();
            mAllBuildingMyScrollList.RefreshAllShowItem(mCanUpgradeBuildings.Count);
        }

        /// <summary>
        /// 拆除一个Building
        /// </summary>
        /// <param name="args"></param>
        private void DismantleBuilded(params object[] args)
        {
            // Uses the same reconciliation as RefreshDataEvent. It then resets the selection to
            // the first sorted entry and restarts the scroll list, so the dismantled building
            // cannot stay selected.
            RefreshQueueContent();
            var _Buildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

            //删除不在指定位置的id
            for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--)
            {
                if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, _Buildings))
                    mCanUpgradeBuildings.RemoveAt(i);
            }
            //添加没在队列中的id
            for (int i = 0; i < _Buildings.Count; i++)
            {
                if (!IsInBuildings(_Buildings[i].BuildingAreaSID, mCanUpgradeBuildings))
                    mCanUpgradeBuildings.Add(_Buildings[i]);
            }
            //排序
            QuickSortBuildings();
            ResetSelectedBuildingData();
            RefreshBuldingsContent();
        }



        /// <summary>
        /// Linear scan by area SID, so each reconciliation costs old count times new count
        /// comparisons.
        /// </summary>
        private bool IsInBuildings(long _BuildingAreaSID, List<BuildingAreaItemData> _BuildingAreaList)
        {
            for (int i = 0; i < _BuildingAreaList.Count; i++)
            {
                if (_BuildingAreaList[i].BuildingAreaSID == _BuildingAreaSID)
                    return true;
            }
            return false;
        }

        private void ResetSelectedBuildingData()
        {
            // An empty list leaves the previous selection unchanged rather than clearing it.
            if (mCanUpgradeBuildings.Count > 0)
            {
                mBuildingItemAreaData = mCanUpgradeBuildings[0];
            }
        }



        /// <summary>
        /// buildings的排序方法
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private int QuickQueueBuildingComparer(BuildingAreaItemData a, BuildingAreaItemData b)
        {
            // Priority order: temporarily upgrading first, then temporarily dismantling, then
            // temporarily upgradable, then lower level, then lower building SID. Only the sign
            // matters; the magnitude shows which rule decided. Example: upgrading level 5 against
            // idle level 1 gives -5, so the upgrading one comes first. Two idle, upgradable level
            // 3 buildings with SIDs 1001 and 1002 give -1. Ties on every key give 0.
            int _Compare = 0;
            if (a.BuildingItemData.IsTempInUpgrade && !b.BuildingItemData.IsTempInUpgrade)
                _Compare = -5;
            else if (!a.BuildingItemData.IsTempInUpgrade && b.BuildingItemData.IsTempInUpgrade)
                _Compare = 5;
            else if (a.BuildingItemData.IsTempInDismantle && !b.BuildingItemData.IsTempInDismantle)
                _Compare = -4;
            else if (!a.BuildingItemData.IsTempInDismantle && b.BuildingItemData.IsTempInDismantle)
                _Compare = 4;
            else if (a.IsTempCanUpgrade && !b.IsTempCanUpgrade)
                _Compare = -3;
            else if (!a.IsTempCanUpgrade && b.IsTempCanUpgrade)
                _Compare = 3;
            else if (a.BuildingItemData.LV < b.BuildingItemData.LV)
                _Compare = -2;
            else if (a.BuildingItemData.LV > b.BuildingItemData.LV)
                _Compare = 2;
            else if (a.BuildingItemData.SID < b.BuildingItemData.SID)
                _Compare = -1;
            else if (a.BuildingItemData.SID > b.BuildingItemData.SID)
                _Compare = 1;

            return _Compare;

        }

        /// <summary>
        /// 刷新区域列表
        /// </summary>
        private void RefreshBuldingsContent()
        {
            // Restarts the scroll list with the current count. It then calls RefreshBuildingItem
            // for each row it creates, so the list must already be sorted and the selection set.
            mAllBuildingMyScrollList.StartUpdataDragInfo(mCanUpgradeBuildings.Count, RefreshBuildingItem, "TSUprefabs/QuickQueue/CityQuickQueueBuildingItemPref");
        }
        /// <summary>
        /// 单个Building的显示内容的设置
        /// </summary>
        /// <param name="_transform"></param>
        /// <param name="index"></param>
        private void RefreshBuildingItem(Transform _transform, int index)
        {
            // The first row rendered reveals the buttons; after that the check is a no-op.
            if (!mBtnS.activeSelf&&mCanUpgradeBuildings.Count!=0)
            {
                mBtnS.SetActive(true);
            }

            var _Data = mCanUpgradeBuildings[index];

            var itemScript = _transform.GetComponent<CityQuickQueueBuildingItem>();
            itemScript.InitData(_Data);
            // Highlights the row whose area SID matches the selection. The selection must be
            // non-null here, which holds because the list is non-empty and
            // ResetSelectedBuildingData ran.
            itemScript.OnItemClick(itemScript.ThisBuildingAreaItemdata.BuildingAreaSID == mBuildingItemAreaData.BuildingAreaSID);
            var thisBtn = itemScript.GetComponent<AorButton>();
            // Rows are reused by the scroll list, so old listeners are removed first; otherwise
            // one click would run handlers for earlier data.
            thisBtn.onClick.RemoveAllListeners();
            thisBtn.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(103);
                // A click on the already-selected row only plays the sound.
                if (mBuildingItemAreaData.BuildingAreaSID == itemScript.ThisBuildingAreaItemdata.BuildingAreaSID)
                    return;
                mBuildingItemAreaData = itemScript.ThisBuildingAreaItemdata;
                // Re-highlights every live row. The null-conditional covers pooled rows that have
                // not yet been given data.
                for (int i = 0; i < mAllBuildingMyScrollList.Items.Count; i++)
                {
                    var scripts = mAllBuildingMyScrollList.Items[i].GetComponent<CityQuickQueueBuildingItem>();
                    scripts.OnItemClick(scripts.ThisBuildingAreaItemdata?.BuildingAreaSID == mBuildingItemAreaData.BuildingAreaSID);
                }
                RefreshRightPanel();
            });

            // Runs for every rendered row, so each row rendered triggers a full right-panel
            // rebuild for the current selection.
            RefreshRightPanel();
        }



        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshView()
        {
            // Without a selection (for example, when InitData found no buildings) nothing is
            // drawn.
            if (mBuildingItemAreaData == null)
                return;

            // Only when the selected building has reached maximum level is the list reconciled
            // with BuildingManager and the selection moved to the first sorted entry. Otherwise
            // the existing list and selection are reused as they are.
            if (mBuildingItemAreaData.BuildingItemData.IsInMaxLV())
            {
                var _Buildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

                //删除不在指定位置的id
                for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--)
                {
                    if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, _Buildings))
                        mCanUpgradeBuildings.RemoveAt(i);
                }
                //添加没在队列中的id
                for (int i = 0; i < _Buildings.Count; i++)
                {
                    if (!IsInBuildings(_Buildings[i].BuildingAreaSID, mCanUpgradeBuildings))
                        mCanUpgradeBuildings.Add(_Buildings[i]);
                }
                //排序
                QuickSortBuildings();
                ResetSelectedBuildingData();
            }
            RefreshBuldingsContent();
            RefreshRightPanel();
        }

        /// <summary>
        /// 刷新按钮的状态
        /// </summary>
        private void RefreshButtonS()
        {
            // Two button layouts. While upgrading or dismantling: cancel, accelerate and
            // help/item-speed. Otherwise: immediate and normal upgrade.
            if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade() || mBuildingItemAreaData.BuildingItemData.IsInDismantle())
            {
                mImmediatelyBtn.transform.parent.gameObject.SetActive(false);
                mUpgradeBtn.transform.parent.gameObject.SetActive(false);
                mCancleBtn.gameObject.SetActive(true);

                mAccelerateBtn.transform.parent.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedBtn.gameObject.SetActive(true);
                var isCanAskSociatyHelp = BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction((BuildingSID)mBuildingItemAreaData.BuildingItemData.SID, BuildingSpeedOnType.BuildingUpgrade);
                // Uses the same upgrade-type eligibility query as OnSociatyHelpOrItemSpeedBtn, so
                // the label matches what a click will do.
                mSociatyHelpOrItemSpeedWriting.text = isCanAskSociatyHelp ? Lang.get("AskSociatyHelp") : Lang.get("BuildingUpgradeBar_ItemSpeed");

                var _MsgQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemAreaData.BuildingItemData.SID, new List<MSGQueueType> { MSGQueueType.BuildingUpgrade, MSGQueueType.BuildingDismantle });
                var _QueueNeedTime = _MsgQueueItemData.LeftTime;
                // Only an upgrade can be free. For example, 200 s left with a 300 s allowance
                // hides the price and shows the free text, while a dismantle always shows its
                // ingot price.
                if (_MsgQueueItemData.QueueType == MSGQueueType.BuildingUpgrade && _QueueNeedTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                {
                    mAccelerateCost.gameObject.SetActive(false);
                    mAccelerateWriting.text = Lang.get("Common_Free");
                }
                else
                {
                    mAccelerateCost.gameObject.SetActive(true);
                    //加速
                    var _CostRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, true, _MsgQueueItemData.QueueType);
                    // The price is shown in purple when CheckCoinEnough passes and in red
                    // otherwise; the false argument is used only for this display check.
                    mAccelerateCost.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _CostRmb.ToString());
                    mAccelerateWriting.text = Lang.get("Common_RMBSpeed");
                }

            }
            else
            {
                //升级时间文本赋值
                mUpgradeCost.text = TimeUtils.GetTimeFormatExtra(mBuildingItemAreaData.BuildingItemData.GetUpgradeTimeAfterBuff());
                //先为建造 再为升级
                var freeTime = mBuildingItemAreaData.BuildingItemData.GetUpgradeTimeAfterBuff() - MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                // freeTime is the buffed upgrade time minus the VIP free allowance. For example,
                // 250 s minus 300 s gives -50, so the normal button reads as free. Level 0 uses
                // the unlock wording instead of upgrade.
                if (mBuildingItemAreaData.BuildingItemData.LV == 0)
                {
                    mImmediatelyWriting.text = Lang.get("BuildingUpgrade_ImmediatelyUnlock");
                    mUpgradeWriting.text = Lang.get(freeTime <= 0 ? "Common_Free" : "BuildingUpgrade_Unlock");
                }
                else
                {
                    mImmediatelyWriting.text = Lang.get("BuildingUpgrade_ImmediatelyUpgrade");
                    mUpgradeWriting.text = Lang.get(freeTime <= 0 ? "Common_Free" : "BuildingUpgrade_Upgrade");
                }
                var _UpgradeSocketTime =
                     BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, false, MSGQueueType.BuildingUpgrade);


                // The immediate price is coloured the same way as the accelerate price, and
                // OnImmediatelyBtn later shows this exact string in its confirm dialog.
                mImmediatelyCost.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _UpgradeSocketTime, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _UpgradeSocketTime.ToString());
                mImmediatelyBtn.transform.parent.gameObject.SetActive(true);
                mUpgradeBtn.transform.parent.gameObject.SetActive(true);
                mCancleBtn.gameObject.SetActive(false);

                mAccelerateBtn.transform.parent.gameObject.SetActive(false);
                mSociatyHelpOrItemSpeedBtn.gameObject.SetActive(false);
            }
        }




        #endregion

        #region 右侧的升级界面操作

        /// <summary>
        /// 刷新整个右边界面
        /// </summary>
        /// <param name="args"></param>
        private void RefreshRightPanel(params object[] args)
        {
            // Each step reads mBuildingItemAreaData, so a selection must exist before this runs.
            // ShowBar must run before any handler that reads mUpgradeData, because it sets that
            // record for the current selection.
            DisplayNeedConditionS();
            ShowBar();
            ShowSelectedBuildingNextLVInfo();
            RefreshButtonS();
        }

        /// <summary>
        /// 显示当前选中建筑的数据
        /// </summary>
        private void ShowSelectedBuildingNextLVInfo()
        {
            // Clears immediately instead of deferring, so the old rows are gone before the new
            // ones are added in the same frame. A dismantling building shows its storage and
            // output instead of next-level info.
            bool _IsDismantle = mBuildingItemAreaData.BuildingItemData.IsInDismantle();
            UIUtils.ClearChildrenImmediate(mSelectedBuildingDescrContent);
            if (_IsDismantle)
            {
                RefreshResourceBuildingSDismantle();
                return;
            }

            //各种加成
            List<KeyValuePair<string, string>> _UpLevelInfo = BuildingManager.Inst.GetUpgradeItemPairDes3(mBuildingItemAreaData.BuildingItemData, mBuildingItemAreaData.BuildingItemData.LV);

            for (int i = 0; i < _UpLevelInfo.Count; i++)
            {
                AddPromoteItem(_UpLevelInfo[i].Key, _UpLevelInfo[i].Value, true);
            }

            //产量
            var _mLeftUpLevelInfo = BuildingManager.Inst.GetUpgradeItemPairDes2(mBuildingItemAreaData.BuildingItemData, mBuildingItemAreaData.BuildingItemData.LV);

            for (int i = 0; i < _mLeftUpLevelInfo.Count; i++)
            {
                AddPromoteItem(_mLeftUpLevelInfo[i].Key, _mLeftUpLevelInfo[i].Value, false);
            }
        }

        /// <summary>
        /// 显示正在升级的进度条
        /// </summary>
        private void ShowBar()
        {
            // Progress is 1 - LeftTime / OriginNeedTime; for example, 300 s left of 1200 s gives
            // 0.75. The timer is removed before being re-added, so reselecting a building never
            // registers OnTimer twice.
            if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade())
            {
                mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemAreaData.BuildingItemData.SID, MSGQueueType.BuildingUpgrade);
                mUpgradeProgress.gameObject.SetActive(true);
                mUpgradeProgress.value = 1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime;
                mUpgradeProgressLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

                //执行计时器
                TimerManager.RemoveTimer(OnTimer);
                TimerManager.AddTimer(1, OnTimer);
            }
            else if (mBuildingItemAreaData.BuildingItemData.IsInDismantle())
            {
                mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemAreaData.BuildingItemData.SID, MSGQueueType.BuildingDismantle);
                mUpgradeProgress.gameObject.SetActive(true);
                mUpgradeProgress.value = 1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime;
                mUpgradeProgressLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

                //执行计时器
                TimerManager.RemoveTimer(OnTimer);
                TimerManager.AddTimer(1, OnTimer);
            }
            else
            {
                // A building that is neither upgrading nor dismantling hides the bar and stops the
                // timer, leaving mUpgradeData with its last value.
                mUpgradeProgress.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        /// <summary>
        /// 计时器的方法
        /// </summary>
        private void OnTimer()
        {
            //一秒执行一次
            mUpgradeProgress.value = 1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime;
            // Recomputes the bar and label from the cached record each tick. Within the free
            // threshold, an upgrade's cost text is replaced with the free word instead of being
            // hidden.
            mUpgradeProgressLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            if (mUpgradeData.QueueType == MSGQueueType.BuildingUpgrade && mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mAccelerateCost.text = Lang.get("Common_Free");
            }
            else
            {
                mAccelerateCost.gameObject.SetActive(true);
                //加速文本变化
                var _CostRmb = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, true, mUpgradeData.QueueType);
                mAccelerateCost.text = ColorTools.HandlerTextAddColor(
                    PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _CostRmb.ToString());
            }

            // At zero time left the bar is hidden and the timer stops; other views are not redrawn
            // here.
            if (mUpgradeData.LeftTime <= 0)
            {
                mUpgradeProgress.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }
        }


        /// <summary>
        /// 每当升级队列变化时需要刷新界面
        /// </summary>
        /// <param name="Args">参数0 是 MSGQueueType 可以借此来判定是不是修理队列</param>
        private void DisplayNeedConditionSEvent(params object[] Args)
        {
            // Expects Args[0] to be an MSGQueueType. An empty array or a different type throws,
            // and only BuildingUpgrade causes a redraw.
            MSGQueueType _QueueType = (MSGQueueType)Args[0];
            if (_QueueType == MSGQueueType.BuildingUpgrade)
                DisplayNeedConditionS();
        }

        /// <summary>
        /// 显示需求条件
        /// </summary>
        private void DisplayNeedConditionS()
        {
            // Both grids are cleared first so that each call rebuilds them from scratch.
            UIUtils.ClearChildrenImmediate(mResCostDisplayGrid);
            UIUtils.ClearChildrenImmediate(mConditionDisplayGrid);
            //如果正在升级
            if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade())
            {
                // While upgrading, the panel shows "level LV" and "level LV+1" with an arrow (for
                // example 4 and 5) and returns, so no queue, precondition or cost rows are drawn.
                mBuildingIsInUpgradeDescr.gameObject.SetActive(true);
                mBuildingIsInUpgradeDescr_1.gameObject.SetActive(true);
                mBuildingIsInUpgradeDescr.text = Lang.get("Common_Level_4", mBuildingItemAreaData.BuildingItemData.LV);
                mBuildingIsInUpgradeDescr_1.text = Lang.get("Common_Level_4", mBuildingItemAreaData.BuildingItemData.LV + 1);
                upgradeArrow.SetActive(true);
                return;
            }
            else if (mBuildingItemAreaData.BuildingItemData.IsInDismantle())
            {
                // While dismantling, only the name and status are shown; the second label and the
                // arrow are hidden.
                mBuildingIsInUpgradeDescr.gameObject.SetActive(true);
                mBuildingIsInUpgradeDescr_1.gameObject.SetActive(false);
                mBuildingIsInUpgradeDescr.text = mBuildingItemAreaData.BuildingItemData.GetName() + ":" + Lang.get("BuildingDismantle_InDismantle");
                upgradeArrow.SetActive(false);
                return;
            }

            // The second label and the arrow were found under this label's transform, so
            // deactivating this label hides them too. The three builders below add rows in a fixed
            // order.
            mBuildingIsInUpgradeDescr.gameObject.SetActive(false);
            DisplayUpgradingBuildingS();

            DisPlayUpgradePreconditon();

            DisPlayUpgradeCostResourceS();
        }

        /// <summary>
        /// 显示正在升级的建筑
        /// </summary>
        private void DisplayUpgradingBuildingS()
        {
            // The idle-slot row is moved to the first sibling position so it stays at the top even
            // though the precondition row is added to the same grid afterwards.
            var _IdleCount = MSGQuequeManager.Inst.GetBuildingUpgradeIdleQueueCount();
            var _DisplayItem = UIUtils.AddChild(mBuildingUpgradeItemPref, mConditionDisplayGrid);
            _DisplayItem.transform.SetAsFirstSibling();
            var _CostItemScript = _DisplayItem.GetComponent<ResCostItem>();
            if (_IdleCount >= 1)
            {
                // With at least one idle slot (for example 2), the row reads "… 1 / 2" marked as
                // met, scrolling is off and the fitter no longer sizes to content.
                _CostItemScript.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + "1 / " + _IdleCount, true);
                allRightConditionsPanelRect.enabled = false;
                mConditionDisplayGrid.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            else
            {
                // With no idle slot the row reads "… 1 / 0" marked as unmet. The soonest-finishing
                // upgrade is added below it, scrolling is enabled and the grid sizes to its
                // content.
                _CostItemScript.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + "1 / 0", false);
                AddDisplayInUpgradeShow();
                allRightConditionsPanelRect.enabled = true;
                mConditionDisplayGrid.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            }
        }

        /// <summary>
        /// 加入正在升级的
        /// </summary>
        private void AddDisplayInUpgradeShow()
        {
            // Sorting by LeftTime ascending puts the soonest to finish at index 0; for example,
            // records with 600 s and 90 s show the 90 s one.
            List<MSGQueueItemData> upgradeList = MSGQuequeManager.Inst.GetUpgradeBuildingList();
            SortUtils.QuickSort(upgradeList, (MSGQueueItemData left, MSGQueueItemData right) =>
            {
                return left.LeftTime < right.LeftTime ? -1 : (left.LeftTime == right.LeftTime ? 0 : 1);
            });
            if (upgradeList.Count > 0)
            {
                //只放一个一个  如果加多个看不出重点
                var _DisplayItem = UIUtils.AddChild(mBuildingUpgradeItemPref, mConditionDisplayGrid);
                var _CostItemScript = _DisplayItem.GetComponent<ResCostItem>();
                _CostItemScript.InitUpgradeData(upgradeList[0], () =>
                {
                    var sid = upgradeList[0].SID;
                    // Clicking the row jumps to that building in the left list. The guide callback
                    // runs only if the building is not in the list.
                    JumpItemCallBack(sid, () => FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction((BuildingSID)sid));
                });
            }
        }

        /// <summary>
        /// 显示升级 消耗
        /// </summary>
        private void DisPlayUpgradeCostResourceS()
        {




            // Adds one cost row per item returned by BagManager for the upgrade cost config.
            var _CostResourceS = mBuildingItemAreaData.BuildingItemData.GetUpgradeResourceCost();
            var _ItemDatas = BagManager.Inst.GetItemListForConfig(_CostResourceS);

            foreach (var _ItemData in _ItemDatas)
            {
                var _NeedCostItemGo = UIUtils.AddChild(mBuildingUpgradeItemPref, mResCostDisplayGrid);
                var _CostItemScript = _NeedCostItemGo.GetComponent<ResCostItem>();
                _CostItemScript.InitCostData(_ItemData);
            }
            // Forces an immediate layout rebuild of "Node" so that the scroll rect sees the final
            // size of rows added this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(allRightConditionsPanelRect.transform.Find("Node") as RectTransform);
        }

        /// <summary>
        /// Always adds exactly one precondition row. This three-out overload also returns the SID
        /// of a building to jump to, which only the unmet row's click handler uses.
        /// </summary>
        private void DisPlayUpgradePreconditon()
        {
            string _PreBuildingSname = null;
            int _PreBuildingLv;
            long ifCanTMaxLVBuildingSID = 0;
            var _NeedCostItemGo = UIUtils.AddChild(mBuildingUpgradeItemPref, mConditionDisplayGrid);
            var _CostItemScript = _NeedCostItemGo.GetComponent<ResCostItem>();
            var _IsCanLvup = mBuildingItemAreaData.BuildingItemData.IsCanPromoteLV(out _PreBuildingSname, out _PreBuildingLv, out ifCanTMaxLVBuildingSID);

            if (_IsCanLvup)
                _CostItemScript.InitPrecondition(_PreBuildingSname, _PreBuildingLv, true, null);
            else
                _CostItemScript.InitPrecondition(_PreBuildingSname, _PreBuildingLv, false, () => {
                    // If that building is in the left list, the click selects it; otherwise it
                    // shows a floating tip.
                    JumpItemCallBack(ifCanTMaxLVBuildingSID, () => PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip14")));
                });
        }
        /// <summary>
        /// 跳转回调
        /// </summary>
        /// <param name="BuildingSid"></param>
        /// <param name="callback"></param>
        void JumpItemCallBack(long BuildingSid, CallBack callback)
        {
            // Searches by building SID, not area SID, and the first match wins.
            int foundIndex = -1;
            for (int i = 0; i < mCanUpgradeBuildings.Count; i++)
            {
                if (mCanUpgradeBuildings[i].BuildingItemData.SID == BuildingSid)
                {
                    foundIndex = i;
                    break;
                }
            }
            if (foundIndex == -1)
            {
                // The callback runs only when the building is not listed; a null callback makes a
                // miss do nothing.
                if (callback != null)
                    callback();
            }
            else
            {
                // Sets the selection and repositions the scroll list to the found index. The right
                // panel is not refreshed directly here.
                mBuildingItemAreaData = mCanUpgradeBuildings[foundIndex];
                mAllBuildingMyScrollList.ResetItemListShow(foundIndex, 0, 0.5f);
            }
        }

        /// <summary>
        /// 刷新右侧解散显示
        /// </summary>
        private void RefreshResourceBuildingSDismantle()
        {
            //这里将bonus类型的需求放在这里了，超级不符合规范的
            var _StoregeLimit = mBuildingItemAreaData.BuildingItemData.GetStorageLimit(mBuildingItemAreaData.BuildingItemData.LV);
            // The resource name is localized by passing the output type's ResType enum name as the
            // Lang key. Storage limit and output rate are both taken at the current level and
            // shown as normal rows.
            var _ResourceType = Lang.get(((ResType)mBuildingItemAreaData.BuildingItemData.GetOutputType()).ToString());
            var _StoregeLimitDescr = _ResourceType + Lang.get("BuildingUpgrade_ResourceDisplay_1");
            var _StoregeLimitNumberS = _StoregeLimit.ToString();
            AddPromoteItem(_StoregeLimitDescr, _StoregeLimitNumberS, true);

            var _Output = mBuildingItemAreaData.BuildingItemData.GetOutputRate(mBuildingItemAreaData.BuildingItemData.LV);
            var _OutputReateDescr = _ResourceType + Lang.get("BuildingUpgrade_ResourceDisplay_2");
            var _OutputReateNumner = _Output.ToString();
            AddPromoteItem(_OutputReateDescr, _OutputReateNumner, true);
        }


        //添加一个属性条
        //右侧显示 带上下键头
        private void AddPromoteItem(string _LeftWriting, string _RightWriting, bool isNormal = false)
        {
            // Normal rows take both strings as they are. Icon rows split the value on '+':
            // "120+15" shows 120 and 15, and "1+2+3" shows only 1 and 2.
            GameObject propertyBar;
            if (isNormal)
            {
                propertyBar = UIUtils.AddChild(mBuildingDescrItem_normal, mSelectedBuildingDescrContent);
                var PromotePropertyName = propertyBar.transform.Find("LeftWriting").GetComponent<Text>();

                var PromotePropertyValue = propertyBar.transform.Find("LeftWriting/right/RightWriting").GetComponent<Text>();
                PromotePropertyName.text = _LeftWriting;
                PromotePropertyValue.text = _RightWriting;
            }
            else
            {
                propertyBar = UIUtils.AddChild(mBuildingDescrItem_icon, mSelectedBuildingDescrContent);
                var PromotePropertyName = propertyBar.transform.Find("LeftWriting").GetComponent<Text>();

                var PromotePropertyValue = propertyBar.transform.Find("LeftWriting/right/RightWriting_1").GetComponent<Text>();
                var icon = propertyBar.transform.Find("LeftWriting/right/RightWriting_1/RightWriting_2").GetComponent<Text>();
                PromotePropertyName.text = _LeftWriting;
                var arry = _RightWriting.Split('+');
                // A value without '+' logs an error and returns, leaving the already-added row
                // showing only its name.
                if (arry.Length < 2)
                {
                    Log.Error("属性条错误:" + _RightWriting + "  " + mBuildingItemAreaData.BuildingItemData.GetName());
                    return;
                }
                PromotePropertyValue.text = arry[0];
                icon.text = arry[1];
            }
        }
        #endregion 右边操作

        #region 窗口关闭销毁
        protected override void OnDestroy()
        {
            // Each handler is removed from the same bus, with the same delegate, that OnAddEvent
            // used. The progress timer is also removed, so OnTimer cannot run against this
            // destroyed window.
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, OnRefreshView);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshRightPanel);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshRightPanel);
            Main.Inst.GlobalEvent.RemoveEvent(eName.VipLVChange, RefreshQueueContent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.DismantleBuilded, DismantleBuilded);

            AppMain.Instance.GlobalEvent.RemoveEvent(QueueChangeEnum.Add, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(QueueChangeEnum.Del, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshDataEvent);
            TimerManager.RemoveTimer(OnTimer);
        }
        #endregion 窗口关闭销毁

        #endregion
    }
}
