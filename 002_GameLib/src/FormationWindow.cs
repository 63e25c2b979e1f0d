/*
 * Hosts the formation screens. The first start argument, a FormationShowViewType, decides whether
 * it shows the FormationView child or a SelectFormationWindow prefab loaded at run time; both
 * views are bound to the same shared panel and hero list. Init picks the mode and then wires
 * global events, the chosen view and the buttons. In selection mode the formation button switches
 * to the editing view, and the close button steps back to selection before it closes the window. A
 * floating info block tied to the 3D formation scene is refreshed through the
 * RefreshFormationWindow event, and the main music is swapped for the window's own track until
 * destroy.
 */
using UnityEngine;
using HonorFore.GUI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.App;
using UnityEngine.UI;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using HonorCore.Time;
using HonorFore.Asset;

namespace GameLib
{
    public class FormationWindow : AorWindowBase
    {
        public static string defaultSkyPath { get { return GameUtils.GetGlobalDef(GlobalDef.DefalutGoBattleSkyPath); } }
        /// <summary>
        /// Looks up the terrain at the player's city map cell and returns that terrain's battle sky
        /// path. The terrain id must be a key of TerrainConfigDic or the indexer throws.
        /// </summary>
        public static string slgGoBattleSkyPath {
            get
            {
                int terrian = MapModel.Instance.GetTerrainForUV((int)MapModel.Instance.myCityMapPos.x, (int)MapModel.Instance.myCityMapPos.y, true);
                TerrainConfig terrianConfig = MapModel.Instance.TerrainConfigDic[terrian];
                return terrianConfig.goToBattleSkyPath;
            }
        }
        public static string magicDragonHoleSkyPath { get { return GameUtils.GetGlobalDef(GlobalDef.MagicDragonHoleSkyPath); } }
        public static string athleticeSkyPath { get { return GameUtils.GetGlobalDef(GlobalDef.AthleticeSkyPath); } }
        /// <summary>
        /// Shared across instances. OnStart fills it from the city terrain only when it is empty,
        /// and OnDestroy sets it to null, so a value set before the window starts is used for one
        /// opening.
        /// </summary>
        public static string showFormationViewSkyPath = string.Empty;
        private Transform mTran;
        private AorButton m_btnClose;

        private FormationView mFormationView;//编队界面
        /// <summary>
        /// Exposes the speed text; Init clears it on open.
        /// </summary>
        public Text SpeedText { get { return _speed; } }
        private SelectFormationWindow mSelectFormationWindow;//选择编队界面
        private ShowFormationPanelView mShowFormationPanel;//编队公共板块
        private FormationPanel FormationListPanel;//编队界面武将列表
        /// <summary>
        /// Current mode. Unlike isSelectFormation, it changes as the user moves between selection
        /// and editing.
        /// </summary>
        private FormationShowViewType mShowType;
        public FormationData mShowFormationData;
        public int mShowFormationIndex;
        //Common Child
        private Transform mMaskTran;
        private Transform mCommonTran;
        private Transform mInfoTran;
        private Text _zizhong;
        private Text _speed;
        private Text _soldierCount;
        private AorText mStateTitle;
        private AorText mPosText;
        private AorButton mPosBtn;
        private AorText mPosNameText;
        private FloatingItemHandler mFloatItem;
        private AorButton formationBtn;
        /// <summary>
        /// Id of the main music playing at open, or 0 if none, kept so OnDestroy can resume it.
        /// </summary>
        private long mainBg;
        override public void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mCommonTran = mTran.Find("Common");
            mInfoTran = mCommonTran.Find("FormationInfo");
            _zizhong = mInfoTran.Find("LeftRoot/zizhongTitle").GetComponent<Text>();
            _speed = mInfoTran.Find("LeftRoot/speedTitle").GetComponent<Text>();
            _soldierCount = mInfoTran.Find("LeftRoot/leisureSoldierTitle").GetComponent<Text>();
            mFormationView = UIUtils.GetChild<FormationView>(mTran, "FormationView", true);
            mStateTitle = UIUtils.GetChild<AorText>(mInfoTran, "LeftRoot/StatetTitle", true);
            mPosBtn = UIUtils.GetChild<AorButton>(mStateTitle.transform, "back", true);
            mPosNameText = UIUtils.GetChild<AorText>(mStateTitle.transform, "back/name", true);
            mPosText = UIUtils.GetChild<AorText>(mStateTitle.transform, "back/Pos", true);
            m_btnClose = UIUtils.GetChild<AorButton>(mTran, "closeBtn", true);
            mShowFormationPanel = UIUtils.GetChild<ShowFormationPanelView>(mCommonTran, "ShowFormationPanel", true);
            FormationListPanel = UIUtils.GetChild<FormationPanel>(mCommonTran, "formationPanel", true);
            mMaskTran = mTran.Find("animationMask");
            formationBtn = UIUtils.GetChild<AorButton>(mCommonTran, "Btn_Formation", true);
            // The main music is stopped and track 100037 is started; OnDestroy does the reverse.
            mainBg = GameAudioManager.Inst.mainMusic;
            if (mainBg != 0)
            {
                GameAudioManager.Inst.StopAudioByID(mainBg);
            }
            GameAudioManager.Inst.PlayAudioByID(100037);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (string.IsNullOrEmpty(showFormationViewSkyPath))
            {
                showFormationViewSkyPath = slgGoBattleSkyPath;
            }
            // Formation fight data is requested before Init builds the views.
            GameNetBase.getNet<FormationNet>().RefreshFormationAllFight();
            Init();
        }

