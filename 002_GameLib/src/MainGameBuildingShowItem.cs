/*
 * Drives the floating overlay for one city building area on the main scene: its name label, lock
 * and unlock hints, function bubble, two countdown bars and the resource fill-state objects. Init
 * binds a MajorCityBuildingItemData, and RefreshInfo then turns JudgeBuildingAreaState's result
 * into visible hints and scene effects. Those effects are stored on the shared data object rather
 * than on this component. StartCountDown and the timer callbacks it registers feed queue progress
 * into the bars until the left time reaches zero, while global events rebuild the bubble or fade
 * the name in and out. The child references resolved in OnAwake must exist before Init, and
 * OnDestroy removes the timers and handlers added by Init, OnStart and StartCountDown.
 */
using DG.Tweening;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MainGameBuildingShowItem : MonoSwitch
    {
        public static MainSceneView MainSceneView;
        public static RectTransform SubFloatLayer;


        /// <summary>
        /// Parent of both countdown bars and the function bubble. ShowBuildingName switches it on
        /// or off when its event targets this area, which shows or hides those children along with
        /// it.
        /// </summary>
        GameObject mActiveNode;
        ProgressBarHandler mBarHandler;
        ProgressBarHandler mBarHandler_1;
        Text mCountDown;
        Text mCountDown_1;
        BuildingItemData mBuildingItemData;
        MajorCityBuildingItemData mMajorItemData;
        /// <summary>
        /// mUpgradeData feeds the first bar for building upgrade or dismantle queues, and
        /// mUpgradeData_1 feeds the second bar for trade dock award box queues. StartCountDown
        /// picks one by queue type.
        /// </summary>
        MSGQueueItemData mUpgradeData, mUpgradeData_1;
        /// <summary>
        /// Its alpha is cross-faded against the name node: when the name fades in, the hint fades
        /// out, and the reverse.
        /// </summary>
        CanvasGroup mBuildingStateHint;
        GameObject mBuildingStateLock;
        GameObject mBuildingStateUnlock;
        AorButton mBuildingStateUnlockBtn, mBuildingStateLockBtn;
        /// <summary>
        /// Function bubble whose red point type InitBuildingBubble picks from the building SID. The
        /// event handlers only re-initialise it, reset it or force it to recompute.
        /// </summary>
        RedPointPref mBuildingBubble;

        Transform cacheTrans;

        /// <summary>
        /// 建筑名的节点
        /// </summary>
        private CanvasGroup mBuildingNameNode;
        private Text mBuildingName;
        /// <summary>
        /// Holds the name fade-out that is running or scheduled, and is null when none is pending.
        /// ShowBuildingName uses this to choose between a plain fade-in and first killing this
        /// tween.
        /// </summary>
        private Tweener showNameTweener;

        private Transform mUnLockEffectRoot;
        /// <summary>
        /// Looping particle created under mUnLockEffectRoot when the UnLock hint is first shown,
        /// then kept across later state changes.
        /// </summary>
        private GameObject mShowUnlockEffect;

        /// <summary>
        /// Resolves every child node by a fixed path. If a path is missing from the prefab, Find
        /// returns null and the next member access throws, so renaming prefab nodes requires
        /// changing these strings. The name node starts fully transparent and both bars start
        /// hidden until a fade or a countdown shows them.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            cacheTrans = transform;

            mActiveNode = cacheTrans.Find("ActiveNode").gameObject;
            
            mBuildingNameNode = cacheTrans.Find("NameNode").GetComponent<CanvasGroup>();
            mBuildingNameNode.alpha = 0;
            mBuildingName = mBuildingNameNode.transform.Find("NameWriting").GetComponent<AorText>();

            mBarHandler = mActiveNode.transform.Find("BuildingUpgradeBar").GetComponent<ProgressBarHandler>();
            mBarHandler.gameObject.SetActive(false);

            mBarHandler_1 = mActiveNode.transform.Find("BuildingUpgradeBar_1").GetComponent<ProgressBarHandler>();
            mBarHandler_1.gameObject.SetActive(false);

            mCountDown = mActiveNode.transform.Find("BuildingUpgradeBar/CountDown/Writing").GetComponent<Text>();
            mCountDown_1 = mActiveNode.transform.Find("BuildingUpgradeBar_1/CountDown/Writing").GetComponent<Text>();

            mBuildingStateHint = cacheTrans.Find("BuildingStateHint").GetComponent<CanvasGroup>();
            mBuildingStateLock = mBuildingStateHint.transform.Find("Lock").gameObject;
            mBuildingStateUnlock = mBuildingStateHint.transform.Find("UnLock").gameObject;
            mUnLockEffectRoot = mBuildingStateUnlock.transform.Find("effect");

            mBuildingStateUnlockBtn = mBuildingStateUnlock.transform.GetComponent<AorButton>();
            mBuildingStateLockBtn = mBuildingStateLock.transform.GetComponent<AorButton>();

            mBuildingBubble = mActiveNode.transform.Find("BuildingFunctionHint").GetComponent<RedPointPref>();

            // The Lock and UnLock hints share one click handler, so both open the same circle menu
            // for this area.
            mBuildingStateUnlockBtn.onClick.AddListener(OnStateHintClick);
            mBuildingStateLockBtn.onClick.AddListener(OnStateHintClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The name event is registered once per component here rather than in Init. OnDestroy
            // removes it together with the events added in Init.
            AppMain.Instance.GlobalEvent.AddEvent(eName.ShowBuildingName, ShowBuildingName);
        }

        /// <summary>
        /// 显示建筑
        /// </summary>
        /// <param name="_MajorBuildingItemData"></param>
        public void Init(MajorCityBuildingItemData _MajorBuildingItemData)
        {
            // mBuildingItemData is cached from the area data here, and every later state check
            // reads it. Init must therefore run before RefreshInfo, the countdown ticks and the
            // harvest callback.
            mMajorItemData = _MajorBuildingItemData; 
            mBuildingItemData = _MajorBuildingItemData.BuildingAreaItemData.BuildingItemData;

            gameObject.SetActive(true);
            // Only resource buildings and empty areas get the harvest timer. OnShowHarvest
            // rechecks unlock state and resource type itself before changing anything.
            if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingItemData.SID) || mMajorItemData.BuildingAreaItemData.IsEmptyArea())
            {
                TimerManager.AddTimer(1f, OnShowHarvest);
            }

            // The name offset needs at least three entries (x, y, z) and the unlock hint offset at
            // least two (x, y). Shorter config arrays, including empty ones, leave the current
            // placement untouched.
            int[] Pos = mBuildingItemData.GetNameShowOffset();
            if (Pos.Length > 2)
            {
                _MajorBuildingItemData.ShowFloatingItem.SetFloatChild(mBuildingNameNode.transform, new Vector3(Pos[0], Pos[1], Pos[2]), Main.Inst.GetManager<AorUIManager>().UICamera);
            }

            int[] Pos1 = mBuildingItemData.ConfigData.UnlockShowOffset;
            if (Pos1.Length > 1)
            {
                mBuildingStateHint.GetComponent<RectTransform>().anchoredPosition = new Vector2(Pos1[0], Pos1[1]);
            }
            // The bubble is set up first, then RefreshInfo sets the name text and runs the state
            // switch. The three events added below are removed again in OnDestroy.
            InitBuildingBubble();
            RefreshInfo();
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.CancelBuild, CancleBuildingBubbleEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, ReachVipCanFreeSpeedTimeEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SelfAskSoiciayHelpDataChange, SelfAskSoiciayHelpDataChangeEvent);
        }

        /// <summary>
        /// 收获按钮
        /// </summary>
        public void OnHarvestBtn()
        {
            mBuildingBubble.OnResBuildingHarvest(false);
        }

        /// <summary>
        /// 建筑开启状态下过渡飘X可收获的状态---这时候不可点击收获，红点的点击交给主页面管理
        /// </summary>
        public void OnJustShowHarvetFly(int _ResHasOutPutTime)
        {
            mBuildingBubble.OnJustShowHarvestFly(_ResHasOutPutTime);
        }

        /// <summary>
        /// The payload is {server ID, sync type}. Both entries go through ToString and Parse, so a
        /// boxed int, a boxed long or a numeric string all work, while a non-numeric value throws
        /// FormatException. The bubble is rebuilt only when the ID is this building's, the building
        /// is a resource type, and the sync type is 1.
        /// </summary>
        private void InitBuildingBubbleEvent(params object[] _Args)
        {
            long BindingServerID = long.Parse(_Args[0].ToString());
            int BindingSyncType = int.Parse(_Args[1].ToString());
            if (mBuildingItemData.SID == BindingServerID && BuildingManager.Inst.IsResourceBuilding((BuildingSID)BindingServerID) && BindingSyncType == 1)
            {
                InitBuildingBubble();
            }
        }

        private void CancleBuildingBubbleEvent(params object[] _Args)
        {
            // This compares against the area SID, not the building SID that the other handlers
            // use. A match resets the bubble to RedPointType.None.
            long CastELEMENTID = long.Parse(_Args[0].ToString());
            if (CastELEMENTID == mMajorItemData.BuildingAreaItemData.BuildingAreaSID)
            {
                mBuildingBubble.Init(RedPointType.None);
            }
        }

        /// <summary>
        /// A queue of this building (its SID) reaching the free speed-up time during play: the
        /// bubble is worked out again and shows its free finish.
        /// </summary>
        private void ReachVipCanFreeSpeedTimeEvent(params object[] _Args)
        {
            // Only the second entry is read, so the payload needs at least two entries.
            if (long.Parse(_Args[1].ToString()) == mBuildingItemData.SID)
            {
                mBuildingBubble.ForceUpdateData();
            }
        }

        /// <summary>
        /// The guild's help asked for this building changed (asked, or its queue gone; its
        /// upgrade: {1, SID}, its function's queue: {SID, queue}): the bubble is worked out again.
        /// </summary>
        private void SelfAskSoiciayHelpDataChangeEvent(params object[] _Args)
        {
            // The || short-circuits, so the second entry is parsed only when the first one does
            // not match this building's SID.
            if (long.Parse(_Args[0].ToString()) == mBuildingItemData.SID || long.Parse(_Args[1].ToString()) == mBuildingItemData.SID)
            {
                mBuildingBubble.ForceUpdateData();
            }
        }

        /// <summary>
        /// The config bubble offset is added to the current local position rather than assigned, so
        /// each call shifts the bubble by that offset once more. After that, a red point type is
        /// picked from the building SID.
        /// </summary>
        public void InitBuildingBubble()
        {
            long SID = mMajorItemData.BuildingAreaItemData.BuildingItemData.SID;
            if (mBuildingItemData.ConfigData.BubbleShowOffset.Length > 1)
            {
                mBuildingBubble.transform.localPosition += new Vector3(mBuildingItemData.ConfigData.BubbleShowOffset[0], mBuildingItemData.ConfigData.BubbleShowOffset[1], 0);
            }

            // Named function buildings map one-to-one to their own red point types. KnightGlory
            // uses the salary pop type and HeroPalace the hero palace main type instead of a
            // BuildingBubble_ entry.
            switch ((BuildingSID)SID)
            {
                case BuildingSID.DefensiveWall:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_DefensiveWall);
                    break;
                case BuildingSID.Altar:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Altar);
                    break;
                case BuildingSID.MarketPlace:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Market);
                    break;
                case BuildingSID.Barrack:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Barrack);
                    break;
                case BuildingSID.Invalides:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Invalides);
                    break;
                case BuildingSID.TechnologyAcademy:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Technology);
                    break;
                case BuildingSID.Lottery:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WineShop);
                    break;
                case BuildingSID.LordMansion:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_LordMansion);
                    break;
                case BuildingSID.WareHouse:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WareHouse);
                    break;
                case BuildingSID.TradeDock:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_TradeDock);
                    break;
                case BuildingSID.WarHall:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_WarHall);
                    break;
                case BuildingSID.EagleTower:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_EagleTower);
                    break;
                case BuildingSID.DrillGround:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_DrillGround);
                    break;
                case BuildingSID.HeroPalace:
                    mBuildingBubble.InitBuildingBubble(RedPointType.HeroPalaceMainRedPoint);
                    break;
                case BuildingSID.KnightGlory:
                    mBuildingBubble.InitBuildingBubble(RedPointType.Official_SalaryPop);
                    break;
                case BuildingSID.Carnival:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Carnival);
                    break;
                case BuildingSID.Sociaty:
                    mBuildingBubble.InitBuildingBubble(RedPointType.BuildingBubble_Sociaty);
                    break;
                default:
                    // Other SIDs get a resource bubble keyed by the area SID when the building is
                    // a resource type, or when the area config's first BuildType is not -1. An
                    // empty BuildType array or a leading -1 leaves the bubble without an init call
                    // here.
                    if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)SID) || (mMajorItemData.BuildingAreaItemData.BaseConfig.BuildType.Length != 0 && mMajorItemData.BuildingAreaItemData.BaseConfig.BuildType[0] != -1))
                        mBuildingBubble.InitBuildingBubbleResource(mMajorItemData.BuildingAreaItemData.BuildingAreaSID);
                    break;
            }
        }

        /// <summary>
        /// Areas whose config needs building skip the Lock state entirely. They are UnOpen until
        /// IsCanBuild holds, then IsInUnLocking while unlocking, and Unlock afterwards.
        /// </summary>
        BuildingAreaState JudgeBuildingAreaState()
        {
            if (mMajorItemData.BuildingAreaItemData.BaseConfig.IsNeedBuild)
            {
                if (!mMajorItemData.BuildingAreaItemData.IsCanBuild())
                    return BuildingAreaState.UnOpen;
                else if (mMajorItemData.BuildingAreaItemData.BuildingItemData.IsInUnlock())
                    return BuildingAreaState.IsInUnLocking;
                else
                    return BuildingAreaState.Unlock;
            }

            // For other buildings IsUnLock is checked first, so an unlocked building reports
            // Unlock even if IsInUnlock also holds. A building that can unlock reports
            // IsInUnLocking while in progress and Lock before that; anything else is UnOpen.
            if (mBuildingItemData.IsUnLock())
                return BuildingAreaState.Unlock;
            if (mBuildingItemData.IsCanUnlock())
            {
                if (mBuildingItemData.IsInUnlock())
                    return BuildingAreaState.IsInUnLocking;
                return BuildingAreaState.Lock;
            }

            return BuildingAreaState.UnOpen;
        }

        /// <summary>
        /// 控制变幻的时候！！
        /// </summary>
        /// <param name="_BuildingState"></param>
        void SetBuildingState(BuildingAreaState _BuildingState)
        {
            // Empty areas in UnOpen, Lock or Unlock show scene effects instead of the hints.
            // IsInUnLocking and every non-empty area take the else branch, which destroys those
            // effects and shows this overlay.
            var loadPath = "";            //创造未建造的特效
            if (mMajorItemData.BuildingAreaItemData.IsEmptyArea() && (_BuildingState == BuildingAreaState.UnOpen || _BuildingState == BuildingAreaState.Lock || _BuildingState == BuildingAreaState.Unlock))
            {
                mBuildingStateLock.gameObject.SetActive(false);
                // The effects live on mMajorItemData, not on this component. Each is loaded once
                // and afterwards only reactivated.
                if (mMajorItemData.NoBuildingEffect == null)
                {
                    loadPath = Def.NoBuildingEffectPath;
                    ResourceTool.CreatObj(loadPath, (_LoadEffect) =>
                    {
                        // this == null uses Unity's overloaded equality, which reports a destroyed
                        // component as null. If the item was destroyed while the asset was
                        // loading, the new object is destroyed instead of being attached; the same
                        // guard appears in the callbacks below.
                        if (this == null || _LoadEffect == null)
                        {
                            if (_LoadEffect != null)
                                Destroy(_LoadEffect);
                            return;
                        }

                        mMajorItemData.NoBuildingEffect = _LoadEffect;
                        mMajorItemData.NoBuildingEffect.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);
                    });
                }
                else
                {
                    mMajorItemData.NoBuildingEffect.SetActive(true);
                }

                // Lock has no case here: in an empty area it only shows the no-building effect and
                // leaves this overlay's active state unchanged.
                switch (_BuildingState)
                {
                    case BuildingAreaState.UnOpen:
                        gameObject.SetActive(false);
                        if (mMajorItemData.BuildingShowUnlockEffect != null)
                            mMajorItemData.BuildingShowUnlockEffect.SetActive(false);
                        if (mMajorItemData.BuildingShowLockEffect == null)
                        {
                            // The night or day variant is chosen only at load time, so an effect
                            // that is already loaded keeps its variant when it is reactivated.
                            loadPath = MainGameController.CurSceneNight ? Def.BuildingUnOpenEffectPath_Night : Def.BuildingUnOpenEffectPath_Day;
                            ResourceTool.CreatObj(loadPath, (_LoadEffect) =>
                            {
                                if (this == null || _LoadEffect == null)
                                {
                                    if (_LoadEffect != null)
                                        Destroy(_LoadEffect);
                                    return;
                                }

                                mMajorItemData.BuildingShowLockEffect = _LoadEffect;
                                mMajorItemData.BuildingShowLockEffect.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);
                            });

                        }
                        else
                        {
                            mMajorItemData.BuildingShowLockEffect.SetActive(true);
                        }
                        break;
                    case BuildingAreaState.Unlock:
                        gameObject.SetActive(false);
                        if (mMajorItemData.BuildingShowLockEffect != null)
                            mMajorItemData.BuildingShowLockEffect.SetActive(false);
                        if (mMajorItemData.BuildingShowUnlockEffect == null)
                        {
                            loadPath = Def.BuildingUnlockEffectPath;
                            ResourceTool.CreatObj(loadPath, (_LoadEffect) =>
                            {
                                if (this == null || _LoadEffect == null)
                                {
                                    if (_LoadEffect != null)
                                        Destroy(_LoadEffect);
                                    return;
                                }

                                mMajorItemData.BuildingShowUnlockEffect = _LoadEffect;
                                mMajorItemData.BuildingShowUnlockEffect.transform.SetParent(mMajorItemData.BuildingParentShowModel, false);
                            });
                        }
                        else
                        {
                            mMajorItemData.BuildingShowUnlockEffect.SetActive(true);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Leaving the empty-area states destroys all three scene effects stored on the
                // shared data.
                if (mMajorItemData.BuildingShowUnlockEffect != null) Destroy(mMajorItemData.BuildingShowUnlockEffect);
                if (mMajorItemData.BuildingShowLockEffect != null) Destroy(mMajorItemData.BuildingShowLockEffect);
                if (mMajorItemData.NoBuildingEffect != null) Destroy(mMajorItemData.NoBuildingEffect);

                // UnOpen shows the Lock hint, Lock shows the clickable UnLock hint with its
                // particle, and IsInUnLocking and Unlock show neither hint. The self effect is
                // switched on only in Unlock.
                switch (_BuildingState)
                {
                    case BuildingAreaState.UnOpen:
                        SetBuildingState(true, false);
                        SetSelfEffectState(false);
                        break;
                    case BuildingAreaState.Lock:
                        SetBuildingState(false, true);
                        SetSelfEffectState(false);
                        break;
                    case BuildingAreaState.IsInUnLocking:
                        SetBuildingState(false, false);
                        SetSelfEffectState(false);
                        break;
                    case BuildingAreaState.Unlock:
                        SetBuildingState(false, false);
                        SetSelfEffectState(true);
                        break;
                }
                // The overlay is activated here after the UnOpen or Unlock effect path may have
                // hidden it on an earlier call.
                gameObject.SetActive(true);
                SetBuldingModelstate(_BuildingState);
            }
        }

        /// <summary>
        /// Toggles the two hint objects and, the first time the UnLock hint is shown, loads the
        /// looping unlock particle. The null check runs before the asynchronous load, so two calls
        /// close together can both request it. The callback therefore destroys any earlier
        /// instance, keeping only the latest.
        /// </summary>
        void SetBuildingState(bool _IsShowLock, bool _IsShowUnlock)
        {
            mBuildingStateLock.gameObject.SetActive(_IsShowLock);
            mBuildingStateUnlock.gameObject.SetActive(_IsShowUnlock);
            if (_IsShowUnlock && mShowUnlockEffect == null)
            {
                GameUtils.CreateContinueEffect("Effect/uiEffect/UI_tongyong_effect/UI_kejiesuo_effect", mUnLockEffectRoot, (obj) =>
                 {
                     if (this == null || gameObject == null)
                     {
                         Destroy(obj);
                         return;
                     }
                     if (mShowUnlockEffect != null)
                     {
                         Destroy(mShowUnlockEffect);
                     }

                     obj.GetComponent<ParticleHideController>().rootName = Def.eWindowType.TS_MainPage.ToString();
                     mShowUnlockEffect = obj;
                 });
            }
        }

        //免费资源的自选用效果，随着状态变
        void SetSelfEffectState(bool _IsEnable)
        {
            // Only buildings accepted by IsHasSelfEffectBuilding carry a self effect. The first
            // call loads it asynchronously and, on arrival, applies the _IsEnable value captured
            // at that call. It returns early so SetActive is not called on the still-null field,
            // and later calls only toggle the effect.
            if (GameUtils.IsHasSelfEffectBuilding((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID))
            {
                if (mMajorItemData.SelfEffect == null)
                {
                    ResourceTool.CreatObj(GameUtils.GetBuildingEffectPath((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID), (go) =>
                    {
                        // A destroyed item or a missing model parent discards the loaded object; a
                        // failed load that yields null simply returns.
                        if (this == null || mMajorItemData?.BuildingParentShowModel == null)
                        {
                            Destroy(go);
                            return;
                        }

                        if (go == null)
                        {
                            return;
                        }
                        go.transform.SetParent(mMajorItemData.BuildingParentShowModel.transform, false);
                        mMajorItemData.SelfEffect = go;
                        mMajorItemData.SelfEffect.SetActive(_IsEnable);
                    });
                    return;
                }

                mMajorItemData.SelfEffect.SetActive(_IsEnable);
            }
        }

        void SetBuldingModelstate(BuildingAreaState _BuildingState)
        {
        }

        /// <summary>
        /// Returns true only for cropland, sawmill, stone pit and iron mine buildings in UnOpen or
        /// Lock; any other building or state gives false.
        /// </summary>
        bool IsNotShowModelResourceBuilding(BuildingAreaState _BuildingState)
        {
            if (IsOutCityBuilding((BuildingSID)mMajorItemData.BuildingAreaItemData.BuildingItemData.SID))
            {
                if (_BuildingState == BuildingAreaState.UnOpen || _BuildingState == BuildingAreaState.Lock)
                {
                    return true;
                }
            }
            return false;
        }

        bool IsOutCityBuilding(BuildingSID _BuildingType)
        {
            //农田、木材加工厂砖块厂铁匠铺不显示模型，默认不显示图标
            if (BuildingManager.Inst.IsCroplandBuilding(_BuildingType) ||
                 BuildingManager.Inst.IsSawmillBuilding(_BuildingType) ||
                 BuildingManager.Inst.IsStonePitBuilding(_BuildingType) ||
                 BuildingManager.Inst.IsIronMineBuilding(_BuildingType))
            {
                return true;
            }
            return false;
        }

        void SetActiveItemAndModel(bool _IsActive)
        {
        }

        /// <summary>
        /// Raises OpenCircleFunctionn with this area's SID and true.
        /// </summary>
        void OnStateHintClick()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, mMajorItemData.BuildingAreaItemData.BuildingAreaSID, true);
        }

        /// <summary>
        /// The threshold is a quarter of the empty-to-full time: with 3600 s it becomes true 900 s
        /// after OutputStartTime.
        /// </summary>
        public bool IsHalfResourceBuilding()
        {
            return TimeKit.GetSecondTime() - mBuildingItemData.OutputStartTime >= mBuildingItemData.GetNullToFullOutputTime() * 0.25f;
        }

        public bool IsFullResourceBuilding()
        {
            // Full is reported once the whole empty-to-full time has passed. With 3600 s, that is
            // 3600 s after OutputStartTime, so it always triggers after the half threshold.
            return TimeKit.GetSecondTime() - mBuildingItemData.OutputStartTime >= mBuildingItemData.GetNullToFullOutputTime();
        }

        /// <summary>
        /// Turns on the matching fill-state object and turns off the other two, testing full first,
        /// then the quarter threshold, then normal. With a 3600 s fill time, 500 s elapsed shows
        /// normal, 1000 s shows half and 3700 s shows full. SetActive runs only when activeSelf
        /// differs, and a null state object is skipped.
        /// </summary>
        void OnShowHarvest()
        {
            if (mMajorItemData == null)
                return;

            if (mBuildingItemData.IsUnLock() && BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingItemData.SID))
            {
                if (IsFullResourceBuilding())
                {
                    if (mMajorItemData.ResourceBuildingFullState != null && !mMajorItemData.ResourceBuildingFullState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingFullState.SetActive(true);
                    }
                    if (mMajorItemData.ResourceBuildingNormalState != null && mMajorItemData.ResourceBuildingNormalState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingNormalState.SetActive(false);
                    }
                    if (mMajorItemData.ResourceBuildingHalfState != null && mMajorItemData.ResourceBuildingHalfState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingHalfState.SetActive(false);
                    }
                }
                else if (IsHalfResourceBuilding())
                {
                    if (mMajorItemData.ResourceBuildingHalfState != null && !mMajorItemData.ResourceBuildingHalfState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingHalfState.SetActive(true);
                    }
                    if (mMajorItemData.ResourceBuildingNormalState != null && mMajorItemData.ResourceBuildingNormalState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingNormalState.SetActive(false);
                    }
                    if (mMajorItemData.ResourceBuildingFullState != null && mMajorItemData.ResourceBuildingFullState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingFullState.SetActive(false);
                    }
                }
                else
                {
                    if (mMajorItemData.ResourceBuildingNormalState != null && !mMajorItemData.ResourceBuildingNormalState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingNormalState.SetActive(true);
                    }
                    if (mMajorItemData.ResourceBuildingHalfState != null && mMajorItemData.ResourceBuildingHalfState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingHalfState.SetActive(false);
                    }
                    if (mMajorItemData.ResourceBuildingFullState != null && mMajorItemData.ResourceBuildingFullState.activeSelf)
                    {
                        mMajorItemData.ResourceBuildingFullState.SetActive(false);
                    }
                }
            }
        }

        public void RefreshInfo()
        {
            gameObject.SetActive(true);
            // Mutual buildings, locked ones and ones still unlocking show the bare name. Unlocked
            // buildings show the Common_Lv_Name format with their level and name.
            var text = mBuildingItemData.ConfigData.isMutualBuilding || !mBuildingItemData.IsUnLock() || mBuildingItemData.IsInUnlock() ? mBuildingItemData.GetName() : Lang.get("Common_Lv_Name", mBuildingItemData.LV, mBuildingItemData.GetName());
            text = StringUtils.ReplaceSpace(mBuildingName, text);

            // The name node is re-anchored with the same three-entry rule as Init.
            int[] Pos = mBuildingItemData.GetNameShowOffset();
            if (Pos.Length > 2)
            {
                mMajorItemData.ShowFloatingItem.SetFloatChild(mBuildingNameNode.transform, new Vector3(Pos[0], Pos[1], Pos[2]), Main.Inst.GetManager<AorUIManager>().UICamera);
            }
            mBuildingName.text = text;
            // The state switch runs last, so its UnOpen or Unlock empty-area path can hide this
            // object again after the SetActive(true) above.
            SetBuildingState(JudgeBuildingAreaState());
        }

        /// <summary>
        /// 开始倒计时
        /// </summary>
        public void StartCountDown(MSGQueueItemData _MSGQueueItemData,Transform _UpgradeAnimationNode,bool isShowUpgradeEffect=true)
        {
            // Other queue types are ignored. Each tick runs once immediately, so the text and bar
            // are filled before the timer's first call.
            if (_MSGQueueItemData.QueueType == MSGQueueType.BuildingUpgrade || _MSGQueueItemData.QueueType == MSGQueueType.BuildingDismantle)
            {
                mUpgradeData = _MSGQueueItemData;
                mBarHandler.gameObject.SetActive(true);
                UpgradeOnTimer();
                TimerManager.AddTimer(1, UpgradeOnTimer);
            }
            else if (_MSGQueueItemData.QueueType == MSGQueueType.TradeDockAwardBox)
            {
                mUpgradeData_1 = _MSGQueueItemData;
                mBarHandler_1.gameObject.SetActive(true);
                UpgradeOnTimer_1();
                TimerManager.AddTimer(1, UpgradeOnTimer_1);
            }
        }


        /// <summary>
        /// 结束倒计时，处理界面隐藏掉
        /// </summary>
        public void EndCoutnDown()
        {
            // Unity's null equality makes this return as well when the bar object has been
            // destroyed.
            if (mBarHandler == null)
            {
                return;
            }
            mBarHandler.gameObject.SetActive(false);
            // The upgrade animation model is owned by the shared data. The field is cleared after
            // Destroy so later checks treat the model as gone; the _1 variant has no such model.
            if (mMajorItemData.UpgradeAnimationModel != null)
            {
                Destroy(mMajorItemData.UpgradeAnimationModel);
                mMajorItemData.UpgradeAnimationModel = null;
            }

            TimerManager.RemoveTimer(UpgradeOnTimer);
        }
        /// <summary>
        /// 结束倒计时，处理界面隐藏掉
        /// </summary>
        public void EndCoutnDown_1()
        {
            if (mBarHandler_1 == null)
            {
                return;
            }
            mBarHandler_1.gameObject.SetActive(false);
            TimerManager.RemoveTimer(UpgradeOnTimer_1);
        }

        /// <summary>
        /// 对计时进度条和文本修改
        /// </summary>
        void UpgradeOnTimer()
        {
            mCountDown.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            if (mBarHandler == null) return;
            // Progress is the elapsed share in percent: LeftTime 300 of OriginNeedTime 1200 gives
            // (1 - 0.25) * 100 = 75. The float cast keeps the division from truncating to 0.
            mBarHandler.LoadedBytes = (1f - (float)mUpgradeData.LeftTime / mUpgradeData.OriginNeedTime) * 100f;
            // At zero or below, the bar hides and this callback is removed from the timer.
            if (mUpgradeData.LeftTime <= 0)
            {
                EndCoutnDown();
            }
        }
        /// <summary>
        /// 对计时进度条和文本修改
        /// </summary>
        void UpgradeOnTimer_1()
        {
            // Same tick as UpgradeOnTimer, but driving the trade dock award box queue on the
            // second bar and its own label.
            mCountDown_1.text = TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData_1.LeftTime);
            if (mBarHandler_1 == null) return;
            mBarHandler_1.LoadedBytes = (1f - (float)mUpgradeData_1.LeftTime / mUpgradeData_1.OriginNeedTime) * 100f;
            if (mUpgradeData_1.LeftTime <= 0)
            {
                EndCoutnDown_1();
            }
        }

        void ShowBuildingName(params object[] args)
        {
            //当固定区域是空地时，则不显示名称
            if (mMajorItemData != null && mMajorItemData.BuildingAreaItemData.IsEmptyArea())
            {
                mBuildingNameNode.alpha = 0;
                return;
            }
            // Payload forms: none, {show} for every item, {area SID, show}, or {area SID, show,
            // canShowArea}. These are unboxing casts, so the SID must be a boxed long and the
            // flags boxed bools, or InvalidCastException is thrown; -1 means no target.
            bool IsShow = false; //是否显示
            long currentShowBuildingId = -1;
            bool isCanShowBuildingArea = true;
            if (args.Length > 1)
            {
                currentShowBuildingId = (long)args[0];
                IsShow = (bool)args[1];
                if (args.Length > 2)
                {
                    isCanShowBuildingArea = (bool)args[2];
                }
            }
            else if (args.Length > 0)
            {
                IsShow = (bool)args[0];
            }

            //处理名称背景框是否显示
            if (mMajorItemData.BuildingAreaItemData.BuildingAreaSID == currentShowBuildingId)
            {
                if (isCanShowBuildingArea)
                {
                    if (!mActiveNode.activeSelf)
                    {
                        mActiveNode.SetActive(true);
                        mBuildingNameNode.alpha = 0;
                        mBuildingStateHint.alpha = 1;

                    }
                }
                else
                {
                    if (mActiveNode.activeSelf)
                    {
                        mActiveNode.SetActive(false);
                    }
                }
            }

            //建筑名称背景框显示和隐藏处理
            if ((currentShowBuildingId == -1 && IsShow) || currentShowBuildingId != -1 && mMajorItemData != null && mMajorItemData.BuildingAreaItemData.BuildingAreaSID == currentShowBuildingId)
            {
                if (showNameTweener == null)
                {
                    // The name fades to opaque and the hint to transparent over 0.8 s; these two
                    // fades are not stored in showNameTweener.
                    mBuildingNameNode.DOFade(1, 0.8f);
                    mBuildingStateHint.DOFade(0, 0.8f).SetAutoKill();
                }
                else
                {
                    // A fade-out is pending, so Kill(true) completes it before killing it. This
                    // OnKill callback then snaps the name to 1 and the hint to 0, and schedules a
                    // fresh fade-out 0.8 s later.
                    showNameTweener.OnKill(() =>
                    {
                        mBuildingNameNode.alpha = 1;
                        mBuildingStateHint.alpha = 0;
                        TimerManager.AddTimer(0.8f,() =>
                        {
                            showNameTweener = mBuildingNameNode.DOFade(0, 0.8f).OnComplete(() =>
                            {
                                showNameTweener = null;
                                mBuildingStateHint.DOFade(1, 0.8f).SetAutoKill();
                            });
                            showNameTweener.SetAutoKill();
                        }, true);
                    }).Kill(true);
                }
            }
            else//取消名称背景显示
            {
                // Hide path: stop any pending fade-out, wait 0.8 s, fade the name out over 0.8 s,
                // then fade the hint back in over 0.8 s. A hide at time 0 leaves the name gone at
                // 1.6 s and the hint fully back at 2.4 s.
                if (showNameTweener != null)
                {
                    showNameTweener.Kill(true);
                    showNameTweener = null;
                }
                TimerManager.AddTimer(0.8f, () =>
                {
                    showNameTweener = mBuildingNameNode.DOFade(0, 0.8f).OnComplete(() =>
                    {
                        // Clearing the field on completion sends the next show request down the
                        // plain fade-in path.
                        showNameTweener = null;
                        mBuildingStateHint.DOFade(1, 0.8f).SetAutoKill();
                    });
                    showNameTweener.SetAutoKill();
                }, true);
            }
        }

        protected override void OnDestroy()
        {
            // Removes the timers from StartCountDown and Init and the events from Init and OnStart
            // before the base teardown.
            TimerManager.RemoveTimer(UpgradeOnTimer);
            TimerManager.RemoveTimer(UpgradeOnTimer_1);
            TimerManager.RemoveTimer(OnShowHarvest);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.CancelBuild, CancleBuildingBubbleEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, ReachVipCanFreeSpeedTimeEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SelfAskSoiciayHelpDataChange, SelfAskSoiciayHelpDataChangeEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ShowBuildingName, ShowBuildingName);
            base.OnDestroy();

        }
    }
}
