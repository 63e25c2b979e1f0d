/*
 * Builds and drives the main city screen: it loads the bottom button view and the role view, then
 * the 3D city scene, each building model with its floating UI item, the weather effects and an
 * optional opening city animation. Loading is chained through two AsyncCombiner rounds, and event
 * handlers are registered only after both rounds finish. After that, global events drive building
 * upgrades, harvest flights, camera jumps to buildings, guide triggers and the show/hide state of
 * the whole screen when other windows open or close. Building state lives in mBuildingS (one entry
 * per building area) and mBuildAreaList (areas grouped by non-zero resource type). Every handler
 * lookup goes through these two collections. OnDestroy unregisters the handlers and destroys
 * everything that was parented outside this window.
 */
using DG.Tweening;
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Set;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Game;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Scene;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    /// <summary>
    /// Window component for the main city page. It holds a static reference to the live instance
    /// and static flags for scene load and the opening animation, which other code reads without
    /// holding a reference.
    /// </summary>
    public class MainGameController : AorWindowBase
    {
        /// <summary>
        /// Set in OnAwake and cleared in OnDestroy, so Instance is null before the window wakes and
        /// after it is destroyed.
        /// </summary>
        private static MainGameController m_Instance = null;
        public static MainGameController Instance { get { return m_Instance; } }

        /// <summary>
        /// Selects the night or day building model base path each time a building model is loaded
        /// (InitSceneBulding, StartBuildEvent, BuildUpLevelEvent). Changing it only affects models
        /// loaded afterwards.
        /// </summary>
        public static bool CurSceneNight = false;

        public static bool mIsSceneLoadFinish;
        /// <summary>
        /// Every assignment dispatches MainSceneViewMoveFinish, even when the value does not
        /// change. InitSceneFinish sets it to true and OnDestroy sets it to false, so listeners
        /// hear both the start and the end of the scene's life.
        /// </summary>
        public static bool IsSceneLoadFinish
        {
            get { return mIsSceneLoadFinish; }
            set
            {
                mIsSceneLoadFinish = value;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MainSceneViewMoveFinish);
            }
        }

        #region 系统事件
        /// <summary>
        /// Caches child nodes by fixed paths under this window. Any path that is missing makes the
        /// following GetComponent call throw, so the prefab hierarchy must keep these names.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            // Published before any loading starts, so code reached from the later load callbacks
            // can already use Instance.
            m_Instance = this;

            mTran = transform;
            mainView_HideNode = mTran.Find("MainView_HideNode").GetComponent<CanvasGroup>();

            mUpMoveNode = mTran.Find("MainView_HideNode/UpMoveNode").GetComponent<RectTransform>();
            mMainLeftTopView = mUpMoveNode.Find("LeftTopView").GetComponent<MainLeftTopView>();
            m_objMarquee = UIUtils.GetChild(this.gameObject, "MainGameMarquee");
            // The marquee and horn nodes are forced active here. ShowOther later toggles them
            // together with the rest of the screen.
            m_objMarquee.SetActive(true);

            m_objHornInfo = UIUtils.GetChild(this.gameObject, "MainGameHornInfo");
            m_objHornInfo.SetActive(true);
            mAlphaBg = mTran.Find("alphaBg");

            tempBG = transform.Find("TempBG").gameObject;
            // TempBG starts hidden. OnUIOpened and OnUIClosed show it behind the topmost window
            // that asks for the common background.
            tempBG.SetActive(false);

            m_tempBGAorRawImage = tempBG.GetComponent<AorRawImage>();
            // Opaque white, so the texture loaded later in OnUIOpened is drawn with its own
            // colours.
            m_tempBGAorRawImage.color = new Color(1, 1, 1, 1);
            warningBG = transform.Find("effect");
            _Background = transform.Find("Background");
        }

        /// <summary>
        /// Starts the first loading round. The two views load in parallel, and
        /// InitWindowFinishCallBack runs once both handles are finished. That callback then starts
        /// the scene round.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            mManager = AppMain.Instance.GetManager<AorUIManager>();
            mSceneManager = Main.Inst.GetManager<SceneManager>();

            // mBuildingS is filled by InitSceneBulding. Clearing it here keeps the list from
            // holding entries left over from an earlier start.
            mBuildingS.Clear();

            AsyncCombiner asyncCombiner = new AsyncCombiner();
            // The completion call is registered before any handle is created, so it is in place
            // however quickly a load finishes.
            asyncCombiner.AddCompletionCall(InitWindowFinishCallBack);

            InitLoadMainButtonView(asyncCombiner.CreateAsyncHandle());
            InitLoadRoleView(asyncCombiner.CreateAsyncHandle());
        }

        /// <summary>
        /// Loads the bottom button view under the hide node, which also makes it fade with the
        /// ShowMainGameControllerTween fade.
        /// </summary>
        void InitLoadMainButtonView(AsyncCombiner.AsyncHandle mainButtonViewHandle)
        {
            ResourceTool.CreatObj("TSUprefabs/TS_MainButtomView/TS_MainButtomView", (go) =>
            {
                // Reports 40 percent loading progress before the null checks, so the loading bar
                // advances even when the load fails.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 40);
                // this == null uses Unity's overloaded equality and is true once this window has
                // been destroyed. The handle is still finished on this path, so the combiner is
                // not left waiting on a handle that will never finish.
                if (this == null || go == null)
                {
                    mainButtonViewHandle.Finish();
                    if (go != null)
                    {
                        GameObject.Destroy(go);
                    }
                    return;
                }
                mMainButtonView = go.transform.GetComponent<MainButtomView>();
                RectTransform rt = go.GetComponent<RectTransform>();
                // The fixed offsets pin the view inside its parent by inset: 411 from the left
                // edge and 534 below the top edge, with the bottom and right edges flush.
                rt.offsetMin = new Vector2(411, 0);
                rt.offsetMax = new Vector2(0, -534);
                mMainButtonView.transform.localScale = Vector3.one;
                // mDownMoveNode is looked up by name inside the loaded prefab, so the prefab must
                // keep a DownMoveNode child.
                mDownMoveNode = mMainButtonView.transform.Find("DownMoveNode").GetComponent<RectTransform>();
                mMainButtonView.transform.Find("TaskHintBar").gameObject.SetActive(true);


                // Puts the button view at sibling index 3 under the hide node. This fixes its draw
                // order among the hide node's other children.
                mMainButtonView.transform.SetSiblingIndex(3);

                mainButtonViewHandle.Finish();
            }, ELoadType.Default, true, mainView_HideNode.transform);
        }

        /// <summary>
        /// Loads the role view and then, nested inside its callback, the resource title view. The
        /// shared handle is finished only after the inner load completes or fails, so the first
        /// round waits for both prefabs.
        /// </summary>
        void InitLoadRoleView(AsyncCombiner.AsyncHandle roleViewHandle)
        {
            ResourceTool.CreatObj("CommRes/Common/RoleView", (go) =>
            {
                // Reports 50 percent progress. It runs before the two views' callbacks are known
                // to have finished, so the reported order follows callback order, not completion
                // of the round.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 50);
                if (this == null || go == null)
                {
                    roleViewHandle.Finish();
                    if (go != null)
                    {
                        GameObject.Destroy(go);
                    }
                    return;
                }
                roleViewCanvas = go.GetComponent<Canvas>();
                Transform rTran = go.transform;
                rTran.localPosition = Vector3.zero;

                // First sibling under the hide node makes the role view draw beneath the other
                // children, such as the button view.
                rTran.SetAsFirstSibling();

                Transform resTranNode = rTran.Find("ResTitleNode");
                ResourceTool.CreatObj("CommRes/Common/ResTitleView", (obj) =>
                {
                    // This guard checks the inner title object. On this path only the title object
                    // is destroyed.
                    if (this == null || obj == null)
                    {
                        roleViewHandle.Finish();
                        if (obj != null)
                        {
                            GameObject.Destroy(obj);
                        }
                        return;
                    }
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    // Stores the title view in a static field on HarvestAninationUnit, so that
                    // class can reach it without a reference to this controller.
                    HarvestAninationUnit.mResTitleView = obj.GetComponent<ResTitleView>();
                    roleViewHandle.Finish();
                }, ELoadType.Default, true, resTranNode);
            }, ELoadType.Default, true, mainView_HideNode.transform);
        }

        /// <summary>
        /// Enters the city scene at the path from DayAndNightModel. The combiner passed in comes
        /// from InitWindowFinishCallBack and completes into InitShowCityAnimation.
        /// </summary>
        void InitLoadScene(AsyncCombiner asyncCombiner)
        {
            string path = DayAndNightModel.Inst.MajorConfig.MajorPath;

            // The scene handle is created before EnterScene, so the combiner already has a pending
            // handle while the scene loads asynchronously.
            AsyncCombiner.AsyncHandle sceneHandle = asyncCombiner.CreateAsyncHandle();
            AppMain.Instance.GetManager<SceneManager>().EnterScene(path, (sc) =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 70);
                MainStage.MainStageScene = sc;
                // Renames the scene root to a fixed name, which gives code looking it up by name
                // one stable value.
                sc.sceneRoot.name = "zhucheng_scene_Combined(Clone)";
                // The MainSceneView component sits on this window's Background child. It is
                // initialised only now, when a scene exists for it to bind to.
                sceneView = _Background.GetComponent<MainSceneView>();
                sceneView.Initialization();
                sceneView.mGameController = this;

                CanvasGroup backgroundGroup = _Background.GetComponent<CanvasGroup>();
                // Any CanvasGroup on the background is removed. This stops it from applying its
                // alpha or raycast settings to the scene view after the view is moved under the UI
                // root.
                if (backgroundGroup)
                {
                    Destroy(backgroundGroup);
                }

                // Static fields shared by every MainGameBuildingShowItem. They must be set before
                // InitSceneBulding creates the show items below.
                MainGameBuildingShowItem.MainSceneView = sceneView;
                // devel holds one child per building area and per resource area, named by SID or
                // resource type. InitSceneBulding looks these children up by name.
                mSceneRoot = sceneView.scene.transform.Find("devel");

                mSceneEffectRoot = sceneView.scene.transform.Find("effect").gameObject;
                mSceneAniRoot = sceneView.scene.transform.Find("ani").gameObject;

                // Creates a sub floating layer for harvest floats and gives it its own Canvas with
                // overrideSorting. Its sortingOrder is one above the UI back layer's canvas, so
                // floats draw on top of the building items; for example, back layer order 10 gives
                // the floats order 11.
                MainGameBuildingShowItem.SubFloatLayer = mManager.AddSubFloatingLayerToUIBackLayer("HarvertFloat");
                MainGameBuildingShowItem.SubFloatLayer.SetLayer(LayerMask.NameToLayer("UI"), int.MinValue);

                harvertFloatCanvas = MainGameBuildingShowItem.SubFloatLayer.gameObject.AddComponent<Canvas>();
                harvertFloatCanvas.overrideSorting = true;
                harvertFloatCanvas.sortingOrder = mManager.UIBackLayer.GetComponent<Canvas>().sortingOrder + 1;

                mCircleSelect = transform.Find("BuildingFunctionCircle").GetComponent<BuildingCircleSelect>();
                mCircleBuild = transform.Find("BuildingBuildCircle").GetComponent<BuildingBuildCircle>();

                RectTransform FunctionCircleRect = transform.Find("BuildingFunctionCircle").GetComponent<RectTransform>();
                // Both circles follow points in the scene through the scene camera with a (0, 90)
                // offset. Their DistanceLimit is 1000, the same as the building show items.
                mManager.AddFloatingUiItemToUIBackLayer(null, FunctionCircleRect, sceneView.sceneCamera, new Vector2(0, 90)).DistanceLimit = 1000;
                mManager.AddFloatingUiItemToUIBackLayer(null, mCircleBuild.transform.GetComponent<RectTransform>(), sceneView.sceneCamera, new Vector2(0, 90)).DistanceLimit = 1000;

                // Moves the scene view next to the UI back layer under the same parent. It is
                // inserted at the back layer's own index, which pushes the back layer one place
                // later. For example, with the back layer at index 2, the scene view takes index 2
                // and the back layer moves to 3, so the scene draws first and the UI back layer
                // draws over it.
                var pass = AppMain.Instance.GetManager<AorUIManager>().UIBackLayer;
                var passSibling = pass.GetSiblingIndex();
                sceneView.transform.SetParent(pass.parent, false);
                sceneView.transform.SetSiblingIndex(passSibling);

                // Building handles are created here, before sceneHandle.Finish() below. They are
                // therefore already on the combiner when the scene handle finishes, so
                // InitShowCityAnimation waits for the building models and show items too.
                InitSceneBulding(asyncCombiner);
                InitCityWeather();
                OnFlorishChangeDefenceEffect();
                sceneHandle.Finish();
                //LoadingView关闭后发给bi  
                SDKHandler.inst.SendBIStep(eBIStep.LoadingToMainViewSuccess);
                PlayerPrefsManager.Instance.SetRemovePopState();

                // Turns off ignoreParentGroups on the hide node's canvas groups, so they follow
                // their parent groups' fade and raycast settings again.
                UIUtils.SetCanvasGroupIgnoreParentGroups(mainView_HideNode.transform, false);

                Main.Inst.GlobalEvent.DispatchEvent(eName.AwardBoxCompass);
            }, ELoadType.Default, true);
        }

        /// <summary>
        /// Creates one MajorCityBuildingItemData for each building area, in the order
        /// BuildingManager returns them, and appends each to mBuildingS. It also groups areas with
        /// a non-zero resource type into mBuildAreaList. One shared handle counts finished model
        /// loads, and each area gets its own handle for its show item.
        /// </summary>
        void InitSceneBulding(AsyncCombiner asyncCombiner)
        {
            AsyncCombiner.AsyncHandle sceneBuldingHandle = asyncCombiner.CreateAsyncHandle();

            ArrayList<BuildingAreaItemData> allBuildingDatas = BuildingManager.Inst.GetAllBuldingAreaItemData();
            int allBuildingCount = allBuildingDatas.Size;
            // Counts areas whose model step is done. Areas with nothing to load increment it at
            // once, and model loads increment it in their callbacks. The shared handle finishes
            // when the count reaches allBuildingCount. For example, with 3 areas of which 1 is
            // empty, the count is 1 after the loop and reaches 3 after the two model callbacks
            // run.
            int loadBuildingCount = 0;

            for (int i = 0; i < allBuildingCount; i++)
            {
                // Declared inside the loop body, so each iteration gets its own variable. Each
                // load callback below therefore captures its own area, not the last one in the
                // loop.
                MajorCityBuildingItemData m_RenderBulding = new MajorCityBuildingItemData();
                m_RenderBulding.BuildingAreaSID = allBuildingDatas[i].BuildingAreaSID;
                m_RenderBulding.BuildingAreaItemData = allBuildingDatas[i];
                // The position anchor is the devel child named after the area SID. If it is null,
                // InitBuildingShowItem skips creating a show item for that area.
                m_RenderBulding.BuildingPosReferCollider = mSceneRoot.Find(m_RenderBulding.BuildingAreaSID.ToString());
                int resourceType = m_RenderBulding.BuildingAreaItemData.BaseConfig.resourceType;
                // Resource type 0 means the area is not grouped. Only non-zero types become keys
                // in mBuildAreaList, which ShowBuildingAreaLock relies on when it ignores type 0.
                if (m_RenderBulding.BuildingAreaItemData.BaseConfig.resourceType != 0)
                {
                    if (mBuildAreaList.ContainsKey(resourceType))
                    {
                        mBuildAreaList[resourceType].BuildingAreaSIDList.Add(m_RenderBulding.BuildingAreaSID);
                    }
                    else
                    {
                        // The first area of a resource type creates the group and binds it to the
                        // devel child named after the type number. Later areas of that type only
                        // add their SID.
                        mBuildAreaList.Add(resourceType, new MajorBuildAreaItemData());
                        mBuildAreaList[resourceType].BuildAreaPosTran = mSceneRoot.Find(resourceType.ToString());
                        mBuildAreaList[resourceType].BuildingAreaSIDList.Add(m_RenderBulding.BuildingAreaSID);
                    }
                }
                // The building model is parented directly under the area's anchor transform, so a
                // model loaded at local position zero sits on the anchor.
                m_RenderBulding.BuildingParentShowModel = m_RenderBulding.BuildingPosReferCollider;
                // Empty areas and static-model areas load nothing here; static models are assumed
                // to be already in the scene. Both only advance the counter.
                if (!m_RenderBulding.BuildingAreaItemData.IsEmptyArea() && !m_RenderBulding.BuildingAreaItemData.BaseConfig.IsStaticModel)
                {
                    string mPath = CurSceneNight ? Def.BuildingModelLoadBasePath_Night : Def.BuildingModelLoadBasePath_Day;
                    ResourceTool.CreatObj(mPath + m_RenderBulding.BuildingAreaItemData.GetRenderModelAddrTail(), (_LoadPrefab) =>
                    {
                        _LoadPrefab.transform.localPosition = Vector3.zero;
                        m_RenderBulding.BuildingResourceShowModel = _LoadPrefab.transform;
                        mSceneManager.SetSceneObjLightMap(m_RenderBulding.BuildingResourceShowModel.gameObject);
                        // Resource buildings carry normal, half and full child states under
                        // offset. These are cached so the show item can swap them by harvest fill
                        // without searching again.
                        if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)m_RenderBulding.BuildingAreaItemData.BuildingItemData.SID))
                        {
                            m_RenderBulding.ResourceBuildingNormalState = m_RenderBulding.BuildingResourceShowModel.Find("offset/normal").gameObject;
                            m_RenderBulding.ResourceBuildingHalfState = m_RenderBulding.BuildingResourceShowModel.Find("offset/half").gameObject;
                            m_RenderBulding.ResourceBuildingFullState = m_RenderBulding.BuildingResourceShowModel.Find("offset/full").gameObject;
                        }

                        loadBuildingCount++;
                        if (loadBuildingCount >= allBuildingCount)
                        {
                            sceneBuldingHandle.Finish();
                        }
                    }, ELoadType.Default, true, m_RenderBulding.BuildingParentShowModel);
                }
                else
                {
                    loadBuildingCount++;
                    if (loadBuildingCount >= allBuildingCount)
                    {
                        sceneBuldingHandle.Finish();
                    }
                }

                InitBuildingShowItem(m_RenderBulding, asyncCombiner.CreateAsyncHandle());
                mBuildingS.Add(m_RenderBulding);
            }
        }

        /// <summary>
        /// Runs once the button view and the role view are both loaded. It starts the second round
        /// (scene, buildings, show items), and InitShowCityAnimation runs when that round
        /// completes.
        /// </summary>
        void InitWindowFinishCallBack()
        {
            AsyncCombiner asyncCombiner = new AsyncCombiner();
            asyncCombiner.AddCompletionCall(InitShowCityAnimation);
            InitLoadScene(asyncCombiner);
        }
        /// <summary>
        /// Final step of startup. Event handlers are registered only here, so none of them runs
        /// against a half-built scene, and the current upgrade queue is applied to the freshly
        /// created show items before the back layer is shown.
        /// </summary>
        void InitSceneFinish()
        {
            IsSceneLoadFinish = true;
            OnAddEvent();
            RefreshBuildingUpgrade();
            mManager.ShowUIBackLayer(true);

            //发送消息 关闭地图加载界面
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
        }

        /// <summary>
        /// Registers every runtime handler. OnRemoveEvent lists the matching removals and runs in
        /// OnDestroy, so a handler added here needs a removal there.
        /// </summary>
        void OnAddEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshBuildingUpgradeEvent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMainViewUpgrade, OnRefreshBuildingUpgrade);
            Main.Inst.GlobalEvent.AddEvent(MainGame.GotoBuilding, GotoTheBuilding);
            Main.Inst.GlobalEvent.AddEvent(MainGame.GotoBuilding_BuildingUpgradeView, UpgradeWindowGoto);
            Main.Inst.GlobalEvent.AddEvent(MainGame.Harvest, ShowHarvestFly);
            Main.Inst.GlobalEvent.AddEvent(MainGame.OneKeyShowHarvestFly, OneKeyShowHarvestFly);
            Main.Inst.GlobalEvent.AddEvent(MainGame.OpenCircleFunctionn, SetClickBuildingEvent);
            // TryGotoGudie removes itself from LoadingComplete after its first call.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.LoadingComplete, TryGotoGudie);
            // InitCityWeather is re-run on weather changes, stage switches and guild-system state
            // changes. It re-evaluates the weather and restarts or stops the weather sound.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MajorCityWeatherChange, InitCityWeather);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SwitchStage, InitCityWeather);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySystemStateChange, InitCityWeather);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CancelBuild, CancelBuildEvent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.StartBuild, StartBuildEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.CityExlie, OnCityExlie);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CityWarningViewEffect, OnCityWarningViewEffect);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FlorishDefenceWallEffect, OnFlorishChangeDefenceEffect);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.DismantleBuilded, BuildingDismantleEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.ShowResourceAreaLock, ShowBuildingAreaLock);
            Main.Inst.GlobalEvent.AddEvent(eName.ShowMainViewTween, ShowMainGameControllerTween);

            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, TriggerGuideOnBuildingUpLv);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnLvUpdate, CrystalGuideOnPlayerUpLv);
            AppMain.Instance.GlobalEvent.AddEvent(eName.TaskGetAward, EquipGuide);

        }
        #endregion


        /// <summary>
        /// Sends the request only while PlayerModel.Inst.isGetContinuouDay is false. The flag is
        /// set only in the reply callback, so the request is not sent again after a reply has
        /// arrived.
        /// </summary>
        public void GetContinuouDay()
        {
            if (!PlayerModel.Inst.isGetContinuouDay)
            {
                GameNetBase.getNet<UserInfoNet>().GetContinuouDay(delegate
                {
                    PlayerModel.Inst.isGetContinuouDay = true;
                });
            }
        }

        #region 特殊处理-城市特效

        void OnFlorishChangeDefenceEffect(params object[] _Args)
        {
        }

        GameObject tempBG;
        AorRawImage m_tempBGAorRawImage;
        Transform warningBG;
        /// <summary>
        /// Expects args[0] as a boxed bool. Showing activates the effect node and creates the
        /// warning effect if none exists. Hiding only deactivates the node, which keeps the created
        /// effect for the next show.
        /// </summary>
        void OnCityWarningViewEffect(params object[] args)
        {
            bool state = (bool)args[0];
            warningBG.gameObject.SetActive(state);

            if (mEffectObj == null && state)
            {
                GameUtils.CreateContinueEffect("Effect/uiEffect/Zhuchangjing_lingdibeigongji_Effect/Zhuchangjing_lingdibeigongji_Effect", warningBG, (obj) =>
                {
                    // The window can be destroyed while the effect loads, so the late object is
                    // destroyed instead of being kept.
                    if (this == null || gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    // Only one effect object is kept. A second load that finishes later replaces
                    // the first rather than stacking on it.
                    if (mEffectObj != null)
                    {
                        Destroy(mEffectObj);
                    }
                    mEffectObj = obj;
                    Transform tran = mEffectObj.transform.Find("Quad");
                    // Scales the effect's Quad child to the screen size converted into UI anchored
                    // units, so it covers the whole screen. The Vector2 result becomes the local
                    // scale with z set to 0.
                    tran.localScale = Main.Inst.GetManager<AorUIManager>().ScreenPosToUIAnchoredPos(new Vector2(Screen.width, Screen.height));
                });
            }
        }
        #endregion
        Transform _Background;
        #region 界面显示隐藏层级
        /// <summary>
        /// Base visibility switching goes through ShowOther, which hides or shows the scene parts,
        /// canvases and overlays together rather than only this window.
        /// </summary>
        public override void ShowActive(bool isShow)
        {
            ShowOther(isShow);
        }

        /// <summary>
        /// Toggles every part of the main screen together: the UI back layer, the alpha background,
        /// scene effect and animation roots, the button and role views, the harvest float canvas,
        /// the top node, the marquee, the horn info and the scene background. Each of these except
        /// the back layer, the alpha background and the scene background is null-checked, because
        /// ShowOther can run before the async loads have assigned them.
        /// </summary>
        private void ShowOther(bool show)
        {
            mManager.ShowUIBackLayer(show);
            mAlphaBg.gameObject.SetActive(show);
            if (null != this)
            {
                if (mSceneEffectRoot != null)
                {
                    mSceneEffectRoot.SetActive(show);
                }
                if (mSceneAniRoot != null)
                {
                    mSceneAniRoot.SetActive(show);
                }
                if (null != mMainButtonView)
                {
                    mMainButtonView.ShowView(show);
                }
                if (null != roleViewCanvas)
                {
                    roleViewCanvas.enabled = show;
                }
                if (null != harvertFloatCanvas)
                {
                    harvertFloatCanvas.enabled = show;
                }
                if (null != mUpMoveNode)
                {
                    mUpMoveNode.gameObject.SetActive(show);
                }

                if(null!= m_objMarquee)
                {
                    m_objMarquee.gameObject.SetActive(show);
                }

                if (null != m_objHornInfo)
                {
                    m_objHornInfo.gameObject.SetActive(show);
                }
                
                _Background.gameObject.SetActive(show);



                if (!show)
                {
                    // Hiding also closes the map function menu, so it does not stay open over the
                    // window that caused the hide.
                    MapFuncMenuManage.Inst.HideFuncMenu(true, false);
                }

                // Tells horn listeners the new visibility, passed as a boxed bool.
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.Horn_Update2, show);
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The battle test panel is reachable only when running in the Windows editor.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                OpenBattleTestUI();
            }
        }

        /// <summary>
        /// Fades the hide node to alpha 1 or 0 over one second. A missing argument counts as hide.
        /// A call that matches the current state is ignored. A call made while a fade runs is
        /// stored in _isNextUIState and replayed after the fade only if it asks to show and differs
        /// from the reached state. For example, a show request during a hide fade is replayed once
        /// the hide completes.
        /// </summary>
        void ShowMainGameControllerTween(params object[] args)
        {
            bool _state = args.Length == 0 ? false : (bool)args[0];

            if (this == null || _isCurretnPackUIState == _state || _isSwitchUIState)
            {
                if (_isSwitchUIState)
                {
                    _isNextUIState = _state;
                }
                return;
            }
            _isSwitchUIState = true;
            _isCurretnPackUIState = _state;
            // Effects are turned off before a hide starts but turned back on only after a show has
            // finished fading, so they never play on a half-transparent panel.
            if (!_state && mMainButtonView != null)
            {
                mMainButtonView.SetAllEffectState(false);
            }
            if (!_state && mMainLeftTopView != null)
            {
                mMainLeftTopView.SetAllEffectState(false);
            }
            mainView_HideNode.DOFade(_state?1:0, 1f).OnComplete(() =>
            {
                _isSwitchUIState = false;
                if (_state && mMainButtonView != null)
                {
                    mMainButtonView.SetAllEffectState(true);
                }
                if (_state && mMainLeftTopView != null)
                {
                    mMainLeftTopView.SetAllEffectState(true);
                }
                if(_isCurretnPackUIState != _isNextUIState && _isNextUIState != false)
                {

                    // The bool is passed as the single params argument, so it arrives as args[0]
                    // in the recursive call.
                    ShowMainGameControllerTween( _isNextUIState);
                }
            });
            // Raycast blocking changes at once rather than after the fade, so a hiding panel stops
            // taking clicks right away and a showing panel takes them during the fade.
            mainView_HideNode.blocksRaycasts = _state;
        }
        /// <summary>
        /// Pressing A toggles an already created test panel, or else loads it under this window and
        /// wires its three buttons. Each button's listeners are cleared before adding, so the panel
        /// never holds duplicate handlers.
        /// </summary>
        void OpenBattleTestUI()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                if (testObj != null)
                {
                    testObj.SetActive(!testObj.activeSelf);
                }
                else
                {
                    ResourceTool.CreatObj("TSUprefabs/TS_MainPage/battletest", (resItem) =>
                    {
                        resItem.name = "battletest";
                        resItem.transform.SetParent(transform, false);
                        resItem.transform.localScale = Vector3.one;
                        resItem.transform.localPosition = Vector3.zero;
                        testObj = resItem;
                    }, ELoadType.Default, true, null);
                    Button btn = transform.Find("battletest/Button").GetComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() =>
                    {
                        string attackerText = transform.Find("battletest/InputField1/Text").GetComponent<Text>().text;
                        string defenderText = transform.Find("battletest/InputField2/Text").GetComponent<Text>().text;
                        int attackerSid = 0;
                        int defenderSid = 0;
                        // Both fields must parse as integers. A non-zero attacker and a non-zero
                        // defender are both needed before the test fight request is sent, so an
                        // input of 0 does nothing.
                        if (!int.TryParse(attackerText, out attackerSid))
                        {
                            Debug.LogError("攻击方sid 输入错误 ============================== ");
                            return;
                        }
                        if (!int.TryParse(defenderText, out defenderSid))
                        {
                            Debug.LogError("防御方sid 输入错误 ============================== ");
                            return;
                        }
                        if (attackerSid != 0 && defenderSid != 0)
                        {
                            GameNetBase.getNet<FightNet>().TestFight(attackerSid, defenderSid);
                        }
                    });
                    Button btnmy = transform.Find("battletest/Buttonmy").GetComponent<Button>();
                    btnmy.onClick.RemoveAllListeners();
                    btnmy.onClick.AddListener(() =>
                    {
                        GameNetBase.getNet<FightNet>().TestVerifyFight();
                    });
                    Button btnTestFight0 = transform.Find("battletest/Button1").GetComponent<Button>();
                    btnTestFight0.onClick.RemoveAllListeners();
                    btnTestFight0.onClick.AddListener(() =>
                    {
                        GameNetBase.getNet<FightNet>().TestErrorFight();
                    });
                }
            }
        }

        #endregion

        /// <summary>
        /// Reacts only to stage windows and normal windows opened while the main page is the
        /// current stage. A stage window, or a window with HideType 1, hides the main screen
        /// without the background. Otherwise the main page's window stack decides: a head window
        /// using the common background gets TempBG behind it, another head window hides the screen
        /// without it, and no such window leaves the screen shown.
        /// </summary>
        void OnUIOpened(params object[] args)
        {
            // args[0] is the window name. A non-string argument becomes null through the as cast
            // and then goes to GetStageConfig.
            string window = args[0] as string;
            StageConfig cfg = ShowWindowManager.Instance.GetStageConfig(window);
            if (cfg != null)
            {
                if (cfg.UIViewType == (int)UIViewType.StageWindow || cfg.UIViewType == (int)UIViewType.Window)
                {
                    if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage)
                    {

                        if (cfg.UIViewType == (int)UIViewType.StageWindow || cfg.HideType == 1)
                        {
                            ShowOther(false);
                            tempBG.SetActive(false);
                            tempBG.transform.SetSiblingIndex(0);
                        }
                        else
                        {
                            string stageStr = Def.eWindowType.TS_MainPage.ToString();
                            if (ShowWindowManager.Instance.StageAndWindowDic.ContainsKey(stageStr))
                            {
                                Stack<WindowInfo> AllWindowInfos = ShowWindowManager.Instance.StageAndWindowDic[stageStr];
                                WindowInfo headUseBackHide = ShowWindowManager.Instance.GetHeadUseBackOrHidePreAllWindow(AllWindowInfos);
                                if (headUseBackHide != null)
                                {
                                    if (headUseBackHide.config.UseBackType == (int)Def.UseBackType.UseComm)
                                    {
                                        // The common background texture is loaded only the first
                                        // time it is needed and reused afterwards.
                                        if (null == m_tempBGAorRawImage.texture)
                                        {
                                            m_tempBGAorRawImage.LoadImage("Texture/CommonBg/bg_Common_1");
                                        }
                                        ShowOther(false);
                                        tempBG.SetActive(true);
                                        if (headUseBackHide.go != null)
                                        {
                                            // Puts TempBG one index below the head window. If
                                            // TempBG already sits below that window, this can
                                            // place it one slot lower than directly beneath it.
                                            // OnUIClosed corrects for this case.
                                            tempBG.transform.SetSiblingIndex(headUseBackHide.go.transform.GetSiblingIndex() - 1);
                                        }

                                    }
                                    else
                                    {
                                        ShowOther(false);
                                        tempBG.SetActive(false);
                                        tempBG.transform.SetSiblingIndex(0);
                                    }
                                }
                                else
                                {
                                    ShowOther(true);
                                    tempBG.SetActive(false);
                                    tempBG.transform.SetSiblingIndex(0);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnUIOpened for a window closing on the main page and then re-runs the guide
        /// checks. The dragon hole is re-initialised before the config lookup, so this runs for
        /// every closed window, including ones that return early below.
        /// </summary>
        void OnUIClosed(params object[] args)
        {
            sceneView.InitDragonHole();
            string window = args[0] as string;
            StageConfig cfg = ShowWindowManager.Instance.GetStageConfig(window);
            if (cfg != null)
            {
                if (cfg.UIViewType == (int)UIViewType.StageWindow || cfg.UIViewType == (int)UIViewType.Window)
                {
                    if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage)
                    {
                        string stageStr = Def.eWindowType.TS_MainPage.ToString();
                        if (ShowWindowManager.Instance.StageAndWindowDic.ContainsKey(stageStr))
                        {
                            Stack<WindowInfo> AllWindowInfos = ShowWindowManager.Instance.StageAndWindowDic[stageStr];
                            WindowInfo headUseBackHide = ShowWindowManager.Instance.GetHeadUseBackOrHidePreAllWindow(AllWindowInfos);
                            if (headUseBackHide != null)
                            {
                                if (headUseBackHide.config.HideType == 1)
                                {
                                    ShowOther(false);
                                    tempBG.SetActive(false);
                                    tempBG.transform.SetSiblingIndex(0);
                                }
                                else
                                {
                                    ShowOther(false);
                                    tempBG.SetActive(true);
                                    if (headUseBackHide.go != null)
                                    {
                                        int hideDepth = headUseBackHide.go.transform.GetSiblingIndex();
                                        // SetSiblingIndex first removes TempBG and then inserts
                                        // it, so the target depends on which side of the window
                                        // TempBG starts. With the window at 5, TempBG at 7 goes to
                                        // 5, which pushes the window to 6. TempBG at 2 goes to 4,
                                        // because removing it shifts the window to 4 and then to
                                        // 5. Either way TempBG ends directly beneath the window.
                                        tempBG.transform.SetSiblingIndex(tempBG.transform.GetSiblingIndex() > hideDepth ? hideDepth : (hideDepth - 1));
                                    }
                                }
                            }
                            else
                            {
                                ShowOther(true);
                                tempBG.SetActive(false);
                                tempBG.transform.SetSiblingIndex(0);
                            }
                            // Called only when the main page has a window stack entry, which means
                            // only after windows handled under the main page close.
                            TriggerGuide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only raises the need-show flag for the exile window; SpecialWindowModel decides when
        /// that window actually appears.
        /// </summary>
        public void OnCityExlie(params object[] args)
        {
            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.CITYEXLIE, true);
        }

        /// <summary>
        /// Also serves as an event handler, so the arguments are ignored. When the major city
        /// weather equals Sunshine, the two weather effects are created on first use and
        /// re-activated after that. For any other state they are deactivated but kept. Either way
        /// the weather sound is re-evaluated.
        /// </summary>
        void InitCityWeather(params object[] _Args)
        {
            if (EffectPositionModel.Inst.MajorCityWeather == MajorCityWeatherState.Sunshine)
            {
                if (mMajorCityWeather == null)
                {
                    ResourceTool.CreatObj("Effect/Ui_effect/xiayu_effect/yudi_effect1", (_ReturnObject) =>
                    {
                        if (this == null)
                        {
                            Destroy(_ReturnObject);
                            return;
                        }
                        mMajorCityWeather = _ReturnObject;
                        // The effects are attached under the scene's LookAt/Main Camera node, so
                        // they move with the camera. If the scene is gone when the load returns,
                        // the object stays unparented.
                        if (sceneView.scene!=null)
                        {
                            mMajorCityWeather.transform.SetParent(sceneView.scene.transform.Find("LookAt/Main Camera"), false);
                        }

                     }, ELoadType.Default, true, null);
                }
                else
                {
                    mMajorCityWeather.SetActive(true);
                }
                if (mWaterDrop == null)
                {
                    ResourceTool.CreatObj("Effect/Ui_effect/xiayu_effect/shuidi_effect", (_ReturnObject) =>
                    {
                        if (this == null)
                        {
                            Destroy(_ReturnObject);
                            return;
                        }
                        mWaterDrop = _ReturnObject;
                        if (sceneView.scene != null)
                        {
                            mWaterDrop.transform.SetParent(sceneView.scene.transform.Find("LookAt/Main Camera"), false);
                            // First sibling under the camera node, which places the water drop
                            // before the rain effect in that node's child order.
                            mWaterDrop.transform.SetAsFirstSibling();
                        }
                     }, ELoadType.Default, true, null);
                }
                else
                {
                    mWaterDrop.SetActive(true);
                }
            }
            else
            {
                if (mMajorCityWeather != null)
                {
                    mMajorCityWeather.SetActive(false);
                }

                if (mWaterDrop != null)
                {

                    mWaterDrop.SetActive(false);
                }
            }

            // Audio id 7 is played or stopped according to the current stage, which keeps the
            // weather sound in step with stage switches.
            PlayWeatherSound(7);
        }

        /// <summary>
        /// Plays the clip only while the current stage's GUI stack is named MainGame and stops it
        /// otherwise. OnDestroy calls this too, so the sound stops once the stage has moved away.
        /// </summary>
        void PlayWeatherSound(long sid)
        {
            if (AppMain.Instance.GetManager<StageManager>().currentStage.guiStackComponent.Name == "MainGame")
            {
                GameAudioManager.Inst.PlayAudioByID(sid);
            }
            else
            {
                GameAudioManager.Inst.StopAudioByID(sid);
            }
        }
        #region 引导
        /// <summary>
        /// Runs at most once per registration because it removes itself first. It does nothing
        /// while the opening animation plays; that animation's own callback dispatches
        /// GuideViewCheckExcute instead. With teaching on, a finished novice flow runs the trigger
        /// guides, and an unfinished one asks the guide view to check. With teaching off, only
        /// finished players fetch the continuous-day data.
        /// </summary>
        void TryGotoGudie(params object[] args)
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, TryGotoGudie);
            if (!IsInBeginAnimation)
            {
                if (Main.Inst.IsShowTeach)
                {
                    TriggerGuideModel.Instance.Init();
                    if (TriggerGuideModel.Instance.IsNoviceEnd)
                    {
                        SpecialWindowModel.Inst.IsLoginInGame = true;
                        TriggerGuide();
                    }
                    else
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                        
                    }
                }
                else
                {
                    if (TriggerGuideModel.Instance.IsNoviceEnd)
                    {
                        SpecialWindowModel.Inst.IsLoginInGame = true;
                        this.GetContinuouDay();
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Hides the UI back layer, this window and the dragon hole, and opens the UI mask so input
        /// is blocked. It then either waits for the dragon animation clip's length or, with no
        /// animation object, goes straight to OnCityAnimation.
        /// </summary>
        public void ShowCityAnimation(CallBack finishCall)
        {
            IsInBeginAnimation = true;
            CityAnimationFinishCall = finishCall;
            Main.Inst.GetManager<AorUIManager>().UIBackLayer.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
            sceneView.DragonHoleRoot.gameObject.SetActive(false);

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OpenUIMask);
            if (m_CityAnimationObj != null)
            {
                m_CityAnimationObj.SetActive(true);
                var animation = m_CityAnimationObj.transform.Find("weizhi/zhucheng_long").GetComponent<Animation>();
                // Any pending timer for OnCityAnimation is removed before a new one is added, so
                // repeated calls do not schedule the restore twice.
                TimerManager.RemoveTimer(OnCityAnimation);
                TimerManager.AddTimer(animation["zhucheng_long"].clip.length, OnCityAnimation, true, false);
            }
            else
            {
                OnCityAnimation();
            }
        }

        /// <summary>
        /// Stored per call and invoked at the end of OnCityAnimation's fade-out.
        /// </summary>
        CallBack CityAnimationFinishCall = null;
        GameObject m_CityAnimationObj;

        /// <summary>
        /// Restores the screen under cover of a fade. Inside the fade-in's 0.5 second callback it
        /// re-shows the back layer, this window and the dragon hole and destroys the animation
        /// object. Inside the fade-out's 0.5 second callback it clears IsInBeginAnimation, runs the
        /// stored callback and closes the UI mask that ShowCityAnimation opened.
        /// </summary>
        void OnCityAnimation()
        {
            Main.Inst.GetManager<AorUIManager>().RTFadeIn(0.5f, () =>
             {
                 Main.Inst.GetManager<AorUIManager>().UIBackLayer.gameObject.SetActive(true);
                 this.gameObject.SetActive(true);
                 sceneView.DragonHoleRoot.gameObject.SetActive(true);

                 if (m_CityAnimationObj != null)
                 {
                     Destroy(m_CityAnimationObj);
                 }

                 Main.Inst.GetManager<AorUIManager>().RTFadeOut(0.5f, () =>
                 {
                     IsInBeginAnimation = false;
                     if (CityAnimationFinishCall != null)
                     {
                         CityAnimationFinishCall();
                     }
                     Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseUIMask);
                 });
             });
        }

        /// <summary>
        /// Completion call of the scene round. The opening dragon animation plays only when
        /// teaching is on and guideStep is exactly 100. In every other case the scene finishes at
        /// once. A failed load also finishes the scene, so a missing asset never blocks startup.
        /// </summary>
        void InitShowCityAnimation()
        {
            if (!Main.Inst.IsShowTeach || PlayerModel.Inst.guideStep != 100)
            {
                InitSceneFinish();
            }
            else
            {
                ResourceTool.CreatObj("Role/Role3D/ZC_chihuolong_h/zhucheng_long_all", (obj) =>
                {
                    if (obj == null)
                    {
                        InitSceneFinish();
                        return;
                    }
                    if (this == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    IsInBeginAnimation = true;
                    m_CityAnimationObj = obj;
                    m_CityAnimationObj.transform.SetParent(sceneView.AinRoot, false);
                    // The callback marks the animation as shown and starts the guide check, which
                    // TryGotoGudie skipped while the animation flag was set.
                    ShowCityAnimation(() =>
                    {
                        HasShowBeginAnimation = true;
                        IsInBeginAnimation = false;
                        TriggerGuideModel.Instance.Init();
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                    });
                    // InitSceneFinish runs right after the animation starts rather than after it
                    // ends. Handlers and upgrade bars are therefore live while the animation plays
                    // behind the mask.
                    InitSceneFinish();
                }, ELoadType.Default, true, null);
            }
        }

        /// <summary>
        /// Each check is independent and only raises a need-show flag. Several guides can therefore
        /// be queued by one call, and a guide whose id is already done is never queued again.
        /// </summary>
        void TriggerGuide(params object[] agrs)
        {
            if (!Main.Inst.IsShowTeach)
            {
                return;
            }
            if (!TriggerGuideModel.Instance.IsDidGuideById(5200)
                && BuildingManager.Inst.IsBuildingCanUnlockById(BuildingSID.WarHall))
            {
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.WarHallGuide, true);
            }

            if (!TriggerGuideModel.Instance.IsDidGuideById(5800)
                && CrystalManager.Instance.IsGuide)
            {
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.DragonCrystalGuide, true);
            }

            if (!TriggerGuideModel.Instance.IsDidGuideById(5700)
                && FunctionModel.Instance.IsOpen(FUNCTION_ID.Map))
            {
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.MonsterGuide, true);
            }
            if (!TriggerGuideModel.Instance.IsDidGuideById(6100)
               && TaskSystemModel.Inst.IsTaskAwardByTaskId(724001))
            {
                // The equip guide needs more than one hero. It is queued only when the first hero
                // in hero-view sort order already has a weapon equipped.
                var allHero = BagManager.Inst.GetAllRole();
                allHero = GameUtils.HeroSortOrder(allHero, RoleSortViewOrder.HeroView);
                if (allHero != null && allHero.Count > 1 && BagManager.Inst.CheckHeroHasEquipByEquipPart(allHero[0], EquipPart.weapon))
                {
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.EquipGudie, true);
                }
            }
        }

        void TriggerGuideOnBuildingUpLv(params object[] agrs)
        {
            if (!Main.Inst.IsShowTeach)
            {
                return;
            }
            // args[0] must be a boxed MSGQueueType and args[1] a boxed long. Unboxing another
            // numeric type, such as an int, throws InvalidCastException.
            if (agrs != null && agrs.Length > 1)
            {
                if ((MSGQueueType)agrs[0] == MSGQueueType.BuildingUpgrade)
                {
                    if ((long)agrs[1] == 30001)
                    {
                        if (!TriggerGuideModel.Instance.IsDidGuideById(5700)
                            && FunctionModel.Instance.IsOpen(FUNCTION_ID.Map))
                        {
                            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.MonsterGuide, true);
                        }
                    }
                }
            }
        }

        void CrystalGuideOnPlayerUpLv(params object[] agrs)
        {
            if (!Main.Inst.IsShowTeach)
            {
                return;
            }
            // The argument count is checked, but the guide decision itself reads only the guide
            // record and CrystalManager.
            if (agrs != null && agrs.Length > 1 && !TriggerGuideModel.Instance.IsDidGuideById(5800)
                && CrystalManager.Instance.IsGuide)
            {
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.DragonCrystalGuide, true);
            }
        }

        void EquipGuide(params object[] agrs)
        {
            if (!Main.Inst.IsShowTeach)
            {
                return;
            }
            // Unboxing args[0] as long needs a boxed long. The guide is only considered for the
            // one fixed task id.
            if (agrs == null || agrs.Length < 1 || (long)agrs[0] != 724001)
            {
                return;
            }
            if (!TriggerGuideModel.Instance.IsDidGuideById(6100)
                && TaskSystemModel.Inst.IsTaskAwardByTaskId(724001))
            {
                var allHero = BagManager.Inst.GetAllRole();
                allHero = GameUtils.HeroSortOrder(allHero, RoleSortViewOrder.HeroView);
                if (allHero != null && allHero.Count > 1 && BagManager.Inst.CheckHeroHasEquipByEquipPart(allHero[0], EquipPart.weapon))
                {
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.EquipGudie, true);
                }
            }
        }

        /// <summary>
        /// Paired with EnableAllInteractable. Disabling turns off city camera control, UI raycasts
        /// and every AorButton through a static flag, so the flag affects all buttons, not only
        /// this window's.
        /// </summary>
        void DisableAllInteractable()
        {
            sceneView.DisableMajorCityControll();
            mManager.CanRaycast = false;
            AorButton.IsDisableAllBtn = true;
        }

        void EnableAllInteractable()
        {
            sceneView.EnableMajorCityControll();
            mManager.CanRaycast = true;
            AorButton.IsDisableAllBtn = false;
        }


        /// <summary>
        /// args[0] lists buildings and args[1] their harvest amounts; the two lists are matched by
        /// index. Each building is found by building SID, and only buildings with a show item play
        /// the flight.
        /// </summary>
        void OneKeyShowHarvestFly(params object[] args)
        {
            List<BuildingItemData> BldInfos = (List<BuildingItemData>)args[0];
            List<int> HarvestValueS = (List<int>)args[1];
            MajorCityBuildingItemData ModelData;
            for (int i = 0; i < BldInfos.Count; i++)
            {
                ModelData = GetMatchModelByBuildingSID(BldInfos[i].SID);
                if (ModelData.BuildingShowItem != null)
                {
                    ModelData.BuildingShowItem.OnJustShowHarvetFly(HarvestValueS[i]);
                }
            }
        }

        /// <summary>
        /// Creates the floating show item that follows the area's anchor through the scene camera.
        /// Areas without an anchor skip creation but still finish the handle, so the combiner is
        /// not held open.
        /// </summary>
        void InitBuildingShowItem(MajorCityBuildingItemData _ItemData, AsyncCombiner.AsyncHandle buildingShowItemHandle)
        {
            if (_ItemData.BuildingPosReferCollider == null)
            {
                buildingShowItemHandle.Finish();
                return;
            }
            ResourceTool.CreatObj("TSUprefabs/TS_MainPage/BuildingShowItem", (cloneShowItem) =>
            {
                cloneShowItem.name = _ItemData.BuildingAreaSID.ToString();
                RectTransform showItemRect = cloneShowItem.GetComponent<RectTransform>();
                _ItemData.ShowFloatingItem = mManager.AddFloatingUiItemToUIBackLayer(_ItemData.BuildingPosReferCollider, showItemRect, sceneView.sceneCamera);
                _ItemData.BuildingShowItem = cloneShowItem.GetComponent<MainGameBuildingShowItem>();
                _ItemData.BuildingShowItem.Init(_ItemData);

                // Buildings that need construction are moved to sibling index 4 on the back layer,
                // except area 20028. The index sets which floating items draw over which.
                if (_ItemData.BuildingAreaItemData.BaseConfig.IsNeedBuild && _ItemData.BuildingAreaItemData.BuildingAreaSID != 20028)
                {
                     _ItemData.ShowFloatingItem.transform.SetSiblingIndex(4);
                }
                // Areas 10010 and 10015 are each moved one index earlier than they landed, so they
                // draw beneath the neighbour that follows them.
                if(_ItemData.BuildingAreaSID == 10010){ _ItemData.ShowFloatingItem.transform.SetSiblingIndex(_ItemData.ShowFloatingItem.transform.GetSiblingIndex() - 1); }
                if (_ItemData.BuildingAreaSID == 10015) { _ItemData.ShowFloatingItem.transform.SetSiblingIndex(_ItemData.ShowFloatingItem.transform.GetSiblingIndex() - 1); }
                _ItemData.ShowFloatingItem.DistanceLimit = 1000;
                buildingShowItemHandle.Finish();
            }, ELoadType.Default, true, mManager.UIBackLayer);
        }

        /// <summary>
        /// args[0] must be a boxed long building SID. The lookup is by building SID, not area SID.
        /// </summary>
        void ShowHarvestFly(params object[] args)
        {
            long sid = (long)args[0];
            MajorCityBuildingItemData ModelData = GetMatchModelByBuildingSID(sid);
            if (ModelData.BuildingShowItem != null)
            {
                ModelData.BuildingShowItem.OnHarvestBtn();
            }
        }

        /// <summary>
        /// Matches args[0] against area SIDs. The model and the cached normal and full state
        /// objects are released. The loading path is cleared so the next BuildUpLevelEvent reloads
        /// a model even if the path is unchanged.
        /// </summary>
        void BuildingDismantleEvent(params object[] args)
        {
            long sid = (long)args[0];
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                var data = mBuildingS[i];
                long buildingAreaSID = data.BuildingAreaItemData.BuildingAreaSID;
                if (sid == buildingAreaSID)
                {
                    GameObject.Destroy(data.BuildingResourceShowModel.gameObject);
                    data.ResourceBuildingFullState = null;
                    data.ResourceBuildingNormalState = null;
                    data.BuildingOnLoadingPath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Type 0 is ignored because InitSceneBulding never adds key 0. Any other type must already
        /// be a key, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        void ShowBuildingAreaLock(params object[] args)
        {
            int _type = (int)args[0];
            if (_type == 0)
            {
                return;
            }
            // areaType is filled in here, just before the item is created, because the created
            // object is named after it.
            mBuildAreaList[_type].areaType = _type;
            InitBuildingAreaShowItem(mBuildAreaList[_type]);
        }

        /// <summary>
        /// Creates a lock show item for a resource area, anchored at the area's devel child. Unlike
        /// building items it uses uniform scaling and a distance limit of 600.
        /// </summary>
        void InitBuildingAreaShowItem(MajorBuildAreaItemData _ItemData)
        {
            if (_ItemData.BuildAreaPosTran == null)
            {
                return;
            }
            ResourceTool.CreatObj("TSUprefabs/TS_MainPage/BuildingAreaShowItem", (cloneShowItem) =>
            {
                cloneShowItem.name = _ItemData.areaType.ToString();
                cloneShowItem.SetActive(true);
                RectTransform showItemRect = cloneShowItem.GetComponent<RectTransform>();
                Vector2 pivtoVect = Vector2.zero;
                _ItemData.ShowFloatingItem = mManager.AddFloatingUiItemToUIBackLayer(_ItemData.BuildAreaPosTran, showItemRect, sceneView.sceneCamera, pivtoVect, Vector2.zero, ScaleType.UniformScale, 300);
                _ItemData.BuildingShowItem = cloneShowItem.GetComponent<MainGameBildingAreaShowItem>();
                _ItemData.BuildingShowItem.Init(_ItemData);
                _ItemData.ShowFloatingItem.DistanceLimit = 600;
            }, ELoadType.Default, true, mManager.UIBackLayer);
        }

        /// <summary>
        /// args[0] is the queue type. When a fourth argument is present and true, the event is
        /// ignored. Upgrade, dismantle and trade-dock award box changes refresh all bars. When
        /// args[1] is a long, the building model is reloaded as well, with the unlock effect shown
        /// only for upgrades.
        /// </summary>
        void RefreshBuildingUpgradeEvent(params object[] args)
        {
            MSGQueueType msgType = (MSGQueueType)args[0];
            if (args.Length >= 4)
            {
                var lastbuilding = (bool)args[3];
                if (lastbuilding) {
                    return;
                }              
            }
            if (msgType == MSGQueueType.BuildingUpgrade || msgType == MSGQueueType.BuildingDismantle
                || msgType == MSGQueueType.TradeDockAwardBox)
            {
                RefreshBuildingUpgrade();
                if (args.Length >= 2 && args[1] is long)
                {
                    long sid = (long)args[1];
                    BuildUpLevelEvent(sid, msgType == MSGQueueType.BuildingUpgrade ? true : false);
                }
            }
        }

        void OnRefreshBuildingUpgrade(params object[] args)
        {
            RefreshBuildingUpgrade();
        }

        /// <summary>
        /// Applies the current upgrade queue in a fixed order: refresh every show item, start
        /// countdowns for entries new to the queue, then end countdowns for items whose entries
        /// have left it. While the upgrade view is open, all show items are hidden afterwards. An
        /// exception at any step is logged, and the steps after it are skipped for this call.
        /// </summary>
        void RefreshBuildingUpgrade(params object[] args)
        {
            try
            {
                List<MSGQueueItemData> upgradeDataS = MSGQuequeManager.Inst.GetUpgradeBuildingListOrAwardBox();
                RefreshBuildingS();
                RefreshUpgradeDataS(upgradeDataS);
                RefreshUpgradeItemS(upgradeDataS);
                RefreshFunctionBuildingItemDatas(upgradeDataS);
                if (mUpgradeViewIsShow)
                {
                    SetAllShowItemsHide();
                }
            }
            catch (Exception ex)
            {
                HonorCore.Log.Error(ex, "RefreshBuildingUpgrade exception");
            }
        }


        void RefreshBuildingS()
        {
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                if (mBuildingS[i] != null && mBuildingS[i].BuildingPosReferCollider != null && mBuildingS[i].BuildingShowItem != null)
                {
                    mBuildingS[i].BuildingShowItem.RefreshInfo();
                }
            }
        }

        /// <summary>
        /// Each queue entry is tracked once. Upgrade and dismantle entries go into mInUpgradeItemS,
        /// and trade-dock award boxes into functionBuildingItemDatas. The IsIn checks keep a
        /// building that is already counting down from being started twice.
        /// </summary>
        void RefreshUpgradeDataS(List<MSGQueueItemData> upgradeDataS)
        {
            for (int i = 0; i < upgradeDataS.Count; i++)
            {
                if (upgradeDataS[i] != null)
                {
                    if (!IsInUpgradeBarShowItemS((int)upgradeDataS[i].SID))
                    {
                        if (upgradeDataS[i].QueueType == MSGQueueType.BuildingUpgrade || upgradeDataS[i].QueueType == MSGQueueType.BuildingDismantle)
                        {
                            MajorCityBuildingItemData ModelData = GetMatchModelByBuildingSID((int)upgradeDataS[i].SID);
                            if (ModelData != null && ModelData.BuildingShowItem != null)
                            {
                                ModelData.BuildingShowItem.StartCountDown(upgradeDataS[i], mSceneRoot);
                                mInUpgradeItemS.Add(ModelData);
                            }
                        }
                    }
                    if (upgradeDataS[i].QueueType == MSGQueueType.TradeDockAwardBox && !IsInFunctionBarShowItemS((int)upgradeDataS[i].SID))
                    {
                        MajorCityBuildingItemData ModelData = GetMatchModelByBuildingSID((int)upgradeDataS[i].SID);
                        if (ModelData != null && ModelData.BuildingShowItem != null)
                        {
                            ModelData.BuildingShowItem.StartCountDown(upgradeDataS[i], mSceneRoot);
                            functionBuildingItemDatas.Add(ModelData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt(i) does not shift entries that are still to be visited.
        /// Items whose building SID is no longer queued end their countdown and are dropped.
        /// </summary>
        void RefreshUpgradeItemS(List<MSGQueueItemData> upgradeDataS)
        {
            for (int i = mInUpgradeItemS.Count - 1; i >= 0; i--)
            {
                if (!IsInBuildingUpgradeQueue(upgradeDataS, mInUpgradeItemS[i].BuildingAreaItemData.BuildingItemData.SID))
                {
                    MajorCityBuildingItemData ModelData = GetMatchModel(mInUpgradeItemS[i].BuildingAreaSID);
                    if (ModelData.BuildingShowItem != null)
                    {
                        ModelData.BuildingShowItem.EndCoutnDown();
                    }

                    mInUpgradeItemS.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Same backward removal as RefreshUpgradeItemS, applied to the trade-dock award box list.
        /// </summary>
        void RefreshFunctionBuildingItemDatas(List<MSGQueueItemData> upgradeDataS)
        {
            for (int i = functionBuildingItemDatas.Count - 1; i >= 0; i--)
            {
                if (!IsInBuildingUpgradeQueue(upgradeDataS, functionBuildingItemDatas[i].BuildingAreaItemData.BuildingItemData.SID))
                {
                    MajorCityBuildingItemData ModelData = GetMatchModel(functionBuildingItemDatas[i].BuildingAreaSID);
                    if (ModelData.BuildingShowItem != null)
                    {
                        ModelData.BuildingShowItem.EndCoutnDown();
                    }
                    functionBuildingItemDatas.RemoveAt(i);
                }
            }
        }

        void SetAllShowItemsHide()
        {
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                if (mBuildingS[i].BuildingShowItem != null)
                {
                    mBuildingS[i].BuildingShowItem.gameObject.SetActive(false);
                }
            }
        }

        bool IsInUpgradeBarShowItemS(int _BuildingSID)
        {
            for (int i = 0; i < mInUpgradeItemS.Count; i++)
            {
                if (mInUpgradeItemS[i].BuildingAreaItemData.BuildingItemData.SID == _BuildingSID)
                {
                    return true;
                }
            }
            return false;
        }

        bool IsInFunctionBarShowItemS(int _BuildingSID)
        {
            for (int i = 0; i < functionBuildingItemDatas.Count; i++)
            {
                if (functionBuildingItemDatas[i].BuildingAreaItemData.BuildingItemData.SID == _BuildingSID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the queue entry's SID after an int cast with the building SID.
        /// </summary>
        bool IsInBuildingUpgradeQueue(List<MSGQueueItemData> _UpgradeBuildingS, long _BuildingSID)
        {
            for (int i = 0; i < _UpgradeBuildingS.Count; i++)
            {
                if ((int)_UpgradeBuildingS[i].SID == _BuildingSID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// args[0] is the area SID and may be any value whose ToString parses as a long. An
        /// optional args[1] that parses as true attaches a callback that re-enables the city
        /// controls, UI raycasts and buttons once the circle handles the click.
        /// </summary>
        void SetClickBuildingEvent(params object[] _Args)
        {
            long buildingAreaSID = long.Parse(_Args[0].ToString());

            bool isEnableMajorCity = false;
            CallBack _CallBack = null;
            if (_Args.Length > 1)
            {
                isEnableMajorCity = bool.Parse(_Args[1].ToString());
                if (isEnableMajorCity)
                {
                    _CallBack = () =>
                    {
                        sceneView.EnableMajorCityControll();
                        mManager.CanRaycast = true;
                        AorButton.IsDisableAllBtn = false;
                    };
                }
            }

            SetClickBuilding(buildingAreaSID, _CallBack);
        }

        /// <summary>
        /// Empty areas go to the build circle and built areas to the function circle. The other
        /// circle is told nothing was clicked, so at most one circle stays open. An unknown SID
        /// closes both circles and runs the callback right away.
        /// </summary>
        public void SetClickBuilding(long _BuildingAreaSID, CallBack _CallBack = null)
        {
            MajorCityBuildingItemData ModelData = GetMatchModel(_BuildingAreaSID);
            if (ModelData != null)
            {
                if (ModelData.BuildingAreaItemData.IsEmptyArea())
                {
                    mCircleBuild.PassClickEvent(ModelData, _CallBack);
                    mCircleSelect.PassClickNoThing();
                }
                else
                {
                    mCircleBuild.PassClickNoThing();
                    mCircleSelect.PassClickEvent(ModelData, _CallBack);
                }
            }
            else
            {
                ClickNoBuildingArea();
                if (_CallBack != null)
                {
                    _CallBack();
                }
            }
        }

        public void ClickNoBuildingArea()
        {
            mCircleSelect.PassClickNoThing();
            mCircleBuild.PassClickNoThing();
        }

        /// <summary>
        /// True if either circle is currently showing for this area SID.
        /// </summary>
        public bool IsCircleSelectBuildingAndShow(long _BuildingAreaSID)
        {
            return mCircleSelect.IsCurrentBuildingAndShow(_BuildingAreaSID) || mCircleBuild.IsCurrentBuildingAreaAndShow(_BuildingAreaSID);
        }

        void CancelBuildEvent(params object[] _Args)
        {
            long _BuildingAreaSID = long.Parse(_Args[0].ToString());
            MajorCityBuildingItemData ModelData = GetMatchModel(_BuildingAreaSID);
            if (ModelData != null && ModelData.BuildingResourceShowModel != null)
            {
                GameObject.Destroy(ModelData.BuildingResourceShowModel.gameObject);
            }
        }

        /// <summary>
        /// Loads the model for the area's building under the area's model parent and removes any
        /// lock or unlock effects. This is the point where the area stops showing as empty.
        /// </summary>
        void StartBuildEvent(params object[] _Args)
        {
            long _BuildingAreaSID = long.Parse(_Args[0].ToString());
            MajorCityBuildingItemData ModelData = GetMatchModel(_BuildingAreaSID);
            string mPath = CurSceneNight ? Def.BuildingModelLoadBasePath_Night : Def.BuildingModelLoadBasePath_Day;
            ResourceTool.CreatObj(mPath + ModelData.BuildingAreaItemData.GetRenderModelAddrTail(), (_LoadPrefab) =>
            {
                if (this == null || _LoadPrefab == null)
                {
                    if (_LoadPrefab != null)
                    {
                        GameObject.Destroy(_LoadPrefab);
                    }
                    return;
                }

                _LoadPrefab.transform.localPosition = Vector3.zero;
                ModelData.BuildingResourceShowModel = _LoadPrefab.transform;
                mSceneManager.SetSceneObjLightMap(ModelData.BuildingResourceShowModel.gameObject);
            }, ELoadType.Default, true, ModelData.BuildingParentShowModel);

            if (ModelData.BuildingShowUnlockEffect != null)
            {
                Destroy(ModelData.BuildingShowUnlockEffect);
                ModelData.BuildingShowUnlockEffect = null;
            }

            if (ModelData.BuildingShowLockEffect != null)
            {
                Destroy(ModelData.BuildingShowLockEffect);
                ModelData.BuildingShowLockEffect = null;
            }
        }

        /// <summary>
        /// Reloads a building's model after an upgrade or other queue change. Empty areas only
        /// clear the loading path. The unlock effect plays for 5 seconds, 10 units below the
        /// anchor. Static models are never swapped. If the computed path equals
        /// BuildingOnLoadingPath, nothing is reloaded, so repeated events for an unchanged model
        /// skip the destroy-and-load.
        /// </summary>
        void BuildUpLevelEvent(long _sid, bool _isShowEffect)
        {
            long _BuildingSID = _sid;
            MajorCityBuildingItemData ModelData = GetMatchModelByBuildingSID(_BuildingSID);
            if (ModelData == null)
            {
                return;
            }
            if (ModelData.BuildingAreaItemData.IsEmptyArea())
            {
                ModelData.BuildingOnLoadingPath = string.Empty;
                return;
            }
            if (_isShowEffect)
            {
                GameUtils.ShowEffectWithCaller("Effect/uiEffect/UI_tongyong_effect/UI_jianzhujiesuo_effect", 5f, ModelData.BuildingPosReferCollider,
                    this, null, new Vector3(0, -10, 0));
            }

            if (ModelData.BuildingAreaItemData.BaseConfig.IsStaticModel)
            {
                return;
            }
            string mPath = CurSceneNight ? Def.BuildingModelLoadBasePath_Night : Def.BuildingModelLoadBasePath_Day;
            string RenderModelAddr = mPath + ModelData.BuildingAreaItemData.GetRenderModelAddrTail();
            if (RenderModelAddr == ModelData.BuildingOnLoadingPath)
            {
                return;
            }
            else
            {
                // The path is stored before the load starts, so a second event arriving while this
                // load is pending is treated as a duplicate.
                ModelData.BuildingOnLoadingPath = RenderModelAddr;
            }
            if (ModelData.BuildingResourceShowModel != null)
            {
                GameObject.Destroy(ModelData.BuildingResourceShowModel.gameObject);
                ModelData.BuildingResourceShowModel = null;
            }
            ResourceTool.CreatObj(mPath + ModelData.BuildingAreaItemData.GetRenderModelAddrTail(), (_LoadPrefab) =>
            {
                if (this == null || _LoadPrefab == null)
                {
                    if (_LoadPrefab != null)
                    {
                        GameObject.Destroy(_LoadPrefab);
                    }
                    return;
                }

                _LoadPrefab.transform.localPosition = Vector3.zero;
                ModelData.BuildingResourceShowModel = _LoadPrefab.transform;
                mSceneManager.SetSceneObjLightMap(ModelData.BuildingResourceShowModel.gameObject);
            }, ELoadType.Default, true, ModelData.BuildingParentShowModel);
        }

        #region 战报 点击跳转建筑
        /// <summary>
        /// args are the area SID, the locate type, an optional callback and an optional noRewind
        /// flag (default true). Each case sets whether the upgrade view is open and refreshes the
        /// bars before moving the camera.
        /// </summary>
        public void GotoTheBuilding(params object[] args)
        {
            int _BuildingAreaSID = int.Parse(args[0].ToString());
            MajorCityBuildingItemData ModelData = GetMatchModel(_BuildingAreaSID);
            BuildingLocateType _LocateType = (BuildingLocateType)args[1];
            CallBack _CallBack = null;
            if (args.Length >= 3)
            {
                _CallBack = args[2] as CallBack;
            }
            bool noRewind = true;
            if (args.Length >= 4)
            {
                noRewind = (bool)args[3];
            }
            Vector3 cameraOffset;
            Vector3 targetPos;
            float minFov;
            float lookAtAreaFOV;
            switch (_LocateType)
            {
                case BuildingLocateType.CentreView:
                    {
                        mUpgradeViewIsShow = false;
                        RefreshBuildingUpgrade();
                        targetPos = ModelData.BuildingPosReferCollider.position;
                        lookAtAreaFOV = 13;
                        sceneView.LastFov = sceneView.sceneCamera.fieldOfView;

                        Vector3 buildingUIPos = sceneView.sceneCamera.WorldToScreenPoint(targetPos);
                        // The central box leaves 10 percent of the width and 25 percent of the
                        // height on each side. On a 1920x1080 screen it spans x 192 to 1728 and y
                        // 270 to 810. The camera moves only when the building is outside this box
                        // or the field of view is wider than 13; otherwise the callback runs at
                        // once.
                        Rect boardRect = new Rect(Screen.width / 10f, Screen.height / 4f, Screen.width - Screen.width / 5f, Screen.height - Screen.height / 2f);


                        if (sceneView.sceneCamera.fieldOfView > lookAtAreaFOV || !boardRect.Contains(buildingUIPos))
                        {
                            sceneView.SetMapCameraFCPAndFOV(targetPos, lookAtAreaFOV, 0.75f, _CallBack, noRewind);
                        }
                        else
                        {
                            if (_CallBack != null)
                            {
                                _CallBack();
                            }
                        }
                        break;
                    }
                case BuildingLocateType.UpgradeView:
                    mUpgradeViewIsShow = true;
                    RefreshBuildingUpgrade();
                    float[] cameraOffsetArray = ModelData.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraOffset();
                    // An offset is used only when the config returns at least three values;
                    // otherwise the view centres on the model parent itself.
                    if (cameraOffsetArray.Length > 2)
                    {
                        cameraOffset = new Vector3(cameraOffsetArray[0], cameraOffsetArray[1], cameraOffsetArray[2]);
                    }
                    else
                    {
                        cameraOffset = Vector3.zero;
                    }
                    targetPos = ModelData.BuildingParentShowModel.position + cameraOffset;
                    lookAtAreaFOV = ModelData.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraFov();
                    sceneView.SetMapCameraFCPAndFOV(targetPos, lookAtAreaFOV, 0.5f, _CallBack, noRewind);
                    break;
                case BuildingLocateType.Rewind:
                    mUpgradeViewIsShow = false;
                    RefreshBuildingUpgrade();
                    sceneView.MapCameraFCPAndFOVPlayBack(Vector3.zero);
                    break;
                case BuildingLocateType.MainRoadMiddle:
                    mUpgradeViewIsShow = false;
                    RefreshBuildingUpgrade();
                    cameraOffset = Vector3.zero;
                    targetPos = ModelData.BuildingPosReferCollider.position + cameraOffset;
                    // Flattening y to 0 aims the camera at ground level below the building's
                    // anchor.
                    targetPos.y = 0;
                    minFov = 1000;
                    lookAtAreaFOV = 30;
                    sceneView.SetMapCameraFCPAndFOV(targetPos, lookAtAreaFOV, 0.8f, _CallBack, noRewind);
                    break;
            }
        }

        /// <summary>
        /// Takes its arguments in a different order from GotoTheBuilding: args[0] is the area SID,
        /// args[1] an optional callback and args[2] the locate type. Only the upgrade view and
        /// rewind cases are handled.
        /// </summary>
        public void UpgradeWindowGoto(params object[] args)
        {
            int _BuildingAreaSID = int.Parse(args[0].ToString());
            MajorCityBuildingItemData ModelData = GetMatchModel(_BuildingAreaSID);

            CallBack _CallBack = null;
            if (args.Length > 1)
            {
                _CallBack = args[1] as CallBack;
            }

            float[] cameraOffsetArray = ModelData.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraOffset();
            Vector3 cameraOffset = cameraOffsetArray.Length > 2 ? new Vector3(cameraOffsetArray[0], cameraOffsetArray[1], cameraOffsetArray[2]) : Vector3.zero;
            BuildingLocateType _LocateType = (BuildingLocateType)args[2];
            switch (_LocateType)
            {
                case BuildingLocateType.UpgradeView:
                    {
                        mUpgradeViewIsShow = true;
                        RefreshBuildingUpgrade();
                        Vector3 targetPos = ModelData.BuildingParentShowModel.position + cameraOffset;
                        float lookAtAreaFOV = ModelData.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraFov();
                        sceneView.SetMapCameraFCPAndFOV(targetPos, lookAtAreaFOV, 0.5f, _CallBack, true, false);
                    }
                    break;
                case BuildingLocateType.Rewind:
                    mUpgradeViewIsShow = false;
                    RefreshBuildingUpgrade();
                    // Rewinds towards the building's anchor position with an extra value of 10,
                    // unlike GotoTheBuilding's rewind to Vector3.zero.
                    sceneView.MapCameraFCPAndFOVPlayBack(ModelData.BuildingPosReferCollider.position, 10f);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Linear search by area SID that returns the first match in load order, or null when the
        /// SID is not a loaded area.
        /// </summary>
        public MajorCityBuildingItemData GetMatchModel(long _BuildingAreaSID)
        {
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                if (mBuildingS[i].BuildingAreaSID == _BuildingAreaSID)
                {
                    return mBuildingS[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by the SID of the building standing on the area rather than the area's own
        /// SID. It returns the first match, or null.
        /// </summary>
        private MajorCityBuildingItemData GetMatchModelByBuildingSID(long _BuildingSID)
        {
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                if (mBuildingS[i].BuildingAreaItemData.BuildingItemData.SID == _BuildingSID)
                {
                    return mBuildingS[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Undoes the registrations made in OnAddEvent. It also removes LoadingComplete once more
        /// in case TryGotoGudie never ran and so never removed itself.
        /// </summary>
        void OnRemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, TryGotoGudie);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMainViewUpgrade, OnRefreshBuildingUpgrade);
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshBuildingUpgradeEvent);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.GotoBuilding, GotoTheBuilding);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.GotoBuilding_BuildingUpgradeView, UpgradeWindowGoto);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.Harvest, ShowHarvestFly);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.OpenCircleFunctionn, SetClickBuildingEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MajorCityWeatherChange, InitCityWeather);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SwitchStage, InitCityWeather);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySystemStateChange, InitCityWeather);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CancelBuild, CancelBuildEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.StartBuild, StartBuildEvent);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.OneKeyShowHarvestFly, OneKeyShowHarvestFly);
            Main.Inst.GlobalEvent.RemoveEvent(eName.CityExlie, OnCityExlie);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CityWarningViewEffect, OnCityWarningViewEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FlorishDefenceWallEffect, OnFlorishChangeDefenceEffect);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.DismantleBuilded, BuildingDismantleEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ShowResourceAreaLock, ShowBuildingAreaLock);



            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, TriggerGuideOnBuildingUpLv);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnLvUpdate, CrystalGuideOnPlayerUpLv);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.TaskGetAward, EquipGuide);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ShowMainViewTween, ShowMainGameControllerTween);

        }

        /// <summary>
        /// Teardown order matters. The instance and the animation timer are cleared first, so no
        /// late callback reaches a dying window. Then handlers are removed and the sound is
        /// updated. Finally everything that was moved or created outside this window's hierarchy is
        /// destroyed by hand: floating items on the back layer, the scene view, the circles, the
        /// harvest float layer and the area lock items. Destroying this window alone would leave
        /// them behind.
        /// </summary>
        protected override void OnDestroy()
        {
            m_Instance = null;
            TimerManager.RemoveTimer(OnCityAnimation);
            if (m_CityAnimationObj != null)
            {
                Destroy(m_CityAnimationObj);
            }

            // Assigning the property rather than the field also dispatches
            // MainSceneViewMoveFinish, so listeners learn the scene is gone.
            IsSceneLoadFinish = false;
            OnRemoveEvent();
            PlayWeatherSound(7);
            if (mWaterDrop != null)
            {
                GameObject.Destroy(mWaterDrop);
            }
            if (mMajorCityWeather != null)
            {
                GameObject.Destroy(mMajorCityWeather);
            }
            for (int i = 0; i < mBuildingS.Count; i++)
            {
                if (mBuildingS[i].ShowFloatingItem != null)
                {
                    GameObject.Destroy(mBuildingS[i].ShowFloatingItem.gameObject);
                }
            }
            if (sceneView != null)
            {
                GameObject.Destroy(sceneView.gameObject);
            }
            if (null != mCircleSelect)
            {
                if (mCircleSelect.gameObject != null)
                {
                    GameObject.Destroy(mCircleSelect.gameObject);
                }

            }
            if (null != mCircleBuild)
            {
                if (mCircleBuild.gameObject != null)
                {
                    GameObject.Destroy(mCircleBuild.gameObject);
                }
            }

            var harvestFloatLayer = mManager.GetSubFloatingLayerFromUIBackLayer("HarvertFloat");
            if (harvestFloatLayer != null)
            {
                GameObject.Destroy(harvestFloatLayer.gameObject);
            }
            // Copies the dictionary values to a list before looping over them by index.
            var buildAreas = new List<MajorBuildAreaItemData>(mBuildAreaList.Values);
            for (int i = 0; i < buildAreas.Count; i++)
            {
                if (buildAreas[i].ShowFloatingItem != null)
                {
                    GameObject.Destroy(buildAreas[i].ShowFloatingItem.gameObject);
                }
            }

            base.OnDestroy();
        }
        #region Fields定义

        public UnityEngine.GameObject m_objMarquee;
        public UnityEngine.GameObject m_objHornInfo;

        public AorUIManager mManager;

        public RectTransform mUpMoveNode;
        public RectTransform mDownMoveNode;
        Transform mTran;

        public MainSceneView sceneView;
        BuildingCircleSelect mCircleSelect;
        BuildingBuildCircle mCircleBuild;
        private Transform mSceneRoot;
        private GameObject mSceneEffectRoot;
        private GameObject mSceneAniRoot;

        /// <summary>
        /// One entry per building area in load order. It is the source for every lookup by area SID
        /// or building SID.
        /// </summary>
        List<MajorCityBuildingItemData> mBuildingS = new List<MajorCityBuildingItemData>();
        /// <summary>
        /// Keyed by non-zero resource type. Each value holds that type's area SIDs and its anchor
        /// under devel.
        /// </summary>
        Dictionary<int, MajorBuildAreaItemData> mBuildAreaList = new Dictionary<int, MajorBuildAreaItemData>();
        /// <summary>
        /// Buildings currently showing an upgrade or dismantle countdown, kept in step with the
        /// queue by RefreshUpgradeDataS and RefreshUpgradeItemS.
        /// </summary>
        List<MajorCityBuildingItemData> mInUpgradeItemS = new List<MajorCityBuildingItemData>();
        /// <summary>
        /// True while the camera is in a building's upgrade view. RefreshBuildingUpgrade hides all
        /// show items while it is set.
        /// </summary>
        bool mUpgradeViewIsShow = false;

        private GameObject mMajorCityWeather;
        private MainButtomView mMainButtonView;
        private MainLeftTopView mMainLeftTopView;
        private GameObject mWaterDrop;


        SceneManager mSceneManager;

        /// <summary>
        /// Fade state for ShowMainGameControllerTween: the state last requested and started,
        /// whether a fade is running, and the request that arrived during a fade.
        /// </summary>
        bool _isCurretnPackUIState = true;
        bool _isSwitchUIState = false;
        bool _isNextUIState = false;
        #region 界面层级
        CanvasGroup mainView_HideNode;
        Canvas roleViewCanvas; //英雄底层

        Canvas harvertFloatCanvas;//收割浮游层

        private Transform mAlphaBg;
        #endregion
        GameObject mEffectObj;

        private GameObject testObj;
        /// <summary>
        /// Set by the opening animation callback. IsInBeginAnimation is true from the animation
        /// load until its fade-out ends, and TryGotoGudie checks it.
        /// </summary>
        public static bool HasShowBeginAnimation = false;

        public static bool IsInBeginAnimation = false;

        public static CallBack BeginAnimationEndCallBack = null;

        /// <summary>
        /// Buildings with a trade-dock award box countdown, maintained alongside mInUpgradeItemS.
        /// </summary>
        List<MajorCityBuildingItemData> functionBuildingItemDatas = new List<MajorCityBuildingItemData>();

        private bool lastCircleSelectState;
        private bool lastCircleBuildState;

        #endregion

        const float taskShowX = -510;
        const float taskHideX = 363;

        const float downHideY = -165;
        const float downShowY = 0;

        const float upHideY = 350;
        const float upShowY = 0;
    }
}
