/*
 * Runs the formation picker that opens over a formation view. OnStart reads an object array stored
 * by InitArgs: element 0 picks one of five open types (GoToBattle, VisitRecall, JiJie,
 * TransportSolder, ShowPosVisitRecall), and that type sets how the later elements are read, which
 * info blocks are visible and what the go button does. The selected index and formation data are
 * stored on the FormationWindow passed to InitCommon, so both classes share one selection. After
 * the shown view loads, Init wires the switch animation and calls RefreshView, which fills the
 * panel for the open type; all closing goes through CloseView, which shuts the whole
 * FormationWindow.
 */
using HonorCore.Misc;
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace GameLib
{

    /// <summary>
    /// InitArgs and InitCommon must both run before OnStart, because OnStart indexes mArgsData at
    /// once and the index and data properties read through mFormationWindow.
    /// </summary>
    public class SelectFormationWindow : MonoSwitch
    {
        //fixed property
        public PlayerMapFunc type = PlayerMapFunc.BuDuiChaKan;
        /// <summary>
        /// Reads and writes mFormationWindow.mShowFormationIndex, so the index is shared with the
        /// owning window, and any access before InitCommon throws NullReferenceException.
        /// </summary>
        private int m_currentFormationIndex
        {
            get { return mFormationWindow.mShowFormationIndex; }
            set { mFormationWindow.mShowFormationIndex = value; }
        }
        /// <summary>
        /// Also held on the owning window; RefreshView reloads it from
        /// FormationManager.FormationDic on every refresh, and the allocate and auto-supply
        /// handlers call CanEdite on it.
        /// </summary>
        private FormationData m_formationData
        {
            get { return mFormationWindow.mShowFormationData; }
            set { mFormationWindow.mShowFormationData = value; }
        }
        /// <summary>
        /// Limits the under-filled formation prompt in CheckFirstOrRoleCount to the first go
        /// attempt of this window instance.
        /// </summary>
        private bool isFirst = true;
        //UI
        private object[] mArgsData;
        private ShowFormationPanelView m_showFormation;
        /// <summary>
        /// Receives the chosen formation index when the user confirms; every open type reads it
        /// from the args and calls it just before CloseView.
        /// </summary>
        private CallBack<int> m_callBack;
        private AorButton m_goBtn;//前往区域
        /// <summary>
        /// Destination tile for GoToBattle and TransportSolder; its u and v set the shown position,
        /// the tile lookup and the march time.
        /// </summary>
        private TileMapData45R mMapTileData45R;
        private MapTileView mMapTileView;
        //v2.0
        private Transform m_infoRoot;
        private FormationPanel m_formationPanel;
        private Text destinationPos;
        private Text destinationName;
        private Text marchTime;
        private AorButton posBtn;
        private AorButton allocateBtn;//一键分配
        private GameObject autoSupplyRoot;
        private AorButton autoSupplyBtn;
        /// <summary>
        /// Checkmark under the AutoSupply toggle; each refresh shows it only when the current
        /// formation has IsAutoSupply set.
        /// </summary>
        private GameObject autoSupplyObj;
        private AorButton armPropertyBtn;
        private AorText mDescText1;
        private AorText mDescText2;
        /// <summary>
        /// Formation indices the two recall modes may show; ArmyDataRefresh removes entries as
        /// their armies start marching, and FormationPanel.Init receives the same list (null in the
        /// other modes).
        /// </summary>
        private List<int> m_ShowTeams;
        /// <summary>
        /// Label text builders for VisitRecall, called with the current index on every refresh; a
        /// missing builder leaves its label's text as it is.
        /// </summary>
        private Func<int, string> m_UpDescFunc;
        private Func<int, string> m_DownDescFunc;
        /// <summary>
        /// ShowPosVisitRecall fills Desc1 through this: it gets the current index and a callback
        /// that writes the string it produces into mDescText1.
        /// </summary>
        private Action<int, CallBack<string>> m_Desc1Action;
        /// <summary>
        /// arg1：切换刷新按钮,刷新完成后执行传入的刷新回调
        /// arg2：刷新成功回调
        /// </summary>
        private CallBack<int, Action<int>> m_OnRefreshCall;

        private Transform m_goToBattle;
        private Transform m_visitRecall;

        private Transform m_goToBattleBtn;

        private Text m_upText;
        private Text m_downText;
        
        private OpenSelectFormationType _type;//空闲部队分为操作编组，需要该数据区分

        private AorText text_otherStrength;

        /// <summary>
        /// In ShowPosVisitRecall, mShowPosVec is the position shown and jumped to, while
        /// mStartPosVec is the point used for march time and speed.
        /// </summary>
        private Vector2 mShowPosVec;
        private Vector2 mStartPosVec;

        /// <summary>
        /// Stays false until Init has set up the formation panel; RefreshView returns at once while
        /// it is false, so OnEnable and early callbacks change nothing.
        /// </summary>
        private bool isStart;

        private TeamInfo m_TeamInfo;

        private AorImage m_costIcon;
        private Text m_cost;
        /// <summary>
        /// Resource amount the go button needs, checked by CheckArmyOutEnough; zero skips the
        /// check. OnRefreshGoToBattle sets it for monster tiles and OnRefreshJiJie for the states
        /// that have a cost; a refresh with no cost leaves the previous value.
        /// </summary>
        private int costNum = 0;
        private GameObject m_costRoot;

        /// <summary>
        /// Transport panel, made active only by OnRefreshTransportSolder, which gives it the
        /// formation's bear load.
        /// </summary>
        private TransportSolderWindow mTransportSolder;

        /// <summary>
        /// Owning window: it stores the shared selection and the SpeedText label that every mode's
        /// refresh writes; CloseView closes it by window type rather than through this reference.
        /// </summary>
        private FormationWindow mFormationWindow;

        /// <summary>
        /// Open type parsed in OnStart; before OnStart runs it holds
        /// default(OpenSelectFormationType).
        /// </summary>
        public OpenSelectFormationType OpenType
        {
            get
            {
                return _type;
            }
        }


        private Transform m_Tran;
        /// <summary>
        /// Caches child references by hierarchy path, so the paths must match the prefab layout;
        /// handlers and refreshes use these fields without looking children up again.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_Tran = transform;

            // Row holding the allocate, auto-supply and arm property controls; OnStart shows it
            // only for GoToBattle, JiJie and TransportSolder.
            m_goToBattleBtn = m_Tran.Find("Window#/goToBattleBtn");

            m_infoRoot = UIUtils.GetChild(m_Tran, "Window#/InfoRoot", true);
            mDescText1 = UIUtils.GetChild<AorText>(m_infoRoot, "Desc1", true);
            mDescText2 = UIUtils.GetChild<AorText>(m_infoRoot, "Desc2", true);

            // Destination, march time, cost and strength block, shown for every open type except
            // VisitRecall.
            m_goToBattle = m_infoRoot.Find("goToBattle");
            m_costRoot = m_goToBattle.Find("costTitle").gameObject;
            m_cost = UIUtils.GetChild<Text>(m_goToBattle, "costTitle/desc", true);
            m_costIcon = UIUtils.GetChild<AorImage>(m_goToBattle, "costTitle/icon", true);
            destinationPos = UIUtils.GetChild<Text>(m_goToBattle, "destinationTitle/back/Pos", true);
            destinationName = UIUtils.GetChild<Text>(m_goToBattle, "destinationTitle/back/name", true);
            text_otherStrength = m_goToBattle.transform.Find("otherStrength/desc").GetComponent<AorText>();
            marchTime = UIUtils.GetChild<Text>(m_goToBattle, "marchTitle/back/time", true);
            posBtn = UIUtils.GetChild<AorButton>(m_goToBattle, "destinationTitle/back", true);
            // Up and Down text block, shown only for VisitRecall.
            m_visitRecall = m_infoRoot.Find("visitRecall");
            m_upText = UIUtils.GetChild<Text>(m_visitRecall, "Up", true);
            m_downText = UIUtils.GetChild<Text>(m_visitRecall, "Down", true);

            m_goBtn = UIUtils.GetChild<AorButton>(m_Tran, "Window#/Btn_Go", true);
            allocateBtn = UIUtils.GetChild<AorButton>(m_goToBattleBtn, "Btn_Allocate", true);
            autoSupplyBtn = UIUtils.GetChild<AorButton>(m_goToBattleBtn, "AutoSupply/btn", true);
            autoSupplyRoot =m_goToBattleBtn.Find("AutoSupply").gameObject;
            autoSupplyObj=UIUtils.GetChild(autoSupplyRoot.gameObject, "Background/Checkmark", true);
            armPropertyBtn = UIUtils.GetChild<AorButton>(m_goToBattleBtn, "armPropertyBtn", true);
            mTransportSolder = UIUtils.GetChild<TransportSolderWindow>(m_infoRoot, "TranportSolder", true);
        }

        /// <summary>
        /// Element 0 must be an OpenSelectFormationType; the meaning of the remaining elements
        /// depends on it and is read in OnStart.
        /// </summary>
        public void InitArgs(object[] _args)
        {
            mArgsData = _args;
        }

        /// <summary>
        /// Gives this picker the 3D view, the shared formation panel and the owning window; all
        /// three are used from OnStart on.
        /// </summary>
        public void InitCommon(ShowFormationPanelView _showView, FormationPanel _formationPanel,FormationWindow _formationWindow)
        {
            m_showFormation = _showView;
            m_formationPanel = _formationPanel;
            mFormationWindow = _formationWindow;
        }

        /// <summary>
        /// InitBtn binds GoBtnHandle to m_goBtn before the args are parsed; the VisitRecall,
        /// TransportSolder and ShowPosVisitRecall branches then bind their own confirm actions to
        /// the same button.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            InitBtn();
            InitEvent();
            _type = (OpenSelectFormationType)mArgsData[0];
            switch (_type)
            {
                // GoToBattle args: [type, callback, tile, tile view, optional PlayerMapFunc,
                // optional refresh hook]. The as casts give null for a wrong type instead of
                // throwing.
                case OpenSelectFormationType.GoToBattle:
                    m_callBack = mArgsData[1] as CallBack<int>;
                    mMapTileData45R = mArgsData[2] as TileMapData45R;
                    mMapTileView = mArgsData[3] as MapTileView;

                    // Optional elements are read only when the array is long enough, so a
                    // four-element array keeps the default type BuDuiChaKan and no refresh hook.
                    if (mArgsData.Length > 4)
                        type = (PlayerMapFunc)mArgsData[4];

                    if (mArgsData.Length > 5)
                        m_OnRefreshCall = mArgsData[5] as CallBack<int, Action<int>>;

                    // For GongJiInteriorChengChi the tile is cast through object to
                    // MapTileTownData, which throws InvalidCastException for a non-town tile;
                    // every other type starts on the index GetCanEditorFormationIndex returns.
                    if (type != PlayerMapFunc.GongJiInteriorChengChi)
                        m_currentFormationIndex = FormationManager.Instance.GetCanEditorFormationIndex();
                    else
                        m_currentFormationIndex = FormationManager.Instance.GetBattleOutTownFormationIndex((MapTileTownData)(object)mMapTileData45R);
                    break;
                // VisitRecall args: [type, team list, callback, optional up builder, optional down
                // builder, optional refresh hook, optional start index].
                case OpenSelectFormationType.VisitRecall:
                    m_ShowTeams = mArgsData[1] as List<int>;
                    m_callBack = mArgsData[2] as CallBack<int>;
                    if (mArgsData.Length > 3)
                        m_UpDescFunc = mArgsData[3] as Func<int, string>;
                    if (mArgsData.Length > 4)
                        m_DownDescFunc = mArgsData[4] as Func<int, string>;
                    if (mArgsData.Length > 5)
                        m_OnRefreshCall = mArgsData[5] as CallBack<int, Action<int>>;
                    if (mArgsData.Length > 6)
                        m_currentFormationIndex = (int)mArgsData[6];
                    // Without a start index the index is whatever the owning window last held; if
                    // it is not in the list the first team is used, e.g. teams [2,3] with index 0
                    // start on 2. An empty or null list throws here.
                    if(!m_ShowTeams.Contains(m_currentFormationIndex))
                        m_currentFormationIndex = m_ShowTeams[0];

                    // This confirm reports the index and closes at once, without the cost, guide
                    // or defense checks that GoBtnHandle chains.
                    UIUtils.JustAddOneButtonEvent(m_goBtn, () => {
                        if (m_callBack != null)
                            m_callBack(m_currentFormationIndex);
                        CloseView();
                    });
                    break;
                // JiJie args: [type, TeamInfo, callback]; the go button keeps GoBtnHandle from
                // InitBtn.
                case OpenSelectFormationType.JiJie:
                    m_TeamInfo = mArgsData[1] as TeamInfo;
                    m_callBack = mArgsData[2] as CallBack<int>;
                    m_currentFormationIndex = FormationManager.Instance.GetCanEditorFormationIndex();
                    break;
                // TransportSolder args put the PlayerMapFunc at index 5 and the refresh hook at
                // index 6, one slot later than in GoToBattle.
                case OpenSelectFormationType.TransportSolder:
                    m_callBack = mArgsData[1] as CallBack<int>;
                    mMapTileData45R = mArgsData[2] as TileMapData45R;
                    mMapTileView = mArgsData[3] as MapTileView;
                    if(mArgsData.Length>5)
                        type = (PlayerMapFunc)mArgsData[5];
                    if (mArgsData.Length > 6)
                        m_OnRefreshCall = mArgsData[6] as CallBack<int, Action<int>>;

                    m_currentFormationIndex = FormationManager.Instance.GetCanEditorFormationIndex();
                    // Checks in order: membership through HasSociaty, TransportLeftNum above zero,
                    // idle soldiers above zero; the first failing check shows its tip and leaves
                    // the window open.
                    UIUtils.JustAddOneButtonEvent(m_goBtn, ()=> {
                        if (!SociatySystemModel.Inst.HasSociaty())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"));
                            return;
                        }
                        if (WarHallModel.Inst.TransportLeftNum <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip15"));
                            return;
                        }

                        if (DrillGroundModel.Inst.Data.IdleSoldierCount <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip16"));
                            return;
                        }

                        if (m_callBack != null)
                            m_callBack(m_currentFormationIndex);
                        CloseView();
                    });
                    break;
                // ShowPosVisitRecall args: [type, team list, callback, shown position, start
                // position, optional Desc1 action]. Both Vector2 elements are unboxed without a
                // length check, so at least five elements are required.
                case OpenSelectFormationType.ShowPosVisitRecall:
                    m_ShowTeams = mArgsData[1] as List<int>;
                    m_callBack = mArgsData[2] as CallBack<int>;
                    mShowPosVec = (Vector2)(mArgsData[3]);
                    mStartPosVec = (Vector2)(mArgsData[4]);
                    if (mArgsData.Length > 5)
                        m_Desc1Action = mArgsData[5] as Action<int, CallBack<string>>;
                    // There is no start index argument here, so the index held by the owning
                    // window is checked and replaced with the first team when it is not listed.
                    if (!m_ShowTeams.Contains(m_currentFormationIndex))
                        m_currentFormationIndex = m_ShowTeams[0];
                    UIUtils.JustAddOneButtonEvent(m_goBtn, () => {
                        if (m_callBack != null)
                            m_callBack(m_currentFormationIndex);
                        CloseView();
                    });
                    break;
            }
            // Resulting layout: VisitRecall shows only the up/down text; ShowPosVisitRecall shows
            // the destination block without the button row; GoToBattle, JiJie and TransportSolder
            // show both.
            m_visitRecall.gameObject.SetActive(_type == OpenSelectFormationType.VisitRecall);
            m_goToBattle.gameObject.SetActive(_type == OpenSelectFormationType.GoToBattle || _type == OpenSelectFormationType.JiJie
                || _type == OpenSelectFormationType.ShowPosVisitRecall || _type == OpenSelectFormationType.TransportSolder);
            m_goToBattleBtn.gameObject.SetActive(_type == OpenSelectFormationType.GoToBattle || _type == OpenSelectFormationType.JiJie
                 || _type == OpenSelectFormationType.TransportSolder);
            
            // Init, and with it the first RefreshView, runs only in this completion callback, so
            // nothing refreshes until the shown view has loaded the formation at the current
            // index.
            m_showFormation.OnInitView(m_currentFormationIndex, ShowFormationType.SlgFormation, () => {

                m_showFormation.FigurePlaformTran.gameObject.SetActive(false);
                m_showFormation.CommonPlatformTran.gameObject.SetActive(true);
                m_showFormation.ShowEnemyFormationPlatform.gameObject.SetActive(false);

                Init();

                //刷新前先平滑切换
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CreateFormationRoleModel);
                // The texture callback can run after this window has been destroyed; Unity's
                // overloaded equality makes a destroyed component compare equal to null, and the
                // guard inside relies on that.
                AorLoadObj(FormationWindow.showFormationViewSkyPath, (UnityEngine.Object texture) => {
                    //如果 加载完成前已经销毁 先返回（防止因此出错）
                    if (this == null) return;

                    m_showFormation.InitSkyBox(texture as Texture);
                    
                });
            },true);
            // TransportSolder gets the transporter icon on the go button and every other type the
            // fight button; SetNativeSize resizes the button to the new sprite.
            AorImage btn = m_goBtn.gameObject.GetComponent<AorImage>();
            btn.LoadImage("Atlas/FormationView/RGBA/FormationAtlas_RGBA",_type==OpenSelectFormationType.TransportSolder?"icon_transporter":  "btn_fight_01");
            btn.SetNativeSize();
        }

        //v2.0
        private void InitBtn()
        {
            // Default bindings for all open types; OnStart runs this first, so its own bindings
            // for m_goBtn come later.
            UIUtils.JustAddOneButtonEvent(m_goBtn,GoBtnHandle);
            UIUtils.JustAddOneButtonEvent(autoSupplyBtn, AutoSupplyHandle);
            UIUtils.JustAddOneButtonEvent(armPropertyBtn, ArmPropertyHandle);
            UIUtils.JustAddOneButtonEvent(allocateBtn, OneKeyAllocateOnClick);
        }


        /// <summary>
        /// Switches auto supply for the current formation through the server request. Editing is
        /// refused when CanEdite is false, and switching it on also needs at least one role in the
        /// formation; switching it off does not. The view refreshes only in the request's callback.
        /// </summary>
        private void AutoSupplyHandle()
        {
            if (!m_formationData.CanEdite())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormation_Pop2"));
                return;
            }

            FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            if (!_data.IsAutoSupply)
            {
                if (_data.GetRoleList().Count.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"));
                    return;
                }
            }

            FormationManager.Instance.SendGarraySetAutoSUpplyArmy(m_currentFormationIndex, !_data.IsAutoSupply, () =>
            {
                RefreshView(m_currentFormationIndex);
            });
        }

        /// <summary>
        /// Opens the arm property window over this one without closing the picker.
        /// </summary>
        private void ArmPropertyHandle()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmPropertyWindow);
        }

        //一键分配
        private void OneKeyAllocateOnClick()
        {
            // Uses the same edit guard and tip as AutoSupplyHandle before sending the allocation.
            if (!m_formationData.CanEdite())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormation_Pop2"));
                return;
            }
            FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            // Fighting value taken before the request so the completion callback can compare it
            // with the value after allocation.
            int _lastFighting = _data.GetFighting();
            FormationManager.Instance.OneKeyAllocate(m_currentFormationIndex, () =>
            {
                RefreshView(m_currentFormationIndex);
                int _currentFighting = _data.GetFighting();
                int _addFighting = _currentFighting - _lastFighting;
                // Sent after RefreshView so listeners react once the view already shows the new
                // allocation.
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
            });
        }

        /// <summary>
        /// Chains the checks as nested callbacks: cost, then, unless the monster guide is running,
        /// the first-time and role-count check, then the town defense check, and last
        /// ExecuteGoOutToBattle. A check that does not call its callback ends the chain and the
        /// window stays open.
        /// </summary>
        private void GoBtnHandle()
        {
            CheckArmyOutEnough(()=> {
                if (TriggerGuideModel.Instance.IsMonsterGuide)
                {
                    CheckFightIn(ExecuteGoOutToBattle);
                }
                else
                {
                    CheckFirstOrRoleCount(() => {
                        CheckFightIn(ExecuteGoOutToBattle);
                    });
                }
              
            });
        }

        /// <summary>
        /// Calls _call only when the formation CanGoOutToBattle; otherwise nothing happens and this
        /// method shows no tip. On the first attempt with fewer roles than maxInFormationCount
        /// (e.g. 3 roles when that count is 5) a confirm dialog opens first.
        /// </summary>
        private void CheckFirstOrRoleCount(CallBack _call)
        {
            FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            if (_data.CanGoOutToBattle())
            {
                if (isFirst
                    && _data.GetRoleList().Count < FormationData.maxInFormationCount)
                {
                    // Cleared before the dialog opens, so later clicks skip the prompt however the
                    // dialog was answered.
                    isFirst = false;
                    PopViewManager.Instance.ShowConfirmView(Lang.get("FormationData_4"), "", "", (objs) => {
                        if (_call != null)
                        {
                        _call();
                    }
                    });
                }
                else
                {
                    if (_call != null)
                    {
                        _call();
                    }
                }
            }
        }

        /// <summary>
        /// Prompts only when the type is GongJiInteriorChengChi, the tile is a MapTileTownData, the
        /// formation is in Mapcity_Defense and its army's endPosInfo equals this town's config id;
        /// the message names the formation through its Num_ key and the town. In all other cases
        /// _call runs at once.
        /// </summary>
        private void CheckFightIn(CallBack _call)
        {
            FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            //驻守
            MapTileTownData _townData = mMapTileData45R as MapTileTownData;
            if (type == PlayerMapFunc.GongJiInteriorChengChi && _townData != null && _data.CurrentState == FormationState.Mapcity_Defense
                && _data.ArmyData.endPosInfo == _townData.Config.id)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip28", 
                    Lang.get("Num_" + m_currentFormationIndex.ToString()),_townData.Config.name),
                    Lang.get("Common_Title"), "", (args) =>
                    {
                        if(_call!=null)
                        {
                            _call();
                        }
                    });
                return;
            }

                if (_call != null)
            {
                _call();
            }
        }

        /// <summary>
        /// A zero costNum continues straight away. Otherwise, when the player holds less than
        /// costNum of Res_Pvp, the CommonModel shortage flow runs and continues the chain from its
        /// callback; with enough, the chain continues directly.
        /// </summary>
        private void CheckArmyOutEnough(CallBack _call)
        {
            if (costNum != 0)
            {
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pvp, costNum, false))
                {
                    CommonModel.Inst.ResNotEought(ResType.Res_Pvp, Lang.get("Map_Army_Tip3"), true, () => {
                        // Reads the balance again after the shortage flow so the cost label and
                        // the grey state reflect it before the chain continues.
                        long _curCoin = PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp);
                        m_cost.text = Lang.get("SelectFormationView_Destination5", costNum, PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp));
                        m_goBtn.SetGray(costNum > _curCoin);
                        if (_call != null)
                        {
                            _call();
                        }
                    });
                    return;
                }
                if (_call != null)
                {
                    _call();
                }
            }
            else
            {
                if (_call != null)
                {
                    _call();
                }
            }
        }

        /// <summary>
        /// Reports the index, plays sound 100035, then closes; during a guide the close is delayed
        /// by one frame with DelayFrameExcute, so the window is still open in the frame of the
        /// callback.
        /// </summary>
        private void ExecuteGoOutToBattle()
        {
            if (m_callBack != null)
            {
                m_callBack(m_currentFormationIndex);
            }

            GameAudioManager.Inst.PlayAudioByID(100035);

            if (TriggerGuideModel.Instance.IsInGuide)
            {
                GameUtils.DelayFrameExcute(1, () => {
                    CloseView();
                });
            }
            else
            {
                CloseView();
            }
        }

        /// <summary>
        /// Builds the switch callback, initialises the shared FormationPanel on first use or only
        /// replaces its button callbacks, sets isStart and runs the first refresh.
        /// </summary>
        private void Init()
        {
            //请注意，切换之前切换动作之前尽量先将ui与数据刷新
            CallBack<int> _switchCall = i =>
            {
                // Choosing the formation already shown does nothing, so no animation or sound
                // plays.
                if (m_currentFormationIndex == i)
                    return;
                GameAudioManager.Inst.PlayAudioByID(110);
                // A static list on ShowFormationPanelView; this switch writes hooks into its
                // entries, and the completion callback clears the TakeXR update list and the
                // TakeRU start call again.
                List<AnimationInfo> _animations = ShowFormationPanelView.slgSwitchFormation;

                ///逆向刷新九个位置----(在遮罩没出来前将英雄消失)
                List<AnimationUpdateCall> _refreshRoleList = new List<AnimationUpdateCall>();
                // Hero positions are refreshed for the new index i in four groups starting at 0,
                // 4, 8 and 12 with trigger values 1, 0.8, 0.6 and 0.4; the model ranges 16–12,
                // 12–8, 8–4 and 4–0 are hidden at 0, 0.2, 0.4 and 0.6.
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.RefreshShowHeroPositionInfo(i, 0, 4);
                },1));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.RefreshShowHeroPositionInfo(i, 4, 4);
                },0.8f));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.RefreshShowHeroPositionInfo(i, 8, 4);
                },0.6f));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.RefreshShowHeroPositionInfo(i, 12, 4); 
                },0.4f));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.SetModelAndModelUIState(false, 16, 12);
                },0));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.SetModelAndModelUIState(false, 12, 8);
                },0.2f));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.SetModelAndModelUIState(false, 8, 4);
                },0.4f));
                _refreshRoleList.Add(new AnimationUpdateCall(() =>
                {
                    m_showFormation.SetModelAndModelUIState(false, 4, 0);
                },0.6f));
                //排序
                _refreshRoleList.Sort((a, b) =>
                {
                    // Returns 1 when a's value is lower, so the list ends up in descending
                    // TriggerValue order, e.g. 1, 0.8, 0.6, 0.6, 0.4, 0.4, 0.2, 0; the equal 0.6
                    // and 0.4 pairs keep no set order between them.
                    int _resutl = -1;
                    if (a.TriggerValue < b.TriggerValue)
                        _resutl = 1;
                    return _resutl;
                });
                //屏幕光效
                List<AnimationUpdateCall> effectLightCall = new List<AnimationUpdateCall>();
                // The glow effect is attached to the TakeRD step only when the list contains that
                // step.
                effectLightCall.Add(new AnimationUpdateCall(() =>
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow",true);
                },0.5f));
                var _static = _animations.Find(v => v.Type == ShowFormationAnimationType.TakeRD);
                if (_static!=null)
                    _static.UpdateList = effectLightCall;
                //切换软肋
                var _info = _animations.Find(v => v.Type == ShowFormationAnimationType.TakeRU);
                // At the start of the TakeRU step the dragon is told the new index i and, if it
                // has an animator, plays UItangdi.
                if (_info != null)
                {
                    _info.StartCall = () => {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewDragonOnRefresh, i);
                        if (m_showFormation.DragonItem.ModelAnimator != null)
                        {
                            m_showFormation.DragonItem.ModelAnimator.Play("UItangdi");
                        }
                    };
                }

                //刷新人物动作
                var _refresh = _animations.Find(v => v.Type == ShowFormationAnimationType.TakeXR);
                if (_refresh != null)
                {
                    _refresh.UpdateList = _refreshRoleList;
                }

                // Data for i is applied only in this completion callback, so
                // m_currentFormationIndex keeps the old value while the animation runs.
                m_showFormation.PlaySwitchAnimation(_animations, () => {
                    //更新数据
                    _refresh.UpdateList = null;
                    _info.StartCall = null;
                    // Makes all formationHeroMaxCount models visible again after the staged hiding
                    // during the switch.
                    m_showFormation.SetModelAndModelUIState(true, FormationData.formationHeroMaxCount);
                    if (m_showFormation.DragonItem.ModelAnimator != null)
                    {
                        // UIqishen plays first, and the coroutine puts the dragon back to stand
                        // once that clip has finished.
                        m_showFormation.DragonItem.ModelAnimator.Play("UIqishen");
                         m_showFormation.StartCoroutine(GameUtils.YieldAniFinish(m_showFormation.DragonItem.ModelAnimator, "UIqishen",0,()=> {
                             m_showFormation.DragonItem.ModelAnimator.Play("stand");
                         }));
                    }
                    // When the opener supplied a refresh hook, it refreshes first and then calls
                    // RefreshView itself. It is passed the new index i.
                    if (m_OnRefreshCall != null)
                        m_OnRefreshCall(i, RefreshView);
                    else
                        RefreshView(i);
                });

            };
            /// <summary>
            /// 请使用SelectFormationWindow.RefreshView刷新当前界面数据
            /// </summary>
            //不管是SelectFormationWindow还是FormationWindow刷新整体都需要同步UI
            if (!m_formationPanel.IsInit)
            {
                // First use: the panel gets the switch callback, the start index, the scene UI
                // item, the scene camera and m_ShowTeams.
                m_formationPanel.Init(_switchCall,
                m_currentFormationIndex,
                m_showFormation.FormationPanelSceneUIItem,
                m_showFormation.SceneCamera, m_ShowTeams);
            }
            else
            {
                // The panel is already set up by the owning window, so only its buttons are
                // pointed at this window's switch logic.
                m_formationPanel.SetAllBtnCallBack(_switchCall);
            }
            //刷新界面
            isStart = true;
            RefreshView(m_currentFormationIndex);
        }
        //经过整理后全局只响应这个刷新方式
        private void RefreshView(int _index)
        {
            // Stores the index, reloads the FormationData for it, refreshes the 3D view and fills
            // the panel for the open type. RefreshView is also the Action<int> given to
            // m_OnRefreshCall.
            if (!isStart) return;
            m_currentFormationIndex = _index;
            m_formationData = FormationManager.Instance.FormationDic[_index];
            m_showFormation.RefreshView(m_currentFormationIndex);
            switch (_type)
            {
                case OpenSelectFormationType.GoToBattle:
                    OnRefreshGoToBattle();
                    break;
                case OpenSelectFormationType.VisitRecall:
                    OnRefreshVisitRecall();
                    break;
                case OpenSelectFormationType.JiJie:
                    OnRefreshJiJie();
                    break;
                case OpenSelectFormationType.TransportSolder:
                    OnRefreshTransportSolder();
                    break;
                case OpenSelectFormationType.ShowPosVisitRecall:
                    OnRefreshMapTownRecallView();
                    break;
            }
            //刷新龙刷新
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewOnRefresh, (int)m_formationData.id);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFormationWindow);
        }

        private void OnRefreshVisitRecall()
        {
            // Only labels whose builder was supplied are rewritten.
            if(m_UpDescFunc!=null)
                m_upText.text = m_UpDescFunc(m_currentFormationIndex);
            if (m_DownDescFunc != null)
                m_downText.text = m_DownDescFunc(m_currentFormationIndex);
        }

        /// <summary>
        /// Looks the tile up again in MapModel by u and v, shows a cost row for monster tiles,
        /// picks the place name by tile kind and gets the march time from one of three MapModel
        /// calls chosen by type. Speed is shown as the integer rate divided by 100, e.g. 1250.7
        /// becomes 1250 and then 12.
        /// </summary>
        private void OnRefreshGoToBattle()
        {
            //要用的数据
            MapTileData _tiledata = null;
            Vector2 vector2Destination = new Vector2(mMapTileData45R.u, mMapTileData45R.v);
            // _mapdata is used at once, so the u and v must exist in MapModel; _tiledata may still
            // be null and the name logic below handles that.
            TileMapData45R _mapdata=MapModel.Instance.FindTileMapData(mMapTileData45R.u, mMapTileData45R.v);
            _tiledata = MapModel.Instance.GetMapTileData(_mapdata.GetPosInt);
            text_otherStrength.transform.parent.gameObject.SetActive(false);

            //显示根据不同的类刷新界面
            string _placeName;
            int _costTime;
            string matchTimeDesc;
            double _speedRate;
            // For monster tiles, cost[0] is the resource sid and cost[1] the amount; when the
            // balance is lower the amount is shown in red and the go button greyed, and costNum
            // keeps the amount for CheckArmyOutEnough.
            if (TileMapData.IsMonstor(mMapTileData45R.spriteId))
            {
                MapTileMonsterData tiledata = _tiledata as MapTileMonsterData;
                ItemData consumeData = ItemData.GetNewItemData(tiledata.Config.cost[0], null, (int)tiledata.Config.cost[1]);
                m_costIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)consumeData.sid));
                if (PlayerModel.Inst.GetCoinCount((ResType)(int)consumeData.sid) < consumeData.count)
                {
                    m_cost.text = Lang.get("SelectFormationView_Destination5", "<color=#ff0000>" + consumeData.count + "</color>", PlayerModel.Inst.GetCoinCount((ResType)(int)consumeData.sid));
                    m_goBtn.SetGray(true);
                }
                else
                {
                    m_cost.text= Lang.get("SelectFormationView_Destination5", consumeData.count, PlayerModel.Inst.GetCoinCount((ResType)(int)consumeData.sid));
                    m_goBtn.SetGray(false);
                }
                costNum = consumeData.count;
            }
            else
            {
                m_costRoot.gameObject.SetActive(false);
            }
            if (_tiledata != null)
            {
                // Player cities get the city suffix on their name and pass Lv twice to the format;
                // other tiles use level and name, and monster tiles also show the strength
                // comparison against RecommendSoliderNum. Without tile data, configured resource
                // points use their config and anything else a generic name with an empty level.
                if (TileMapData.IsPlayerCity(_mapdata.spriteId))
                {
                    _placeName = Lang.get("SelectFormationView_Destination4", _tiledata.Lv, _tiledata.Name + Lang.get("SelectFormtionView_CityTrail"), _tiledata.Lv);
                }
                else
                {
                    _placeName = Lang.get("SelectFormationView_Destination4", _tiledata.Lv, _tiledata.Name);

                    if (_tiledata is MapTileMonsterData)
                    {
                        MapTileMonsterData monsterData = (MapTileMonsterData)_tiledata;
                        text_otherStrength.transform.parent.gameObject.SetActive(true);
                        text_otherStrength.text = PlayerModel.Inst.GetStrengthCompare(monsterData.Config.RecommendSoliderNum, m_formationData);
					}
                }
            }
            else if (TileMapData.IsConfigResPoint(mMapTileData45R.spriteId))
            {
              
                MapResourseConfig _config = TileMapData.GetResConfig(mMapTileData45R.spriteId);
                _placeName = Lang.get("SelectFormationView_Destination4", _config.Lv, _config.name);
            }
            else
            {
                _placeName = Lang.get("SelectFormationView_Destination4", "", Lang.get("SelectFormtionView_Destination2"));
            }

            // GongJiInteriorChengChi uses ArmyPosMoveToPiontCostTime, ChengChiRenWu passes true as
            // an extra argument, and every other type uses the plain call.
            if (type == PlayerMapFunc.GongJiInteriorChengChi)
            {
                _costTime = MapModel.Instance.ArmyPosMoveToPiontCostTime(m_currentFormationIndex, vector2Destination);
            }
            else if (type == PlayerMapFunc.ChengChiRenWu)
            {
                _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex, vector2Destination, true);
            }
            else
            {
                _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex, vector2Destination);
            }

            _speedRate = m_formationData.GetNowSpeed(MapUtils.GetMapInfoTypeByUV(vector2Destination));
            mFormationWindow.SpeedText.text = Lang.get("VisitRecallView_4", ((int)_speedRate) / 100);
            matchTimeDesc = TimeUtils.GetMatchTimeDesc(_costTime);
            destinationPos.text = Lang.get("SelectFormationView_Destination3", vector2Destination.x, vector2Destination.y);
            destinationName.text = _placeName;
            marchTime.text = matchTimeDesc;

            // The position button jumps the map to the destination and closes the picker; it is
            // bound again on every refresh.
            UIUtils.JustAddOneButtonEvent(posBtn, () =>
            {
                FunctionGuide.Instance.GuideMapView_Pos((int)vector2Destination.x, (int)vector2Destination.y,null, MapJumpType.JustShowSelect);
                CloseView();
            });

            autoSupplyObj.SetActive(m_formationData.IsAutoSupply);
        }

        /// <summary>
        /// Hides allocation and auto supply, shows mShowPosVec with a fixed place name, but takes
        /// march time and speed toward mStartPosVec. Desc1 is filled only when m_Desc1Action was
        /// supplied, and the cost and strength rows are hidden.
        /// </summary>
        private void OnRefreshMapTownRecallView()
        {
            allocateBtn.gameObject.SetActive(false);
            autoSupplyRoot.gameObject.SetActive(false);
            string _placeName = Lang.get("Map_Recall_Pos_Desc1");
            int _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex,mStartPosVec);
            string matchTimeDesc;
            double _speedRate = m_formationData.GetNowSpeed(MapUtils.GetMapInfoTypeByUV(mStartPosVec));
            mFormationWindow.SpeedText.text = Lang.get("VisitRecallView_4", ((int)_speedRate) / 100);
            matchTimeDesc = TimeUtils.GetMatchTimeDesc(_costTime);
            destinationPos.text = Lang.get("SelectFormationView_Destination3", mShowPosVec.x, mShowPosVec.y);
            destinationName.text = _placeName;
            marchTime.text = matchTimeDesc;

            if(m_Desc1Action!=null)
                m_Desc1Action(m_currentFormationIndex,text=> { mDescText1.text=text; });

            text_otherStrength.transform.parent.gameObject.SetActive(false);
            m_costRoot.SetActive(false);
            UIUtils.JustAddOneButtonEvent(posBtn, () =>
            {
                FunctionGuide.Instance.GuideMapView_Pos((int)mShowPosVec.x, (int)mShowPosVec.y, null, MapJumpType.JustShowSelect);
                CloseView();
            });
        }

        /// <summary>
        /// A DragonHoleTeamInfo hides the destination block and only syncs the checkmark. Otherwise
        /// ChuangJianZhong aims at the team target and JiJieZhong at the captain's position, the
        /// latter only for non-captains; any other state, or a captain, leaves the strings empty
        /// and speed 0, which blanks the labels.
        /// </summary>
        private void OnRefreshJiJie()
        {
            string _pos = "";
            string _placeName = "";
            string marchTimeText = "";
            string _cost = "";

            if (m_TeamInfo is DragonHoleTeamInfo)
            {
                m_goToBattle.gameObject.SetActive(false);
                autoSupplyObj.SetActive(m_formationData.IsAutoSupply);
                return;
            }

            int _costTime = 0;
            string matchTimeDesc = "";
            double _speedRate = 0;
            switch (m_TeamInfo.State)
            {
                case TeamState.ChuangJianZhong:
                    _pos = Lang.get("SelectFormationView_Destination3", m_TeamInfo.Target.u, m_TeamInfo.Target.v);
                    _placeName = m_TeamInfo.Target.Name + " " + Lang.get("MagicDragon_Tab_10", m_TeamInfo.Target.Lv);
                    _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex, new Vector2(m_TeamInfo.Target.u, m_TeamInfo.Target.v));

                    _speedRate = m_formationData.GetNowSpeed(MapUtils.GetMapInfoTypeByUV(new Vector2(m_TeamInfo.Target.u, m_TeamInfo.Target.v)));
                    mFormationWindow.SpeedText.text = Lang.get("VisitRecallView_4", ((int)_speedRate) / 100);
                    matchTimeDesc = TimeUtils.GetMatchTimeDesc(_costTime);
                    marchTimeText = matchTimeDesc;
                    // The cost is the team sample's CostNum in Res_Pvp, the same resource
                    // CheckArmyOutEnough checks.
                    _cost = Lang.get("SelectFormationView_Destination5", m_TeamInfo.Sample.CostNum, PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp));
                    costNum = m_TeamInfo.Sample.CostNum;
                    break;
                case TeamState.JiJieZhong:
                    if (!m_TeamInfo.IsCaptain)
                    {
                        _pos = Lang.get("SelectFormationView_Destination3", m_TeamInfo.GetCaptainUV.x, m_TeamInfo.GetCaptainUV.y);
                        _placeName = m_TeamInfo.GetMateInfoByUID(m_TeamInfo.CaptainUID).TeamateData.Name + " " + Lang.get("MagicDragon_Tab_10", m_TeamInfo.GetMateInfoByUID(m_TeamInfo.CaptainUID).TeamateData.Lv);
                        _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex, new Vector2(m_TeamInfo.GetCaptainUV.x, m_TeamInfo.GetCaptainUV.y));

                        _speedRate = m_formationData.GetNowSpeed(MapUtils.GetMapInfoTypeByUV(new Vector2(m_TeamInfo.GetCaptainUV.x, m_TeamInfo.GetCaptainUV.y)));
                        matchTimeDesc = TimeUtils.GetMatchTimeDesc(_costTime);
                        marchTimeText = matchTimeDesc;
                        _cost = Lang.get("SelectFormationView_Destination5", m_TeamInfo.Sample.CostNum, PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp));
                        costNum = m_TeamInfo.Sample.CostNum;
                    }
                    break;
            }

            // Written for every state that gets this far; when no case applied, the rate is 0 and
            // the label shows 0.
            mFormationWindow.SpeedText.text = Lang.get("VisitRecallView_4", ((int)_speedRate) / 100);
            destinationPos.text = _pos;
            destinationName.text = _placeName;
            m_costIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pvp));
            text_otherStrength.transform.parent.gameObject.SetActive(false);

            marchTime.text = marchTimeText;
            m_cost.text = _cost;
            autoSupplyObj.SetActive(m_formationData.IsAutoSupply);
        }

        /// <summary>
        /// Works like OnRefreshGoToBattle without the cost row or the type-based march time. It
        /// also shows the transport panel with the formation's bear load and sets
        /// WarHallModel.SelectNum to the maximum for that load, overwriting any earlier selection
        /// on every refresh.
        /// </summary>
        private void OnRefreshTransportSolder()
        {
            mTransportSolder.gameObject.SetActive(true);
            mTransportSolder.InitFreeWeight(m_formationData.GetBearLoad());

            //要用的数据
            MapTileData _tiledata = null;
            Vector2 vector2Destination = new Vector2(mMapTileData45R.u, mMapTileData45R.v);
            TileMapData45R _mapdata = MapModel.Instance.FindTileMapData(mMapTileData45R.u, mMapTileData45R.v);
            _tiledata = MapModel.Instance.GetMapTileData(_mapdata.GetPosInt);
            text_otherStrength.transform.parent.gameObject.SetActive(false);

            m_costRoot.gameObject.SetActive(false);
            WarHallModel.Inst.SelectNum = WarHallModel.Inst.CurTransportMaxNum(m_formationData.GetBearLoad());
            //显示根据不同的类刷新界面
            string _placeName;
            int _costTime;
            string matchTimeDesc;
            double _speedRate;
            if (_tiledata != null)
            {
                if (TileMapData.IsPlayerCity(_mapdata.spriteId))
                {
                    _placeName = Lang.get("SelectFormationView_Destination4", _tiledata.Lv, _tiledata.Name + Lang.get("SelectFormtionView_CityTrail"), _tiledata.Lv);
                }
                else
                {
                    _placeName = Lang.get("SelectFormationView_Destination4", _tiledata.Lv, _tiledata.Name);

                    if (_tiledata is MapTileMonsterData)
                    {
                        MapTileMonsterData monsterData = (MapTileMonsterData)_tiledata;
                        text_otherStrength.transform.parent.gameObject.SetActive(true);
                        text_otherStrength.text = PlayerModel.Inst.GetStrengthCompare(monsterData.Config.RecommendSoliderNum, m_formationData
                            );
                    }
                }
            }
            else if (TileMapData.IsConfigResPoint(mMapTileData45R.spriteId))
            {

                MapResourseConfig _config = TileMapData.GetResConfig(mMapTileData45R.spriteId);
                _placeName = Lang.get("SelectFormationView_Destination4", _config.Lv, _config.name);
            }
            else
            {
                _placeName = Lang.get("SelectFormationView_Destination4", "", Lang.get("SelectFormtionView_Destination2"));
            }
            
            _costTime = MapModel.Instance.ArmyMoveToPiontCostTime(m_currentFormationIndex, vector2Destination);
            _speedRate = m_formationData.GetNowSpeed(MapUtils.GetMapInfoTypeByUV(vector2Destination));

            mFormationWindow.SpeedText.text = Lang.get("VisitRecallView_4", ((int)_speedRate) / 100);
            matchTimeDesc = TimeUtils.GetMatchTimeDesc(_costTime);
            destinationPos.text = Lang.get("SelectFormationView_Destination3", vector2Destination.x, vector2Destination.y);
            destinationName.text = _placeName;
            marchTime.text = matchTimeDesc;

            UIUtils.JustAddOneButtonEvent(posBtn, () =>
            {
                FunctionGuide.Instance.GuideMapView_Pos((int)vector2Destination.x, (int)vector2Destination.y, null, MapJumpType.JustShowSelect);
                CloseView();
            });

            autoSupplyObj.SetActive(m_formationData.IsAutoSupply);
        }

        /// <summary>
        /// Refreshes the current formation each time the window is enabled again; before Init has
        /// run, isStart is false and nothing happens.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (isStart)
                RefreshView(m_currentFormationIndex);
        }

        /// <summary>
        /// Removes the subscriptions made in InitEvent and clears the floating text before the base
        /// class finishes teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            RemoveEvent();
            PopViewManager.Instance.ClearAloneShowFloatText();
            base.OnDestroy();
        }

        /// <summary>
        /// Called from OnStart; RemoveEvent must list the same event and handler pairs, one for
        /// one, so every subscription is removed on destroy.
        /// </summary>
        private void InitEvent()
        {
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, OnReceiveRoleLvUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.CloseSelectFormation, OnReceieveCloseView);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, ArmyDataRefresh);
        }
        private void RemoveEvent()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, OnReceiveRoleLvUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.CloseSelectFormation, OnReceieveCloseView);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, ArmyDataRefresh);
        }

        /// <summary>
        /// Only the two recall modes react. A Formation queue change whose army (args[2]) is in
        /// March or March_GoBack removes that armySid from m_ShowTeams, then shows the first
        /// remaining team, even when another team was shown, or closes when none remain: teams
        /// [1,2,3] with army 1 marching becomes [2,3] and shows 2.
        /// </summary>
        private void ArmyDataRefresh(params object[] args)
        {
            if (this._type != OpenSelectFormationType.VisitRecall && this._type != OpenSelectFormationType.ShowPosVisitRecall)
            {
                return;
            }
            // This local holds the queue type and hides the _type field for the rest of the
            // method.
            MSGQueueType _type = (MSGQueueType)args[0];
            if (_type == MSGQueueType.Formation)
            {
                MapArmyData _back = args[2] as MapArmyData;
                if (_back.State == FormationState.March || _back.State == FormationState.March_GoBack)
                {
                    m_ShowTeams.Remove(_back.armySid);
                    if (m_ShowTeams.Count > 0)
                    {
                        m_currentFormationIndex = m_ShowTeams[0];
                        RefreshView(m_currentFormationIndex);
                    }
                    else
                        CloseView();
                }
            }
        }

        /// <summary>
        /// Both DropSourceView_Close and CloseSelectFormation close the picker through this
        /// handler.
        /// </summary>
        private void OnReceieveCloseView(params object[] args)
        {
            CloseView();
        }

        /// <summary>
        /// Formation updates refresh only the FormationPanel, not this window's info block.
        /// </summary>
        private void OnReceiveFormationUpdate(params object[] objs)
        {
            m_formationPanel.OnRefresh();
        }

        private void OnReceiveRoleLvUpdate(params object[] objs)
        {

        }

        /// <summary>
        /// Closes the FormationWindow by type, which also takes this picker with it.
        /// </summary>
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
        }
    }

}
