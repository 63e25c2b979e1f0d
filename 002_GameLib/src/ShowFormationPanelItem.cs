/*
 * Drives one slot of the formation display: it places a 3D role or dragon model under the parent
 * view's anchor for its position, shows an info panel and a floating UI item over it, and lets the
 * player drag the model to swap slots or pull it out of the formation. Setup comes through
 * InitItemHero, InitMagicDragon or InitEnemyMagicDragon, which fill formationData, positionIndex
 * and parentView before InitUser or InitRoleModel load the model, either at once or on a deferred
 * trigger. Slots talk to each other over the global event bus: a drag on one item dispatches
 * drag-start, select and icon events that the other subscribed items hear, so they can light their
 * green or red markers. Pointer input arrives through an AorUIEventListener added lazily to the
 * button and runs down, drag, up; the up handler sends a swap or leave request over FormationNet,
 * and FormationManager and the parent view are updated only in the reply callback.
 */
using System;
using System.Collections.Generic;
using BattleSystem;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.Asset;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.events;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// One instance per slot; hero slots use indices below FormationData.formationHeroMaxCount and
    /// the dragon slot uses formationHeroMaxCount itself, which is why that value is checked in
    /// several places below.
    /// </summary>
    public class ShowFormationPanelItem : MonoSwitch
    {
        #region Variable

        /// <summary>
        /// Collider name a raycast must hit for a dragged hero model to follow the pointer; any
        /// other floor hit switches to icon mode.
        /// </summary>
        public const string mRoleFloor = "RoleFloor";

        /// <summary>
        /// Collider name a dragged dragon model must hit, used the same way as mRoleFloor.
        /// </summary>
        public const string mDragonFloor = "DragonFloor";

        /// <summary>
        /// The "btn" child; it carries the mask, the lazily added event listener and is renamed to
        /// the slot index.
        /// </summary>
        private RectTransform _rect;

        private Transform _infoRoot;

        /// <summary>
        /// Parent view's model root; child i is the anchor transform for slot i, used for the scene
        /// UI item, models, effects and distance checks.
        /// </summary>
        private Transform _parentRoot
        {
            get
            {
                return parentView.mModelRoot;
            }

        }

        /// <summary>
        /// Path of the model currently loaded or requested; empty means none. InitRoleModel
        /// compares against it to skip reloading the same model, and DestoryModel clears it so the
        /// next call reloads.
        /// </summary>
        private string modelPath = string.Empty;

        /// <summary>
        /// Formation id sent to the server and FormationManager: the formation's own id for Slg, 0
        /// for level formations, and -1 for any other type.
        /// </summary>
        private int _formationIndex
        {
            get
            {
                switch (mFormationType)
                {
                    case ShowFormationType.SlgFormation:
                        return (int)formationData.id;
                    case ShowFormationType.LevelFormation:
                        return 0;
                }
                return  -1;
            }
        }

        private ShowFormationPanelView parentView;

        private FormationData formationData;

        private int positionIndex;

        /// <summary>
        /// Position entry for this slot, taken from formationData.PositionDataArray; its State
        /// decides how the slot is drawn and whether input is enabled.
        /// </summary>
        private PositionData _PositionData;

        /// <summary>
        /// Snapshot of _PositionData taken on pointer down, so the up handler knows which slot the
        /// drag started from.
        /// </summary>
        private PositionData m_nowPositionData;

        /// <summary>
        /// Slot under the drop point, looked up by the target anchor's name when the pointer is
        /// released.
        /// </summary>
        private PositionData m_targetPositionData;

        /// <summary>
        /// Set on pointer down and cleared in ItemDragEnd; the drag handler does nothing unless it
        /// is set.
        /// </summary>
        private bool m_noticedLongPress;

        private ShowFormationPanelItemInfoRoot _ItemRoot;

        //上阵卡牌数据
        public RoleData mRoleData;

        //敌方展示卡牌数据
        private FightRoleData mFightData;

        private AorUIEventListener _listener;


        private ShowFormationType mFormationType;

        private Transform mSceneUIItem;

        private Transform mModelRoot;

        private Animator mModelAnimator;


        public Animator ModelAnimator
        {
            get
            {
                return mModelAnimator;
            }
        }


        /// <summary>
        /// Dragon config sid for the dragon slot; 0 means no dragon, which leaves click and drag
        /// unbound and destroys the model.
        /// </summary>
        long mDragonSid;
        /// <summary>
        /// Hero or Dragon; switched to Dragon only by the magic-dragon init methods and used to
        /// pick floor names, listeners and load mode.
        /// </summary>
        FormationSelectType mShowFormationType = FormationSelectType.Hero;

        /// <summary>
        /// Floating UI item that tracks the loaded model; created in the model-load callback and
        /// hidden, shown or destroyed along with this component.
        /// </summary>
        public FloatingItemHandler mFloatItem;

        /// <summary>
        /// Green and red slot markers under the scene UI item, toggled while any item is being
        /// dragged.
        /// </summary>
        public GameObject greenObj;
        public GameObject redObj;

        /// <summary>
        /// Shadow under the model; SetModelActive shows it only when a model exists and no drag is
        /// in progress.
        /// </summary>
        public GameObject mShadowObj;

        #endregion

        /// <summary>
        /// True while the dragged model is hidden and shown as an icon, which the up handler treats
        /// as a request to leave the formation.
        /// </summary>
        private bool inHeroRect;

        /// <summary>
        /// True when the pointer is off the matching floor, so the drag is drawn as a UI icon
        /// instead of the model.
        /// </summary>
        private bool showHeroIcon;

        /// <summary>
        /// Guards against subscribing the same handlers twice, since InitEvent is called from
        /// OnAwake and again from several init and refresh methods.
        /// </summary>
        private bool isInitEvent;

        private MaskImage mBtnMask;

        private Transform mTran;
        #region LifeCycle

        /// <summary>
        /// Caches child lookups by fixed names; the "ShowSceneItem" child is later moved under a
        /// model anchor, so it is found here while it is still a child of this item.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            _rect = mTran.Find("btn").GetComponent<RectTransform>();
            mBtnMask = _rect.GetComponent<MaskImage>();
            _infoRoot = mTran.Find("btn/info");
            mSceneUIItem = mTran.Find("ShowSceneItem");
            greenObj = mSceneUIItem.Find("green").gameObject;
            redObj = mSceneUIItem.Find("red").gameObject;
            mShadowObj = mSceneUIItem.Find("shadow").gameObject;
            InitEvent();
        }


        /// <summary>
        /// Subscribes to the shared drag, effect and deferred-model events; the three drag-end
        /// style events all just clear the markers.
        /// </summary>
        void InitEvent()
        {
            if (isInitEvent)
            {
                return;
            }
            isInitEvent = true;
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemDragStart,HeroItemDragStart);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemDragEnd,HeroItemDragEnd);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationDragonItemDragEnd,HeroItemDragEnd);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormatonHeroItemOutBox,HeroItemDragEnd);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormationItemShowEffect,ShowEffect);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CreateFormationRoleModel,ShowDelayModel);
        }

        /// <summary>
        /// Unsubscribes the same handlers and clears the guard, so a later InitEvent can subscribe
        /// again.
        /// </summary>
        void RemoveEvent()
        {
            isInitEvent = false;
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemDragStart,HeroItemDragStart);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemDragEnd,HeroItemDragEnd);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationDragonItemDragEnd,HeroItemDragEnd);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormatonHeroItemOutBox,HeroItemDragEnd);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormationItemShowEffect,ShowEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CreateFormationRoleModel,ShowDelayModel);
        }

        /// <summary>
        /// Deferred model load set by InitRoleModel when asked to delay; it runs once when
        /// CreateFormationRoleModel is dispatched and is then cleared.
        /// </summary>
        CallBack mDelayCall;
        void ShowDelayModel(params object[] args)
        {
            if(mDelayCall != null)
            {
                mDelayCall();
                mDelayCall = null;
            }
        }

        Transform mEffectObj;
        /// <summary>
        /// Plays an effect at one slot: args[0] is the effect path and args[1] the slot index, and
        /// every other item ignores the event. A newer effect for the same slot replaces the old
        /// one.
        /// </summary>
        void ShowEffect(params object[] args)
        {
            string effect = (string)args[0];
            int pos = (int)args[1];
            if(positionIndex != pos)
            {
                return;
            }
            Transform _modelPatent = _parentRoot.GetChild(positionIndex);
            if(mEffectObj != null)
            {
                GameObject.Destroy(mEffectObj.gameObject);
            }

            // Loaded asynchronously, so the item may be destroyed before the callback; Unity's
            // overloaded null check on a destroyed component makes this == null true, and the
            // loaded object is then destroyed instead of attached.
            ResourceTool.CreatObj(effect, (GameObject obj) =>
                {
                    if(obj == null)
                    {
                        return;
                    }
                    if(this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    mEffectObj = obj.transform;
                    // The effect removes itself after the 5 seconds set on ES_DelayDestroy, so no
                    // other code has to clean it up.
                    ES_DelayDestroy mDelayDestroy = obj.AddComponent<ES_DelayDestroy>();
                    mDelayDestroy.delayTime = 5f;
                    obj.transform.SetParent(_modelPatent);
                    obj.transform.localPosition = Vector3.zero;
                }, ELoadType.Async);
        }

        /// <summary>
        /// Unsubscribes first so the global bus stops calling into this item, then destroys the
        /// floating item and effect and hides the model, which sit under transforms outside this
        /// item.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
            if (mFloatItem != null)
            {
                GameObject.Destroy(mFloatItem.gameObject);
            }
            SetModelActive(false);
            if(mEffectObj != null)
            {
                GameObject.Destroy(mEffectObj.gameObject);
            }
        }

        /// <summary>
        /// Hides the floating item and model with the item, and OnEnable below shows them again, so
        /// they follow the item's active state.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if(mFloatItem != null)
            {
                mFloatItem.gameObject.SetActive(false);
            }
            SetModelActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if(mFloatItem != null)
            {
                mFloatItem.gameObject.SetActive(true);
            }
            SetModelActive(true);
        }

        #endregion

        /// <summary>
        /// 展示界面战队数据
        /// </summary>
        /// <param name="_formationData">战队数据信息</param>
        /// <param name="_positionIndex">战团位置</param>
        public void InitItemHero(FormationData _formationData, int _positionIndex, ShowFormationPanelView _parentView, ShowFormationType _type ,bool _isDelay = false)
        {
            // Fields are set before InitSceneUIItem because it reads positionIndex and parentView
            // to pick the anchor; the button is renamed to the slot index and InitUser then builds
            // the slot from its position state.
            formationData = _formationData;
            positionIndex = _positionIndex;
            parentView = _parentView;
            InitSceneUIItem();
            InitEvent();
            mShowFormationType = FormationSelectType.Hero;
            mFormationType = _type;
            _rect.name = positionIndex.ToString();
            InitUser(_isDelay);
        }

        /// <summary>
        /// Moves the scene UI item (markers and shadow) under this slot's anchor and resets its
        /// local transform; if it is already there nothing changes.
        /// </summary>
        void InitSceneUIItem()
        {
            Transform tarPath = _parentRoot.GetChild(positionIndex);
            if (mSceneUIItem.parent == tarPath)
            {
                return;
            }
            mSceneUIItem.SetParent(tarPath);
            mSceneUIItem.localScale = Vector3.one;
            mSceneUIItem.localPosition = Vector3.zero;
            mSceneUIItem.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Enemy preview: builds the slot from fight data, then removes the global event
        /// subscriptions made in OnAwake so enemy items do not react to the player's drags.
        /// </summary>
        public void InitItemHero(FightRoleData _data, ShowFormationPanelView _parentView, int _index)
        {
            parentView = _parentView;
            mFightData = _data;
            positionIndex = _index;
            InitEnemy();
            RemoveEvent();
        }

        /// <summary>
        /// 移除上阵武将模型
        /// </summary>
        public void DestoryModel()
        {
            // No-op when no model is loaded. Clearing modelPath means the next InitRoleModel loads
            // even the same path again.
            if (mModelRoot != null)
            {
                GameObject.Destroy(mModelRoot.gameObject);
                mModelRoot = null;
                modelPath = string.Empty;
                mShadowObj.gameObject.SetActive(false);
                mBtnMask.enabled = false;
            }
        }

        /// <summary>
        /// Lights this slot green or red while another item is dragged: args[0] is the dragged
        /// soldier type and args[2] whether to apply the full-formation rule. Green needs the
        /// slot's attack distance to be in the type's list, the slot not at State -1, and the rule
        /// to pass.
        /// </summary>
        void HeroItemDragStart(params object[] args)
        {
            SoldierType roleType = (SoldierType)args[0];
            List<AttackDistance> _list = GameUtils.GetAttackDistanceBySoldierType(roleType);
            AttackDistance _target = GameUtils.GetAttackDistanceByIndex(positionIndex);
            // args[2] is false when dispatched from this class's own drag handler, so there isPast
            // stays true.
            bool _useIndex = (bool)args[2];
            bool isPast = true;
            // With the rule on and the formation's role count at or above maxInFormationCount,
            // isPast becomes the value of GetToBallteByIndex for this slot; otherwise it stays
            // true.
            if(_useIndex && formationData != null && formationData.GetRoleList() != null && formationData.GetRoleList().Count >= FormationData.maxInFormationCount)
                if(!formationData.GetToBallteByIndex(positionIndex))
                    isPast = false;
                else
                    isPast = true;

            if (_list.Contains(_target) && isPast && !_PositionData.State.Equals(-1))
            {
                greenObj.SetActive(true);
                redObj.SetActive(false);
            }
            else
            {
                greenObj.SetActive(false);
                redObj.SetActive(true);
            }
            // Slots whose attack distance differs from the first entry of the type's list show
            // neither marker, even if they passed the green test.
            if (!GameUtils.IsAttackDistanceEqual(_list[0], _target))
            {
                greenObj.SetActive(false);
                redObj.SetActive(false);
            }
        }

        /// <summary>
        /// Clears both markers for this slot when any drag ends or leaves the box.
        /// </summary>
        void HeroItemDragEnd(params object[] args)
        {
            greenObj.SetActive(false);
            redObj.SetActive(false);
        }

        #region ShowFormation

        /// <summary>
        /// 初始化上阵武将信息条目
        /// </summary>
        void InitUser(bool _isDelay = false)
        {
            // Unity's null check on a destroyed component: skips setup if the item was destroyed
            // before a delayed call.
            if(this == null)
            {
                return;
            }
            _PositionData = formationData.PositionDataArray[positionIndex];

            // Locked slot: clicks show a localized tip with the level required for this position
            // from the formation config, and any role and model are cleared.
            if (formationData.IsPositionLocked(positionIndex))
            {
                SetEventListener(true);
                _listener.onEventClick.RemoveAllListeners();
                _listener.onEventClick.AddListener((go, point) =>
                    {
                        Int32 liveLv = formationData.GetConfig().PositionLv[positionIndex];
                        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip11", liveLv));
                    });
                _infoRoot.gameObject.SetActive(false);
                mRoleData = null;
                DestoryModel();
                return;
            }
            // State 0 is an empty slot: the model and info panel are removed and input is switched
            // off.
            if (_PositionData.State.Equals(0))
            {
                DestoryModel();
                _infoRoot.gameObject.SetActive(false);
                mRoleData = null;
                SetEventListener(false);
                return;
            }
            // State 1 means a role is placed here; the panel component is added once and then
            // reused.
            if (_PositionData.State.Equals(1))
            {
                if (_ItemRoot == null)
                {
                    _ItemRoot = GameUtils.AddComponent<ShowFormationPanelItemInfoRoot>(_infoRoot.gameObject);
                }
                _infoRoot.gameObject.SetActive(true);
                mRoleData = formationData.GetRole(positionIndex);

                RoleViewConfig _viewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(formationData.GetRole(positionIndex).sid);
                // Model path depends on the side (0 when the view is on the left, 1 otherwise) and
                // on the role level, so a level-up can change the model.
                var _modelPath = _viewConfig.GetUIShowModelPath(parentView.IsLeft ? 0 : 1, mRoleData.Lv);
                if (mRoleData != null)
                {
                    // The model is reloaded only when the path changed or none is loaded, so a
                    // refresh with the same role keeps the existing model.
                    if (!modelPath.Equals(_modelPath) || mModelRoot == null)
                        InitRoleModel(_modelPath, _isDelay);
                }


                // Slg formations also show current and max soldier counts; level formations show
                // the role alone.
                switch(mFormationType)
                {
                    case ShowFormationType.SlgFormation:
                        _ItemRoot.InitRole(mRoleData, mRoleData.CurrentSoldierCount, mRoleData.MaxSoldierCount);
                        break;
                    case ShowFormationType.LevelFormation:
                        _ItemRoot.InitRole(mRoleData);
                        break;
                }

                // The model is shown and input bound only after the panel is filled; with an async
                // load SetModelActive is a no-op until the model exists.
                SetModelActive(true);
                SetEventListener(true);
            }
        }

        /// <summary>
        /// Enemy dragon slot: input stays off; a non-zero sid loads the dragon model and 0 removes
        /// it.
        /// </summary>
        public void OnRefreshEnemyDragon(long sid)
        {
            mDragonSid = sid;
            SetEventListenerOnOff(false);
            if (mDragonSid != 0)
            {
                RoleViewConfig _viewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(mDragonSid);
                var _modelPath = _viewConfig.GetDragonUIShowModelPath(-1);
                InitRoleModel(_modelPath);
            }
            else
            {
                DestoryModel();
            }
        }

        /// <summary>
        /// The dragon's position entry lives at index formationHeroMaxCount in PositionDataArray,
        /// right after the hero entries.
        /// </summary>
        public void OnRefreshDragon(long sid, FormationData _formationData)
        {
            mDragonSid = sid;
            formationData = _formationData;
            _PositionData = formationData.PositionDataArray[FormationData.formationHeroMaxCount];
            if (sid != 0)
            {
                RoleViewConfig _viewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(mDragonSid);
                var _modelPath = _viewConfig.GetDragonUIShowModelPath(-1);
                InitRoleModel(_modelPath);
            }
            else
            {
                DestoryModel();
            }
            // Naming the button after the dragon index matches how hero buttons are named by their
            // slot index in InitItemHero.
            _rect.name = FormationData.formationHeroMaxCount.ToString();
            SetEventListener(true);
            InitEvent();
        }

        /// <summary>
        /// Turns pointer input off, moves the scene UI item, then loads a model chosen by side with
        /// a fixed level of 1 and fills the panel from fight data.
        /// </summary>
        void InitEnemy()
        {
            SetEventListenerOnOff(false);
            InitSceneUIItem();
            if (_ItemRoot == null)
            {
                _ItemRoot = GameUtils.AddComponent<ShowFormationPanelItemInfoRoot>(_infoRoot.gameObject);
            }
            RoleViewConfig _viewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(mFightData.sid);
            var _modelPath = _viewConfig.GetUIShowModelPath(parentView.IsLeft ? 0 : 1, 1);
            InitRoleModel(_modelPath);
            _infoRoot.gameObject.SetActive(true);
            _ItemRoot.InitRole(mFightData);
        }

        /// <summary>
        /// 更新模型形象
        /// </summary>
        void InitRoleModel(string _newModelPath, bool _isDelay = false)
        {
            // Same path: no reload, only the shadow is shown and the model is turned to face the
            // side again (-90 degrees on the left, 90 on the right).
            if (_newModelPath.Equals(modelPath))
            {
                    mShadowObj.gameObject.SetActive(true);
                    if (mModelRoot != null)
                    {
                        mModelRoot.localEulerAngles =
                            new Vector3(0, parentView.IsLeft ? -90 : 90, 0);
                    }
                return;
            }
            // The old model is destroyed before modelPath is set, because DestoryModel clears
            // modelPath.
            if (mModelRoot != null)
            {
                DestoryModel();
            }
            modelPath = _newModelPath;
            // An empty path leaves the slot with no model after the old one was removed.
            if(modelPath == string.Empty)
            {
                return;
            }
            // The anchor is captured now so the load callback uses the slot this call was made
            // for.
            Transform _modelPatent = _parentRoot.GetChild(positionIndex);
            _infoRoot.gameObject.SetActive(false);
            // Hero models load asynchronously and dragon models synchronously, both parented to
            // the slot anchor; the info panel stays hidden until the load callback shows it.
            CallBack _call = () => {
                ResourceTool.CreatObj(modelPath, (obj) => {
                    if(null == obj)
                    {
                        return;
                    }
                    if(this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    // If two loads overlap, the model from the earlier callback is destroyed at
                    // once so only the newest model stays under the anchor.
                    if (mModelRoot != null)
                    {
                        GameObject.DestroyImmediate(mModelRoot.gameObject);
                        mModelRoot = null;
                    }
                    mModelRoot = obj.transform;

                    mModelAnimator = mModelRoot.GetComponentInChildren<Animator>();
                
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localEulerAngles = new Vector3(0, parentView.IsLeft ? -90 : 90, 0);

                    // Only the dragon slot has positionIndex equal to formationHeroMaxCount, so
                    // only the dragon model is scaled to 0.7.
                    if(positionIndex == FormationData.formationHeroMaxCount)
                    {
                        obj.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
                    }
                    // The floating item follows the model through the scene camera, offset 20
                    // units up, and is tied to the button rect; the button mask is enabled along
                    // with it.
                    AorUIManager _UIManager = AppMain.Instance.GetManager<AorUIManager>();
                    mBtnMask.enabled = true;
                    mFloatItem = _UIManager.AddFloatingUiItemToUIBackLayerB(
                        obj.transform, _rect, parentView.SceneCamera,
                        new Vector2(0, 20), Vector2.zero, ScaleType.UniformScale, 35,ScaleModeType.DontScaling);
                    SetModelActive(true);
                    _infoRoot.gameObject.SetActive(true);
                }, mShowFormationType == FormationSelectType.Hero ? ELoadType.Async : ELoadType.Sync, true, _modelPatent);
            };
            // With a delay, nothing loads until CreateFormationRoleModel is dispatched; then the
            // load is delayed by positionIndex/4 with integer division, so slots 0 to 3 pass 0,
            // slots 4 to 7 pass 1, spreading loads over time.
            if(_isDelay)
            {
                mDelayCall = () => {
                    GameUtils.DelayFrameExcute(positionIndex/4, _call);
                };
            }
            else
            {
                _call();
            }
        }

        /// <summary>
        /// Binds the pointer handlers that match this slot's state; turning off when no listener
        /// exists returns without creating one.
        /// </summary>
        private void SetEventListener(bool isOn)
        {
            if(!isOn && _listener == null)
            {
                return;
            }
            if(this == null)
            {
                return;
            }
            SetEventListenerOnOff(isOn);
            // Hero slots bind only when State is 1, dragon slots only when mDragonSid is non-zero;
            // otherwise all handlers are removed.
            switch (mShowFormationType)
            {
                case FormationSelectType.Hero:
                    if (_PositionData.State.Equals(1) & isOn)
                    {
                        // Drag handlers are bound only when the formation can be edited, while
                        // click still opens the preview, so a locked formation stays viewable.
                        if (formationData.CanEdite())
                        {
                            _listener.onEventDown.RemoveAllListeners();
                            _listener.onEventDown.AddListener(ToBattleListenerEventDown);
                            _listener.onEventDrag.RemoveAllListeners();
                            _listener.onEventDrag.AddListener(ToBattleListenerEventDrag);
                            _listener.onEventUp.RemoveAllListeners();
                            _listener.onEventUp.AddListener(ToBattleListenerEventUp);
                        }
                        else
                        {
                            _listener.onEventDown.RemoveAllListeners();
                            _listener.onEventDrag.RemoveAllListeners();
                            _listener.onEventUp.RemoveAllListeners();
                        }
                        _listener.onEventClick.RemoveAllListeners();
                        _listener.onEventClick.AddListener(OnClickRoot);
                    }
                    else
                    {
                        _listener.onEventDown.RemoveAllListeners();
                        _listener.onEventDrag.RemoveAllListeners();
                        _listener.onEventUp.RemoveAllListeners();
                        _listener.onEventClick.RemoveAllListeners();
                    }
                    break;
                case FormationSelectType.Dragon:
                    if (mDragonSid != 0 & isOn)
                    {
                        if (formationData.CanEdite())
                        {
                            _listener.onEventDown.RemoveAllListeners();
                            _listener.onEventDown.AddListener(ToBattleListenerEventDown);
                            _listener.onEventDrag.RemoveAllListeners();
                            _listener.onEventDrag.AddListener(ToBattleListenerEventDrag);
                            _listener.onEventUp.RemoveAllListeners();
                            _listener.onEventUp.AddListener(ToBattleListenerEventUp);
                        }
                        else
                        {
                            _listener.onEventDown.RemoveAllListeners();
                            _listener.onEventDrag.RemoveAllListeners();
                            _listener.onEventUp.RemoveAllListeners();
                        }
                        _listener.onEventClick.RemoveAllListeners();
                        _listener.onEventClick.AddListener(OnClickRoot);
                    }
                    else
                    {
                        _listener.onEventDown.RemoveAllListeners();
                        _listener.onEventDrag.RemoveAllListeners();
                        _listener.onEventUp.RemoveAllListeners();
                        _listener.onEventClick.RemoveAllListeners();
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the AorUIEventListener to the button on first use and sets all four of its input
        /// flags to the same state.
        /// </summary>
        private void SetEventListenerOnOff(bool _state)
        {
            if(_listener == null)
            {
                _listener = GameUtils.AddComponent<AorUIEventListener>(_rect.gameObject);
                
            }
            _listener.Drag = _state;
            _listener.Down = _state;
            _listener.Up = _state;
            _listener.Click = _state;
        }

        /// <summary>
        /// positionIndex must be the dragon index before InitSceneUIItem and OnRefreshDragon, which
        /// read it to pick the anchor and model scale; the shadow is scaled up 4 times for the
        /// dragon.
        /// </summary>
        public void InitMagicDragon(long dragonSid, FormationData _formationData, ShowFormationPanelView _parentView, ShowFormationType _showType)
        {
            if (_ItemRoot == null)
            {
                _ItemRoot = GameUtils.AddComponent<ShowFormationPanelItemInfoRoot>(_infoRoot.gameObject);
            }
            positionIndex = FormationData.formationHeroMaxCount;
            mShowFormationType = FormationSelectType.Dragon;
            mShadowObj.transform.localScale = new Vector3(4,4,4);
            parentView = _parentView;
            InitSceneUIItem();
            mFormationType = _showType;
            OnRefreshDragon(dragonSid, _formationData);
            _infoRoot.gameObject.SetActive(true);
            _ItemRoot.SetHeroInfoState(false);
            InitEvent();
        }

        /// <summary>
        /// Same as InitMagicDragon for the enemy side, except it uses OnRefreshEnemyDragon, which
        /// keeps input off, and it never subscribes to global events.
        /// </summary>
        public void InitEnemyMagicDragon(long dragonSid, ShowFormationPanelView _parentView)
        {
            if (_ItemRoot == null)
            {
                _ItemRoot = GameUtils.AddComponent<ShowFormationPanelItemInfoRoot>(_infoRoot.gameObject);
            }
            mShadowObj.transform.localScale = new Vector3(4,4,4);
            positionIndex = FormationData.formationHeroMaxCount;
            mShowFormationType = FormationSelectType.Dragon;
            parentView = _parentView;
            OnRefreshEnemyDragon(dragonSid);
            _infoRoot.gameObject.SetActive(true);
            _ItemRoot.SetHeroInfoState(false);
            InitSceneUIItem();
        }
        #endregion

        public void SetInfoState(bool _state)
        {
            _infoRoot.gameObject.SetActive(_state);
        }

        #region ToBattle
       
        /// <summary>
        /// Removes the role in this slot: the server gets "0" as the card and the slot as a 1-based
        /// position (slot 0 is sent as 1). Local state changes only in the reply callback.
        /// </summary>
        private void FallOutHandle()
        {
            GameAudioManager.Inst.PlayAudioByID(112);
            switch(mFormationType)
            {
                case ShowFormationType.SlgFormation:
                    GameNetBase
                        .getNet<FormationNet>()
                        .ChangeCardInSameFormation("0", _formationIndex, positionIndex + 1, () =>
                            {
                                // The role is read before SetRoleOutFormation clears the slot, so
                                // the out-effect event still carries the role that left.
                                RoleData _data = formationData.GetRole(positionIndex);
                                FormationManager.Instance.SetRoleOutFormation(_formationIndex, positionIndex, true);
                                parentView.RefreshView(_formationIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang", positionIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _data);
                            });
                    break;
                case ShowFormationType.LevelFormation:
                    GameNetBase
                        .getNet<FormationNet>()
                        .PveChangeCardInSameFormation("0", positionIndex + 1, () =>
                            {
                                RoleData _data = formationData.GetRole(positionIndex);
                                FormationManager.Instance.SetRoleOutFormation(_formationIndex, positionIndex, true);
                                parentView.RefreshView(_formationIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, 0);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang", positionIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _data);
                            });
                    break;
            }

        }

        /// <summary>
        /// Removes the dragon by sending 0 as the dragon; the reply callback clears it in
        /// FormationManager and refreshes the view.
        /// </summary>
        private void FallOutInDragonHandle()
        {
            GameAudioManager.Inst.PlayAudioByID(112);
            switch(mFormationType)
            {
                case ShowFormationType.SlgFormation:
                    GameNetBase
                        .getNet<FormationNet>()
                        .ChangeMagicDragon(0, (int)formationData.id, () =>
                            {
                                long _data = FormationManager.Instance.SetMagicDragonOutFormation(_formationIndex);
                                parentView.RefreshView(_formationIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, (int)formationData.id);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang", positionIndex);
                                // SetMagicDragonOutFormation returns the removed dragon's value;
                                // the out-effect event is skipped when it is 0.
                                if (_data != 0)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _data);
                                }
                            });
                    break;
                case ShowFormationType.LevelFormation:
                    GameNetBase
                        .getNet<FormationNet>()
                        .ChangeMagicDragonPve(0, () =>
                            {
                                long _data = FormationManager.Instance.SetMagicDragonOutFormation(_formationIndex);
                                parentView.RefreshView(_formationIndex);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, (int)formationData.id);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationItemShowEffect, "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang", positionIndex);
                                if (_data != 0)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _data);
                                }
                            });
                    break;
            }
        }
        
        /// <summary>
        /// Set once a drag moves and cleared on pointer down and in ItemDragEnd; while set, a click
        /// does not open the preview.
        /// </summary>
        bool isDraged;
        /// <summary>
        /// Opens the hero preview when a role is placed, or the dragon info window when the slot
        /// holds a dragon; with neither, only the icon flags are reset.
        /// </summary>
        private void OnClickRoot(GameObject go, PointerEventData pointerEventData)
        {
            if(isDraged)
            {
                return;
            }
            if(mRoleData != null)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Async, mRoleData);
            }
            else if(mDragonSid != 0)
            {
                MagicDragonData mData = MagicDragonModel.Instance.GetMagicDragonData(mDragonSid);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonInfoShowWindow, ELoadType.Async, mData);
            }
            showHeroIcon = false;
            inHeroRect = false;
        }

        /// <summary>
        /// Arms the drag, snapshots the starting slot and raises the parent view to the front so
        /// the dragged model and icon draw above other views.
        /// </summary>
        private void ToBattleListenerEventDown(GameObject go, PointerEventData pointerEventData)
        {
            m_noticedLongPress = true;
            m_nowPositionData = _PositionData;
            parentView.transform.SetAsLastSibling();
            isDraged = false;
        }

        /// <summary>
        /// Lazily fetched UI manager used to turn screen positions into anchored UI positions for
        /// the drag icon.
        /// </summary>
        AorUIManager mUIManager;

        public AorUIManager UIManager
        {
            get
            {
                if(mUIManager == null)
                {
                    mUIManager = Main.Inst.GetManager<AorUIManager>();
                }
                return mUIManager;
            }
        }

        /// <summary>
        /// Moves the model along the floor under the pointer, or switches to icon mode when the ray
        /// misses the floor layer or hits the wrong floor.
        /// </summary>
        private void UpdateModelPosition(Vector2 _screenPos)
        {
            // Already in icon mode: the icon position is sent first, and the raycast below may
            // switch back to the model.
            if (showHeroIcon)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, UIManager.ScreenPosToUIAnchoredPos(_screenPos));
            }
            Ray _screenPoint = parentView.SceneCamera.ScreenPointToRay(_screenPos);
            RaycastHit _hit = new RaycastHit();
            // Builds a mask with just the "floor" layer bit, so the 10000-unit ray ignores every
            // other collider.
            LayerMask mask = 1 << UnityEngine.LayerMask.NameToLayer("floor");
            if (!Physics.Raycast(_screenPoint, out _hit, 10000, mask.value))
            {
                showHeroIcon = true;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, UIManager.ScreenPosToUIAnchoredPos(_screenPos));
                return;
            }
            // Hero drags follow only on RoleFloor and dragon drags only on DragonFloor, so each
            // model stays on its own area.
            switch (mShowFormationType)
            {
                case FormationSelectType.Hero:
                    if (_hit.collider.name.Equals(mRoleFloor))
                    {
                        mModelRoot.position = _hit.point;
                        showHeroIcon = false;
                        return;
                    }
                    showHeroIcon = true;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, UIManager.ScreenPosToUIAnchoredPos(_screenPos));
                    break;
                case FormationSelectType.Dragon:
                    if (_hit.collider.name.Equals(mDragonFloor))
                    {
                        mModelRoot.position = _hit.point;
                        showHeroIcon = false;
                        return;
                    }
                    showHeroIcon = true;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, UIManager.ScreenPosToUIAnchoredPos(_screenPos));
                    break;
            }
        }

        /// <summary>
        /// Runs while the pointer moves after a down: moves the model, finds the nearest other
        /// slot, and broadcasts which slot is selected and the drag-start markers.
        /// </summary>
        private void ToBattleListenerEventDrag(GameObject go, PointerEventData pointerEventData)
        {
            if (m_noticedLongPress)
            {
                isDraged = true;
                UpdateModelPosition(pointerEventData.position);
                Transform target = null;
                // ignoreMe skips this item's own anchor, so the highlight points to a different
                // slot.
                bool isInRect = CheckDistance(ref target,true);
                switch (mShowFormationType)
                {
                    #region MyRegion
                    case FormationSelectType.Hero:
                        if (isInRect)
                        {
                            SetRoleModelShowState(true);

                            if (null != target)
                            {

                                // The nearest slot is sent as the selection only when its attack
                                // distance is in the role's list and equals the list's first
                                // entry; otherwise the selection is cleared.
                                List<AttackDistance> _list = GameUtils.GetAttackDistanceBySoldierType((SoldierType)mRoleData.baseConfig.commanderType);
                                int _index = Convert.ToInt32(target.name);
                                AttackDistance _target = GameUtils.GetAttackDistanceByIndex(_index);
                                if (_list.Contains(_target) && GameUtils.IsAttackDistanceEqual(_list[0], _target))
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, target.name);
                                }
                                else
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                                }
                            }
                            else
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                            }
                            // Passing false as the third argument turns off the full-formation
                            // rule in every HeroItemDragStart.
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragStart, mRoleData.baseConfig.commanderType, mRoleData.sid, false);
                        }
                        else
                        {
                            // Outside the box the model hides and an icon carrying the role data
                            // is shown, and the out-box event clears every slot's markers.
                            SetRoleModelShowState(false);

                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, mRoleData);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormatonHeroItemOutBox);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                        }
                        break;
                    #endregion
                    case FormationSelectType.Dragon:
                        if (isInRect)
                        {
                            SetDragonModelShowState(true);
                            if (null != target)
                            {

                                // Dragons use SoldierType.None for the attack-distance check in
                                // place of a commander type.
                                List<AttackDistance> _list = GameUtils.GetAttackDistanceBySoldierType(SoldierType.None);
                                int _index = Convert.ToInt32(target.name);
                                AttackDistance _target = GameUtils.GetAttackDistanceByIndex(_index);
                                if (_list.Contains(_target) && GameUtils.IsAttackDistanceEqual(_list[0], _target))
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, target.name);
                                }
                                else
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                                }
                            }
                            else
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                            }

                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragStart, SoldierType.None, mDragonSid, false);
                        }
                        else
                        {
                            SetDragonModelShowState(false);

                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, MagicDragonModel.Instance.BaseDatas[mDragonSid]);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormatonHeroItemOutBox);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);

                        }
                        break;
                }
                // Brings the parent of this item to the front on every drag step, keeping it above
                // sibling items.
                mTran.parent.SetAsLastSibling();
            }

        }

        /// <summary>
        /// Shows or hides the model and panel; inHeroRect is set to the opposite of _state, so
        /// hiding the model marks the drag as over the leave area.
        /// </summary>
        private void SetRoleModelShowState(bool _state)
        {
            if (_ItemRoot == null)
            {
                _ItemRoot = GameUtils.AddComponent<ShowFormationPanelItemInfoRoot>(_infoRoot.gameObject);
            }
            SetModelShowState(_state);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, !_state);
            // The icon event receives !_state, so the icon shows exactly when the model is hidden.
            if (_state)
            {
                inHeroRect = false;
            }
            else
            {
                inHeroRect = true;
            }
            // The hero info panel is shown only for hero slots and hidden for the dragon.
            _ItemRoot.SetHeroInfoState(mShowFormationType == FormationSelectType.Hero);
        }

        /// <summary>
        /// Model and info panel change together, and only when a model is loaded.
        /// </summary>
        private void SetModelShowState(bool _state)
        {
            if (mModelRoot != null)
            {
                SetModelActive(_state);
                _infoRoot.gameObject.SetActive(_state);
            }
        }

        private void SetDragonModelShowState(bool _state)
        {
            SetModelShowState(_state);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationIconItem, !_state);
        }

        /// <summary>
        /// Hides or shows the model; the shadow also requires no drag in progress, so it stays
        /// hidden while dragging.
        /// </summary>
        public void SetModelActive(bool _state)
        {
            if(mModelRoot == null)
            {
                return;
            }
            mShadowObj.gameObject.SetActive(!isDraged && _state);
            mModelRoot.gameObject.SetActive(_state);
        }

        /// <summary>
        /// Ends a drag: on a valid slot it tries a swap, in the leave area it asks to leave the
        /// formation, and in every case ItemDragEnd then resets.
        /// </summary>
        private void ToBattleListenerEventUp(GameObject go, PointerEventData pointerEventData)
        {
            Transform target = null;
            // Called without ignoreMe, so this slot's own anchor can be the nearest; dropping back
            // on it makes the two position entries equal and ends in the restore branch.
            bool isInRect = CheckDistance(ref target);
            if (isInRect)
            {
                if (m_noticedLongPress && null != target)
                {
                    m_targetPositionData = formationData.PositionDataArray[(StringUtils.Str2Int(target.name))];
                    // A drag that started on the dragon slot never swaps.
                    if (m_nowPositionData.Index == FormationData.formationHeroMaxCount)
                        return;
                    // Swap rule: the dragged role must accept the range of the target slot, and a
                    // role already in the target must accept the range of the source slot. An
                    // index below nearIndex counts as Near, so index nearIndex itself counts as
                    // Far.
                    bool _isIndex = true;
                    if (m_nowPositionData.State == 1)
                    {
                        List<AttackDistance> _list = GameUtils.GetAttackDistanceBySoldierType((SoldierType)m_nowPositionData.roleData.baseConfig.commanderType);
                        AttackDistance _target = m_targetPositionData.Index < FormationData.nearIndex ? AttackDistance.Near
                                                 : AttackDistance.Far;
                        if (!_list.Contains(_target))
                        {
                            _isIndex = false;
                        }
                    }
                    if (m_targetPositionData.State == 1 & _isIndex)
                    {
                        List<AttackDistance> _list = GameUtils.GetAttackDistanceBySoldierType((SoldierType)m_targetPositionData.roleData.baseConfig.commanderType);
                        AttackDistance _target = m_nowPositionData.Index < FormationData.nearIndex ? AttackDistance.Near
                                                 : AttackDistance.Far;

                        if (!_list.Contains(_target))
                        {
                            _isIndex = false;
                        }
                    }
                    // A swap also needs an editable formation, a different slot, a target not at
                    // State -1 and a target that is not the dragon slot.
                    if (formationData.CanEdite() & _isIndex && m_targetPositionData != null && m_nowPositionData != m_targetPositionData && !m_targetPositionData.State.Equals(-1) && m_targetPositionData.Index != FormationData.formationHeroMaxCount)
                    {
                        // The slots are kept for the reply: another drop before it changes the fields.
                        int _nowIndex = m_nowPositionData.Index, _targetIndex = m_targetPositionData.Index;
                        // Positions are sent 1-based; the local FormationManager swap uses the
                        // 0-based indices kept above.
                        switch(mFormationType)
                        {
                            case ShowFormationType.SlgFormation:
                                GameNetBase
                                    .getNet<FormationNet>()
                                    .ExchangeCardInSameFormation(_formationIndex,
                                        m_nowPositionData.Index + 1, m_targetPositionData.Index + 1,
                                        () =>
                                            {
                                                GameAudioManager.Inst.PlayAudioByID(111);
                                                FormationManager.Instance.ExchangeCardInSameFormation(
                                                    _formationIndex,
                                                    _nowIndex,
                                                    _targetIndex);
                                                // Both position fields are cleared only after the
                                                // server replies and the local swap is done.
                                                m_nowPositionData = null;
                                                m_targetPositionData = null;
                                                parentView.RefreshView((int)formationData.id);
                                            });
                                break;
                            case ShowFormationType.LevelFormation:
                                GameNetBase
                                    .getNet<FormationNet>()
                                    .PveExchangeCardInSameFormation(
                                        m_nowPositionData.Index + 1, m_targetPositionData.Index + 1,
                                        () =>
                                            {
                                    GameAudioManager.Inst.PlayAudioByID(111);
                                                FormationManager.Instance.ExchangeCardInSameFormation(
                                                    _formationIndex,
                                                    _nowIndex,
                                                    _targetIndex);
                                                m_nowPositionData = null;
                                                m_targetPositionData = null;
                                                parentView.RefreshView((int)formationData.id);
                                            });
                                break;
                        }
                    }
                    else
                    {
                        // Refused or invalid drops restore the model, and a non-editable formation
                        // also shows a tip.
                        if (!formationData.CanEdite())
                        {
                            FormationManager.Instance.ShowFormationStateTip(formationData);
                        }
                        SetRoleModelShowState(true);
                        m_targetPositionData = null;
                    }
                }
            }
            else if (inHeroRect)
            {
                // Leaving the formation is allowed only when the parent view permits it; input
                // turns off while the request is pending and is bound again when the view refresh
                // rebuilds the item.
                if (parentView.isEnableLeaveFormation)
                {
                    
                    switch(mShowFormationType)
                    {
                        case FormationSelectType.Hero:
                            SetRoleModelShowState(true);
                            FallOutHandle();
                            break;
                        case FormationSelectType.Dragon:
                            SetRoleModelShowState(true);
                            FallOutInDragonHandle();
                            break;
                    }
                    SetEventListenerOnOff(false);

                }
            }
            // Runs after every up branch, including after a swap or leave request has been sent.
            ItemDragEnd();
        }

        /// <summary>
        /// Returns the model to its anchor by zeroing its local position, clears the drag flags,
        /// shows the model and broadcasts drag end and an empty selection.
        /// </summary>
        private void ItemDragEnd()
        {
            mModelRoot.localPosition = Vector3.zero;
            isDraged = false;
            m_noticedLongPress = false;
            SetRoleModelShowState(true);
            showHeroIcon = false;
            inHeroRect = false;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragEnd);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
        }

        /// <summary>
        /// Returns false while in icon mode and hides the model and panel; otherwise shows them and
        /// sets _target to the nearest unlocked hero anchor within 1.8 units, or leaves it null.
        /// Anchors at 0.5 and 1.2 pick the 0.5 one; one at 2.0 is never picked.
        /// </summary>
        private bool CheckDistance(ref Transform _target, bool ignoreMe = false)
        {
            // The leave area counts only while in icon mode and the icon's y position is at or
            // below the view's hero rect y.
            inHeroRect = showHeroIcon && (parentView.IconHeroRect.anchoredPosition.y <= ShowFormationPanelView.m_HeroRectScreenPos.y);
            if (inHeroRect)
            {
                showHeroIcon = true;
            }
            if (showHeroIcon)
            {
                parentView.transform.SetAsLastSibling();
                SetModelActive(false);
                _infoRoot.gameObject.SetActive(false);
                return false;
            }
            else
            {
                SetModelActive(true);
                _infoRoot.gameObject.SetActive(true);
            }
            float _dis = 1.8f;
            if (!inHeroRect)
            {
                switch (mShowFormationType)
                {
                    case FormationSelectType.Hero:

                        for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
                        {
                            Transform _t = _parentRoot.GetChild(i);
                            // The own anchor is found as the parent of the floating item's target,
                            // which is the model placed under this slot.
                            if (ignoreMe && _t == mFloatItem.FloatingTarget.parent)
                            {
                                continue;
                            }
                            else
                            {
                                // Slots at State -1 and the anchor named after the dragon index
                                // are never targets.
                                bool isLock = (formationData.PositionDataArray[i].State == -1);
                                if (!_t.name.Equals(FormationData.formationHeroMaxCount.ToString()) && !isLock)
                                {
                                    // This is the straight-line distance, not its square; the
                                    // smallest distance so far becomes the new limit.
                                    var sqrLen = Vector3.Distance(_t.position, mModelRoot.transform.position);
                                    if (sqrLen < _dis)
                                    {
                                        _dis = sqrLen;
                                        _target = _t;
                                    }
                                }
                            }
                        }
                        break;
                    case FormationSelectType.Dragon:
                        break;

                    default:
                        break;
                }
            }
            // Reaching here means the model is on its floor, so true is returned even if no slot
            // was close enough.
            return true;

        }

        #endregion

        #region Mono

        /// <summary>
        /// Rebuilds the slot from the current formation data without deferring the model load.
        /// </summary>
        public void OnRefreshItem()
        {
            InitUser(false);
        }

        /// <summary>
        /// Takes new formation data, subscribes again if needed, and rebuilds the slot at once.
        /// </summary>
        public void OnRefreshItem(FormationData _formationData)
        {
            formationData = _formationData;
            InitEvent();
            InitUser(false);
        }

        #endregion

    }
}
