/*
 * Runs a quick queue window with a toggle tab on the left for each of the Barrack and Invalides
 * buildings and a matching panel on the right. OnAwake finds the nodes, subscribes four global
 * events to RefreshLeftViewEvent, and then InitData builds the MilitaryQuickData entries that pair
 * each building with its panel. InitMilitaryContent creates one toggle item per entry. Turning a
 * toggle on sets mSelectedBuildingSID, and RefreshRightPanel shows the matching panel and hides
 * the others. The global events only refresh the state of the left items. OnDestroy removes the
 * same four subscriptions.
 */
namespace GameLib
{
    using System.Collections.Generic;
    using HonorFore.App;
    using HonorFore.GUI.AorUI.layout;
    using UnityEngine;
    using UnityEngine.UI;

    public class MilitaryQuickQueueWindow : AorWindowBase
    {
        private List<MilitaryQuickData> mShowMilitarys = new List<MilitaryQuickData>();
        private BuildingSID mSelectedBuildingSID = BuildingSID.Barrack;

        private int lastCount = 1;

        /// <summary>
        /// Gates the reinitialisation of the right panels. During setup the first toggle (Barrack)
        /// turns on while isFirst is true, so no panel OnAwake/RefreshView runs, and isFirst stays
        /// true because only the Invalides branch clears it. The first switch to Invalides is also
        /// skipped and then sets it false. From then on, every selection reruns OnAwake and
        /// RefreshView on the shown panel.
        /// </summary>
        private bool isFirst = true;
        private Transform mAllMilitaryContent;
        private GameObject mMilitaryItemPref;
        private GameObject mBarrackPanel;
        private GameObject mInvalidesPanel;

        private AorButton mCloseBtn;

        private Transform root;

        public override void OnAwake()
        {
            base.OnAwake();
            root = transform.Find("root");
            mCloseBtn = root.Find("closeBtn/close").GetComponent<AorButton>();
            mAllMilitaryContent = root.Find("MilitaryQuickQueueLeftPanel/Content");
            mMilitaryItemPref = root.Find("MilitaryQuickQueueLeftPanel/MilitaryItemPref").gameObject;
            mBarrackPanel = root.Find("MilitaryQuickQueueRightPanel/BarrackPanel").gameObject;
            mInvalidesPanel = root.Find("MilitaryQuickQueueRightPanel/InvalidesPanel").gameObject;
            mCloseBtn.onClick.AddListener(OnCloseBtn);

            // Subscribed before InitData, but InitData runs in this same call, so ThisItemScript
            // is set before any later event can reach RefreshLeftViewEvent.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Invalides_Update, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshLeftViewEvent);
            InitData();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Clears the static AorButton.IsDisableAllBtn flag when the window starts.
            AorButton.IsDisableAllBtn = false;
        }

        private void OnCloseBtn()
        { 
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MilitaryQuickQueueWindow);
        }

        /// <summary>
        /// 初始数据
        /// </summary>
        private void InitData()
        {
            mShowMilitarys.Clear();
            mShowMilitarys.Add(new MilitaryQuickData(BuildingSID.Barrack, mBarrackPanel));
            mShowMilitarys.Add(new MilitaryQuickData(BuildingSID.Invalides, mInvalidesPanel));

            // When the red-point check passes, Invalides becomes the selection.
            // InitMilitaryContent then turns the first toggle on, and if that raises
            // onValueChanged the selection becomes the first entry's SID.
            if (RedPointModel.Instance.CheckQuickQueueMilitary())
            {
                mSelectedBuildingSID = BuildingSID.Invalides;
            }


            ///初始动态数据
            InitMilitaryContent();
        }