        private void InitSceneUIItem()
        {
            // Runs at most once per window. It is skipped when the floating item already exists,
            // and also while the shared panel has no 3D info root yet, so each refresh retries
            // until that root is present.
            if (mFloatItem != null || mShowFormationPanel.FormationViewInfoUIRoot == null) return;

            AorUIManager AorUI = AppMain.Instance.GetManager<AorUIManager>();
            RectTransform rect = mInfoTran.GetComponent<RectTransform>();
            // The info block is attached to the 3D root as seen through the panel's scene camera,
            // with uniform scaling.
            mFloatItem = AorUI.AddFloatingUiItemToUIBackLayerB(mShowFormationPanel.FormationViewInfoUIRoot.transform, rect, mShowFormationPanel.SceneCamera, new Vector2(0, 0.5f), Vector2.zero, ScaleType.UniformScale, 35.0f);
        }

        private void InitEvent()
        {

            // Registered only from Init's callback, after the mode is known; RemoveEvent in
            // OnDestroy removes both handlers.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetFormationWindowMask, SetFormationWindowMask);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshFormationWindow, OnRefreshWindow);
        }

        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetFormationWindowMask, SetFormationWindowMask);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshFormationWindow, OnRefreshWindow);
        }

        /// <summary>
        /// Makes sure the floating item exists, updates the state row for the current mode, then
        /// sets the zizhong load text and the idle soldier text. The load text is set only when a
        /// formation is shown; the soldier count is always set.
        /// </summary>
        private void OnRefreshWindow(params object[] args)
        {
            InitSceneUIItem();
            switch (mShowType)
            {
                case FormationShowViewType.FormationView:
                    SetViewByFormationState();
                    break;
                case FormationShowViewType.SelectFormationWindow:
                    mStateTitle.gameObject.SetActive(false);
                    OpenSelectFormationType _show = mSelectFormationWindow.OpenType;
                    // The formation button is hidden when the selection screen was opened for a
                    // visit-recall position.
                    if (_show == OpenSelectFormationType.ShowPosVisitRecall)
                    {
                        formationBtn.gameObject.SetActive(false);
                    }
                    break;
                case FormationShowViewType.ViewBeginWar:
                    break;
                default:
                    break;
            }
            if (mShowFormationData != null)
            {
                int _leadValue = mShowFormationData.GetBearLoad();
                _zizhong.text = Lang.get("VisitRecallView_3", _leadValue.ToString());
            }
            _soldierCount.text = Lang.get("VisitRecallView_5", DrillGroundModel.Inst.Data.IdleSoldierCount);
        }

        private void SetViewByFormationState()
        {
            // The state row is shown only for city defense and help defense, which have a target
            // to point at; march and all other states hide it.
            switch (mFormationView.ShowFormationState)
            {
                case FormationState.March:
                case FormationState.March_GoBack:
                    mStateTitle.gameObject.SetActive(false);
                    break;
                case FormationState.Mapcity_Defense:
                    mStateTitle.gameObject.SetActive(true);
                    SetFormationTargetInfo(mShowFormationData.ArmyData);
                    break;
                case FormationState.HelpDefense:
                    mStateTitle.gameObject.SetActive(true);
                    SetFormationTargetInfo(mShowFormationData.ArmyData);
                    break;
                default:
                    mStateTitle.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Fills the state row with the formation's state, its destination coordinates and the
        /// target's name. It also makes the row's button jump to the destination on the map and
        /// close the window. Null data leaves the row unchanged.
        /// </summary>
        private void SetFormationTargetInfo(MapArmyData _data)
        {
            if (_data == null)
            {
                return;
            }
            mStateTitle.text = GameUtils.GetFormationStateDesc(mFormationView.ShowFormationState);
            mPosText.text = Lang.get("SelectFormationView_Destination3", _data.originalEndPos.x, _data.originalEndPos.y);
            switch (_data.endPosype)
            {
                case MapInfoType.mapcity:
                    MapAreaTownConfig _mapAreaTown = MapAreaTownConfig.GetMapAreaTownConfigByVec(_data.originalEndPos);
                    // With no town config at that position, the name text and button keep their
                    // earlier values.
                    if (_mapAreaTown == null)
                    {
                        return;
                    }
                    MapTileTownData _townData = new MapTileTownData(_mapAreaTown);
                    mPosNameText.text = Lang.get("SelectFormationView_Destination4", _townData.Lv, _townData.Name);
                    UIUtils.JustAddOneButtonEvent(mPosBtn, delegate ()
                    {
                        FunctionGuide.Instance.GuideMapView_Pos((int)_data.originalEndPos.x, (int)_data.originalEndPos.y, justShow: MapJumpType.JustShowSelect);
                        CloseWindow();
                    });
                    break;
                case MapInfoType.role_show:
                    // Role name and level arrive asynchronously as a two-element array (name, then
                    // level as a string) and fill the name text when the reply comes. The button
                    // is wired right away.
                    GameNetBase.getNet<MapNet>().GetRoleInfoToPoint(MapUtils.UVToStr((int)_data.originalEndPos.x, (int)_data.originalEndPos.y), delegate (object msg)
                      {
                          ErlArray netArray = msg as ErlArray;
                          string roleName = netArray.Value[0].GetValueString();
                          int roleLv = StringUtils.ToInt(netArray.Value[1].GetValueString());
                          mPosNameText.text = Lang.get("SelectFormationView_Destination6", roleName, roleLv);
                      });
                    UIUtils.JustAddOneButtonEvent(mPosBtn, delegate ()
                    {
                        FunctionGuide.Instance.GuideMapView_Pos((int)_data.originalEndPos.x, (int)_data.originalEndPos.y, justShow: MapJumpType.JustShowSelect);
                        CloseWindow();
                    });
                    break;
                default:
                    break;
            }
        }

        private void SetFormationWindowMask(params object[] args)
        {
            // args[0] must be a bool; any other value makes the cast throw.
            bool _isShow = (bool)args[0];
            mMaskTran.gameObject.SetActive(_isShow);
        }
        override protected void OnDestroy()
        {
            base.OnDestroy();
            GameObject.Destroy(mInfoTran.gameObject);
            RemoveEvent();
            // Cleared so the next opening recomputes the sky from the city terrain.
            showFormationViewSkyPath = null;
            if (mainBg != 0)
            {
                // Main music is resumed only if one was playing at open.
                GameAudioManager.Inst.PlayAudioByID(mainBg);
            }
            GameAudioManager.Inst.StopAudioByID(100037);
        }

        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(m_btnClose, CloseWindow);
            UIUtils.JustAddOneButtonEvent(formationBtn, FormationBtnHandle);
        }

        private void FormationBtnHandle()
        {
            // Clicks are ignored until Init has finished, for example while the selection prefab
            // is still loading.
            if (!isInit)
            {
                return;
            }
            switch (mShowType)
            {
                case FormationShowViewType.SelectFormationWindow:
                    // Only an editable formation can be opened for editing; otherwise a floating
                    // notice is shown.
                    if (!mShowFormationData.CanEdite())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormation_Pop1"));
                        return;
                    }
                    mShowType = FormationShowViewType.FormationView;
                    // The first element is the mode, which SwitchShowView drops, so FormationView
                    // receives {mShowFormationIndex, null}.
                    SwitchShowView(new object[] { mShowType, mShowFormationIndex, null });
                    formationBtn.gameObject.SetActive(false);
                    break;
            }
        }

        private void CloseWindow()
        {
            // isSelectFormation is fixed at open. A window opened in selection mode steps back
            // from editing to selection first and closes only from selection; a window opened
            // straight into editing closes at once.
            if (isSelectFormation)
            {
                switch (mShowType)
                {
                    case FormationShowViewType.FormationView:
                        mShowType = FormationShowViewType.SelectFormationWindow;
                        // With null args, the selection view's InitArgs receives null.
                        SwitchShowView(null);
                        formationBtn.gameObject.SetActive(true);
                        break;
                    case FormationShowViewType.SelectFormationWindow:
                        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
            }
        }

        /// <summary>
        /// True when the window was opened in selection mode; set once in Init.
        /// </summary>
        bool isSelectFormation;
        /// <summary>
        /// 开启界面初始化，根据参数判断显示界面
        /// </summary>
        bool isInit = false;
        /// <summary>
        /// nowArgs[0] must be the FormationShowViewType; the rest goes to the chosen view. _call
        /// sets the formation button and soldier-count position for the mode, then registers
        /// events, shows the view and wires the buttons, in that order. FormationView mode runs
        /// _call at once. Selection mode first loads the SelectFormationWindow prefab under this
        /// window and runs _call in the load callback. Any other mode runs nothing, so events and
        /// buttons stay unwired and isInit stays false.
        /// </summary>
        private void Init()
        {
            object[] nowArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FormationWindow);
            mShowType = (FormationShowViewType)nowArgs[0];
            mInfoTran.gameObject.SetActive(true);
            _speed.text = string.Empty;
            isSelectFormation = mShowType == FormationShowViewType.SelectFormationWindow;
            CallBack _call = delegate ()
            {
                switch (mShowType)
                {
                    case FormationShowViewType.FormationView:
                        formationBtn.gameObject.SetActive(false);
                        mFormationView.ShowPlayAnimation = false;
                        _soldierCount.GetComponent<RectTransform>().anchoredPosition = new Vector2(-9, -29);
                        break;
                    case FormationShowViewType.SelectFormationWindow:
                        formationBtn.gameObject.SetActive(true);
                        _soldierCount.GetComponent<RectTransform>().anchoredPosition = new Vector2(-15, -59);
                        break;
                    default:
                        break;
                }
                InitEvent();
                SwitchShowView(nowArgs);
                InitBtnEvent();
            };
            switch (mShowType)
            {
                case FormationShowViewType.FormationView:
                    if (_call != null)
                    {
                        _call();
                    }
                    isInit = true;
                    break;
                case FormationShowViewType.SelectFormationWindow:
                    mFormationView.gameObject.SetActive(false);
                    // Loaded asynchronously; if the window was destroyed in the meantime, the new
                    // object is destroyed instead of used. Here isInit is set before _call, while
                    // FormationView mode sets it after.
                    ResourceTool.CreatObj("TSUprefabs/FormationView/SelectFormationWindow", delegate (GameObject go) {
                        if (go == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            GameObject.Destroy(go);
                            return;
                        }
                        // Sibling index 2 sets the loaded window's drawing order relative to this
                        // window's other children.
                        go.transform.SetSiblingIndex(2);
                        mSelectFormationWindow = go.GetComponent<SelectFormationWindow>();
                        isInit = true;
                        if (_call != null)
                        {
                            _call();
                        }
                    }, ELoadType.Default, true, mTran);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Drops args[0], the mode, and passes the rest to the active view. For example,
        /// {SelectFormationWindow, a, b} gives {a, b}, and null stays null. Both views get the
        /// shared panel, the hero list and this window. Leaving a formation is enabled only in
        /// editing mode, and the other view is hidden.
        /// </summary>
        private void SwitchShowView(object[] args)
        {
            object[] _args = null;
            if (args != null)
            {
                _args = new object[args.Length - 1];
                for (int i = 0; i < _args.Length; i++)
                {
                    _args[i] = args[i + 1];
                }
            }
            switch (mShowType)
            {
                case FormationShowViewType.FormationView:
                    mFormationView.InitArgs(_args);
                    mFormationView.InitCommon(mShowFormationPanel, FormationListPanel, this);
                    mShowFormationPanel.isEnableLeaveFormation = true;

                    mFormationView.gameObject.SetActive(true);
                    mFormationView.Show();
                    // Null until the selection prefab has loaded, which happens only when the
                    // window opens in selection mode.
                    if (mSelectFormationWindow != null)
                    {
                        mSelectFormationWindow.gameObject.SetActive(false);
                    }
                    break;
                case FormationShowViewType.SelectFormationWindow:
                    mSelectFormationWindow.InitArgs(_args);
                    mSelectFormationWindow.InitCommon(mShowFormationPanel, FormationListPanel, this);
                    mShowFormationPanel.isEnableLeaveFormation = false;
                    mSelectFormationWindow.gameObject.SetActive(true);
                    if (mFormationView != null)
                    {
                        mFormationView.gameObject.SetActive(false);
                    }
                    break;
                case FormationShowViewType.ViewBeginWar:
                    break;
            }
        }
    }
}
