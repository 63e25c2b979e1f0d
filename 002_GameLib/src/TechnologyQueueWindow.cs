/*
 * Lists technologies in a scroll list, keeps one selection, and shows for it the upgrade
 * preconditions, resource costs, description, progress bar and action buttons. OnStart wires the
 * buttons, reads the sorted list from TechnologyModel and selects its first entry. It then starts
 * the asynchronous load of the ResCostItem prefab, builds the list and subscribes to
 * TechnologyView_Upgrade. RefreshView is the common redraw path: it draws the queue item and, when
 * a selection exists, the right panel and the buttons. The button handlers only send requests to
 * TechnologyModel or open prompts. Redraws come from RefreshDataEvent or from a new selection.
 * While the selection is upgrading, ShowBar keeps OnTimer registered to update the progress bar
 * and accelerate cost; the timer is removed when time runs out or in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using HonorCore;
using HonorCore.Time;
using UnityEngine.UI;
using HonorFore.App;
using UnityEngine.Events;
using HonorCore.Misc;
using HonorCore.Enent;

namespace GameLib
{
    public class TechnologyQueueWindow : AorWindowBase
    {
        #region 定义变量
        private AorButton mClose;
        private List<MSGQueueItemData> mMSGQueueItemDatas;
        /// <summary>
        /// Sorted list that backs the scroll list by index. RefreshDataEvent replaces it with a
        /// freshly sorted one.
        /// </summary>
        private List<TechnologyData> mTechnologtList = new List<TechnologyData>();
        /// <summary>
        /// Current selection, matched by Sid. It stays null only when the sorted list is empty, and
        /// RefreshView then stops after the queue item.
        /// </summary>
        private TechnologyData mSelectData;
        private CityQueueQueueItem mQueueItem;
        private MyScrollList mScrollList;
        private Transform mQueueContent;
        private GameObject mQueueItemmPref;

        private AorText mTipContent;

        private AorText mDes;

        private AorText mBuildingIsInUpgradeDescr;
        private AorText mBuildingIsInUpgradeDescr_1;

        private Transform mResCostDisplayGrid;
        private Transform mConditionDisplayGrid;

        /// <summary>
        /// Queue data captured by ShowBar; OnTimer reads its LeftTime on every tick.
        /// </summary>
        private MSGQueueItemData mUpgradeData;
        /// <summary>
        /// Filled by the asynchronous load in InitCostItemPath. Until that load completes, the
        /// condition and cost rows are skipped with an error log.
        /// </summary>
        private GameObject mBuildingUpgradeItemPref;

        private Slider mUpgradeProgress;
        private AorText mUpgradeProgressLabel;
        private AorButton mImmediatelyBtn;//立即升级
        private AorText mImmediatelyWriting;
        private Text mImmediatelyCost;//花费
        private AorButton mUpgradeBtn;
        private AorText mUpgradeWriting;
        private AorText mUpgradeCost;
        private AorButton mCancleBtn;
        private AorButton mAccelerateBtn;
        private AorText mAccelerateWriting;
        private AorText mAccelerateCost;//花费
        private AorButton mSociatyHelpOrItemSpeedBtn;
        private Text mSociatyHelpOrItemSpeedWriting;

        /// <summary>
        /// Precondition rows under mConditionDisplayGrid, created when their cached reference
        /// compares null and otherwise reused with new text.
        /// </summary>
        private ResCostItem idleQueueItem;
        private ResCostItem needLvCostItem;
        #endregion

        public override void OnAwake()
        {
            base.OnAwake();
            mClose = UIUtils.GetChild<AorButton>(this.transform, "closeBtn/close");
            mQueueItem = UIUtils.GetChild<CityQueueQueueItem>(this.transform, "QueueContent/QueueItemPref");
            mScrollList = UIUtils.GetChild<MyScrollList>(this.transform, "ScrollList");
            mDes = UIUtils.GetChild<AorText>(this.transform, "RightPanel/TopPanel/Lbl_Desc");
            mBuildingIsInUpgradeDescr = UIUtils.GetChild<AorText>(this.transform, "RightPanel/DownPanel/IsInUpgradeWriting");
            mBuildingIsInUpgradeDescr_1 = UIUtils.GetChild<AorText>(this.transform, "RightPanel/DownPanel/IsInUpgradeWriting/IsInUpgradeWriting_1");
            mResCostDisplayGrid = UIUtils.GetChild(this.transform, "RightPanel/DownPanel/AllConditionsPanel/Node/ResCostDisplayPanel");
            mConditionDisplayGrid = UIUtils.GetChild(this.transform, "RightPanel/DownPanel/AllConditionsPanel/Node/ConditionDisplayPanel");
            mUpgradeProgress = UIUtils.GetChild<Slider>(this.transform, "RightPanel/UpgradeProgress");
            mUpgradeProgressLabel = UIUtils.GetChild<AorText>(this.transform, "RightPanel/UpgradeProgress/Label");
            mImmediatelyBtn = UIUtils.GetChild<AorButton>(this.transform, "Btns/btns_grid/ImmediatelyBtn/ImmediatelyBtn");
            mImmediatelyWriting = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/ImmediatelyBtn/ImmediatelyBtn/Writing");
            mImmediatelyCost = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/ImmediatelyBtn/Cost");
            mUpgradeBtn = UIUtils.GetChild<AorButton>(this.transform, "Btns/btns_grid/UpgradeBtn/UpgradeBtn");
            mUpgradeWriting = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/UpgradeBtn/UpgradeBtn/Writing");
            mUpgradeCost = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/UpgradeBtn/Cost");
            mCancleBtn = UIUtils.GetChild<AorButton>(this.transform, "Btns/CancleBtn");
            mAccelerateBtn = UIUtils.GetChild<AorButton>(this.transform, "Btns/btns_grid/AccelerateBtn/AccelerateBtn");
            mAccelerateWriting = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/AccelerateBtn/AccelerateBtn/Writing");
            mAccelerateCost = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/AccelerateBtn/Cost");
            mSociatyHelpOrItemSpeedBtn = UIUtils.GetChild<AorButton>(this.transform, "Btns/btns_grid/SociatyHelpOrItemSpeedBtn");
            mSociatyHelpOrItemSpeedWriting = UIUtils.GetChild<AorText>(this.transform, "Btns/btns_grid/SociatyHelpOrItemSpeedBtn/Writing");

        }


        protected override void OnStart()
        {
            base.OnStart();
            // Listeners are added in OnStart rather than OnAwake, next to the data they act on.
            mClose.onClick.AddListener(CloseClick);
            mImmediatelyBtn.onClick.AddListener(OnImmediatelyBtn);
            mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
            mCancleBtn.onClick.AddListener(OnCancleBtn);
            mAccelerateBtn.onClick.AddListener(OnAccelerateBtn);
            mSociatyHelpOrItemSpeedBtn.onClick.AddListener(OnSociatyHelpOrItemSpeedBtn);

            mMSGQueueItemDatas = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Technology);
            mTechnologtList = TechnologyModel.Instance.SortData();
            // With an empty list mSelectData stays null, so only the queue item gets drawn.
            if (mTechnologtList.Count > 0)
            {
                mSelectData = mTechnologtList[0];
            }

            // The load starts before InitData, so the first RefreshView can run before the prefab
            // exists and leave the condition and cost grids empty.
            InitCostItemPath();

            InitData();
            // Subscribed after the first draw; OnDestroy removes it.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.TechnologyView_Upgrade, RefreshDataEvent);
        }

        private void InitCostItemPath()
        {
            AorLoadObj("CommRes/Common/Items/ResCostItem", (UnityEngine.Object obj) =>
            {
                // Unity's null check stops the callback from touching a window destroyed before
                // the load finished.
                if (this == null)
                {
                    return;
                }
                mBuildingUpgradeItemPref = (obj as GameObject);
                // The loaded prefab is kept inactive and serves only as the template that
                // UIUtils.AddChild copies from.
                mBuildingUpgradeItemPref.SetActive(false);
            });
        }

        /// <summary>
        /// Re-sorts after a server upgrade event and keeps the current selection, falling back to
        /// the first entry in the new order when it is no longer listed.
        /// </summary>
        private void RefreshDataEvent(params object[] _Args)
        {
            mTechnologtList = TechnologyModel.Instance.SortData();
            if (mTechnologtList.Count > 0)
            {
                // Finds the selected technology in the new order.
                int index = -1;
                // Example: if the selected Sid now sits at index 3, index becomes 3 and
                // mSelectData takes the fresh object from the new list. If the Sid is missing, the
                // fallback below picks index 0.
                for (int i = 0; i < mTechnologtList.Count; i++)
                {
                    TechnologyData data = mTechnologtList[i];
                    if (mSelectData != null && data.Sid == mSelectData.Sid)
                    {
                        index = i;
                        mSelectData = data;
                        break;
                    }

                }
                if (index < 0)
                {
                    index = 0;
                    mSelectData = mTechnologtList[0];
                }
                // Scrolls the list so the kept selection is shown.
                mScrollList.ResetItemListShow(index, 0, 0.5f);
            }

            // Runs even when the list is empty; RefreshView then stops after the queue item.
            RefreshView();
        }

        private void OnUpgradeBtn()
        {
            // Nothing is redrawn here; the window updates only on TechnologyView_Upgrade or on a
            // selection change.
            TechnologyModel.Instance.SendUpgrade(mSelectData.Sid);
        }
        private void OnImmediatelyBtn()
        {
            // The cost is computed from the selection's Sid and current Lv at click time and shown
            // in the Rmb prompt.
            int cost = TechnologyModel.Instance.GetUpgradeImmediatelyCost(mSelectData.Sid, mSelectData.Lv);
            GameUtils.UseRmbTips(Lang.Get("Tip_CostRmbSpeedUp2", cost, Lang.Get("BuildingUpgrade_Upgrade")),
                                 Lang.Get("Common_Title"),
                                 "",
                                 (args) =>
                                 {
                                     // mSelectData is read when the prompt is confirmed, so the
                                     // request goes for whatever is selected at that moment.
                                     TechnologyModel.Instance.SendUpgradeImmediately(mSelectData.Sid);
                                 }
                                 );
        }

        private void OnCancleBtn()
        {
            // Takes no Sid and acts on the model's current upgrade queue.
            TechnologyModel.Instance.SendCancelUpgrade();
        }

        private void OnAccelerateBtn()
        {
            // The cost in the prompt comes from the remaining time, as shown on the accelerate
            // button.
            int cost = GameUtils.GetTimeAndResChangeRmb(TechnologyModel.Instance.GetQueueData.LeftTime, null);
            // Uses PopViewManager's confirm view, whereas OnImmediatelyBtn goes through
            // GameUtils.UseRmbTips.
            PopViewManager.Instance.ShowConfirmView(Lang.Get("Tip_CostRmbSpeedUp2", cost, Lang.Get("BuildingUpgrade_Upgrade")),
                                                    Lang.Get("Common_Title"),
                                                    "",
                                                    (args) =>
                                                    {
                                                        TechnologyModel.Instance.SendGoldUpgradeFinish(null);
                                                    }
                                                   );
        }
        private void OnSociatyHelpOrItemSpeedBtn()
        {
            // The same check as in RefreshButtonS picks this button's label, so the action always
            // matches the text shown. After a help request, RefreshButtonS redraws the buttons.
            if (BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction))
            {
                BuildingManager.Inst.AskSociatyHelp(BuildingSID.TechnologyAcademy, RefreshButtonS);
            }
            else
            {
                FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction);
            }
        }
        #region 初始化-----------------------------------------------

        private void InitData()
        {
            // The item count is fixed at the current list size. RefreshDataEvent later only
            // repositions the list through ResetItemListShow.
            mScrollList.StartUpdataDragInfo(mTechnologtList.Count, RefreshItem, "TSUprefabs/TechnologyQueueWindow/TechnologyQueueItem");
            RefreshView();
        }
        /// <summary>
        /// Called by the scroll list to fill a cell for a given list index with that index's
        /// TechnologyData.
        /// </summary>
        private void RefreshItem(Transform _transform, int index)
        {
            TechnologyData data = mTechnologtList[index];
            TechnologyQueueItem itemScript = _transform.GetComponent<TechnologyQueueItem>();
            itemScript.InitData(data);
            // Highlights the cell whose Sid matches the selection.
            itemScript.OnItemClick(mSelectData.Sid == data.Sid);

            AorButton button = itemScript.GetComponent<AorButton>();
            // Clearing the listeners first keeps a refilled cell from stacking one handler per
            // fill.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(103);
                // Clicking the already selected item only plays the sound. A new selection is
                // broadcast with its Sid on TechnologyItemSelect before the redraw.
                if (mSelectData.Sid == itemScript.ThisTechnologyData.Sid)
                {
                    return;
                }
                mSelectData = itemScript.ThisTechnologyData;
                Main.Inst.GlobalEvent.DispatchEvent(eName.TechnologyItemSelect, mSelectData.Sid);
                RefreshView();
            });
        }

        private void RefreshView()
        {
            // The queue item is drawn even when nothing is selected.
            mQueueItem.InitData(0, TechnologyModel.Instance.GetQueueData, ShowTips);
            if (mSelectData == null)
            {
                return;
            }
            RefreshRightPanel();
            RefreshButtonS();
        }

        private void ShowTips(bool _IsPermanent, Vector3 _Pos)
        {

        }

        private void RefreshButtonS()
        {
            // The button layout follows the selected technology's IsInUpgrade. The accelerate
            // cost, though, is computed from the model's shared queue LeftTime.
            if (mSelectData.IsInUpgrade())
            {
                
                mImmediatelyBtn.transform.parent.gameObject.SetActive(false);
                mUpgradeBtn.transform.parent.gameObject.SetActive(false);
                mCancleBtn.gameObject.SetActive(true);
                mAccelerateBtn.transform.parent.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedBtn.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedWriting.text = Lang.Get(BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction) ? "AskSociatyHelp" : "BuildingUpgradeBar_ItemSpeed");

                int secondTime = TechnologyModel.Instance.GetQueueData.LeftTime;
                int goldTime = GameUtils.GetTimeAndResChangeRmb(secondTime, null);
                // The Rmb cost shows purple when the player has enough, red otherwise; the same
                // rule applies to mImmediatelyCost and in OnTimer.
                mAccelerateCost.GetComponent<Text>().text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, goldTime, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, goldTime.ToString());
                mAccelerateWriting.text = Lang.Get("Common_RMBSpeed");
            }
            else
            {
                // When not upgrading, the upgrade button's cost label shows the upgrade duration,
                // formatted by TimeUtils, instead of resources.
                int second = TechnologyModel.Instance.GetUpgradeNeedTime(mSelectData.Sid, mSelectData.Lv);
                mUpgradeCost.text = TimeUtils.GetTimeFormatExtra(second);
                mImmediatelyWriting.text = Lang.Get("BuildingUpgrade_ImmediatelyUpgrade");
                mUpgradeWriting.text = Lang.Get("BuildingUpgrade_Upgrade");

                int cost = TechnologyModel.Instance.GetUpgradeImmediatelyCost(mSelectData.Sid, mSelectData.Lv);
                mImmediatelyCost.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, cost.ToString());


                mImmediatelyBtn.transform.parent.gameObject.SetActive(true);
                mUpgradeBtn.transform.parent.gameObject.SetActive(true);
                mCancleBtn.gameObject.SetActive(false);
                mAccelerateBtn.transform.parent.gameObject.SetActive(false);
                mSociatyHelpOrItemSpeedBtn.gameObject.SetActive(false);
            }
        }

        private void RefreshRightPanel()
        {
			DisplayNeedConditionS ();     		
			ShowBar ();

            ShowSelectedBuildingNextLVInfo();
        }

        private void DisplayNeedConditionS()
        {
            // Both grids are emptied on every redraw and refilled only when the selection is not
            // upgrading.
            UIUtils.ClearChildrenImmediate(mResCostDisplayGrid);
            UIUtils.ClearChildrenImmediate(mConditionDisplayGrid);

            if (mSelectData.IsInUpgrade())
            {
                mBuildingIsInUpgradeDescr.gameObject.SetActive(true);
                // Shows the current and next level; for example Lv 3 gives "3" and "4" through
                // Common_Level_4.
                mBuildingIsInUpgradeDescr.text = Lang.Get("Common_Level_4", mSelectData.Lv);
                mBuildingIsInUpgradeDescr_1.text = Lang.Get("Common_Level_4", mSelectData.Lv+1);
            }
            else
            {
                mBuildingIsInUpgradeDescr.gameObject.SetActive(false);
                DisPlayUpgradePreconditon();
                DisPlayUpgradeCostResourceS();
            }
        }

        private void DisPlayUpgradePreconditon()
        {
            if (mBuildingUpgradeItemPref == null)
            {
                Log.Error(GetType().Name, "mBuildingUpgradeItemPref is null");
                return;
            }
            if (idleQueueItem == null)
            {
                GameObject itemTF = UIUtils.AddChild(mBuildingUpgradeItemPref, mConditionDisplayGrid);
                idleQueueItem = itemTF.GetComponent<ResCostItem>();
            }
            if (needLvCostItem == null)
            {
                GameObject itemTF = UIUtils.AddChild(mBuildingUpgradeItemPref, mConditionDisplayGrid);
                needLvCostItem = itemTF.GetComponent<ResCostItem>();
            }
            // Technology_Queue receives 0 when CurUpgradeTechId is 0 and 1 otherwise, and the
            // boolean argument is true only when that id is 0.
            idleQueueItem.InitWritingAndHint(Lang.Get("Technology_Queue", TechnologyModel.Instance.CurUpgradeTechId == 0 ? 0 : 1), TechnologyModel.Instance.CurUpgradeTechId == 0);
            int techCenterLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
            // The condition counts as met when the TechnologyAcademy level is at least needLv. The
            // delegate leads the player to upgrading the academy.
            int needLv =  TechnologyModel.Instance.GetUpgradeNeedLv(mSelectData.Config, mSelectData.Lv);
            needLvCostItem.InitPrecondition(BuildingManager.Inst.GetBuildingName(BuildingSID.TechnologyAcademy), needLv, techCenterLv >= needLv,
                delegate {
                    FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.TechnologyAcademy);
                });
        }

        private void DisPlayUpgradeCostResourceS()
        {
            if (mBuildingUpgradeItemPref == null)
            {
                Log.Error(GetType().Name, "mBuildingUpgradeItemPref is null");
                return;
            }
            // Each redraw adds one new row per cost entry to the freshly cleared grid.
            List<ItemData> resCosts = TechnologyModel.Instance.GetUpgradeCost(mSelectData.Sid, mSelectData.Lv);
            foreach (ItemData itemData in resCosts)
            {
                GameObject itemTF = UIUtils.AddChild(mBuildingUpgradeItemPref, mResCostDisplayGrid);
                ResCostItem item = itemTF.GetComponent<ResCostItem>();
                item.InitCostData(itemData);
            }
        }

        private void ShowSelectedBuildingNextLVInfo()
        {
			mDes.text = TechnologyModel.Instance.GetUpgradeDesc(mSelectData.Config, mSelectData.Lv);
        }
  
		private void ShowBar()
		{
			if (mSelectData.IsInUpgrade())
			{
				mUpgradeData = TechnologyModel.Instance.GetQueueData;

				mUpgradeProgress.gameObject.SetActive(true);
				// Progress is 1 minus the remaining fraction: 300 of 1200 seconds left gives 0.75.
				// The float cast avoids integer division, which would always yield 0 for the
				// fraction.
				mUpgradeProgress.value = 1 - (mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime);
				mUpgradeProgressLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
                
				// Removing first keeps repeated ShowBar calls from registering OnTimer twice.
				TimerManager.RemoveTimer(OnTimer);
				TimerManager.AddTimer (1, OnTimer, false, false);
			}
			else
			{
                mUpgradeProgress.gameObject.SetActive(false);
				TimerManager.RemoveTimer (OnTimer);
			}
		}

		private void OnTimer()
		{
			// LeftTime is not decremented here; the bar moves only as the captured queue object's
			// LeftTime changes.
			mUpgradeProgress.value = 1 - (mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime);
			mUpgradeProgressLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
			
			int secondTime = mUpgradeData.LeftTime;
			int goldTime = GameUtils.GetTimeAndResChangeRmb(secondTime, null);
			mAccelerateCost.text = ColorTools.HandlerTextAddColor(PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, goldTime, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, goldTime.ToString());

			// At zero the bar is hidden and the timer stops; the buttons keep their layout until
			// the next RefreshView.
			if (mUpgradeData.LeftTime <= 0)
			{
                mUpgradeProgress.gameObject.SetActive(false);
				TimerManager.RemoveTimer (OnTimer);
			}
		}
        #endregion
        #region 按钮事件相关---------------------------------------------
        private void CloseClick()
        {
            // Closes without a callback, unlike CityExlieWindow.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TechnologyQueueWindow);
        }

		protected override void OnDestroy () 
		{
            base.OnDestroy();
			// The timer and the event handler are removed so that neither runs against the
			// destroyed window.
			TimerManager.RemoveTimer (OnTimer);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.TechnologyView_Upgrade, RefreshDataEvent);
        }
        #endregion
    }
}
