/*
 * Drives the building upgrade and dismantle window: it reads the building's state from the
 * building, queue, bag and player managers, renders the matching panels and buttons, and sends the
 * player's button actions back through BuildingManager. OnAwake caches child references and
 * OnStart wires buttons and global events, then loads the shared row prefab before InitData may
 * build any rows from it. Every refresh goes through RefreshView, which picks the Upgrade or
 * Dismantle path from mShowType and rebuilds the promote, condition and cost containers from
 * scratch. While a queue runs, a one-second timer keeps the progress bar, countdown and speed-up
 * cost current from the shared mUpgradeData, and OnDestroy removes that timer and every listener.
 */
using System;
using HonorCore;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Time;
using System.Linq;
using HonorFore.GUI.AorUI.Components;

namespace GameLib
{
    /// <summary>
    /// Window for one building area, shown in one of two modes from BuildingOperationType: upgrade
    /// (also used to build or unlock a level-0 building) or dismantle.
    /// </summary>
    public class BuildingUpgradeWindow : AorWindowBase
    {
        /// <summary>
        /// Building SID taken from the area's BuildingItemData in InitData; it keys queue lookups,
        /// cost queries and all BuildingManager requests.
        /// </summary>
        private long mBuildingSID = 0;
        /// <summary>
        /// Building model for the current area; every panel and button reads level, costs and queue
        /// state from it, so most refresh paths need it set first.
        /// </summary>
        private BuildingItemData mBuildingItemData = null;
        private BuildingAreaItemData mBuildingAreaItemData = null;
        /// <summary>
        /// Stays -1 until InitData assigns the area SID from the window's start arguments or from a
        /// RefreshBuildingUpgrade event.
        /// </summary>
        private long mBuildingAreaSID = -1;
        private Text mBuildingName;
        private Text mBuildingNextLV;
        private ProgressBarHandler mUpgradeBar;
        private Text mUpgradeCountDown;
        /// <summary>
        /// Queue entry for the running upgrade or dismantle, set by ShowUpgradeBar or
        /// ShowDismantleBar; OnTimer, OnCancleBtn and OnAccelerateBtn read it, so it is only
        /// meaningful while a queue is active.
        /// </summary>
        private MSGQueueItemData mUpgradeData;
        private Transform mPromotePanel;
        private GameObject mBuildingDescrItem_normal;
        private GameObject mBuildingDescrItem_icon;
        private ScrollRect allRightConditionsPanelRect;
        private Transform mResCostDisplayPanel;
        private Transform mConditionDisplayPanelContent;
        /// <summary>
        /// Row template cloned for every idle-queue, precondition, queue-info and cost row; it is
        /// loaded asynchronously in _InitLoadCommonCostItemPath and stays inactive itself.
        /// </summary>
        private GameObject mRightItemPref;
        private GameObject lvChangeArrow;
        private AorText mIsInupgradeWriting;
        private AorText mIsInupgradeWriting_1;
        private GameObject reachMaxLv;
        private GameObject rightBg;

        private AorButton mImmediatelyBtn;
        private Text mImmediatelyWriting;
        private Text mImmediatelyCost;
        /// <summary>
        /// Gold cost of an immediate finish, cached by RefreshButtonS or RefreshButtonSDismantle
        /// and reused in the confirmation text of OnImmediatelyBtn.
        /// </summary>
        private int immediatelyCostNum = 0;
        private AorButton mUpgradeBtn;
        private Text mUpgradeWriting;
        private Text mUpgradeCost;
        private AorButton mCancleBtn;
        private AorButton mAccelerateBtn;
        private AorButton mSociatyHelpOrItemSpeedUpBtn;
        private AorText text_SociatyHelpWriting;
        private Text mAccelerateCost;
        private AorButton mCloseBtn;
        // 当前展示类型
        private BuildingOperationType mShowType = BuildingOperationType.Upgrade;

        private Transform mDismantlePanel;     // 拆除面板
        private Transform mDismantleItemContent;
        private AorText mDismantleTipText;  // 拆除警告提示类型

        private AorButton button_lookBuildingInfo;
        private BuildingInfoView buildingInfoPanel;

        private Transform mTran;
        private Transform buildingDescInfoParent;

        private AorText warHallText;

        /// <summary>
        /// Caches references to the child UI elements by fixed hierarchy paths; a renamed or moved
        /// child makes the matching Find return null and the GetComponent call throw here.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;

            buildingDescInfoParent = mTran.Find("buildingAttriInfo_Parent");

            mBuildingName = mTran.Find("Description/Name/Writing").GetComponent<Text>();
            button_lookBuildingInfo = mTran.Find("TopPanel/button_buildingInfoDes").GetComponent<AorButton>();
            mPromotePanel = mTran.Find("TopPanel/PromotePanel/Content");
            mBuildingDescrItem_normal = mTran.Find("TopPanel/PromotePanel/InfoItemPref_nor").gameObject;
            mBuildingDescrItem_icon = mTran.Find("TopPanel/PromotePanel/InfoItemPref_icon").gameObject;
            mBuildingNextLV = mTran.Find("TopPanel/Title").GetComponent<Text>();
            mUpgradeBar = mTran.Find("UpgradeProgressBar").GetComponent<ProgressBarHandler>();
            mUpgradeCountDown = mUpgradeBar.transform.Find("CountDown").GetComponent<Text>();
            allRightConditionsPanelRect = mTran.Find("RightPanel/AllConditionsPanel").GetComponent<ScrollRect>();

            mConditionDisplayPanelContent = allRightConditionsPanelRect.transform.Find("Node/ConditionDisplayPanel");
            mResCostDisplayPanel = allRightConditionsPanelRect.transform.Find("Node/ResCostDisplayPanel");
            lvChangeArrow = mTran.Find("RightPanel/IsInUpgradeWriting/arrow").gameObject;
            mIsInupgradeWriting = mTran.Find("RightPanel/IsInUpgradeWriting").GetComponent<AorText>();
            mIsInupgradeWriting_1 = mTran.Find("RightPanel/IsInUpgradeWriting/IsInUpgradeWriting_1").GetComponent<AorText>();
            reachMaxLv = mTran.Find("RightPanel/reachMaxLv").gameObject;
            rightBg = mTran.Find("RightPanel/bg").gameObject;

            // 拆除信息
            mDismantlePanel = mTran.Find("RightPanel/DismantlePanel");
            mDismantleItemContent = mDismantlePanel.Find("Content");
            mDismantleTipText = UIUtils.GetChild<AorText>(mTran, "RightPanel/DismantleTip", true);

