/*
 * Shows a formation in a loaded 3D scene. It builds one UI item for each hero slot plus one dragon
 * slot, and keeps them in step with FormationManager data through global events. OnInitView
 * records the formation type and key, and InitScene loads or reuses the scene.
 * InitShowPositionInfo then creates the items once; later RefreshView, OnRefreshDragonView and
 * OnLvUpdate update them in place. Drag-end events find the nearest scene slot within
 * CheckDistance, check capacity and attack distance, send a network change, and update
 * FormationManager in its callback. Switch animations run on timers, and coroutines poll the
 * Animator every frame until each state finishes.
 */
using BattleSystem;
using DG.Tweening;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Scene;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	public class ShowFormationPanelView : MonoSwitch
	{
        public const string EnterFormationPositionEffectPath = "Effect/uiEffect/UI_buzhen/UI_buzhen_shangchang";
        public const string ExitFormationPositionEffectPath = "Effect/uiEffect/UI_buzhen/UI_buzhen_xiachang";
        public const float UIScaleDef = 35f;
        /// <summary>
        /// Largest world distance between a drop or pointer point and a slot in mModelRoot for that
        /// slot to be picked. The searches start their best distance at this value, so a point 2.0
        /// away from every slot selects nothing.
        /// </summary>
        public const float CheckDistance = 1.8f;

        /// <summary>
        /// Shared static sequences for PlaySwitchAnimation, which waits on the entry at index 2
        /// unless given another, so each list keeps three entries. YieldUpdateCall removes fired
        /// callbacks from an entry's UpdateList, so a callback added to one of these shared entries
        /// fires only once across all plays.
        /// </summary>
        public static List<AnimationInfo> slgSwitchFormation = new List<AnimationInfo>() { new AnimationInfo(ShowFormationAnimationType.TakeRD, 0f, 1), new AnimationInfo(ShowFormationAnimationType.TakeXR, 0.5f, 0), new AnimationInfo(ShowFormationAnimationType.TakeRU, 2.1f, 1) };
        public static List<AnimationInfo> pveShowEnemy = new List<AnimationInfo>() { new AnimationInfo(ShowFormationAnimationType.TakeRD, 0f, 1), new AnimationInfo(ShowFormationAnimationType.TakeXR, 0.5f, 0), new AnimationInfo(ShowFormationAnimationType.TakeLU, 2.1f, 1) };
        public static List<AnimationInfo> pveShowUser = new List<AnimationInfo>() { new AnimationInfo(ShowFormationAnimationType.TakeLD, 0f, 1), new AnimationInfo(ShowFormationAnimationType.TakeXR, 0.5f, 0), new AnimationInfo(ShowFormationAnimationType.TakeRU, 2.1f, 1) };
        public static Vector2 m_HeroRectScreenPos;
        /// <summary>
        /// Key into FormationManager.Instance.FormationDic. OnInitView, RefreshView,
        /// OnRefreshDragonView and RefreshShowHeroPositionInfo set it, and the SLG moves send it to
        /// the server.
        /// </summary>
        private int m_currentFormationIndex = 1;
        /// <summary>
        /// The formation currently on show. Refresh paths compare its id with incoming data to
        /// choose a full re-initialisation or a lighter refresh.
        /// </summary>
        private FormationData m_FormationData;

        /// <summary>
        /// Set only by the two-argument OnInitView. InitEnemyShowHeroInfo matches its entries by
        /// positionIndex rather than by list order.
        /// </summary>
        private List<BattleSystem.FightRoleData> m_EnemyFormationData;
        // 敌方龙的sid
        private long m_EnemyMagicDragonSid;

        /// <summary>
        /// Returns the shown data's id, which need not equal m_currentFormationIndex. It needs
        /// OnInitView to have set m_FormationData first.
        /// </summary>
        public int mShowFormationIndex
        {
            get
            {
                return (int)m_FormationData.id;
            }
        }
        //是否可以通过点击返回按钮关闭
        public bool isEnableLeaveFormation = true;
        private bool isLeft = true;
        public bool IsLeft { get => isLeft; set => isLeft = value; }
        //英雄站位List
        private List<ShowFormationPanelItem> itemList = new List<ShowFormationPanelItem>();
        //龙站位
        public ShowFormationPanelItem DragonItem { get { return itemList[FormationData.formationHeroMaxCount]; } }

        /// <summary>
        /// Cached own transform. SelectCell is parked under it while hidden, and the icon item is
        /// parented to it.
        /// </summary>
        private Transform m_Transform;
        /// <summary>
        /// 类型
        /// </summary>
        private ShowFormationType mFormationType;
        /// <summary>
        /// 选中框
        /// </summary>
        private Transform SelectCell;
        //拖拽对象
        private long dragId;
        //是否初始化事件
        private bool isInitEvent;
        /// <summary>
        /// 是否允许初始化事件
        /// </summary>
        public bool isEnableInitEvent = false;

        /// <summary>
        /// OnCheckPosition invokes this with false on each rejection and with true after a
        /// successful LevelFormation move. The SLG move path does not invoke it.
        /// </summary>
        public CallBack<bool> OnCheckPositionCall;

        /// <summary>
        /// Null until the prefab load started in OnAwake completes. ShowIconItem uses it without a
        /// check.
        /// </summary>
        private Transform mIconHeroItem;
        /// <summary>
        /// 头像
        /// </summary>
        public Transform IconHeorItem { get { return mIconHeroItem; } }

        /// <summary>
        /// OnAwake anchors this rect at (0,0), so an anchoredPosition passed to ShowIconItem is
        /// measured from the parent's lower-left corner.
        /// </summary>
        private RectTransform mIconHeroRect;
        public RectTransform IconHeroRect { get { return mIconHeroRect; } }

        //模型根节点
        public Transform mModelRoot;
        //UI根节点
        private Transform mModelUIRoot;

        //阵型的站位UI节点
        private Transform mFormationPanelUIItemRoot;
        //阵型的站位UI节点
        public Transform FormationPanelSceneUIItem { get { return mFormationPanelUIItemRoot; } }
        //阵型的buzhenview界面的显示信息
        private Transform mFormationViewInfoUIRoot;
        //阵型的buzhenview界面的显示信息
        public Transform FormationViewInfoUIRoot { get { return mFormationViewInfoUIRoot; } }

        //关卡阵型的显示战斗信息
        private Transform mLevelFormationViewInfoUIRoot;
        //关卡阵型的显示战斗信息
        public Transform LevelFormationViewInfoUIRoot { get { return mLevelFormationViewInfoUIRoot; } }

        private Transform mEnemyFormationPanelInfoRoot;
        /// <summary>
        /// RotateScenePoint mirrors this root and its children across local x.
        /// </summary>
        private Transform mEnemyFormationPanelIconRoot;
        //关卡界面敌方战斗信息根节点
        public Transform EnemyFormationPanelInfoRoot { get { return mEnemyFormationPanelInfoRoot; } }
        //关卡界面敌方头像根节点
        public Transform EnemyFormationPanelIconRoot { get { return mEnemyFormationPanelIconRoot; } }

        //闪光台子
        private Transform mFigurePlatformTran;
        //普通台子
        private Transform mCommonPlatformTran;

        public Transform FigurePlaformTran { get { return mFigurePlatformTran; } }

        public Transform CommonPlatformTran { get { return mCommonPlatformTran; } }

        /// <summary>
        /// Fetched on each InitScene call. OnDestroy removes m_SceneRoot through it only when it
        /// was set.
        /// </summary>
        private SceneManager m_SceneManager;
        /// <summary>
        /// Non-null once the scene has loaded; InitScene then skips loading and only runs the
        /// callback.
        /// </summary>
        private GameScene m_SceneRoot;


        /// <summary>
        /// Found inside the loaded scene. It turns slot positions into screen points and is handed
        /// to the icon item.
        /// </summary>
        private Camera m_SceneCamera;

        public Camera SceneCamera { get { return m_SceneCamera; } }

        /// <summary>
        /// 龙盾选中框
        /// </summary>
        private Transform mShowEnemyFormationPlatform;
        public Transform ShowEnemyFormationPlatform { get { return mShowEnemyFormationPlatform; } }


        private Transform mFormationSelectHeroCache;

        public Transform FormationSelectHeroCache { get { return mFormationSelectHeroCache; } }
        /// <summary>
        /// Parents for the effects spawned by ShowDragonEffect, one root per side.
        /// </summary>
        private Transform mDragonLeftEffectRoot;
        private Transform mDragonRightEffectRoot;
        public Transform DragonLeftEffectRoot { get { return mDragonLeftEffectRoot; } }
        public Transform DragonRightEffectRoot { get { return mDragonRightEffectRoot; } }

        /// <summary>
        /// Enabled by InitSkyBox once a texture is given.
        /// </summary>
        private MeshRenderer mSkyBoxMesh;
        /// <summary>
        /// Taken from renderer.material, which in Unity is a per-renderer instance, so OnDestroy
        /// destroys it explicitly.
        /// </summary>
        private Material mSkyBoxMaterial;

        /// <summary>
        /// Its controller is loaded on the first PlaySwitchAnimation call when none is assigned.
        /// </summary>
        private Animator mSceneAnimator;

        /// <summary>
        /// Last effect spawned on each side. A new show or a hide on that side destroys it first,
        /// so at most one tracked effect exists per side.
        /// </summary>
        private Transform mDragonLeftEffect;
        private Transform mDragonRightEffect;

        //播放过渡动画的过程，不允许操作
        private bool isSwitchAnimation;
		/// <summary>
		/// Cleared in YieldAniFinish when the awaited animation finishes.
		/// </summary>
		public bool IsSwitchAnimation { get => isSwitchAnimation; }
        /// <summary>
        /// 初始化item(为true，则加载item，mask和角色信息。为false，则只加载mask和角色信息，不加载item)
        /// </summary>
        public bool initItem = false;
		/// <summary>
		/// Makes InitShowPositionInfo run once per component lifetime. Nothing in this class resets
		/// it.
		/// </summary>
		private bool isInit = false;

        /// <summary>
        /// Caches the "root" and "Select" children, then loads the floating hero icon
        /// asynchronously.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            mModelUIRoot = m_Transform.Find("root");
            SelectCell = m_Transform.Find("Select");
            ResourceTool.CreatObj("TSUprefabs/FormationView/FormationHeroItem", (go) =>
            {
                // A failed load leaves mIconHeroItem null.
                if (go == null) return;
                // Unity's overloaded null check is true once this view is destroyed. The freshly
                // loaded object is then destroyed rather than left without an owner.
                if (this == null)
                {
                    UnityEngine.Object.Destroy(go);
                    return;
                }
                mIconHeroItem = go.transform;
                mIconHeroRect = mIconHeroItem.GetComponent<RectTransform>();
                // worldPositionStays false keeps the prefab's local values under this transform.
                mIconHeroItem.SetParent(m_Transform, false);
                mIconHeroItem.localScale = Vector3.one;
                mIconHeroRect.anchorMax = new Vector2(0, 0);
                mIconHeroRect.anchorMin = new Vector2(0, 0);
                mIconHeroItem.localPosition = Vector3.zero;
                // Stays hidden until ShowIconItem receives role data, dragon data or true.
                mIconHeroItem.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// args[1] carries a role uid, so at least two arguments are expected. Only SLG views with
        /// initialised items react, refreshing each hero slot in
        /// FormationDic[m_currentFormationIndex] that holds that uid.
        /// </summary>
        private void OnRoleFightUpdate(params object[] args)
        {
            if (!(args[1] is string) || !initItem) return;
            string uid = (string)args[1];
            var formationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
                if ((formationData.PositionDataArray[i].roleData) != null && formationData.PositionDataArray[i].roleData.uid.Equals(uid) && mFormationType == ShowFormationType.SlgFormation)
                {
                    itemList[i].OnRefreshItem();
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Plays a fixed sound once, without looping, when the view starts.
            GameAudioManager.Inst.PlayAudioByID(100036, false);
        }

        /// <summary>
        /// In both paths callBack runs before RefreshFormationWindow is dispatched. A second call
        /// reuses the scene and runs both immediately instead of loading again.
        /// </summary>
        private void InitScene(CallBack callBack = null)
        {
            m_SceneManager = AppMain.Instance.GetManager<SceneManager>();
            if (m_SceneRoot != null)
            {
                if (callBack != null) callBack.Invoke();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFormationWindow);
                return;
            }

            m_SceneManager.EnterScene(Def.BuZhenSceneCombinedPath, (sc) =>
            {
                m_SceneRoot = sc;
                // These lookups use fixed hierarchy paths inside the combined formation scene;
                // renaming a node there breaks them.
                m_SceneCamera = sc.sceneRoot.transform.Find("LookAt/Main Camera").GetComponent<Camera>();
                m_SceneCamera.gameObject.AddComponent<CameraResolutionAdjust>();
                mModelRoot = sc.sceneRoot.transform.Find("wujian/Model/roleRoot");
                mFormationPanelUIItemRoot = sc.sceneRoot.transform.Find("wujian/Model/uiRoot/FormationItemRoot");
                mFormationViewInfoUIRoot = sc.sceneRoot.transform.Find("wujian/Model/uiRoot/FormationViewInfoRoot/InfoRoot");
                mLevelFormationViewInfoUIRoot = sc.sceneRoot.transform.Find("wujian/Model/uiRoot/LevelFormationPanelInfoRoot/InfoRoot");
                mSceneAnimator = sc.sceneRoot.transform.Find("wujian/buzhen").GetComponent<Animator>();
                mEnemyFormationPanelInfoRoot = sc.sceneRoot.transform.Find("wujian/Model/uiRoot/LevelFormationPanelInfoRoot/enemyInfo");
                mEnemyFormationPanelIconRoot = sc.sceneRoot.transform.Find("wujian/Model/uiRoot/LevelFormationPanelInfoRoot/enemyIcon");
                mFigurePlatformTran = sc.sceneRoot.transform.Find("wujian/BZ_taizi03");
                mCommonPlatformTran = sc.sceneRoot.transform.Find("wujian/BZ_taizi04");
                mShowEnemyFormationPlatform = sc.sceneRoot.transform.Find("wujian/buzhen/taizi001");
                mFormationSelectHeroCache = sc.sceneRoot.transform.Find("wujian/Model/selectHeroRoot");
                mDragonLeftEffectRoot = sc.sceneRoot.transform.Find("wujian/Model/effectRoot/leftDragonRoot");
                mDragonRightEffectRoot = sc.sceneRoot.transform.Find("wujian/Model/effectRoot/rightDragonRoot");
                mSkyBoxMesh = sc.sceneRoot.transform.Find("wujian/BZ_skybox").GetComponent<MeshRenderer>();
                mSkyBoxMaterial = mSkyBoxMesh.material;
                if (callBack != null) callBack.Invoke();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFormationWindow);
            });
        }

        public void RotateScenePoint()
        {
            // Mirrors the dragon slot's x position and the enemy icon layout. A second call
            // restores both, for example x 3 becomes -3 and then 3 again.
            Transform dragonTran = mModelRoot.GetChild(FormationData.formationHeroMaxCount);
            dragonTran.localPosition = new Vector3(-dragonTran.localPosition.x, dragonTran.localPosition.y,
                                                                                dragonTran.localPosition.z);
            RotateTran(mEnemyFormationPanelIconRoot);
        }
        /// <summary>
        /// Flips x for each direct child and then for the transform itself; grandchildren keep
        /// their positions relative to their parents.
        /// </summary>
        private void RotateTran(Transform _tran)
        {
            for (int i = 0, max = _tran.childCount; i < max; i++)
            {
                Transform _childTran = _tran.GetChild(i);
                _childTran.localPosition = new Vector3(-_childTran.localPosition.x, _childTran.localPosition.y,
                                                                                _childTran.localPosition.z);
            }
            _tran.localPosition = new Vector3(-_tran.localPosition.x, _tran.localPosition.y,
                                                _tran.localPosition.z);
        }

        /// <summary>
        /// Runs only when isEnableInitEvent is true, and isInitEvent stops double subscription.
        /// Before InitShowPositionInfo sets the flag, the call from OnEnable registers nothing;
        /// InitShowPositionInfo calls it again afterwards.
        /// </summary>
        public void InitEvent()
        {
            if (isInitEvent || isEnableInitEvent == false)
            {
                return;
            }
            isInitEvent = true;
            Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, OnLvUpdate);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemDragEnd, OnCheckPosition);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationDragonItemDragEnd, DragonCheckPosition);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormationViewOnRefresh, OnRefreshView);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, OnRoleFightUpdate);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemSelect, OnSelectCell);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormationViewDragonOnRefresh, OnRefreshDragonView);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormationDragonEffect, ShowDragonEffect);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShowFormationIconItem, ShowIconItem);
        }

        /// <summary>
        /// Clears isInitEvent so a later InitEvent can subscribe again. OnDisable, OnDestroy and
        /// the enemy-display methods call it.
        /// </summary>
        private void RemoveEvent()
        {
            isInitEvent = false;
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, OnLvUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemDragEnd, OnCheckPosition);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormationViewOnRefresh, OnRefreshView);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, OnRoleFightUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemSelect, OnSelectCell);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationDragonItemDragEnd, DragonCheckPosition);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormationViewDragonOnRefresh, OnRefreshDragonView);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormationDragonEffect, ShowDragonEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShowFormationIconItem, ShowIconItem);
        }

        /// <summary>
        /// The type of args[0] chooses the action. RoleData or MagicDragonData shows the icon and
        /// configures its FormationHeroItem with the scene camera. A bool only toggles visibility,
        /// and a Vector2 moves the anchored position. Any other type is ignored.
        /// </summary>
        private void ShowIconItem(params object[] args)
        {
            if (args[0] is RoleData)
            {
                RoleData roleData = args[0] as RoleData;
                mIconHeroItem.gameObject.SetActive(true);
                GameUtils.AddComponent<FormationHeroItem>(mIconHeroItem.gameObject).SetIconItem(roleData, SceneCamera);
            }
            else if (args[0] is MagicDragonData)
            {
                MagicDragonData dragonData = args[0] as MagicDragonData;
                mIconHeroItem.gameObject.SetActive(true);
                GameUtils.AddComponent<FormationHeroItem>(mIconHeroItem.gameObject).SetIconItem(dragonData, SceneCamera);
            }
            else if (args[0] is bool)
            {
                mIconHeroItem.gameObject.SetActive((bool)args[0]);
            }
            else if (args[0] is Vector2)
            {
                mIconHeroRect.anchoredPosition = (Vector2)args[0];
            }
        }

        /// <summary>
        /// Arguments are (true, path, isLeft) to show an effect and (false, isLeft) to hide one, so
        /// isLeft sits at a different index in each form.
        /// </summary>
        private void ShowDragonEffect(params object[] args)
        {
            bool state = (bool)args[0];
            if (state)
            {
                string path = (string)args[1];
                bool isLeft = (bool)args[2];
                if (isLeft)
                {
                    if (mDragonLeftEffect != null) Destroy(mDragonLeftEffect.gameObject);
                }
                else
                {
                    if (mDragonRightEffect != null) Destroy(mDragonRightEffect.gameObject);
                }
                ResourceTool.CreatObj(path, obj =>
                {
                    if (null == obj) return;
                    if (this == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    if (isLeft)
                    {
                        mDragonLeftEffect = obj.transform;
                    }
                    else
                    {
                        mDragonRightEffect = obj.transform;
                    }
                    // The spawned effect is given a delayed-destroy component with delayTime 5.
                    obj.AddComponent<ES_DelayDestroy>().delayTime = 5;
                    // SetParent keeps the world transform here, so localPosition is zeroed
                    // afterwards to centre the effect on its root.
                    obj.transform.SetParent(isLeft ? mDragonLeftEffectRoot : mDragonRightEffectRoot);
                    obj.transform.localPosition = Vector3.zero;
                }, ELoadType.Default);
            }
            else
            {
                bool isLeft = (bool)args[1];
                if (isLeft)
                {
                    if (mDragonLeftEffect != null) Destroy(mDragonLeftEffect.gameObject);
                }
                else
                {
                    if (mDragonRightEffect != null) Destroy(mDragonRightEffect.gameObject);
                }
            }
        }

        /// <summary>
        /// Toggles the models of every item created so far.
        /// </summary>
        public void SetAllModel(bool _state)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].SetModelActive(_state);
            }
        }

        /// <summary>
        /// Type, index and data are stored before InitScene, because InitShowPositionInfo reads
        /// them from its callback. _init becomes initItem and decides whether the slots are filled
        /// with formation data.
        /// </summary>
        public void OnInitView(int formationIndex, ShowFormationType _type, CallBack _call = null , bool _init = true)
        {
            mFormationType = _type;
            m_currentFormationIndex = formationIndex;
            m_FormationData = FormationManager.Instance.FormationDic[formationIndex];
            InitScene(() =>
            {
                InitShowPositionInfo(_init);
                if (_call != null)
                    _call.Invoke();
            });
        }


        /// <summary>
        /// A null texture changes nothing. It needs the scene loaded, since mSkyBoxMaterial is set
        /// in InitScene.
        /// </summary>
        public void InitSkyBox(Texture _texture)
        {
            if (_texture == null) return;
            mSkyBoxMaterial.mainTexture = _texture;
            mSkyBoxMesh.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only stores enemy data. InitEnemyShowHeroInfo and InitEnemyShowDragonInfo apply it
        /// later.
        /// </summary>
        public void OnInitView(List<FightRoleData> _dataList , long _dragonSid)
        {
            m_EnemyFormationData = _dataList;
            m_EnemyMagicDragonSid = _dragonSid;
        }

        /// <summary>
        /// Acts only when exactly one argument, the formation key, is passed.
        /// </summary>
        public void OnRefreshView(params object[] args)
        {
            if (args.Length == 1)
            {
                int formationIndex = (int)args[0];
                RefreshView(formationIndex);
            }
        }

        /// <summary>
        /// Arguments are (formationKey, optional force). A different formation id or force
        /// re-creates the dragon slot from the new data and switches m_FormationData; otherwise the
        /// dragon slot is only refreshed. Hero slots are untouched.
        /// </summary>
        public void OnRefreshDragonView(params object[] args)
        {
            if (null == this) return;
            if (args.Length >= 1)
            {
                int formationIndex = (int)args[0];
                bool _isForce = false;
                if (args.Length >= 2) _isForce = (bool)args[1];
                m_currentFormationIndex = formationIndex;
                var formationData = FormationManager.Instance.FormationDic[formationIndex];
                if (m_FormationData.id != formationData.id || _isForce)
                {
                    m_FormationData = formationData;
                    itemList[FormationData.formationHeroMaxCount].InitMagicDragon(formationData.mMagicDragonID, formationData , this, mFormationType);
                }
                else
                {
                    itemList[FormationData.formationHeroMaxCount].OnRefreshDragon(m_FormationData.mMagicDragonID ,m_FormationData);
                }
            }
        }

        public void RefreshView(int formationIndex)
        {
            m_currentFormationIndex = formationIndex;
            RefreshShowPositionInfo(FormationManager.Instance.FormationDic[formationIndex]);
        }

        /// <summary>
        /// Each entry fires after its delay through TimerManager; at that point it runs StartCall,
        /// starts update polling and plays the state named after its Type. An empty list returns
        /// before the mask is raised. With slgSwitchFormation, TakeRD starts at 0, TakeXR at 0.5
        /// and TakeRU at 2.1, and the finish callback waits for TakeRU.
        /// </summary>
        public void PlaySwitchAnimation(List<AnimationInfo> _animationType, CallBack _call = null , AnimationInfo _maxInfo = null )
        {
            if (mSceneAnimator.runtimeAnimatorController == null)
            {
                // The controller is assigned when this load completes, which may be after this
                // method returns.
                AorLoadObj("Animator/Formation/buzhen", (con => {
                    mSceneAnimator.runtimeAnimatorController = con as RuntimeAnimatorController;
                }), ELoadType.Default);
            }

            if (_animationType.Count == 0) return;

            AnimationInfo maxInfo = _maxInfo;
            if (maxInfo == null) {
                // Index 2 is the default finish target, so a list with fewer than three entries
                // needs _maxInfo.
                maxInfo = _animationType[2];
            }

            for (int i = 0; i < _animationType.Count; i++)
            {
                // _info and aniName are declared inside the loop, so each timer closure keeps its
                // own entry.
                AnimationInfo _info = _animationType[i];
                float delayTime = _info.DelayTime;
                string aniName = _info.Type.ToString();
                TimerManager.AddTimer(delayTime, () => {
                    if (_info.StartCall != null) _info.StartCall.Invoke();
                    StartCoroutine(YieldUpdateCall(mSceneAnimator, _info));
                    mSceneAnimator.Play(aniName, _info.Layer);
                }, true, false);
            }

            // The watcher starts at once and polls each frame until the target state is current
            // and finished. When done, it resets layer 0 to the None state.
            StartCoroutine(YieldAniFinish(mSceneAnimator, maxInfo.Type.ToString(), maxInfo.Layer, () => {
                if (_call != null) _call.Invoke();
            } , new List<int> { 0 }));
            // Raises the window mask now; YieldAniFinish lowers it when the target animation ends.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetFormationWindowMask, true);
        }

        /// <summary>
        /// Waits one frame and then checks the layer's current state. A finish needs a matching
        /// name and normalizedTime above 1, past one full play. Otherwise a fresh coroutine of
        /// itself is started, so polling goes on as long as the state has not finished.
        /// </summary>
        public IEnumerator YieldAniFinish(Animator ani, string aniName , int _layer  , CallBack _call , List<int> resetLayer = null)
        {
            yield return null;
            AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(_layer);
            if (info.IsName(aniName) && info.normalizedTime > 1)
            {
                if (_call != null)
                {
                    _call.Invoke();
                }
                isSwitchAnimation = false;
                if (resetLayer != null)
                {
                    for (int i = 0; i < resetLayer.Count; i++)
                    {
                        int _index = resetLayer[i];
                        // The reset goes through mSceneAnimator, not the ani argument.
                        mSceneAnimator.Play(ShowFormationAnimationType.None.ToString(), _index);
                    }
                }
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetFormationWindowMask, false);
            }
            else
            {
                StartCoroutine(YieldAniFinish(ani, aniName, _layer, _call, resetLayer));
            }
        }

        /// <summary>
        /// Each frame while the entry's state is current, it fires and removes every callback whose
        /// TriggerValue is at or below normalizedTime. For example, 0.5 fires once the state
        /// reaches 0.62. Polling stops when the list empties or the state no longer matches, and
        /// callbacks left at that point do not fire.
        /// </summary>
        public IEnumerator YieldUpdateCall(Animator ani, AnimationInfo _info)
        {
            yield return null;
            string aniName = _info.Type.ToString();
            int _layer = _info.Layer;
            AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(_layer);

            if (info.IsName(aniName) && _info.UpdateList != null && _info.UpdateList.Count > 0)
            {
                float normalValue = info.normalizedTime;
                // Walks backwards so removing an entry does not skip the next one.
                for (int i = _info.UpdateList.Count - 1; i >= 0; i-- )
                {
                    AnimationUpdateCall _call = _info.UpdateList[i];
                    if (_call.TriggerValue <= normalValue)
                    {
                        if (_call.Call != null) _call.Call.Invoke();
                        _info.UpdateList.Remove(_call);
                    }
                }
                if (_info.UpdateList.Count > 0)
                {
                    StartCoroutine(YieldUpdateCall(ani, _info));
                }
            }
        }

		/// <summary>
		/// Requests formationHeroMaxCount hero items and then one dragon item under mModelUIRoot.
		/// Each item is named after its slot index, which ReOrder and OnSelectCell depend on.
		/// </summary>
		private void InitShowPositionInfo(bool _initItem)
        {
            if(null == this || isInit) return;
            isInit = true;
            initItem = _initItem;
            isEnableInitEvent = true;
            // Clears existing children first so old slot items are not kept next to the new ones.
            UIUtils.ClearChildren(mModelUIRoot);
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
				int slot = i;
				ResourceTool.CreatObj("TSUprefabs/FormationView/ShowFormationHeroItem", (obj) => {
					GameObject resObj = obj;
					// slot is copied per iteration, so each callback uses the i of the request
					// that started it.
					int index = slot;
					resObj.transform.SetAsLastSibling();
					resObj.transform.localScale = Vector3.one;
					resObj.transform.localPosition = Vector3.zero;
					var item = GameUtils.AddComponent<ShowFormationPanelItem>(resObj);
					// Setting a component's name renames its GameObject, giving the numeric slot
					// key read by ReOrder and OnSelectCell.
					item.name = index.ToString();
					// Items enter itemList in callback order. The class reads index
					// formationHeroMaxCount as the dragon slot and lower indices as hero slots.
					itemList.Add(item);
                    if (_initItem)
                    {
                        item.InitItemHero(m_FormationData, index, this, mFormationType, true);
                    }
				}, ELoadType.Default, true, mModelUIRoot);
            }
			ResourceTool.CreatObj("TSUprefabs/FormationView/ShowFormationHeroItem", (obj) => {
				GameObject resObj = obj;
				resObj.transform.SetAsLastSibling();
				resObj.transform.localScale = Vector3.one;
				resObj.transform.localPosition = Vector3.zero;
				var item = GameUtils.AddComponent<ShowFormationPanelItem>(resObj);
				// The dragon item takes the index just past the last hero slot, for example 12 if
				// formationHeroMaxCount were 12.
				item.name = FormationData.formationHeroMaxCount.ToString();
				itemList.Add(item);
                if (_initItem)
                {
                    item.InitMagicDragon(m_FormationData.mMagicDragonID, m_FormationData, this, mFormationType);
                }
			}, ELoadType.Default, true, mModelUIRoot);
            // Subscription happens only here, because this method has just set isEnableInitEvent.
            InitEvent();
			// Sorts whatever children root holds at this moment, ordering them by their numeric
			// names.
			ReOrder();
		}

        /// <summary>
        /// Switches the view to showing the enemy, so event handling is disabled. For positions
        /// _index to _index + _num - 1, the first enemy entry with that positionIndex is placed in
        /// the row-mirrored slot from RotateIndex; positions with no enemy are skipped.
        /// </summary>
        public void InitEnemyShowHeroInfo(int _index, int _num)
        {
            if(null == this) return;
            isEnableInitEvent = false;
            RemoveEvent();
			if (m_EnemyFormationData != null)
			{
				List<int> indexList = new List<int>();
                for (int i = _index; i < _index + _num; i++)
                {
                    int index = m_EnemyFormationData.FindIndex(v => v.positionIndex == i);
                    if (index != -1)
					{
                        indexList.Add(index);
					}
                }
				for (int i = 0; i < indexList.Count; i++)
				{
					var index = indexList[i];
					var roleData = m_EnemyFormationData[index];
                    var realIndex = RotateIndex(roleData.positionIndex);
                    itemList[realIndex].gameObject.SetActive(true);
					itemList[realIndex].InitItemHero(roleData, this, realIndex);
				}
			}
        }

        /// <summary>
        /// Reverses row order in a grid of four columns and keeps the column. If
        /// formationHeroMaxCount were 12, _max is 2: index 1 gives |0 - 2| * 4 + 1 = 9, and index 9
        /// gives back 1.
        /// </summary>
        private int RotateIndex(int _index)
        {
            int fixNum = 4;
            int _max = FormationData.formationHeroMaxCount / fixNum - 1;
            int _realIndex = 0;
            _realIndex = Mathf.Abs(_index / 4 - _max) * fixNum + _index % fixNum;
            return _realIndex;
        }

        /// <summary>
        /// Like the hero version, this turns off event handling before filling the dragon slot with
        /// the stored enemy dragon sid.
        /// </summary>
        public void InitEnemyShowDragonInfo()
        {
            if(null == this) return;
            isEnableInitEvent = false;
            RemoveEvent();
			itemList[FormationData.formationHeroMaxCount].InitEnemyMagicDragon(m_EnemyMagicDragonSid , this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribes only after InitShowPositionInfo has allowed it, since InitEvent checks
            // isEnableInitEvent.
            InitEvent();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Unsubscribing while hidden stops drag and refresh events from reaching an inactive
            // view.
            RemoveEvent();
        }

        /// <summary>
        /// num is an exclusive end index, not a count: _index 4 and num 8 touch items 4 to 7.
        /// </summary>
        public void SetModelAndModelUIState(bool _state , int num, int _index = 0)
        {
            for (int i = _index; i < num; i++)
            {
                ShowFormationPanelItem item = itemList[i];
                item.gameObject.SetActive(_state);
                item.SetModelActive(_state);
                item.SetInfoState(_state);
            }
        }

        /// <summary>
        /// Needs initItem. A different formation id re-initialises every hero slot, passing false
        /// instead of the creation-time true, and the dragon slot. The same id only refreshes them.
        /// OnLvUpdate passes m_FormationData itself, so it always takes the refresh branch.
        /// </summary>
        private void RefreshShowPositionInfo(FormationData formationData)
        {
            if(null == this || m_FormationData == null) return;
            if(!initItem) return;
            if (m_FormationData.id != formationData.id)
            {
                m_FormationData = formationData;
                for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
                {
                    itemList[i].InitItemHero(m_FormationData, i, this, mFormationType, false);
                }
                itemList[FormationData.formationHeroMaxCount].InitMagicDragon(formationData.mMagicDragonID ,formationData , this , mFormationType);
            }
            else
            {
                for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
                {
					itemList[i].OnRefreshItem(m_FormationData);
                }
                itemList[FormationData.formationHeroMaxCount].OnRefreshDragon(m_FormationData.mMagicDragonID , m_FormationData);
            }
			ReOrder();
        }

        /// <summary>
        /// Unlike SetModelAndModelUIState, _num here is a count: _index 4 and _num 4 touch items 4
        /// to 7. It does not check initItem.
        /// </summary>
        public void RefreshShowHeroPositionInfo(int _formationId, int _index, int _num)
        {
            m_currentFormationIndex = _formationId;
            m_FormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            for (int i = _index; i < _index + _num; i++)
            {
                ShowFormationPanelItem item = itemList[i];
                item.gameObject.SetActive(true);
                item.InitItemHero(m_FormationData, i, this, mFormationType, false);
            }
        }

		/// <summary>
		/// Moving each child to last in ascending numeric order leaves siblings sorted by slot
		/// index, which sets UI draw order. Names "10", "2", "0" end up as 0, 2, 10, not in string
		/// order.
		/// </summary>
		public void ReOrder()
		{
			var modelRoot = transform.Find("root");
			List<Transform> uiItemList = new List<Transform>();
			for (int i = 0; i < modelRoot.childCount; i++)
			{
                var item = modelRoot.GetChild(i);
                uiItemList.Add(item);
            }
			uiItemList = uiItemList.OrderBy(v => StringUtils.Str2Int(v.name)).ToList();
            for (int i = 0; i < uiItemList.Count; i++)
            {
                uiItemList[i].SetAsLastSibling();
            }
		}

        private void OnLvUpdate(params object[] args)
        {
            // Redraws the shown formation after a level change.
            RefreshShowPositionInfo(m_FormationData);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < itemList.Count; i++)
            {
                ShowFormationPanelItem item = itemList[i];
                UnityEngine.Object.Destroy(item.gameObject);
            }
            // Picks the next tip index; Random.Range with ints excludes its upper bound, so the
            // result lies in 0 to Count - 1.
            if (FormationData.TipConfigList.Count > 0)
            {
                FormationData.tipIndex = UnityEngine.Random.Range(0, FormationData.TipConfigList.Count);
            }
            if (m_SceneManager != null)
            {
                m_SceneManager.RemoveScene(m_SceneRoot);
            }
            if (mSkyBoxMaterial != null)
            {
                // Destroys the per-renderer material instance taken in InitScene.
                Destroy(mSkyBoxMaterial);
            }

            RemoveEvent();
        }

        /// <summary>
        /// There are three forms. A string slot index highlights that item directly. A world point,
        /// with an optional SoldierType, highlights the nearest slot within CheckDistance if the
        /// rules allow it and hides the frame otherwise. Empty args hide the frame. A single
        /// argument of any other type changes nothing.
        /// </summary>
        private void OnSelectCell(params object[] args)
        {
            if(null == this) return;
            if (args.Length >= 1)
            {
                if (args[0] is string)
                {
                    //选中
                    string index = (string)args[0];
                    Transform selectedCell = itemList[StringUtils.ToInt(index)].transform;
                    Vector2 size = selectedCell.GetComponent<RectTransform>().sizeDelta;
                    SelectCell.Find("image").GetComponent<RectTransform>().sizeDelta = size;
                    // The frame is parented into the slot item so it follows it, sized to match
                    // its RectTransform.
                    SelectCell.SetParent(selectedCell, false);
                    SelectCell.localPosition = Vector3.zero;
                    SelectCell.gameObject.SetActive(true);
                }

                if (args[0] is Vector3)
                {
                    Vector3 point = (Vector3)args[0];
                    SoldierType _type = SoldierType.None;
                    if (args.Length > 1)
                    {
                        _type = (SoldierType)args[1];
                    }
                    Transform _target = null;
                    float distance = CheckDistance;
					// Uses a strict less-than and includes the dragon slot. The drop handlers
					// accept an equal distance instead.
					for (int i = 0; i < mModelRoot.childCount; i++)
					{
                        Transform child = mModelRoot.GetChild(i);
                        float _dis = Vector3.Distance(child.position, point);
                        if (_dis < distance)
                        {
                            distance = _dis;
                            _target = child;
                        }
                    }
                    if (null != _target)
                    {
						List<AttackDistance> distanceList = GameUtils.GetAttackDistanceBySoldierType(_type);
                        // Slot objects in mModelRoot must be named with their numeric index.
                        int _index = Convert.ToInt32(_target.name);
                        AttackDistance currentIndexDistance = GameUtils.GetAttackDistanceByIndex(_index);
                        bool isEmpty = m_FormationData.PositionDataArray[_index].State == -1;
                        // 判断位置上是不是空的 && 当前点上的攻击距离 在 角色的一种攻击距离之内
                        if (!isEmpty && distanceList.Contains(currentIndexDistance) && GameUtils.IsAttackDistanceEqual(distanceList[0], currentIndexDistance))
						{
							//判断格子是否已经在阵型中
                            bool _canSelect = _type == SoldierType.None ?
                                _index == FormationData.formationHeroMaxCount :
                                    (m_FormationData.GetRoleList().Count < FormationData.maxInFormationCount ||
                                    (m_FormationData.GetRoleList().Count >= FormationData.maxInFormationCount && m_FormationData.GetToBallteByIndex(_index))) ;
                            // SoldierType.None can select only the dragon slot. Other types can
                            // select a hero slot while the formation has fewer than
                            // maxInFormationCount roles, or when it is full and GetToBallteByIndex
                            // holds for that slot.
                            if (_canSelect)
                            {
                                Transform selectedCell = itemList[_index].transform;
                                Vector2 size = selectedCell.GetComponent<RectTransform>().sizeDelta;
                                SelectCell.Find("image").GetComponent<RectTransform>().sizeDelta = size;
                                SelectCell.SetParent(selectedCell, false);
                                SelectCell.localPosition = Vector3.zero;
                                SelectCell.gameObject.SetActive(true);
                                return;
                            }
						}
						// A failing rule hides the frame and parks it back under this view.
						SelectCell.SetParent(m_Transform, false);
                        SelectCell.gameObject.SetActive(false);
                        return;
                    }
                    else
                    {
                        SelectCell.SetParent(m_Transform, false);
                        SelectCell.gameObject.SetActive(false);
                        return;
                    }
                }
            }
            else
            {
                SelectCell.SetParent(m_Transform, false);
                SelectCell.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// 移动完成后调用此处，独立按钮操作不需要调用此方法
        /// </summary>
        private void OnCheckPosition(params object[] args)
        {
            // Arguments are (dropPoint, heroUid, optional bool). A destroyed view, fewer than two
            // arguments or a false third argument reports false through OnCheckPositionCall.
            if (null == this)
            {
                if (OnCheckPositionCall != null)
                    OnCheckPositionCall.Invoke(false);
                return;
            }
            if (args.Length < 2)
            {
                if (OnCheckPositionCall != null)
                    OnCheckPositionCall.Invoke(false);
                return;
            }
            if (args.Length > 2)
            {
                if (!(bool)args[2])
                {
                    if (OnCheckPositionCall != null)
                        OnCheckPositionCall.Invoke(false);
                    return;
                }
            }
            // Needs an editable formation with no more than maxInFormationCount roles; otherwise
            // only a state tip is shown.
            if (m_FormationData.CanEdite() && m_FormationData.GetRoleList().Count <= FormationData.maxInFormationCount)
            {
                Vector3 point = (Vector3)args[0];
                string m_FocusHeroUid = (string)args[1];
                float distance = CheckDistance;
                Transform targetPos = null;
                // Only hero slots are searched, and a child named as the dragon slot is skipped,
                // so heroes never drop onto it.
                for (int i = 0 ; i < FormationData.formationHeroMaxCount; i++)
                {
                    Transform child = mModelRoot.GetChild(i);
                    if(child.name.Equals(FormationData.formationHeroMaxCount.ToString())) continue;
                    float _dis = Vector3.Distance(point, child.position);
                    if (_dis <= distance)
                    {
                        distance = _dis;
                        targetPos = child;
                    }
                }

                PositionData m_targetPositionData;
                if (null != targetPos)
                {
                    m_targetPositionData = m_FormationData.PositionDataArray[StringUtils.Str2Int(targetPos.name)];
                }
                else
                {
                    if (OnCheckPositionCall != null)
                        OnCheckPositionCall.Invoke(false);
                    return;
                }
                var window = ShowWindowManager.Instance.FindWindow(Def.eWindowType.LevelFormationView, null);
                if (window != null)
                {
                    var levelFormationView = window.GetComponent<LevelFormationView>();
                    if(levelFormationView != null)
                    {
                        // While the level formation window is in guide mode, a drop onto an
                        // occupied slot is rejected.
                        if (levelFormationView.IsGuide == true && m_targetPositionData.roleData != null)
                        {
                            if (OnCheckPositionCall != null)
                                OnCheckPositionCall.Invoke(false);
                            return;
                        }
                    }
                }
                // A full formation cannot take a hero into an empty slot. With a maximum of 5 and
                // 5 roles placed, only a swap onto an occupied slot goes on.
                if (m_FormationData.GetRoleList().Count == FormationData.maxInFormationCount && m_targetPositionData.roleData == null)
                {
                    if (OnCheckPositionCall != null)
                        OnCheckPositionCall.Invoke(false);
                    return;
                }
                RoleData _roleData = BagManager.Inst.GetRoleDataByUid(m_FocusHeroUid);

				// The hero's commander type gives its allowed attack distances, and the target
				// slot's distance must be one of them.
				List<AttackDistance> distanceList = GameUtils.GetAttackDistanceBySoldierType((SoldierType)_roleData.baseConfig.commanderType);
				AttackDistance currentIndexDistance = GameUtils.GetAttackDistanceByIndex(StringUtils.Str2Int(targetPos.name));
                ReOrder();
				if (!distanceList.Contains(currentIndexDistance))
				{
                    if (OnCheckPositionCall != null)
                        OnCheckPositionCall.Invoke(false);
					return;
				}

                if (m_targetPositionData != null && m_targetPositionData.Index != FormationData.formationHeroMaxCount)
                {
                    GameAudioManager.Inst.PlayAudioByID(111);
                    switch (mFormationType)
                    {
                        case ShowFormationType.SlgFormation:
                            // The request sends Index + 1, so slot 0 goes out as 1. The callback
                            // records the replaced role and the fighting value first, frees the
                            // target slot, takes the hero out of any formation it was in, places
                            // it, and reports the fighting difference. A first argument of 1 means
                            // the slot was empty and 0 a replacement.
                            GameNetBase.getNet<FormationNet>().ChangeCardInSameFormation(m_FocusHeroUid, m_currentFormationIndex, m_targetPositionData.Index + 1, () => {
                                RoleData _replacedRole = FormationManager.Instance.FormationDic[m_currentFormationIndex].GetRole(m_targetPositionData.Index);
                                int rankBefore = FormationManager.Instance.GetTheFightingOfForamtion(m_currentFormationIndex);
                                FormationManager.Instance.SetRoleOutFormation(m_currentFormationIndex, m_targetPositionData.Index, false);
                                if (_roleData.IsInFormation)
                                {
                                    GameAudioManager.Inst.PlayAudioByID(111);
                                    FormationManager.Instance.SetRoleOutFormation((int)_roleData.CurrentFormationIndex, (int)_roleData.CurrentPositionIndex, false);
                                }
                                FormationManager.Instance.SetRoleInFormation(m_currentFormationIndex, m_targetPositionData.Index, _roleData);

                                int upgrageHero = FormationManager.Instance.GetTheFightingOfForamtion(m_currentFormationIndex);
                                if (_replacedRole == null)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 1, _roleData, upgrageHero - rankBefore);
                                }
                                else
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 0, _roleData, upgrageHero - rankBefore);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _replacedRole);
                                }
                            });
                            break;
                        case ShowFormationType.LevelFormation:
                            // Always updates formation key 0 and does not free the hero's previous
                            // slot. It refreshes formation 0 and reports true through
                            // OnCheckPositionCall.
                            GameNetBase.getNet<FormationNet>().PveChangeCardInSameFormation(m_FocusHeroUid, m_targetPositionData.Index + 1, () => {
                                RoleData _replacedRole = FormationManager.Instance.FormationDic[0].GetRole(m_targetPositionData.Index);
                                int rankBefore = FormationManager.Instance.GetTheFightingOfForamtion(0);
                                FormationManager.Instance.SetRoleOutFormation(0, m_targetPositionData.Index, false);
                                FormationManager.Instance.SetRoleInFormation(0, m_targetPositionData.Index, _roleData);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, 0);
                                int upgrageHero = FormationManager.Instance.GetTheFightingOfForamtion(0);
                                if (_replacedRole == null)
                                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 1, _roleData, upgrageHero - rankBefore);
                                else{
                                    GameAudioManager.Inst.PlayAudioByID(111);
                                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationHeroStateUpdate, 0, _roleData, upgrageHero - rankBefore);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _replacedRole);
                                }
                                if (OnCheckPositionCall != null)
                                    OnCheckPositionCall.Invoke(true);
                            });
                            break;
                    }
                }
            }
            else
            {
                FormationManager.Instance.ShowFormationStateTip(m_FormationData);
            }
        }

        /// <summary>
        /// 移动完成后调用此处，独立按钮操作不需要调用此方法
        /// </summary>
        private void DragonCheckPosition(params object[] args)
        {
            // Arguments are (dropPoint, dragonSid, optional bool). Here a destroyed view or a
            // false third argument returns without any callback.
            if(null == this) return;
            if (args.Length > 2)
            {
                if (!(bool)args[2])
                    return;
            }
            if (m_FormationData.CanEdite())
            {
                Vector3 point = (Vector3)args[0];
                long sid = (long)args[1];
                float distance = CheckDistance;
                Transform root = mModelRoot;
                Transform targetPos = null;
                // Searches every slot, heroes included, and accepts only when the nearest one
                // within range is the dragon slot. A drop closer to a hero slot does nothing.
                for (int i = 0, max = root.childCount; i < max; i++)
                {
                    Transform child = root.GetChild(i);
                    float _dis = Vector3.Distance(point, child.position);
                    if (_dis <= distance)
                    {
                        distance = _dis;
                        targetPos = child;
                    }
                }
                if (null != targetPos && StringUtils.Str2Int(targetPos.name) == FormationData.formationHeroMaxCount)
                {
                    GameAudioManager.Inst.PlayAudioByID(111);
                    switch (mFormationType)
                    {
                        case ShowFormationType.SlgFormation:
                            // The sid goes out as an int. The callback swaps the dragon locally,
                            // refreshes the view by the shown formation id, and plays the exit
                            // effect for the previous dragon. A previous sid of 0 means there was
                            // none.
                            GameNetBase.getNet<FormationNet>().ChangeMagicDragon((int)sid,m_currentFormationIndex, () => {
                                long _magicDragonSid = FormationManager.Instance.SetMagicDragonOutFormation(m_currentFormationIndex);
                                FormationManager.Instance.SetMagicInFormation(m_currentFormationIndex, sid);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, (int)m_FormationData.id);
                                if (_magicDragonSid != 0)
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _magicDragonSid);
                            });
                            break;
                        case ShowFormationType.LevelFormation:
                            // The PVE request carries no formation key, but the local update still
                            // uses m_currentFormationIndex.
                            GameNetBase.getNet<FormationNet>().ChangeMagicDragonPve((int)sid, () => {
                                long _magicDragonSid = FormationManager.Instance.SetMagicDragonOutFormation(m_currentFormationIndex);
                                FormationManager.Instance.SetMagicInFormation(m_currentFormationIndex, sid);
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, (int)m_FormationData.id);
                                if (_magicDragonSid != 0)
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOutEffect, _magicDragonSid);
                            });
                            break;
                    }
                }
            }
            else
            {
                FormationManager.Instance.ShowFormationStateTip(m_FormationData);
            }
        }

        public Vector3 GetRolePointByIndex( int index )
        {
            // Clamps into the existing children, for example 20 with 13 children gives 12 and -1
            // gives 0. The result is a screen point in pixels, with z as depth from the camera.
            index = Mathf.Clamp( index , 0, mModelRoot.childCount - 1);
            return m_SceneCamera.WorldToScreenPoint(mModelRoot.GetChild(index).position);
        }
    }
}