        /// <summary>
        /// 初始化军事区
        /// </summary>
        private void InitMilitaryContent()
        {
            // Each listener captures this local. It is true while the loop sets the initial toggle
            // states, so no tab sound plays for them, and false afterwards, so later clicks play
            // the sound.
            bool mIsInitTab = true;
            UIUtils.ClearChildren(mAllMilitaryContent);
            for (int i = 0; i < mShowMilitarys.Count; i++)
            {
                MilitaryQuickData showMilitaryData = mShowMilitarys[i];
                // The content node is cleared first, and each item is then cloned from
                // mMilitaryItemPref, so repeated calls do not stack items.
                MilitaryQuickQueueItem itemScript = UIUtils.AddChild(mMilitaryItemPref, mAllMilitaryContent).GetComponent<MilitaryQuickQueueItem>();
                itemScript.InitData(showMilitaryData.ThisBuildingSID);

                // The item is stored back on the entry so RefreshLeftViewEvent can reach every
                // left item.
                showMilitaryData.ThisItemScript = itemScript;

                Toggle itemToggle = itemScript.GetComponent<Toggle>();

                itemToggle.onValueChanged.AddListener((bool _IsSelected) =>
                {
                    if (_IsSelected)
                    {
                        if (!mIsInitTab)
                        {
                            //点击建筑页签音效
                            GameAudioManager.Inst.PlayAudioByID(103);
                        }
                        mSelectedBuildingSID = itemScript.ThisBuildingSID;
                        RefreshView();
                    }

                    // Runs for both on and off, so the item being deselected also updates its own
                    // look.
                    itemScript.OnValueChanged(_IsSelected);
                });

                // Only the first entry starts on; assigning isOn raises the listener above when
                // the value actually changes.
                itemToggle.isOn = i == 0;
            }

            mIsInitTab = false;
        }

        //通用事件监听
        private void RefreshLeftViewEvent(params object[] Args)
        {
            for (int i = 0; i < mShowMilitarys.Count; i++)
            {
                mShowMilitarys[i].ThisItemScript.RefreshState();
            }
        }

        private void RefreshView()
        {
            RefreshRightPanel();
        }

        private void RefreshRightPanel()
        {
            for (int i = 0; i < mShowMilitarys.Count; i++)
            {
                // Only the entry whose SID equals mSelectedBuildingSID has its panel shown; all
                // others are hidden.
                if (mShowMilitarys[i].ThisBuildingSID == mSelectedBuildingSID)
                {
                    mShowMilitarys[i].ThisPanel.SetActive(true);
                    if (mSelectedBuildingSID == BuildingSID.Invalides)
                    {
                        if (!isFirst)
                        {
                            InvalidesQuickPanel_Mono invalidesQuickPanel = mShowMilitarys[i].ThisPanel.GetComponent<InvalidesQuickPanel_Mono>();
                            invalidesQuickPanel.OnAwake();
                            invalidesQuickPanel.RefreshView();
                        }
                        isFirst = false;
                    }
                    else if (mSelectedBuildingSID == BuildingSID.Barrack)
                    {
                        if (!isFirst)
                        {
                            BarracksQuickPanel_Mono invalidesQuickPanel = mShowMilitarys[i].ThisPanel.GetComponent<BarracksQuickPanel_Mono>();
                            invalidesQuickPanel.OnAwake();
                            invalidesQuickPanel.RefreshView();
                        }
                    }
                }
                else
                {
                    mShowMilitarys[i].ThisPanel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the last entry with the given SID, or null when none matches.
        /// </summary>
        private MilitaryQuickData GetMatchModel(BuildingSID _BuildingSID)
        {
            MilitaryQuickData mMatchModel = null;

            for (int i = 0; i < mShowMilitarys.Count; i++)
            {
                if (mShowMilitarys[i].ThisBuildingSID == _BuildingSID)
                {
                    mMatchModel = mShowMilitarys[i];
                }
            }

            return mMatchModel;
        }

        /// <summary>
        /// Mirrors the four AddEvent calls in OnAwake, so the destroyed window no longer receives
        /// these events.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshLeftViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshLeftViewEvent);
        }
    }

    /// <summary>
    /// 相关建筑间的数据匹配
    /// </summary>
    public class MilitaryQuickData
    {
        //军事建筑SID
        public BuildingSID ThisBuildingSID;

        //军事建筑的右侧面板
        public GameObject ThisPanel;

        //军事建筑的左侧面板
        public MilitaryQuickQueueItem ThisItemScript;

        /// <summary>
        /// ThisItemScript stays null until InitMilitaryContent assigns the created left item.
        /// </summary>
        public MilitaryQuickData(BuildingSID _BuildingSID, GameObject _Panel)
        {
            this.ThisBuildingSID = _BuildingSID;
            this.ThisPanel = _Panel;
        }
    }
}
