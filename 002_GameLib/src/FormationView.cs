/*
 * Drives the formation-editing screen. It reads a formation index and an optional close callback
 * from its arguments, wires buttons and global events, and keeps the auto-supply, show-hero and
 * group controls in step with the selected formation. The selected index and data are stored on
 * the shared FormationWindow, so InitCommon must run before Show, and InitArgs must supply at
 * least one argument. Show runs its setup once, builds the switch-formation animation callback and
 * hands it to the shared ShowFormationPanelView and FormationPanel. Most paths end in RefreshView,
 * which rereads the formation from FormationManager and dispatches refresh events to the other
 * views.
 */
using HonorFore.App;
using HonorCore.Enent;
using HonorCore.Misc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorCore;
using DG.Tweening;

namespace GameLib
{
    public class FormationView : MonoSwitch
    {
        /// <summary>
        /// Raw arguments from InitArgs. Show reads element 0 as the formation index and, when it is
        /// present, element 1 as the close callback.
        /// </summary>
        private object[] mArgsData;
        /// <summary>
        /// Invoked by ClosePage before the formation window closes. It stays null when Show
        /// received only one argument.
        /// </summary>
        private CallBack m_callBack;
        private Transform m_Transform;
        private AorButton armPropertyBtn;
        private GameObject m_objRedPoint;
        private Text m_txtRedPoint; //创建标记数字
        private AorButton mGroupBtn;
        private AorText mGroupName;
        private AorButton mAutoSupplyBtn;
        private GameObject mAutoSupplyCheckMark;
        private AorButton mShowHeroBtn;
        private GameObject mShowHeroCheckMark;
        private FormationSelectHero mSelectHeroView;
        private ShowFormationPanelView mShowFormationPanel;
        private FormationPanel FormationListPanel;
        private AorButton _BtnOneKeyAllocate;
        private Transform m_RightRoot;
        private Transform m_RightRoot_2;
        private Transform m_BottomRoot;
        private Transform m_RightBottomRoot;        
        private FormationState m_ShowFormationState;
        public FormationState ShowFormationState
        {
            get
            {
                return m_ShowFormationState;
            }
        }
        /// <summary>
        /// Set only after the first server one-key allocation finishes. Until then OnEnable skips
        /// its refresh.
        /// </summary>
        private bool isStart;
        private List<FormationItem> m_itemList = new List<FormationItem>();
        private FormationWindow mFormationWindow;

        /// <summary>
        /// The index and data are stored on the shared FormationWindow rather than here, so every
        /// view hosted by that window reads the same selection. mFormationWindow must be set
        /// through InitCommon before these properties are touched.
        /// </summary>
        private int m_currentFormationIndex
        {
            get
            {
                return mFormationWindow.mShowFormationIndex;
            }
            set
            {
                mFormationWindow.mShowFormationIndex = value;
            }
        }
        private FormationData mFormationData
        {
            get
            {
                return mFormationWindow.mShowFormationData;
            }
            set
            {
                mFormationWindow.mShowFormationData = value;
            }
        }
        /// <summary>
        /// Guards Show so that its setup runs once per instance.
        /// </summary>
        private bool isInit;
        
        /// <summary>
        /// When true, the first load replays the switch animation into the starting formation
        /// instead of showing it statically.
        /// </summary>
        public bool ShowPlayAnimation = false;
        //------------声明周期函数------------------//