            mImmediatelyBtn = mTran.Find("BtnS/ImmediatelyBtn/ImmediatelyBtn").GetComponent<AorButton>();
            mImmediatelyWriting = mImmediatelyBtn.transform.Find("Writing").GetComponent<Text>();
            // The cost labels sit beside their buttons under the shared parent, which is why the
            // refresh methods hide a button by deactivating transform.parent, taking the cost
            // label with it.
            mImmediatelyCost = transform.Find("BtnS/ImmediatelyBtn/Cost").GetComponent<Text>();
            mUpgradeBtn = mTran.Find("BtnS/UpgradeBtn/UpgradeBtn").GetComponent<AorButton>();
            mUpgradeWriting = mUpgradeBtn.transform.Find("Writing").GetComponent<Text>();
            mUpgradeCost = transform.Find("BtnS/UpgradeBtn/Cost").GetComponent<Text>();
            mCancleBtn = mTran.Find("CancleBtn").GetComponent<AorButton>();
            mAccelerateBtn = mTran.Find("BtnS/AccelerateBtn/AccelerateBtn").GetComponent<AorButton>();
            mAccelerateCost = transform.Find("BtnS/AccelerateBtn/Cost").GetComponent<Text>();
            mSociatyHelpOrItemSpeedUpBtn = mTran.Find("BtnS/SociatyHelpOrItemSpeedUpBtn").GetComponent<AorButton>();
            text_SociatyHelpWriting = mSociatyHelpOrItemSpeedUpBtn.transform.Find("Writing").GetComponent<AorText>();
            mCloseBtn = mTran.Find("CloseBtn").GetComponent<AorButton>();
            warHallText = mTran.Find("WarHallText/Text").GetComponent<AorText>();
        }

