/*
 * Controls the 3D main-city scene behind the main UI. It resolves the scene's animation, ship,
 * dragon and camera nodes; adds drag-to-pan, zoom and tap components to this object; and turns
 * taps on numerically named colliders into building-area actions. Initialization sets the scene,
 * camera and renderer list that OnUpdate reads, and wires the drag component to BoundLimit so the
 * look-at point stays inside zoom-dependent limits, which OnUpdate also enforces every frame.
 * Scripted camera moves are DOTween sequences kept in mySequence and undone by
 * MapCameraFCPAndFOVPlayBack. While they run, input is locked through the event controller, the UI
 * manager's raycast flag and the global button switch.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Core;
using DG.Tweening;
using HonorCore.Misc;
using DG.Tweening.Core;
using HonorFore.Asset;
using System;
using HonorFore.Graphics;
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class MainSceneView : MonoSwitch
    {
        AorUIManager mManager;
        AorUIEventController tirgger;

        /// <summary>
        /// _momentum and _strength are handed to SetMoveTween for the movement after a drag.
        /// _dragSpeed and _dragScale go to the drag component's Init, with _dragScale multiplied by
        /// the current zoom ratio.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Tooltip("动量值")]
        private float _momentum = 3;
        [UnityEngine.SerializeField, UnityEngine.Tooltip("拖动阻尼")]
        private int _strength = 8;

        [UnityEngine.SerializeField, UnityEngine.Tooltip("拖动速度")]
        private float _dragSpeed = 50.0f;
        [UnityEngine.SerializeField, UnityEngine.Tooltip("拖动缩放值")]
        private float _dragScale = 1.0f;

        private float targetScale = 0;

        /// <summary>
        /// dragHideDistance is how far, in world units, the look-at point may move from the start
        /// of a drag before the main-view tween is hidden. cameraMaxDistance is the distance from
        /// which scripted moves keep their full duration; shorter moves are scaled down.
        /// </summary>
        private float dragHideDistance = 110;
        private float cameraMaxDistance = 50;
        /// <summary>
        /// Set for each scripted move by SetMapCameraFCPAndFOV. MapCameraFCPAndFOVPlayBack reads it
        /// to choose between rewinding the sequence and appending a new move.
        /// </summary>
        bool isNeedCameraBack = true;      //这次是不是摄像机的视角运动镜头需要回退

        /// <summary>
        /// Static, so it is shared across instances. OnClickScene ignores taps while it is false,
        /// and OnDestroy resets it to true.
        /// </summary>
        public static bool IsMainSceneCanClick = true;  //能否主界面点击

        /// <summary>
        /// Base pan limits for the look-at point's local x and z. BoundCheck and BoundLimit widen
        /// them by |1 - zoom| times zoomX or zoomZ, so the allowed area grows as the field of view
        /// moves away from maxZoomValue.
        /// </summary>
        private float minX = -40;
        private float maxX = 80;
        private float minZ = -240;
        private float maxZ = 30;
        private float zoomX = 140;
        private float zoomZ = 160;

        public UnityEngine.GameObject scene;

        public UnityEngine.Transform lookat;
        public UnityEngine.Camera sceneCamera;

        UnityEngine.Vector3 oldPos;
        /// <summary>
        /// Collected once by getRenderObj; OnUpdate toggles them by their distance to the main
        /// camera.
        /// </summary>
        UnityEngine.MeshRenderer[] MeshRenders;

        /// <summary>
        /// When this is null, taps on the scene are raycast but cause no action.
        /// </summary>
        public MainGameController mGameController;
        private AorUIPointEnterTrigger mPointEnterComponent;
        private AorUIDragMoveTrigger mDragMoveComponent;

        /// <summary>
        /// The current scripted-camera sequence. Each SetMapCameraFCPAndFOV call replaces it, and
        /// MapCameraFCPAndFOVPlayBack either rewinds it or appends to it.
        /// </summary>
        Sequence mySequence;

        /// <summary>
        /// Field-of-view limits handed to the zoom trigger; maxZoomValue also serves as the divisor
        /// for every zoom ratio in this class.
        /// </summary>
        const float minZoomValue = 10f;
        const float maxZoomValue = 50f;

        private Transform mDragonHoleRoot;
        public Transform DragonHoleRoot
        {
            get
            {
                return mDragonHoleRoot;
            }
        }

        private MainSceneNpcController npcContro;
        /// <summary>
        /// 主界面动画Root
        /// </summary>
        private Transform mAinRoot;
        public Transform AinRoot
        { get { return mAinRoot; } }
        /// <summary>
        /// 飞船动画root
        /// </summary>
        private Transform mFlyShipRoot;
        /// <summary>
        /// 飞船对象
        /// </summary>
        private GameObject feichuanObjFab;
        /// <summary>
        /// 巡逻兵Root
        /// </summary>
        private Transform mSolderPatrolRoot;
        /// <summary>
        /// 正在训练root
        /// </summary>
        private Transform mSolderTrainRoot;
        /// <summary>
        /// 前往演武场root
        /// </summary>
        private Transform mSolderGotoDrillGroundRoot;
        /// <summary>
        /// 演武场root
        /// </summary>
        private Transform mDrillGroundSolderRoot;
        /// <summary>
        /// 守卫结晶动画root
        /// </summary>
        private Transform mSolderGuardRoot;

        /// <summary>
        /// Zoom is the camera's field of view divided by maxZoomValue, so a fov of 30 gives 0.6 and
        /// 50 gives 1. Without a camera it returns 1, which makes the bound-widening term zero.
        /// </summary>
        float SceneZoom
        {
            get
            {
                if (sceneCamera == null)
                {
                    return 1;
                }
                return sceneCamera.fov / maxZoomValue;
            }
        }

        #region 拖拽镜头类
        /// <summary>
        /// Look-at position at the start of the current drag. It is reset to zero by the move-tween
        /// callback so that the next drag records its own start.
        /// </summary>
        private Vector3 LastDragVec;
        #endregion

        /// <summary>
        /// 标记镜头是否再移动
        /// </summary>
        public static bool IsInCameraMove
        {
            get
            {
                return mIsInCameraMove;
            }
            // Only a real change is stored, and the move-finished event fires only on a
            // true-to-false transition, so setting false repeatedly dispatches nothing.
            set
            {
                if (mIsInCameraMove != value)
                {
                    mIsInCameraMove = value;
                    if (!value)
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MainSceneViewMoveFinish);
                    }
                }
            }
        }
        private static bool mIsInCameraMove = false;

        private Vector3 mCameraEuler;

        UnityEngine.GameObject mClickMask;

        /// <summary>
        /// Nodes are looked up by fixed names. The soldier roots are searched under "ani", so that
        /// node must exist. The camera must be a child named "Main Camera" of the "LookAt" node.
        /// </summary>
        void FindSceneTran()
        {
            mAinRoot = scene.transform.Find("ani");
            mFlyShipRoot = scene.transform.Find("FlyShipRoot");
            mSolderPatrolRoot = mAinRoot.Find("SolderPatrolRoot");
            mSolderTrainRoot = mAinRoot.Find("BarracksSolderTrainRoot");
            mSolderGotoDrillGroundRoot = mAinRoot.Find("ToDrillGoundRoot");
            mDrillGroundSolderRoot = mAinRoot.Find("DrillGroundRoot");
            mSolderGuardRoot = mAinRoot.Find("SolderGuardRoot");
            mDragonHoleRoot = scene.transform.Find("dragon");
            lookat = scene.transform.Find("LookAt");
            sceneCamera = lookat.Find("Main Camera").GetComponent<UnityEngine.Camera>();
        }

        #region 镜头视角返回
        /// <summary>
        /// LastFov remembers one field of view to return to. A nonzero value is stored only while
        /// isSetFov is false, and later nonzero values are ignored until 0 clears it. For example,
        /// setting 40 and then 25 keeps 40; setting 0 and then 25 stores 25.
        /// </summary>
        public bool isSetFov = false;
        private float lastFov;
        public float LastFov
        {
            get
            {
                return lastFov;
            }
            set
            {
                if (!isSetFov && value != 0)
                {
                    lastFov = value;
                    isSetFov = true;
                }
                else
                {
                    if (value == 0)
                    {
                        lastFov = 0;
                        isSetFov = false;
                    }
                }
            }
        }

        /// <summary>
        /// Tweens the camera back to the remembered field of view over 0.35 s and then clears it,
        /// so one stored value is restored at most once. It is called at the start of a drag, on a
        /// tap on an already-selected building, and when a rewind completes.
        /// </summary>
        private void ReFov()
        {
            if (LastFov != 0)
            {
                sceneCamera.DOFieldOfView(LastFov, 0.35f);
                LastFov = 0;
            }
        } 
        #endregion

        /// <summary>
        /// Takes the scene root from the main stage, resolves its nodes and then adds the input
        /// components to this object. The drag scale starts as _dragScale times the fov ratio, so a
        /// fov of 40 gives 0.8 × _dragScale.
        /// </summary>
        public void Initialization()
        {
            mManager = AppMain.Instance.GetManager<AorUIManager>();
            scene = MainStage.MainStageScene.sceneRoot;
            FindSceneTran();
            InitDragonHole();

            scene.transform.localPosition = new UnityEngine.Vector3(10000, 0, 0);
            tirgger = GameUtils.AddComponent<AorUIEventController>(gameObject);
            mDragMoveComponent = GameUtils.AddComponent<AorUIDragMoveTrigger>(gameObject);
            float _dragScaleRatio = sceneCamera.fieldOfView / maxZoomValue;
            mDragMoveComponent.Init(sceneCamera, _dragSpeed, _dragScaleRatio * _dragScale, true, 0, AorUIDragMoveTrigger.MoveType.Horizontal, AorUIDragMoveTrigger.MoveCoordType.World, Vector3.one, lookat.transform);
            // Every candidate drag position goes through BoundLimit, which clamps x and z into the
            // zoom-widened area.
            mDragMoveComponent.SetBound(new CallbackObj<Vector3>(BoundLimit));
            // Passed along with the momentum settings, this callback hides building names, shows
            // the main-view tween again and clears LastDragVec so the next drag records a fresh
            // start.
            mDragMoveComponent.SetMoveTween(_momentum, _strength, transform, () =>
               {
                   Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBuildingName, false);
                   Main.Inst.GlobalEvent.DispatchEvent(eName.ShowMainViewTween, true);
                   LastDragVec = Vector3.zero;
               });
            // On each drag step, building circles are closed, the award-box compass is refreshed
            // and building names are shown. The first step records the start point, and once the
            // look-at point is dragHideDistance (110) away from it, the main-view tween is hidden.
            mDragMoveComponent.SetDragCall(() =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.HideBuildingBuildCircle);
                Main.Inst.GlobalEvent.DispatchEvent(eName.HideBuildingCircleSelect);
                Main.Inst.GlobalEvent.DispatchEvent(eName.AwardBoxCompass);
                Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBuildingName, true);
                if (LastDragVec == Vector3.zero)
                {
                    LastDragVec = lookat.position;
                }
                if (Vector3.Distance(LastDragVec, lookat.position) >= dragHideDistance)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.ShowMainViewTween, false);
                }
                // Any remembered field of view is restored as soon as the player drags.
                ReFov();
            });

            AorUIDragScaleTrigger mDragScaleComponent = GameUtils.AddComponent<AorUIDragScaleTrigger>(gameObject);
            // Zoom is kept between a fov of 10 and 50. Each change rescales the drag by scale/50
            // (for example, 25 gives half of _dragScale) and clears LastFov, so a manual zoom
            // drops any pending restore.
            mDragScaleComponent.Init(sceneCamera, minZoomValue, maxZoomValue, 40, AorUIDragScaleTrigger.AorUITriggerScaleType.Auto, (float scale) =>
            {
                float ratio = scale / maxZoomValue;
                mDragMoveComponent.dragScale = _dragScale * ratio;
                LastFov = 0;
            });
            mPointEnterComponent = GameUtils.AddComponent<AorUIPointEnterTrigger>(gameObject);
            mPointEnterComponent.Add(OnClickScene);

            getRenderObj();
            AppMain.Instance.GlobalEvent.AddEvent(eName.DisableEventSystem, ClearPointersEvent);
            // QueueAdd events go to ShipFly, which reacts to only one message type and config id.
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueAdd, ShipFly);

            // Places the look-at point where the ray through the screen centre meets the floor
            // layer. The camera's world position is then written back because the camera is a
            // child of lookat and would otherwise move with it.
            UpdateSceneCameraLookAt();

            InitNpcAinmation();
        }


        /// <summary>
        /// 创建龙洞中的龙
        /// </summary>
        public void InitDragonHole()
        {
            // The dragon placed in the PvP formation is preferred; otherwise the first dragon in
            // the model's list is used. With neither, _sid stays 0 and no dragon is created.
            long _sid = 0;
            if (!FormationManager.Instance.GetPossessMagicDragonInFormationInPvp(out _sid))
            {
                List<MagicDragonData> dList = MagicDragonModel.Instance.mDragonList;
                if (dList.Count > 0)
                {
                    _sid = dList[0].mSid;
                }
            }
            if (_sid != 0)
            {
                // The model is rebuilt only when the chosen dragon changes, and the previous
                // object is destroyed first; the same id keeps the existing model.
                if (mDragonSid == 0 || mDragonSid != _sid)
                {
                    mDragonSid = _sid;
                    var cfg = ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(_sid);
                    string dragonModelPath = cfg.modelshow;
                    if (mDragonObj != null)
                    {
                        UnityEngine.Object.Destroy(mDragonObj);
                    }
                    // The callback drops a null result. If this view has already been destroyed
                    // when the callback runs (Unity's == null check), it destroys the loaded
                    // object instead of keeping it.
                    ResourceTool.CreatObj(dragonModelPath,
                        (UnityEngine.GameObject obj) =>
                        {
                            if (null == obj)
                            {
                                return;
                            }
                            if (this == null)
                            {
                                UnityEngine.Object.Destroy(obj);
                                return;
                            }
                            mDragonObj = obj;
                            AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj.gameObject);
                            obj.transform.SetParent(mDragonHoleRoot);
                            obj.transform.localPosition = new UnityEngine.Vector3(12.8f, 0f, -3.9f);
                            obj.transform.localEulerAngles = new UnityEngine.Vector3(0, 72.3f, 0);
                            obj.transform.localScale = new UnityEngine.Vector3(2.5f, 2.5f, 2.5f);
                        }, 
                        ELoadType.Default);
                }
            }
        }

        /// <summary>
        /// The current dragon model and the id it was built from; InitDragonHole compares the id to
        /// avoid reloading the same dragon.
        /// </summary>
        private UnityEngine.GameObject mDragonObj = null;
        private long mDragonSid = 0;

        /// <summary>
        /// Starts the ship load, then adds one MainSceneNpcController on the parent of the patrol
        /// root and calls its Init once for each soldier root that was found, each with its own
        /// animation type.
        /// </summary>
        public void InitNpcAinmation()
        {
            InitShipController();
            if (mAinRoot != null)
            {
                npcContro = mSolderPatrolRoot.parent.gameObject.AddComponent<MainSceneNpcController>();
                if (mSolderPatrolRoot != null)
                {
                    npcContro.Init(mSolderPatrolRoot, SolderAniType.Patrol);
                }
                if (mSolderTrainRoot != null)
                {
                    npcContro.Init(mSolderTrainRoot, SolderAniType.BarracksTrain);
                }
                if (mSolderGotoDrillGroundRoot != null)
                {
                    npcContro.Init(mSolderGotoDrillGroundRoot, SolderAniType.GotoDrillGround);
                }
                if (mDrillGroundSolderRoot != null)
                {
                    npcContro.Init(mDrillGroundSolderRoot, SolderAniType.DrillGround);
                }
                if (mSolderGuardRoot != null)
                {
                    npcContro.Init(mSolderGuardRoot, SolderAniType.SolderGuard);
                }
                

            }
        }

        /// <summary>
        /// 初始化飞船显示
        /// </summary>
        public void InitShipController()
        {
            if (mFlyShipRoot == null)
            {
                UnityEngine.Debug.LogError("飞船节点为空");
                return;
            }
            // Once the prefab is attached 8 units forward under the ship root, the ship-fly event
            // is dispatched with the root and the ship object.
            ResourceTool.CreatObj("Role/Role3D/feichuan/feichuan_zhucheng/feichuan_zhucheng_Prefab", (UnityEngine.GameObject obj) =>
            {
                if (this == null)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }
                feichuanObjFab = obj;
                feichuanObjFab.transform.SetParent(mFlyShipRoot);
                feichuanObjFab.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 8f);
                feichuanObjFab.transform.localEulerAngles = UnityEngine.Vector3.zero;
                feichuanObjFab.transform.localScale = UnityEngine.Vector3.one;
                Main.Inst.GlobalEvent.DispatchEvent(eName.TradeDockShipFly, mFlyShipRoot, feichuanObjFab);
            }, ELoadType.Default);
        }

        /// <summary>
        /// 飞船飞行显示
        /// </summary>
        public void ShipFly(params object[] args)
        {
            if (mFlyShipRoot == null)
            {
                UnityEngine.Debug.LogError("飞船节点为空");
                return;
            }

            if (feichuanObjFab == null)
            {
                UnityEngine.Debug.LogError("飞船对象为空");
                return;
            }

            // Expects a queue type followed by a long config id. Only a trade-dock award box with
            // id 34301 dispatches the flight; every other message is ignored.
            if (args.Length > 1)
            {
                MSGQueueType type = (MSGQueueType)args[0];
                long configID = (long)args[1];
                if (type == MSGQueueType.TradeDockAwardBox && configID == 34301)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.TradeDockShipFly, mFlyShipRoot, feichuanObjFab);
                }
            }
        }

        void UpdateSceneCameraLookAt()
        {
            Vector3 lookatPos = ScreenPosToFloor(new UnityEngine.Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
            Vector3 camerapos = sceneCamera.transform.position;

            lookat.transform.position = lookatPos;
            sceneCamera.transform.position = camerapos;
        }

        /// <summary>
        /// Casts from the given point along the camera's forward direction onto the "floor" layer,
        /// up to 10000 units, so scripted moves aim at the floor point behind a world position. A
        /// miss returns Vector3.zero.
        /// </summary>
        public UnityEngine.Vector3 WorldPosToFloor(UnityEngine.Vector3 _worldPos)
        {
            UnityEngine.Ray r = new UnityEngine.Ray(_worldPos, sceneCamera.transform.forward);
            UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
            // The mask has only the "floor" layer bit set, so colliders on other layers are
            // ignored.
            UnityEngine.LayerMask mask = 1 << UnityEngine.LayerMask.NameToLayer("floor");
            if (!UnityEngine.Physics.Raycast(r, out hit, 10000, mask.value))
            {
                return Vector3.zero;
            }
            return hit.point;
        }

        /// <summary>
        /// The same floor cast as WorldPosToFloor, but the ray starts from a screen point and
        /// passes through the camera.
        /// </summary>
        private UnityEngine.Vector3 ScreenPosToFloor(UnityEngine.Vector2 screenPos)
        {
            UnityEngine.Ray r = sceneCamera.ScreenPointToRay(screenPos);
            UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
            UnityEngine.LayerMask mask = 1 << UnityEngine.LayerMask.NameToLayer("floor");
            if (!UnityEngine.Physics.Raycast(r, out hit, 10000, mask.value))
            {
                return Vector3.zero;
            }
            return hit.point;
        }

        /// <summary>
        /// Anchors of 0..1 with a zero size delta stretch the mask over this view's parent, and
        /// alpha 1/255 keeps it nearly invisible. A tap handler that dispatches the guide
        /// click-mask event is registered on this object.
        /// </summary>
        public UnityEngine.Transform ShowClickMask()
        {
            mClickMask = new UnityEngine.GameObject("ClickMask");
            mClickMask.transform.SetParent(transform.parent, false);
            UnityEngine.RectTransform mRect = mClickMask.AddComponent<UnityEngine.RectTransform>();
            mRect.anchorMin = UnityEngine.Vector2.zero;
            mRect.anchorMax = UnityEngine.Vector2.one;
            mRect.sizeDelta = UnityEngine.Vector2.zero;
            UnityEngine.UI.Image mImage = mClickMask.AddComponent<UnityEngine.UI.Image>();
            mImage.color = new UnityEngine.Color(1, 1, 1, 1.0f / 255);
            mPointEnterComponent = GameUtils.AddComponent<AorUIPointEnterTrigger>(gameObject);
            mPointEnterComponent.Add((UnityEngine.Vector2 pos) =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideMainSceneClickMask);
            });
            return mClickMask.transform;
        }

        /// <summary>
        /// 摧毁ClickMask
        /// </summary>
        public void DestroyShowClickMask()
        {
            if (mClickMask != null)
            {
                UnityEngine.Object.Destroy(mClickMask);
            }
        }

        /// <summary>
        /// 禁用主城拖动
        /// </summary>
        public void DisableMajorCityControll()
        {
            // Disables the event controller if one exists and blocks scene taps through the shared
            // static flag; EnableMajorCityControll turns both back on.
            if (tirgger != null)
            {
                tirgger.enabled = false;
            }
            MainSceneView.IsMainSceneCanClick = false;
        }

        /// <summary>
        /// 开启主城拖动
        /// </summary>
        public void EnableMajorCityControll()
        {
            tirgger.enabled = true;
            MainSceneView.IsMainSceneCanClick = true;
        }

        /// <summary>
        /// Clears the controller's tracked pointers when the event system is disabled.
        /// </summary>
        private void ClearPointersEvent(params object[] _Args)
        {
            tirgger.ClearPoints();
        }

        /// <summary>
        /// Starts a scripted camera move. Input, buttons and UI raycasts are locked first, the
        /// target is projected onto the floor, and the look-at move and field-of-view change then
        /// run as one sequence.
        /// </summary>
        public void SetMapCameraFCPAndFOV(UnityEngine.Vector3 _Position, float _CameraFOV, float _Duration, CallBack _CallBack = null, bool _IsCanInteractiveOnComplete = true, bool _isNeedCameraBack = true)
        {
            IsInCameraMove = true;
              isNeedCameraBack = _isNeedCameraBack;
            tirgger.ClearPoints();
            targetScale = 0;
            tirgger.enabled = false;
            AorButton.IsDisableAllBtn = true;
            mManager.CanRaycast = false;
            _Position = WorldPosToFloor(_Position);
            float distance = Vector3.Distance(lookat.position, _Position);
            // Durations are scaled by distance below cameraMaxDistance: a 25-unit move asked to
            // take 1 s takes 25/50 × 1 = 0.5 s, while 60 units keeps 1 s. A zero result becomes
            // 0.01 s, so the sequence still completes and releases input.
            _Duration = distance >= cameraMaxDistance ? _Duration : (distance / cameraMaxDistance * _Duration);
            if (_Duration == 0)
            {
                _Duration = 0.01f;
            }
            // The outgoing sequence is marked auto-kill, and the new one has auto-kill turned off
            // so MapCameraFCPAndFOVPlayBack can still rewind it after it finishes.
            mySequence.SetAutoKill(true);
            mySequence = DOTween.Sequence();
            mySequence.SetAutoKill(false);
            mySequence.OnUpdate(() =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.AwardBoxCompass);
            });
            // Input is restored only when _IsCanInteractiveOnComplete is true. The callback runs
            // once and is then cleared, and clearing IsInCameraMove last fires the move-finished
            // event.
            mySequence.OnComplete(() =>
             {
                 tirgger.enabled = _IsCanInteractiveOnComplete;
                 mManager.CanRaycast = _IsCanInteractiveOnComplete;
                 AorButton.IsDisableAllBtn = !_IsCanInteractiveOnComplete;
                 if (_CallBack != null)
                 {
                     _CallBack();
                     _CallBack = null;
                 }
                 IsInCameraMove = false;
             });
            // The look-at move and the field-of-view tween both start at time 0 and share the same
            // duration.
            mySequence
              .Append(lookat.DOMove(_Position, _Duration))
              .Insert(0, sceneCamera.DOFieldOfView(_CameraFOV, _Duration));
        }

        /// <summary>
        /// Undoes the last scripted move. A remembered LastFov replaces the given field of view,
        /// but only the non-rewind branch uses it.
        /// </summary>
        public void MapCameraFCPAndFOVPlayBack(UnityEngine.Vector3 pos, float _CameraFOV = 0)
        {
            if (LastFov != 0)
            {
                _CameraFOV = LastFov;
            }

            // If the move was marked to come back, the sequence plays backwards and input returns
            // on rewind, where ReFov runs. Otherwise a 0.5 s move to the floor point under pos,
            // with a parallel field-of-view tween, is appended to the same sequence.
            if (isNeedCameraBack)
            {
                IsInCameraMove = true;
                tirgger.enabled = false;
                mManager.CanRaycast = false;
                AorButton.IsDisableAllBtn = true;

                mySequence.OnRewind(() =>
                {
                    tirgger.enabled = true;
                    mManager.CanRaycast = true;
                    IsInCameraMove = false;
                    AorButton.IsDisableAllBtn = false;

                    ReFov();

                    // Killed explicitly because auto-kill was turned off for this sequence.
                    mySequence.Kill(false);
                });
                mySequence.PlayBackwards();
            }
            else
            {

                mySequence
                .Append(lookat.DOMove(WorldPosToFloor(pos), 0.5f).OnComplete(() =>
                 {
                     tirgger.enabled = true;
                     mManager.CanRaycast = true;
                     IsInCameraMove = false;
                     AorButton.IsDisableAllBtn = false;
                     mySequence.Kill(false);
                 }))
                .Insert(0, sceneCamera.DOFieldOfView(_CameraFOV, 0.5f));
            }
        }


        /// <summary>
        /// Raycasts against all layers. A collider whose GameObject name parses as an integer is
        /// treated as a building-area key. Unknown keys and non-numeric names deselect. When
        /// IsCircleSelectBuildingAndShow returns true, the building is deselected and the fov is
        /// restored; otherwise the guide opens the area's circle.
        /// </summary>
        private void OnClickScene(Vector2 screenPos)
        {
            if (!IsMainSceneCanClick)
            {
                return;
            }
            UnityEngine.Ray r = sceneCamera.ScreenPointToRay(screenPos);
            UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
            if (!UnityEngine.Physics.Raycast(r, out hit, 10000))
            {
                return;
            }
            if (mGameController != null)
            {
                int key = 0;
                if (int.TryParse(hit.collider.gameObject.name, out key))
                {
                    if (BuildingManager.Inst.GetMatchBuildingAreaModel(key) == null)
                    {
                        mGameController.ClickNoBuildingArea();
                        return;
                    }
                    if (mGameController.IsCircleSelectBuildingAndShow(key))
                    {
                        mGameController.ClickNoBuildingArea();
                        ReFov();
                        return;
                    }
                    FunctionGuide.Instance.GuideBuildingAreaAndOpenCircleFunction(key);
                }
                else
                {
                    mGameController.ClickNoBuildingArea();
                }
            }
        }

        /// <summary>
        /// Gathers the MeshRenderers under every object tagged "QuadTreeUnit" and skips renderers
        /// already added through nested tagged objects. It runs once, in Initialization.
        /// </summary>
        void getRenderObj()
        {
            UnityEngine.GameObject[] objs = UnityEngine.GameObject.FindGameObjectsWithTag("QuadTreeUnit");
            List<UnityEngine.MeshRenderer> list = new List<UnityEngine.MeshRenderer>();
            for (int i = 0; i < objs.Length; i++)
            {
                UnityEngine.MeshRenderer[] renders = objs[i].GetComponentsInChildren<UnityEngine.MeshRenderer>();
                for (int j = 0; j < renders.Length; j++)
                {
                    if (!list.Contains(renders[j]))
                    {
                        list.Add(renders[j]);
                    }
                }
            }
            MeshRenders = list.ToArray();
        }

        /// <summary>
        /// Clamps the look-at point every frame into the same area BoundLimit uses. At a fov of 30,
        /// zoom is 0.6 and the limits widen by 0.4 × 140 = 56 on x and 0.4 × 160 = 64 on z, so x
        /// stays within -96..136 and z within -304..94.
        /// </summary>
        void BoundCheck()
        {
            if (lookat == null)
            {
                return;
            }
            float x = lookat.localPosition.x;
            float z = lookat.localPosition.z;
            float zoom = SceneZoom;
            float _minX = minX - UnityEngine.Mathf.Abs(1 - zoom) * zoomX;
            float _maxX = maxX + UnityEngine.Mathf.Abs(1 - zoom) * zoomX;
            float _minZ = minZ - UnityEngine.Mathf.Abs(1 - zoom) * zoomZ;
            float _maxZ = maxZ + UnityEngine.Mathf.Abs(1 - zoom) * zoomZ;
            // The position is written only when a clamp actually changes it.
            if (x != UnityEngine.Mathf.Clamp(x, _minX, _maxX) || z != UnityEngine.Mathf.Clamp(z, _minZ, _maxZ))
            {
                lookat.localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(x, _minX, _maxX), lookat.localPosition.y, UnityEngine.Mathf.Clamp(z, _minZ, _maxZ));
            }
        }

		/// <summary>
		/// Bound callback for the drag component. It returns the candidate position boxed as
		/// object, with x and z clamped and y untouched.
		/// </summary>
		object BoundLimit(Vector3 _Pos)
		{
			float x = _Pos.x;
            float z = _Pos.z;
            float zoom = SceneZoom;
            float _minX = minX - UnityEngine.Mathf.Abs(1 - zoom) * zoomX;
            float _maxX = maxX + UnityEngine.Mathf.Abs(1 - zoom) * zoomX;
            float _minZ = minZ - UnityEngine.Mathf.Abs(1 - zoom) * zoomZ;
            float _maxZ = maxZ + UnityEngine.Mathf.Abs(1 - zoom) * zoomZ;
            if (x != UnityEngine.Mathf.Clamp(x, _minX, _maxX) || z != UnityEngine.Mathf.Clamp(z, _minZ, _maxZ))
            {
                _Pos = new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(x, _minX, _maxX), _Pos.y, UnityEngine.Mathf.Clamp(z, _minZ, _maxZ));
            }

			return _Pos;
		}

        /// <summary>
        /// Once the look-at point is clamped, each tracked renderer is hidden when its squared
        /// distance to the main camera is at least 180000 (about 424 units) and shown otherwise.
        /// This pass runs only on frames where the camera has moved.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();

            BoundCheck();

            var cameraComponent = AppMain.Instance.GetManager<GraphicsManager>().mainCamera;
            if (scene == null || cameraComponent == null)
            {
                return;
            }
            if (oldPos != cameraComponent.transform.position)
            {
                oldPos = cameraComponent.transform.position;
                for (int i = 0; i < MeshRenders.Length; i++)
                {
                    float distance = (cameraComponent.transform.position - MeshRenders[i].transform.position).sqrMagnitude;
                    if (distance >= 180000)
                    {
                        MeshRenders[i].enabled = false;
                    }
                    else
                    {
                        MeshRenders[i].enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the two AppMain subscriptions made in Initialization and restores the shared
        /// click flag, so the next scene view starts clickable.
        /// </summary>
        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.DisableEventSystem, ClearPointersEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueAdd, ShipFly);
            MainSceneView.IsMainSceneCanClick = true;
            base.OnDestroy();
        }
    } 
}