        public void InitArgs(object[] _args)
        {
            mArgsData = _args;
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = this.transform;

            armPropertyBtn = m_Transform.Find("armPropertyBtn").GetComponent<AorButton>();
            armPropertyBtn.onClick.AddListener(ArmPropertyOnClick);

            m_BottomRoot = m_Transform.Find("Bottom");
            m_RightRoot = m_Transform.Find("RightRoot");
            m_RightRoot_2 = m_Transform.Find("RightBtnRoot");
            m_RightBottomRoot = m_Transform.Find("RightBottomRoot");
            _BtnOneKeyAllocate = m_RightBottomRoot.Find("BtnOneKeyAllocate").GetComponent<AorButton>();

            mGroupBtn = m_RightRoot_2.Find("GroupBtn").GetComponent<AorButton>();
            mGroupName = m_RightRoot_2.Find("GroupBtn/Text").GetComponent<AorText>();
            mShowHeroBtn = m_RightRoot.Find("ShowHero/btn").GetComponent<AorButton>();
            mShowHeroCheckMark = m_RightRoot.Find("ShowHero/Background/Checkmark").gameObject;
            mAutoSupplyBtn = m_RightRoot.Find("AutoSupply/btn").GetComponent<AorButton>();
            mAutoSupplyCheckMark = m_RightRoot.transform.Find("AutoSupply/Background/Checkmark").gameObject;

        }
        /// <summary>
        /// Takes the string form of the first argument and parses it with StringUtils.Str2Int, so
        /// either an int or a numeric string works. After the first call, repeated calls return
        /// early.
        /// </summary>
        public void Show()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
           