        /// <summary>
        /// Registers click handlers and event listeners first, then starts the async row-prefab
        /// load; InitData and the first render run only inside that load callback, because every
        /// row is cloned from mRightItemPref.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            button_lookBuildingInfo.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                InitLoadBuildingInfoDescView();
            });

            mImmediatelyBtn.onClick.AddListener(OnImmediatelyBtn);
            mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
            mCancleBtn.onClick.AddListener(OnCancleBtn);
            mAccelerateBtn.onClick.AddListener(OnAccelerateBtn);
            mSociatyHelpOrItemSpeedUpBtn.onClick.AddListener(OnSociatyHelpOrItemSpeedUpBtn);
            mCloseBtn.onClick.AddListener(OnCloseBtn);

            OnAddEvent();

            CallBack mCallBack = delegate
            {
                InitData();
                // Turns the global button lock back off once the window has data; OnCloseBtn sets
                // it on again when the window closes.
                AorButton.IsDisableAllBtn = false;
            };

            _InitLoadCommonCostItemPath(mCallBack);
        }

        /// <summary>
        /// Creates the building info view on the first click and reuses it on later clicks, where
        /// it is only reactivated and refreshed.
        /// </summary>
        private void InitLoadBuildingInfoDescView()
        {
            if (buildingInfoPanel == null)
            {
                ResourceTool.CreatObj("TSUprefabs/Building/BuildingInfoDescView", (GameObject obj) =>
                {
                    // Stops the callback when the window was destroyed before the load finished
                    // (Unity's overloaded null check on this) or when the load returned nothing.
                    if (this == null || obj == null) return;
                    obj.name = "BuildingInfoDescView";
                    obj.transform.parent = buildingDescInfoParent;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;

                    // 初始化展示页面
                    BuildingInfoView _view = new BuildingInfoView();
                    // The view gets the BuildingItemData that was current when the load finished;
                    // later clicks rely on RefreshInfoPanel to show changes.
                    _view.InitBuildingInfoView(obj.transform, mBuildingItemData);
                    buildingInfoPanel = _view;
                });
            }
            else
            {
                buildingInfoPanel.gameObject.SetActive(true);
                buildingInfoPanel.RefreshInfoPanel();
                return;
            }
        }


        /// <summary>
        /// Loads the shared ResCostItem prefab, keeps it as the inactive template and then runs the
        /// given callback; if the window is gone or the load fails, the callback never runs, so
        /// InitData is never called.
        /// </summary>
        private void _InitLoadCommonCostItemPath(CallBack callBack)
        {
            AorLoadObj("CommRes/Common/Items/ResCostItem", (item) =>
            {
                if (this == null || item == null)
                {
                    return;
                }
                mRightItemPref = item as GameObject;
                mRightItemPref.SetActive(false);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        // 添加事件监听
        private void OnAddEvent()
        {
            // Queue removal, end of a normal upgrade and reaching the VIP free-speed time all go
            // to RefreshViewEvent, which redraws only for building upgrade or dismantle queues.
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueDel, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, this.RefreshResEvent);
            // Registered on Main.Inst.GlobalEvent instead of AppMain; OnDestroy removes it from
            // the same dispatcher.
            Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, this.RefreshResEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RefreshBuildingUpgrade, this.RefreshCurViewEvent);
            
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.CheckBuildingBuild, this.CheckBuildingBuild);
            // Queue changes go to RefreshView_PreDiction, which can close the window when this
            // building's upgrade can no longer go ahead.
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange,RefreshView_PreDiction);
        }

        // 升级
        private void OnUpgradeBtn()
        {
            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    // 预升级建筑依赖
                    string _PreBuildName;
                    int _PreBuildLV;
                    // Checks the prerequisite first; on failure the out values name the required
                    // building and level for the tip.
                    if (mBuildingItemData.IsCanPromoteLV(out _PreBuildName, out _PreBuildLV) == false)
                    {
                        string _Tip = Lang.get("BuildingUpgrade_PreBuildingRequest", _PreBuildName, _PreBuildLV);
                        PopViewManager.Instance.ShowFloatView(_Tip, 0.5f, 0);
                        GameAudioManager.Inst.PlayAudioByID(10005);
                        return;
                    }

                    // 判断建筑升级队列容量
                    if (MSGQuequeManager.Inst.GetUpgradeBuildingNum() >= BuildingManager.Inst.GetBuildingUpgradeQueueCount())
                    {
                        // 获取下一个可额外增加建筑队列的VIP信息
                        VipConfig _ConfigData = VIPModel.Inst.GetNextCanAddBuildingVipConfig();

                        if (_ConfigData == null)
                        {
                            // 队列已满
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"), 0.5f, 0);
                            return;
                        }

                        // 弹出引导框
                        PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", _ConfigData.id), "", "", (parm) =>
                        {
                            FunctionGuide.Instance.GuideRecharge();
                        }, null);
                        return;
                    }

                    if (mBuildingItemData.LV >= mBuildingItemData.GetMaxLV())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f);
                        GameAudioManager.Inst.PlayAudioByID(10005);
                        return;
                    }
                    // 资源检查
                    if (BagManager.Inst.CheckItemCountEnough( mBuildingItemData.GetUpgradeResourceCost(),false) == false)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_ResourceCostNotEnough"), 0.5f, 0);
                        return;
                    }
                    // Decided before the request: for example, a buffed time of 180 seconds
                    // against a free-speed time of 300 gives true, so the callback at once
                    // finishes the upgrade for free instead of only redrawing.
                    bool _IsNextFree = mBuildingItemData.GetUpgradeTimeAfterBuff() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                    BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.NormalUpgrade, () =>
                    {
                        // 判断时间是否足够免费进行的加速
                        if (_IsNextFree)
                        {
                            BuildingManager.Inst.FinishUpgrade(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish, RefreshView);
                        }
                        else
                        {
                            RefreshView();
                        }
                    }, !_IsNextFree);
                    break;
                // Dismantling has no prerequisite, level or resource check, only the same
                // queue-capacity check as upgrading.
                case BuildingOperationType.Dismantle:
                    // 判断建筑升级队列容量
                    if (MSGQuequeManager.Inst.GetUpgradeBuildingNum() >= BuildingManager.Inst.GetBuildingUpgradeQueueCount())
                    {
                        // 获取下一个可额外增加建筑队列的VIP信息
                        VipConfig _ConfigData = VIPModel.Inst.GetNextCanAddBuildingVipConfig();

                        if (_ConfigData == null)
                        {
                            // 队列已满
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"), 0.5f, 0);
                            return;
                        }

                        // 弹出引导框
                        PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", _ConfigData.id), "", "", (parm) =>
                        {
                            FunctionGuide.Instance.GuideRecharge();
                        }, null);
                        return;
                    }

                    // On success the window closes, which also returns the camera to the building
                    // through OnCloseBtn.
                    BuildingManager.Inst.StartDismantleOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.NormalUpgrade, () =>
                    {
                        //成功关掉这个周围菜单
                        OnCloseBtn();
                    });
                    break;
            }
        }


        /// <summary>
        /// Combines the checks of OnUpgradeBtn into one bool with no tips or sounds: prerequisite,
        /// free queue slot, level below max and enough resources for upgrading, and only a free
        /// queue slot for dismantling.
        /// </summary>
        private bool IsMeetUpgradeCondition()
        {
            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    return mBuildingItemData.IsCanPromoteLV()
                    && MSGQuequeManager.Inst.GetUpgradeBuildingNum() < BuildingManager.Inst.GetBuildingUpgradeQueueCount()
                    && mBuildingItemData.LV < mBuildingItemData.GetMaxLV()
                    && BagManager.Inst.CheckItemCountEnough(mBuildingItemData.GetUpgradeResourceCost(), false);
                case BuildingOperationType.Dismantle:
                    return MSGQuequeManager.Inst.GetUpgradeBuildingNum() < BuildingManager.Inst.GetBuildingUpgradeQueueCount();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finishes an upgrade or dismantle at once for gold after the prerequisite, level and coin
        /// checks; the request is sent only after the player confirms the UseRmbTips prompt.
        /// </summary>
        private void OnImmediatelyBtn()
        {
            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    // 预升级建筑依赖
                    string _PreBuildName;
                    int _PreBuildLV;
                    if (mBuildingItemData.IsCanPromoteLV(out _PreBuildName, out _PreBuildLV) == false)
                    {
                        string _Tip = Lang.get("BuildingUpgrade_PreBuildingRequest", _PreBuildName, _PreBuildLV);
                        PopViewManager.Instance.ShowFloatView(_Tip, 0.5f, 0);
                        GameAudioManager.Inst.PlayAudioByID(10005);
                        return;
                    }

                    if (mBuildingItemData.LV >= mBuildingItemData.GetMaxLV())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f);
                        GameAudioManager.Inst.PlayAudioByID(10005);
                        return;
                    }
                    // The coin check recomputes the price now, while the prompt text below uses
                    // immediatelyCostNum cached at the last refresh.
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingSID, false, MSGQueueType.BuildingUpgrade)) == false)
                    {
                        return;
                    }
                    GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", immediatelyCostNum, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("BuildingUpgrade_Upgrade"), "", args => {
                        BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish, RefreshView, true);
                    });
                  
                    break;
                case BuildingOperationType.Dismantle:
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingSID, false, MSGQueueType.BuildingDismantle)) == false)
                    {
                        return;
                    }
                    GameUtils.UseRmbTips(Lang.get("Tip_CostRmbSpeedUp2", immediatelyCostNum, Lang.get("BuildingDismantle_BuildDismantle")), Lang.get("BuildingDismantle_Dismantle"), "", args => {
                        BuildingManager.Inst.StartDismantleOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish, OnCloseBtn);
                    });
                  
                    break;

            }
        }

        // 点击取消
        private void OnCancleBtn()
        {

            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingUpgrade_Tip1"), "", "", _Data =>
                    {
                        BuildingManager.Inst.CancleUpgradeQueue(1, mBuildingSID, mBuildingAreaSID, () =>
                        {
                            RefreshView();
                        });
                    }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
                    break;
                case BuildingOperationType.Dismantle:
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CancleDismantle"), "", "", _Data =>
                    {
                        BuildingManager.Inst.BuildingDismantleCancle(mBuildingAreaSID, mBuildingSID, () =>
                        {
                            RefreshView();
                        });
                    }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
                    break;
            }


        }
        /// <summary>
        /// Speeds up the running queue with gold. Upgrades within the VIP free-speed time, or
        /// dismantles with no time left, are not charged: the queue entry's NeedTime is zeroed here
        /// and the method returns without any prompt.
        /// </summary>
        private void OnAccelerateBtn()
        {
            if (mUpgradeData.LeftTime <= (mShowType == BuildingOperationType.Upgrade ? MSGQuequeManager.Inst.VipCanFreeSpeedTime : 0))
            {
                mUpgradeData.NeedTime = 0;
                return;
            }
            // Price check for the current mode; each branch below asks for the same price again to
            // show it in the prompt.
            int _Num = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemData.SID, true, mShowType == BuildingOperationType.Upgrade ? MSGQueueType.BuildingUpgrade : MSGQueueType.BuildingDismantle);
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _Num) == false)
            {
                return;
            }
            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    _Num = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemData.SID, true, MSGQueueType.BuildingUpgrade);
                    GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip1", _Num, mBuildingItemData.GetName(), mBuildingItemData.LV + 1), "", "", _Data =>
                    {
                        BuildingManager.Inst.FinishUpgrade(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish, RefreshView);
                    }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
                    break;
                case BuildingOperationType.Dismantle:
                    _Num = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemData.SID, true, MSGQueueType.BuildingDismantle);
                    GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip1", _Num, mBuildingItemData.LV, mBuildingItemData.GetName()), "", "", _Data =>
                    {
                        BuildingManager.Inst.FinishDismantle(mBuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish, RefreshView);
                    }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
                    break;
            }


        }

        /// <summary>
        /// Uses one button for two actions: asks the guild for help when BuildingManager allows it
        /// for this building, otherwise opens the guide for item speed-ups. The long SID is
        /// narrowed to int before the cast to BuildingSID.
        /// </summary>
        private void OnSociatyHelpOrItemSpeedUpBtn()
        {
            if (BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction((BuildingSID)(int)mBuildingSID, BuildingSpeedOnType.BuildingUpgrade))
            {
                BuildingManager.Inst.AskSociatyHelp((BuildingSID)(int)mBuildingSID, RefreshView);
            }
            else
            {
                FunctionGuide.Instance.GuideBuildingQueueSpeed((BuildingSID)(int)mBuildingSID, BuildingSpeedOnType.BuildingUpgrade);
            }
        }
        /// <summary>
        /// Close sequence: first reverts a placed-but-unbuilt building, then locks all buttons,
        /// asks the main scene to move back to this building area with Rewind, and closes the
        /// window.
        /// </summary>
        private void OnCloseBtn()
        {
            CheckBuildingBuild();
            AorButton.IsDisableAllBtn = true;
            AppMain.Instance.GlobalEvent.DispatchEvent(
                MainGame.GotoBuilding_BuildingUpgradeView, mBuildingAreaSID, null, BuildingLocateType.Rewind);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingUpgradeWindow);

        }

        /// <summary>
        /// Also called by the CheckBuildingBuild event. A fake building that has not entered
        /// unlocking is turned back into an empty slot (SID -1, IsFake false) and CancelBuild is
        /// dispatched with the area SID.
        /// </summary>
        private void CheckBuildingBuild(params object[] _Args)
        {
            if (mBuildingItemData.IsFake && mBuildingItemData.IsInUnlock() == false)
            {
                //变回未解锁
                mBuildingItemData.SID = -1;
                mBuildingItemData.IsFake = false;
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CancelBuild, mBuildingAreaSID);
            }
        }

        /// <summary>
        /// Optional callback passed as the third start argument; it is invoked each time the start
        /// arguments are read, before the window loads its data.
        /// </summary>
        private CallBack onOpenCallBack = null;
        /// <summary>
        /// Reads the start arguments: index 0 is the building area SID (parsed from its string
        /// form), index 1 the BuildingOperationType, index 2 an optional CallBack.
        /// </summary>
        private void InitData()
        {
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingUpgradeWindow);
            onOpenCallBack = args[2] as CallBack;
            if (null != onOpenCallBack)
            {
                onOpenCallBack.Invoke();
            }
            InitData(long.Parse(args[0].ToString()), (BuildingOperationType)args[1]);
        }

        /// <summary>
        /// Args[0] must be an MSGQueueType; only building upgrade and dismantle queues cause a
        /// redraw.
        /// </summary>
        private void RefreshViewEvent(params object[] Args)
        {
            MSGQueueType queueType = (MSGQueueType)Args[0];
            if (queueType == MSGQueueType.BuildingUpgrade || queueType == MSGQueueType.BuildingDismantle)
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Rebinds the window to the area SID in _Args[0] and keeps the current mode; InitData
        /// already ends with RefreshView, so the view is drawn twice.
        /// </summary>
        private void RefreshCurViewEvent(params object[] _Args)
        {
            InitData((long)_Args[0], mShowType);
            RefreshView();
        }

        /// <summary>
        /// Looks up the area model and takes the building and its SID from it, then redraws; an
        /// unknown area SID gives a null model and this method throws.
        /// </summary>
        private void InitData(long buildingAreaSid, BuildingOperationType showType)
        {
            mBuildingAreaSID = buildingAreaSid;
            mShowType = showType;
            mBuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModel(mBuildingAreaSID);
            mBuildingSID = mBuildingAreaItemData.BuildingItemData.SID;
            mBuildingItemData = mBuildingAreaItemData.BuildingItemData;
            RefreshView();
        }

        // 资源变动
        private void RefreshResEvent(params object[] _Args)
        {
            RefreshView();
        }

        /// <summary>
        /// Reacts to queue changes only for this building's upgrade queue (args[0] the type,
        /// args[1] the building SID); if the prerequisite no longer holds, the window closes
        /// instead of redrawing.
        /// </summary>
        private void RefreshView_PreDiction(params object[] args)
        {
            if ((MSGQueueType) args[0]==MSGQueueType.BuildingUpgrade && (long)args[1] == mBuildingItemData.SID)
            {
                if (mBuildingItemData.IsCanPromoteLV()==false)
                {
                    OnCloseBtn();
                    return;
                }
                RefreshView();
            }
        }

        // Refresh Base View
        private void RefreshView()
        {
            // Only for building SID 34201 an extra counter is shown, in the form received/limit
            // with the received count colored green, for example "12/30"; for other buildings its
            // parent is hidden.
            if((int)mBuildingSID == 34201)
            {
                var tran = warHallText.transform.parent;
                tran.gameObject.SetActive(true);
                string str = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, WarHallModel.Inst.Data.CurRecieveNum.ToString()) + "/" + WarHallModel.Inst.Data.SolderRecieveLimit;
                warHallText.text = str;
            }
            else
            {
                var tran = warHallText.transform.parent;
                tran.gameObject.SetActive(false);
            }
            switch (mShowType)
            {
                case BuildingOperationType.Upgrade:
                    if (mBuildingItemData == null)
                    {
                        return;
                    }
                    // A building at max level shows only its current attributes through
                    // ShowNothing, with all actions hidden.
                    if (mBuildingItemData.LV >= mBuildingItemData.GetMaxLV())
                    {
                        ShowNothing();
                        return;
                    }
                    PropSpeedGuide();
                    RefreshCommonInfo();
                    RefreshPanelS();
                    RefreshButtonS();

                    // 隐藏拆除界面
                    ClearChildren(mDismantleItemContent);
                    mDismantlePanel.gameObject.SetActive(false);
                    // 显示升级界面
                    mResCostDisplayPanel.gameObject.SetActive(true);
                    break;
                case BuildingOperationType.Dismantle:
                    // The speed-up guide belongs to upgrading, so it is closed first in dismantle
                    // mode.
                    TriggerGuideModel.Instance.CloseTriggerGuideById(5900L);
                    if (mBuildingItemData == null)
                    {
                        return;
                    }
                    RefreshDismantleCommonInfo();

                    // 显示拆除界面
                    mDismantlePanel.gameObject.SetActive(true);
                    // 隐藏升级界面
                    mResCostDisplayPanel.gameObject.SetActive(false);

                    // All lists are cleared before any new rows are added; the rows are then
                    // rebuilt from the current state.
                    ClearChildren(mPromotePanel);
                    ClearChildren(mResCostDisplayPanel);
                    ClearChildren(mConditionDisplayPanelContent);
                    ClearChildren(mDismantleItemContent);

                    DisplayNeedConditionSDismantle();

                    ShowDismantleBar();
                    RefreshButtonSDismantle();
                    RefreshResourceBuildingSDismantle();

                    // 拆除提示
                    mDismantleTipText.text = Lang.get("BuildingDismantle_Tip1");
                    mIsInupgradeWriting.gameObject.SetActive(false);
                    break;
            }
        }
        /// <summary>
        /// Dismantle mode has no next level, so both name and title show the current level.
        /// </summary>
        private void RefreshDismantleCommonInfo()
        {
            mBuildingName.text = mBuildingItemData.GetName() + "   " + Lang.get("Common_Level_4", mBuildingItemData.LV);
            mBuildingNextLV.text = Lang.get("Common_Level_4", mBuildingItemData.LV);
        }
        /// <summary>
        /// Fills the dismantle panel: when a dismantle is already running it only shows an "in
        /// dismantle" line; otherwise it adds an idle-queue row and, with no idle queue, the
        /// upgrade queue that finishes first.
        /// </summary>
        private void DisplayNeedConditionSDismantle()
        {
            reachMaxLv.SetActive(false);
            rightBg.SetActive(true);

            if (mBuildingItemData.IsInDismantle())
            {
                mIsInupgradeWriting.gameObject.SetActive(true);
                mIsInupgradeWriting.text = mBuildingItemData.GetName() + Lang.get("BuildingUpgrade_InDismantle1");
                mIsInupgradeWriting_1.gameObject.SetActive(false);
                return;
            }
            mIsInupgradeWriting.gameObject.SetActive(false);

            int _IdleQueueCount = MSGQuequeManager.Inst.GetBuildingUpgradeIdleQueueCount();
            // 空闲队列接收器
            GameObject _IdleQueueItem = UIUtils.AddChild(mRightItemPref, mDismantleItemContent);
            _IdleQueueItem.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            var idleQueueCostItem = _IdleQueueItem.GetComponent<ResCostItem>();
            // With two idle queues the text ends "1 / 2" and the row is marked as met; with none
            // it ends "1 / 0", is marked as unmet, and the finishing-soonest queue is shown below.
            if (_IdleQueueCount >= 1)
            {
                idleQueueCostItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + "1 / " + _IdleQueueCount, true);
                _IdleQueueItem.transform.SetAsFirstSibling();
            }
            else
            {
                idleQueueCostItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + "1 / 0", false);
                _IdleQueueItem.transform.SetAsFirstSibling();
                AddDismantleInUpgradeShow();
            }
        }

        /// <summary>
        /// Sorts the running upgrade queues by LeftTime and adds a row only for the first one, the
        /// entry that finishes soonest; an empty list adds nothing.
        /// </summary>
        private void AddDismantleInUpgradeShow()
        {
            List<MSGQueueItemData> _UpgradeRes = MSGQuequeManager.Inst.GetUpgradeBuildingList();
            _UpgradeRes = _UpgradeRes.OrderBy(v => v.LeftTime).ToList();
            //展示升级队列最近完成的那一个
            for (int i = 0; i < _UpgradeRes.Count; i++)
            {
                if (i == 0)
                {
                    var _QueueInfoItem = UIUtils.AddChild(mRightItemPref, mDismantleItemContent);
                    ResCostItem _CostUI = _QueueInfoItem.GetComponent<ResCostItem>();
                    _CostUI.InitUpgradeData(_UpgradeRes[i]);
                }
            }
        }
        /// <summary>
        /// Adds two attribute rows for the current level, storage limit and output rate; the output
        /// type is cast to ResType and its enum name is used as the localization key for the
        /// resource name.
        /// </summary>
        private void RefreshResourceBuildingSDismantle()
        {
            int _CapacityStorageSize = mBuildingItemData.GetStorageLimit(mBuildingItemData.LV,false);
            string _ResName = Lang.get(((ResType)mBuildingItemData.GetOutputType()).ToString());
            string _CapacityTitle = _ResName + Lang.get("BuildingUpgrade_ResourceDisplay_1");
            string _CapacityStorageSizeDescr = _CapacityStorageSize.ToString();
            AddPromoteItem(_CapacityTitle, _CapacityStorageSizeDescr);

            int _ProductionSpeed = mBuildingItemData.GetOutputRate(mBuildingItemData.LV,false);
            string _SpeedTitle = _ResName + Lang.get("BuildingUpgrade_ResourceDisplay_2");
            string _ProductionSpeedDescr = _ProductionSpeed.ToString();
            AddPromoteItem(_SpeedTitle, _ProductionSpeedDescr);
        }
        // 拆除队列
        private void ShowDismantleBar()
        {
            if (mBuildingItemData.IsInDismantle())
            {
                mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingDismantle);
                mUpgradeBar.gameObject.SetActive(true);
                // Percent done from time left: with LeftTime 30 and OriginNeedTime 120 the bar
                // reads (1 - 30/120) * 100 = 75.
                mUpgradeBar.LoadedBytes = (1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime) * 100f;
                mUpgradeCountDown.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
                // Removing before adding keeps repeated refreshes from registering OnTimer more
                // than once.
                TimerManager.RemoveTimer(OnTimer);
                TimerManager.AddTimer(1.0f, OnTimer);
            }
            else
            {
                mUpgradeBar.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }
        }
        /// <summary>
        /// Swaps button sets for dismantle mode: while dismantling shows cancel, speed-up and help;
        /// otherwise shows immediate-dismantle and dismantle with their gold and time costs.
        /// </summary>
        private void RefreshButtonSDismantle()
        {

            if (mBuildingItemData.IsInDismantle())
            {
                mImmediatelyBtn.transform.parent.gameObject.SetActive(false);
                mUpgradeBtn.transform.parent.gameObject.SetActive(false);
                mCancleBtn.gameObject.SetActive(true);
                mAccelerateBtn.transform.parent.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedUpBtn.gameObject.SetActive(true);

                int _LeftTime = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingDismantle).LeftTime;
                mAccelerateCost.transform.parent.gameObject.SetActive(true);
                // Speed-up price is derived from the queue's full LeftTime, with no free-time
                // deduction in dismantle mode; the text is purple when the bag holds enough of
                // item 90101 and red otherwise.
                int _AccelerateNum = GameUtils.GetTimeAndResChangeRmb(_LeftTime);
                mAccelerateCost.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEnough(90101, _AccelerateNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _AccelerateNum.ToString());
                mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_RMBSpeed");
            }
            else
            {
                mImmediatelyBtn.transform.parent.gameObject.SetActive(true);

                int _UpgradeTime = mBuildingItemData.GetDismantleTimeAfterBuff();
                // Cached for the confirmation prompt in OnImmediatelyBtn.
                immediatelyCostNum = GameUtils.GetTimeAndResChangeRmb(_UpgradeTime);
                mImmediatelyCost.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEnough(90101, immediatelyCostNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, immediatelyCostNum.ToString());
                mUpgradeBtn.transform.parent.gameObject.SetActive(true);
                mUpgradeCost.text = TimeUtils.GetTimeFormatExtra(_UpgradeTime);
                mAccelerateBtn.transform.parent.gameObject.SetActive(false);
                mSociatyHelpOrItemSpeedUpBtn.gameObject.SetActive(false);
                mCancleBtn.gameObject.SetActive(false);
                mImmediatelyWriting.text = Lang.get("BuildingDismantle_ImmediatelyUpgrade");
                mUpgradeWriting.text = Lang.get("BuildingDismantle_Dismantle");
            }
        }
        /// <summary>
        /// Max-level state: shows the current level, clears all lists, hides the bar and every
        /// action button, stops the timer and shows the max-level marker and the attribute rows.
        /// </summary>
        private void ShowNothing()
        {
            mBuildingName.text = mBuildingItemData.GetName() + "   " + Lang.get("Common_Level_4", mBuildingItemData.LV);
            mBuildingNextLV.text = Lang.get("Common_Level_4", mBuildingItemData.LV);
            ClearChildren(mPromotePanel);
            ClearChildren(mResCostDisplayPanel);
            ClearChildren(mConditionDisplayPanelContent);
            mUpgradeBar.gameObject.SetActive(false);
            mImmediatelyBtn.transform.parent.gameObject.SetActive(false);
            mUpgradeBtn.transform.parent.gameObject.SetActive(false);
            mCancleBtn.gameObject.SetActive(false);
            mAccelerateBtn.transform.parent.gameObject.SetActive(false);
            mSociatyHelpOrItemSpeedUpBtn.gameObject.SetActive(false);
            mIsInupgradeWriting.gameObject.SetActive(false);
            TimerManager.RemoveTimer(OnTimer);

            reachMaxLv.SetActive(true);
            rightBg.SetActive(false);

            DisplayAttrPanel();
        }

        /// <summary>
        /// Title shows the next level, LV + 1; for example a level-4 building shows level 5.
        /// </summary>
        private void RefreshCommonInfo()
        {
            mBuildingName.text = mBuildingItemData.GetName() + "   " + Lang.get("Common_Level_4", mBuildingItemData.LV);
            mBuildingNextLV.text = Lang.get("Common_NextLV") + " " + Lang.get("Common_Level_4", mBuildingItemData.LV + 1);
        }
        /// <summary>
        /// Swaps button sets for upgrade mode: while upgrading shows cancel, speed-up and guild
        /// help or item speed-up; otherwise shows immediate and normal upgrade with their costs.
        /// </summary>
        private void RefreshButtonS()
        {
            if (mBuildingItemData.IsInUpgrade())
            {
                mImmediatelyBtn.transform.parent.gameObject.SetActive(false);
                mUpgradeBtn.transform.parent.gameObject.SetActive(false);
                mCancleBtn.gameObject.SetActive(true);
                mAccelerateBtn.transform.parent.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedUpBtn.gameObject.SetActive(true);
                text_SociatyHelpWriting.text = Lang.get(BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction((BuildingSID)(int)mBuildingSID, BuildingSpeedOnType.BuildingUpgrade) ? "BuildingUpgrade_AskSociatyHelp" : "BuildingUpgradeBar_ItemSpeed");


                int _LeftTime = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingUpgrade).LeftTime;
                // Speed-up is free once the remaining time is within the VIP free-speed time; then
                // the price label is hidden and the button reads "free".
                if (_LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                {
                    mAccelerateCost.gameObject.SetActive(false);
                    mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_Free");
                }
                else
                {
                    mAccelerateCost.gameObject.SetActive(true);
                    int _AccelerateNum = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingSID, true, MSGQueueType.BuildingUpgrade);
                    mAccelerateCost.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEnough(90101, _AccelerateNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _AccelerateNum.ToString());
                    mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_RMBSpeed");
                }

            }
            else
            {
                mImmediatelyBtn.transform.parent.gameObject.SetActive(true);

                // Time left to pay for after the VIP free time: 240 seconds against a free time of
                // 300 gives -60, so the button reads "free"; the cost label below still shows the
                // full buffed time.
                int _UpgradeTime = mBuildingItemData.GetUpgradeTimeAfterBuff()-MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                mUpgradeBtn.transform.parent.gameObject.SetActive(true);
                mUpgradeCost.text = TimeUtils.GetTimeFormatExtra(mBuildingItemData.GetUpgradeTimeAfterBuff());

                // Level 0 means the building does not exist yet: a fake (just placed) building is
                // labeled "build", otherwise "unlock".
                if (mBuildingItemData.LV == 0)
                {
                    mImmediatelyWriting.text = mBuildingItemData.IsFake ? Lang.get("BuildingUpgrade_ImmediatelyBuild") : Lang.get("BuildingUpgrade_ImmediatelyUnlock");
                    if (_UpgradeTime <= 0)
                    {
                        mUpgradeWriting.text = Lang.get("Common_Free");
                    }
                    else
                    {
                        mUpgradeWriting.text = mBuildingItemData.IsFake ? Lang.get("BuildingUpgrade_Build") : Lang.get("BuildingUpgrade_Unlock");
                    }
                }
                else
                {
                    mImmediatelyWriting.text = Lang.get("BuildingUpgrade_ImmediatelyUpgrade");
                    mUpgradeWriting.text = _UpgradeTime <= 0 ? Lang.get("Common_Free"): Lang.get("BuildingUpgrade_Upgrade");
                }
                immediatelyCostNum = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingSID, false, MSGQueueType.BuildingUpgrade);
                mImmediatelyCost.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEnough(90101, immediatelyCostNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, immediatelyCostNum.ToString());
                mCancleBtn.gameObject.SetActive(false);
                mAccelerateBtn.transform.parent.gameObject.SetActive(false);
                mSociatyHelpOrItemSpeedUpBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the upgrade-mode lists; the three containers are cleared first so rows from the
        /// last refresh don't pile up.
        /// </summary>
        private void RefreshPanelS()
        {
            // Clear
            ClearChildren(mPromotePanel);
            ClearChildren(mResCostDisplayPanel);
            ClearChildren(mConditionDisplayPanelContent);

            DisplayNeedConditionS();
            ShowUpgradeBar();
            DisplayAttrPanel();
        }

        /// <summary>
        /// Adds attribute rows for the current level: the first list as plain two-text rows, the
        /// second as rows whose value holds "current+next".
        /// </summary>
        private void DisplayAttrPanel()
        {
            List<KeyValuePair<string, string>> _Pair1 = BuildingManager.Inst.GetUpgradeItemPairDes3(mBuildingItemData, mBuildingItemData.LV);
            for (int i = 0; i < _Pair1.Count; i++)
            {
                AddPromoteItem(_Pair1[i].Key, _Pair1[i].Value);
            }
            List<KeyValuePair<string, string>> _Pair2 = BuildingManager.Inst.GetUpgradeItemPairDes2(mBuildingItemData, mBuildingItemData.LV);
            for (int i = 0; i < _Pair2.Count; i++)
            {
                AddPromoteItem(_Pair2[i].Key, _Pair2[i].Value, false);
            }
        }

        #region 时间条显示
        /// <summary>
        /// Shows the upgrade progress bar and runs OnTimer once straight away so the countdown and
        /// speed-up cost are filled before the first one-second tick.
        /// </summary>
        private void ShowUpgradeBar()
        {

            if (mBuildingItemData.IsInUpgrade())
            {
                mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingUpgrade);
                mUpgradeBar.gameObject.SetActive(true);
                mUpgradeBar.LoadedBytes = (1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime) * 100f;
                mUpgradeCountDown.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
                TimerManager.RemoveTimer(OnTimer);
                OnTimer();
                TimerManager.AddTimer(1.0f, OnTimer);
                

            }
            else
            {
                mUpgradeBar.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }


        }
        /// <summary>
        /// Per-second tick for either queue type, reading mUpgradeData again each time. For
        /// upgrades the price covers only the time beyond the VIP free time: 900 seconds left with
        /// 300 free prices 600 seconds; dismantles are priced on the full time.
        /// </summary>
        private void OnTimer()
        {
            mUpgradeBar.LoadedBytes = (1f - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime) * 100f;
            mUpgradeCountDown.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            if (mUpgradeData.QueueType == MSGQueueType.BuildingUpgrade && mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mAccelerateCost.text = Lang.get("Common_Free");
            }
            else
            {
                int _NeedTime = mUpgradeData.LeftTime;
                if (mUpgradeData.QueueType == MSGQueueType.BuildingUpgrade)
                {
                    _NeedTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                }
                int _AccelerateNum = GameUtils.GetTimeAndResChangeRmb((long)_NeedTime);
                mAccelerateCost.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEnough(90101, _AccelerateNum, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _AccelerateNum.ToString());
            }

            // Once the time runs out the bar is hidden and the timer stops; the redraw for the
            // finished queue comes from the queue events.
            if (mUpgradeData.LeftTime <= 0)
            {
                mUpgradeBar.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        /// <summary>
        /// Fills the right-hand condition panel for upgrade mode: an "in upgrade" or "in dismantle"
        /// line when a queue runs, otherwise the idle-queue, precondition and cost rows in that
        /// order.
        /// </summary>
        private void DisplayNeedConditionS()
        {
            reachMaxLv.SetActive(false);
            rightBg.SetActive(true);

            if (mBuildingItemData.IsInUpgrade())
            {
                mIsInupgradeWriting.gameObject.SetActive(true);
                mIsInupgradeWriting_1.gameObject.SetActive(true);
                // Shows the level change as current and next, for example 4 to 5, with the arrow
                // between them.
                mIsInupgradeWriting.text = Lang.get("Common_Level_4", mBuildingItemData.LV);
                mIsInupgradeWriting_1.text = Lang.get("Common_Level_4", mBuildingItemData.LV + 1);
                lvChangeArrow.SetActive(true);
                return;
            }
            if (mBuildingItemData.IsInDismantle())
            {
                mIsInupgradeWriting.gameObject.SetActive(true);
                mIsInupgradeWriting_1.gameObject.SetActive(false);
                mIsInupgradeWriting.text = mBuildingItemData.GetName() + ":" + Lang.get("BuildingDismantle_InDismantle");
                lvChangeArrow.SetActive(false);
                return;
            }
            mIsInupgradeWriting.gameObject.SetActive(false);
            AddDisplayUpgradedingTitleItem();
            DisPlayUpgradePreconditon();
            DisPlayUpgradeCostResourceS();
        }


        /// <summary>
        /// Adds the idle-queue row. With a free queue the scroll rect is disabled and the content
        /// size is unconstrained; with none, scrolling and preferred height are turned on and the
        /// upgrade queue that finishes first is added below.
        /// </summary>
        private void AddDisplayUpgradedingTitleItem()
        {
            int _IdleQueueCount = MSGQuequeManager.Inst.GetBuildingUpgradeIdleQueueCount();
            GameObject _IdleQueueItem = UIUtils.AddChild(mRightItemPref, mConditionDisplayPanelContent);
            var idleQueueCostItem = _IdleQueueItem.GetComponent<ResCostItem>();
            if (_IdleQueueCount >= 1)
            {
                idleQueueCostItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1/" + _IdleQueueCount, true);
                allRightConditionsPanelRect.enabled = false;
                mConditionDisplayPanelContent.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            else
            {
                idleQueueCostItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1/0", false);
                //展示升级队列显示
                List<MSGQueueItemData> _UpgradeRes = MSGQuequeManager.Inst.GetUpgradeBuildingList();
                allRightConditionsPanelRect.enabled = true;
                mConditionDisplayPanelContent.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                _UpgradeRes = _UpgradeRes.OrderBy(v => v.LeftTime).ToList();
                //展示升级队列最近完成的那一个
                if (_UpgradeRes.Count>0)
                {
                    var _QueueInfoItem = UIUtils.AddChild(mRightItemPref, mConditionDisplayPanelContent);
                    ResCostItem _CostUI = _QueueInfoItem.GetComponent<ResCostItem>();
                    _CostUI.InitUpgradeData(_UpgradeRes[0]);
                }
               
            }
        }
     
        /// <summary>
        /// Adds one cost row per item from the building's upgrade cost table, then forces an
        /// immediate layout rebuild of the conditions container so its size is correct in this same
        /// frame for the content size fitter and scroll rect.
        /// </summary>
        private void DisPlayUpgradeCostResourceS()
        {
            long[][] costarrays = mBuildingItemData.GetUpgradeResourceCost();
            //显示资源消耗
            List<ItemData> _CostItemList = BagManager.Inst.GetItemListForConfig(costarrays);
            for (int j = 0; j < _CostItemList.Count; j++)
            {
                GameObject _CostItem = UIUtils.AddChild(mRightItemPref, mResCostDisplayPanel);
                ResCostItem _CostUI = _CostItem.GetComponent<ResCostItem>();
                _CostUI.InitCostData(_CostItemList[j], true);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(mConditionDisplayPanelContent.parent as RectTransform);
        }
        /// <summary>
        /// 升降级前置条件
        /// </summary>
        private void DisPlayUpgradePreconditon()
        {

            long _IfCanTMaxLVBuildingSID;
            int _BuildingType;
            string _PreBuildName;
            int _PreBuildLV;
            GameObject _PreconditionItem = UIUtils.AddChild(mRightItemPref, mConditionDisplayPanelContent);

            ResCostItem _PreconditionUI = _PreconditionItem.GetComponent<ResCostItem>();

            if (mBuildingItemData.IsCanPromoteLV(out _PreBuildName, out _PreBuildLV, out _IfCanTMaxLVBuildingSID, out _BuildingType))
            {
                _PreconditionUI.InitPrecondition(_PreBuildName, _PreBuildLV, true, null);
                return;
            }
            _PreconditionUI.InitPrecondition(_PreBuildName, _PreBuildLV, false, () =>
          {
              // An SID of -1 leads to unlocking: an area of the required building type that can be
              // unlocked is found, the camera is guided there and its circle menu is opened; any
              // other SID guides to upgrading that building.
              if (_IfCanTMaxLVBuildingSID == -1)
              {
                  long _FinalBuildingAreaSID = BuildingManager.Inst.GetAnyResBuildingCanUnlock((BuildingType)_BuildingType);
                  FunctionGuide.Instance.GuideBuildingArea(_FinalBuildingAreaSID, () =>
                    {
                        AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, _FinalBuildingAreaSID, true);
                    });
                  return;
              }
              FunctionGuide.Instance.GuideBuildingUpgrade_BuildingUpgradeView((BuildingSID)(int)_IfCanTMaxLVBuildingSID);
          });
        }
        #endregion

        /// <summary>
        /// Destroy only removes objects at the end of the frame, so childCount does not shrink
        /// during the loop and every child is reached by index; the old children still exist until
        /// then.
        /// </summary>
        private void ClearChildren(Transform _Parent)
        {
            for (int i = 0; i < _Parent.childCount; i++)
            {
                Destroy(_Parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// 添加升降级展示项
        /// </summary>
        /// <param name="_LeftWriting">左文本</param>
        /// <param name="_RightWriting">右文本</param>
        private void AddPromoteItem(string _LeftWriting, string _RightWriting, bool isNormal = true)
        {
            if (isNormal)
            {
                var item = UIUtils.AddChild(mBuildingDescrItem_normal, mPromotePanel);
                item.transform.Find("LeftWriting").GetComponent<Text>().text = _LeftWriting;
                item.transform.Find("LeftWriting/right/RightWriting").GetComponent<Text>().text = _RightWriting;
            }
            else
            {
                var item = UIUtils.AddChild(mBuildingDescrItem_icon, mPromotePanel);
                item.transform.Find("LeftWriting").GetComponent<Text>().text = _LeftWriting;

                Text twoText = item.transform.Find("LeftWriting/right/RightWriting_1").GetComponent<Text>();
                Text threeText = twoText.transform.Find("RightWriting_2").GetComponent<Text>();
                GameObject threeObj = twoText.transform.Find("Arrow").gameObject;
                string[] s = _RightWriting.Split('+');
                // With no '+' the error is logged and the row stays with only its left text,
                // because it has already been added to the panel.
                if (s.Length < 2)
                {
                    Log.Error(mBuildingItemData.GetName() + " 属性条错误:" + _RightWriting);
                    return;
                }

                twoText.text = s[0];

                // At max level there is no next value, so the second text and the arrow are
                // hidden.
                if (mBuildingItemData.LV >= mBuildingItemData.GetMaxLV())
                {
                    threeText.gameObject.SetActive(false);
                    threeObj.SetActive(false);
                }
                else
                {
                    threeText.text = s[1];
                }
            }
        }
        /// <summary>
        /// 引导加速
        /// </summary>
        private void PropSpeedGuide()
        {
            var _GuideData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingUpgrade);
            if (_GuideData == null)
            {
                TriggerGuideModel.Instance.CloseTriggerGuideById(5900L);
                return;
            }
            int _NeedTime = _GuideData.LeftTime - MSGQuequeManager.Inst.VipCanFreeSpeedTime;
            if (mBuildingItemData.IsInUpgrade() && _NeedTime > 60)
            {
                //触发普通建筑加速新手指引
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5900L);
                return;
            }
            TriggerGuideModel.Instance.CloseTriggerGuideById(5900L);
        }

        //移除事件监听 释放Timer
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, this.RefreshResEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, this.RefreshResEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RefreshBuildingUpgrade, this.RefreshCurViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.CheckBuildingBuild, this.CheckBuildingBuild);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, this.RefreshViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, this.RefreshView_PreDiction);
            TimerManager.RemoveTimer(OnTimer);
        }

        // 操作类型
        public enum BuildingOperationType
        {
            Upgrade = 0,    // 升级  
            Dismantle,      // 拆除
        }


    }
}