            m_currentFormationIndex = StringUtils.Str2Int(mArgsData[0].ToString());
            if (mArgsData.Length >= 2)
            {
                m_callBack = mArgsData[1] as CallBack;
            }
            InitOther();
        }
        /// <summary>
        /// Unsubscribes every handler that InitEvent adds and clears the flag, so a later InitEvent
        /// would subscribe again.
        /// </summary>
        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationViewOnRefresh, OnReceiveFormationViewOnRefresh);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationView_Close, OnReceiveFormationViewClose);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
            isInitEvent = false;
        }
        private bool isInitEvent;
        /// <summary>
        /// The isInitEvent flag keeps handlers from being added twice if setup reruns.
        /// </summary>
        private void InitEvent()
        {
            if (isInitEvent) {
                return;
            }
            isInitEvent = true;
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationViewOnRefresh, OnReceiveFormationViewOnRefresh);
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationView_Close, OnReceiveFormationViewClose);
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);
        }
        /// <summary>
        /// Sets up events and buttons, then builds the switch callback and initialises the shared
        /// 3D panel. Everything that needs the loaded panel runs in the OnInitView completion
        /// callback.
        /// </summary>
        private void InitOther()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.HideMSGQueueView);
            InitEvent();
            InitBtnOnClick();
            mAutoSupplyCheckMark.SetActive(FormationManager.Instance.FormationDic[m_currentFormationIndex].IsAutoSupply);
            // Switches the displayed formation with an animation. Choosing the formation already
            // shown does nothing.
            CallBack<int> _switchFormation = (i) => {
                if (m_currentFormationIndex == i) { return; }
                GameAudioManager.Inst.PlayAudioByID(110);
                // The animation list is a static member of ShowFormationPanelView. The per-switch
                // hooks attached to it below are overwritten on each switch, and the XR and RU
                // hooks are cleared when playback ends.
                var anis = ShowFormationPanelView.slgSwitchFormation;
                var _heroCalls = new List<AnimationUpdateCall>();
                // Hero positions for the target formation are refreshed in four groups of four,
                // starting at 0, 4, 8 and 12. Each group gets a lower trigger value than the one
                // before it.
                _heroCalls.Add(new AnimationUpdateCall(() => {mShowFormationPanel.RefreshShowHeroPositionInfo(i, 0, 4);}, 1));
                _heroCalls.Add(new AnimationUpdateCall(() => {mShowFormationPanel.RefreshShowHeroPositionInfo(i, 4, 4);}, 0.8f));
                _heroCalls.Add(new AnimationUpdateCall(() => {mShowFormationPanel.RefreshShowHeroPositionInfo(i, 8, 4);}, 0.6f));
                _heroCalls.Add(new AnimationUpdateCall(() => {mShowFormationPanel.RefreshShowHeroPositionInfo(i, 12, 4);}, 0.4f));
               
                //隐藏
                _heroCalls.Add(new AnimationUpdateCall(() =>
                {
                    // These hide calls step down in fours from 16 to 0 while the trigger value
                    // rises from 0 to 0.6.
                    mShowFormationPanel.SetModelAndModelUIState(false, 16, 12);
                } , 0));

                _heroCalls.Add(new AnimationUpdateCall(() =>
                {
                    mShowFormationPanel.SetModelAndModelUIState(false, 12, 8);
                }, 0.2f));

                _heroCalls.Add(new AnimationUpdateCall(() =>
                {
                    mShowFormationPanel.SetModelAndModelUIState(false, 8, 4);
                }, 0.4f));

                _heroCalls.Add(new AnimationUpdateCall(() =>
                {
                    mShowFormationPanel.SetModelAndModelUIState(false, 4, 0);
                }, 0.6f));
                
                // Orders the calls from highest TriggerValue to lowest: the comparer returns 1
                // when a is lower, which places b first. For example, the eight calls end up
                // ordered 1, 0.8, 0.6, 0.6, 0.4, 0.4, 0.2, 0.
                _heroCalls.Sort((AnimationUpdateCall a, AnimationUpdateCall b) => {
                    int diff = -1;
                    if (a.TriggerValue < b.TriggerValue) { diff = 1; }else { }
                    return diff;
                });

                var _rdUpdate = new List<AnimationUpdateCall>();
                // At trigger value 0.5 of the RD take, the dragon glow effect is requested through
                // a global event.
                _rdUpdate.Add(new AnimationUpdateCall(() => {Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow", true);}, 0.5f));

                var info = anis.Find((AnimationInfo v) =>
                {
                    return v.Type == ShowFormationAnimationType.TakeRD;
                });
                // Each take is looked up by type. A take that is not in the list simply gets no
                // hook.
                if(info!=null)info.UpdateList = _rdUpdate;

                var _brief = anis.Find((AnimationInfo v) =>
                {
                    return v.Type == ShowFormationAnimationType.TakeRU;
                });
                if (_brief != null) {
                    // When the RU take starts, the dragon view is told to show formation i. If the
                    // dragon has an animator, it plays the UItangdi state.
                    _brief.StartCall = () => {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewDragonOnRefresh, i, true);
                        if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                        {
                            mShowFormationPanel.DragonItem.ModelAnimator.Play("UItangdi", 0);
                        }
                    };
                }

                var _xrInfo = anis.Find((AnimationInfo v) =>
                {
                    return v.Type == ShowFormationAnimationType.TakeXR;
                });
                if (_xrInfo != null)
                {
                    _xrInfo.UpdateList = _heroCalls;
                }

                // On completion, the XR and RU hooks are cleared so the next switch starts from a
                // clean shared list. The dragon plays UIqishen and returns to stand once a
                // coroutine sees that state finish. The view then refreshes with the hero list but
                // without re-dispatching the show-view refresh.
                mShowFormationPanel.PlaySwitchAnimation(anis, ()=> {
                    _xrInfo.UpdateList = null;
                    _brief.StartCall = null;

                    mShowFormationPanel.initItem = true;
                    if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                    {
                        mShowFormationPanel.DragonItem.ModelAnimator.Play("UIqishen", 0);
                        mShowFormationPanel.StartCoroutine(GameUtils.YieldAniFinish(mShowFormationPanel.DragonItem.ModelAnimator, "UIqishen", 0, () =>
                        {
                            mShowFormationPanel.DragonItem.ModelAnimator.Play("stand", 0);
                        }));
                    }

                    RefreshView(i, true, false);                    
                }, null);
            };
            // Runs once the shared panel has loaded the starting formation.
            mShowFormationPanel.OnInitView(m_currentFormationIndex, ShowFormationType.SlgFormation, () => {
                if (ShowPlayAnimation)
                {
                    // The current index is reset to 0 first so that the same-index guard in the
                    // switch callback does not swallow the animation. For a start index of 3, the
                    // guard compares 0 against 3 and proceeds.
                    var index = m_currentFormationIndex;
                    m_currentFormationIndex = 0;
                    GameAudioManager.Inst.PlayAudioByID(110);
                    _switchFormation(index);
                    RefreshView(index, true, false);
                }
                
                if (mSelectHeroView == null)
                {
                    // The hero list prefab is loaded asynchronously and only once. Later inits
                    // reuse it.
                    ResourceTool.CreatObj("TSUprefabs/FormationView/HeroList", (GameObject go) =>
                    {
                        if (go == null)
                        {
                            return;
                        }
                        // Unity overloads == so that a destroyed view compares equal to null. In
                        // that case the freshly loaded object is destroyed rather than left
                        // without a parent view.
                        if (this == null)
                        {
                            GameObject.Destroy(go);
                            return;
                        }
                        mSelectHeroView = GameUtils.AddComponent<FormationSelectHero>(go);
                        mSelectHeroView.transform.SetParent(m_BottomRoot, false);
                        mSelectHeroView.transform.localScale = Vector3.one;
                        RectTransform m_Rect = go.GetComponent<RectTransform>();
                        m_Rect.offsetMin = Vector2.zero;
                        m_Rect.offsetMax = Vector2.zero;
                        mSelectHeroView.gameObject.SetActive(true);

                        // Once the hero list exists, the server allocation request runs. Only its
                        // completion marks the view as started and fills the hero list.
                        FormationManager.Instance.ServerOneKeyAllocateAllFormation(() =>
                        {
                            isStart = true;
                            RefreshView(m_currentFormationIndex, true, false);
                        }
                        );
                    }, ELoadType.Default);
                }
                else
                {
                    FormationManager.Instance.ServerOneKeyAllocateAllFormation(() =>
                    {
                        isStart = true;
                        RefreshView(m_currentFormationIndex, true, false);
                    }
                    );
                }

                // This view uses the common platform and hides the figure and enemy platforms.
                mShowFormationPanel.FigurePlaformTran.gameObject.SetActive(false);
                mShowFormationPanel.CommonPlatformTran.gameObject.SetActive(true);
                mShowFormationPanel.ShowEnemyFormationPlatform.gameObject.SetActive(false);

                // The list panel is initialised once. Later shows only rebind its buttons to this
                // view's switch callback.
                if (!FormationListPanel.IsInit)
                {
                    FormationListPanel.Init(_switchFormation, m_currentFormationIndex, mShowFormationPanel.FormationPanelSceneUIItem, mShowFormationPanel.SceneCamera);
                }
                else
                {
                    FormationListPanel.SetAllBtnCallBack(_switchFormation);
                }

                // The skybox texture loads asynchronously. The null check skips applying it if the
                // view was destroyed in the meantime.
                AorLoadObj(FormationWindow.showFormationViewSkyPath, (UnityEngine.Object texture) => 
                {
                    if(this == null)
                    {
                        return;
                    }
                    mShowFormationPanel.InitSkyBox(texture as Texture);
                });

                // Refreshes immediately without the hero list, which may still be loading.
                RefreshView(m_currentFormationIndex, false, true);
            },true);
        }

        //布阵界面共享一个模型界面
        public void InitCommon(ShowFormationPanelView _showView, FormationPanel _formationPanel, FormationWindow _formationWindow)
        {
            // Must be called before Show, because the index and data properties write through
            // mFormationWindow and InitOther drives both panels.
            mShowFormationPanel = _showView;
            FormationListPanel = _formationPanel;
            mFormationWindow = _formationWindow;
        }

        /// <summary>
        /// Existing show-hero listeners are removed before adding, so repeated calls leave one
        /// handler. The group button is visible only when the HeroPalace function is open, and the
        /// check mark mirrors the player-wide show-hero flag.
        /// </summary>
        private void InitBtnOnClick()
        {
            mShowHeroBtn.onClick.RemoveAllListeners();
            mShowHeroBtn.onClick.AddListener(OnShowHeroBtn);
            mGroupBtn.gameObject.SetActive(FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroPalace, false));
            UIUtils.JustAddOneButtonEvent(mGroupBtn, GroupSelectClick);
            UIUtils.JustAddOneButtonEvent(_BtnOneKeyAllocate, OneKeyAllocateOnClick);
            mShowHeroCheckMark.SetActive(PlayerModel.Inst.IsShowHero);
        }
        /// <summary>
        /// When the view is re-entered, it refreshes only after the initial allocation has
        /// finished, and it shows the shared models again.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (isStart)
            {
                RefreshView(m_currentFormationIndex);
            }
            if (mShowFormationPanel)
            {
                mShowFormationPanel.SetAllModel(true);
            }
        }
        /// <summary>
        /// Unsubscribes first so global events stop reaching this view while it is torn down. It
        /// then clears floating text and stops coroutines.
        /// </summary>
        protected override void OnDestroy()
        {
            RemoveEvent();
            base.OnDestroy();
            PopViewManager.Instance.ClearAloneShowFloatText();
            StopAllCoroutines();
        }
        //------------事件处理函数------------------//

        private void OnReceiveFormationViewClose(params object[] args)
        {
            this.ClosePage();
        }

        private void RoleFightingUpdateUI(params object[] args)
        {
            // Writes formation i to list slot i - 1, with i running from 1 while it is below the
            // number of formations in FormationDic.
            for (int i = 1; i < FormationManager.Instance.FormationDic.Values.Count; i++)
            {
                FormationListPanel.uiTextAnimationList[i-1].SetValue(FormationManager.Instance.GetTheFightingOfForamtion(i), true);
            }
        }

        private void OnReceiveFormationUpdate(params object[] args)
        {
            // A single-argument update refreshes only this view's controls. With two or more
            // arguments, the hero list and the show view are refreshed too.
            bool updateList = args.Length > 1 ? true : false;
            RefreshView(m_currentFormationIndex, updateList, updateList);
        }

        private void OnReceiveFormationViewOnRefresh(params object[] args)
        {
            RefreshView(m_currentFormationIndex, true, true);
        }


        private void OnFormationHeroStateUpdate(params object[] args)
        {
            // Expects the state, role and fighting value at positions 0 to 2. Only a non-null role
            // with a non-zero fighting value triggers the fighting refresh, which
            // RoleFightingUpdateUI then handles.
            int state = 0;
            RoleData roleData = null;
            int fighting = 0;
            state = StringUtils.Str2Int(args[0].ToString());
            roleData = args[1] as RoleData;
            fighting = StringUtils.Str2Int(args[2].ToString());
            if (roleData != null && fighting != 0)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
            }
        }
        //刷新每个阵的属性
        private void refreshFormationBtnList()
        {
            // Item i shows formation i + 1, matching the 1-based formation keys.
            for (int i = 0; i < m_itemList.Count; i++)
            {
                FormationData _formationData = FormationManager.Instance.FormationDic[i + 1];
                m_itemList[i].RefreshItem(_formationData);
            }
        }
        //------------内部函数--------------//
        public void RefreshView(int formationIndex,bool refreshHeroList = false,bool refreshShowFormationView = true)
        {
            // Makes formationIndex current on the shared window, then updates the state-driven
            // buttons, group name, auto-supply toggle and formation list. refreshShowFormationView
            // gates the 3D view refresh event. refreshHeroList gates the hero list rebuild, which
            // also requires the list to be loaded.
            m_currentFormationIndex = formationIndex;
            mFormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];           

            m_ShowFormationState = mFormationData.CurrentState;
            SetViewByFormationState();

            var temp = HeroPalaceModel.Instance.FindGroupDataByID(mFormationData.mGroupID);
            // With no matching group, the name is blanked so that a previous formation's group
            // name does not linger.
            if (temp != null)
            {
                mGroupName.text = temp.mName;
            }
            else
            {
                mGroupName.text = "";
            }
            
            if (refreshShowFormationView)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewOnRefresh, m_currentFormationIndex);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFormationWindow);
            FormationListPanel.OnRefresh();
            // Listeners are cleared before rebinding so each refresh leaves exactly one
            // auto-supply handler.
            mAutoSupplyBtn.onClick.RemoveAllListeners();            
            mAutoSupplyCheckMark.SetActive(FormationManager.Instance.FormationDic[m_currentFormationIndex].IsAutoSupply);
            mAutoSupplyBtn.onClick.AddListener(OnAutoSupplyBtn);

            if (mSelectHeroView != null && refreshHeroList)
            {             
                mSelectHeroView.InitRoleData(ShowFormationType.SlgFormation, m_currentFormationIndex, mShowFormationPanel);
            }
            refreshFormationBtnList();
        }

        private void SetViewByFormationState()
        {
            // The march, march-back, city-defense and help-defense states hide both the
            // auto-supply and the one-key allocate buttons. Every other state shows them.
            switch (m_ShowFormationState) {
                case FormationState.March:
                case FormationState.March_GoBack:
                    mAutoSupplyBtn.gameObject.SetActive(false);
                    _BtnOneKeyAllocate.gameObject.SetActive(false);
                    break;
                case FormationState.Mapcity_Defense:
                    mAutoSupplyBtn.gameObject.SetActive(false);
                    _BtnOneKeyAllocate.gameObject.SetActive(false);
                    break;
                case FormationState.HelpDefense:
                    mAutoSupplyBtn.gameObject.SetActive(false);
                    _BtnOneKeyAllocate.gameObject.SetActive(false);
                    break;
                default:
                    mAutoSupplyBtn.gameObject.SetActive(true);
                    _BtnOneKeyAllocate.gameObject.SetActive(true);
                    break;
            }
        }

        private void OnAutoSupplyBtn()
        {
            FormationData _formationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            // Turning auto-supply on needs at least one role in the formation; otherwise a
            // floating message appears and no request is sent. Turning it off is always sent.
            if (!_formationData.IsAutoSupply)
            {
                if (_formationData.GetRoleList().Count.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f, 0, false);
                    return;
                }
            }
            FormationManager.Instance.SendGarraySetAutoSUpplyArmy(m_currentFormationIndex, !_formationData.IsAutoSupply, () =>
            {
                RefreshView(m_currentFormationIndex, false, true);
            });
        }

        private void OnShowHeroBtn()
        {
            // Toggles the player-wide show-hero flag. The callback reads the updated flag back
            // from PlayerModel and rebuilds the hero list.
            FormationManager.Instance.SendSetShowHero(m_currentFormationIndex, !PlayerModel.Inst.IsShowHero, () =>
            {
                mShowHeroCheckMark.SetActive(PlayerModel.Inst.IsShowHero);
                mSelectHeroView.InitRoleData(ShowFormationType.SlgFormation, m_currentFormationIndex, mShowFormationPanel, true);
            });
        }

        private void ClosePage()
        {
            // The caller's callback runs before the formation window is closed.
            if (m_callBack != null)
            {
                m_callBack();
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
        }

        /// <summary>
        /// 点击属性按钮
        /// </summary>
        private void ArmPropertyOnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmPropertyWindow);
        }

        /// <summary>
        /// 点击阵容管理
        /// </summary>
        private void GroupSelectClick()
        {
            FormationData _item = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            // Opens group management with the formation's group id, the group-manage type and the
            // formation id.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceGroupWindow, ELoadType.Default, _item.mGroupID, (int)HeroPalaceModel.HERO_MANAGE_TYPE.GROUPAGER,_item.id);
        }

        /// <summary>
        /// 一键分配阵营
        /// </summary>
        private void OneKeyAllocateOnClick()
        {
            // After allocation, the view refreshes and the fighting refresh event fires. Through
            // RoleFightingUpdateUI, that event also updates the list panel's fighting values.
            FormationManager.Instance.OneKeyAllocate(m_currentFormationIndex, () => {
                RefreshView(m_currentFormationIndex,false,true);
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
            });
        }


    }
}
