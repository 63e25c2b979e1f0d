/*
 * Runs an AR viewing screen. OnStart reads scale settings from a config entry, builds the hero
 * list from config and the bag, and loads a scene; its OnSceneLoaded callback wires the AR
 * anchors, the tap handler and the buttons. OnUpdate waits until a plane anchor exists and then
 * reveals the UI, after which a tap hit-tests against the AR session and places the hit-cube
 * parent that holds the chosen hero model. Two-finger pinches scale the model root within
 * configured bounds, and Reset hides the placement so the next tap can place it again. OnDestroy
 * turns off shadow alpha mode and removes the model and the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Graphics;
using HonorFore.GUI.AorUI.events;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Scene;
using HonorFore.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

namespace GameLib
{
    public class ARSingleWindow:AorWindowBase
    {
        #region ui

        private AorButton mBtnClose;
        private Image mBlackground;
        private GameScene mScene;
        /// <summary>
        /// Parent of the loaded hero model; its uniform scale is curScaleValue, set when the scene
        /// loads and changed by pinching.
        /// </summary>
        private Transform mARRoleRoot;
        private Camera mRoleCamera;
        private float mAniDuration = 0.5f;
        private MyScrollList mHeroScrollList;
        private MyScrollList mActionScrollList;
        private RectTransform mHeroPanelRect;
        private RectTransform mActionPanelRect;
        private AorButton mHintArrowBtn;
        private AorButton mTakeAPic;
        private AorButton mReset;
        private RawImage mTakePic;
        private Text mSetTip;

        /// <summary>
        /// Whether the hero and action panels are slid in; it starts false, so the first toggle,
        /// from AfterFindPlane, shows them.
        /// </summary>
        private bool mIsShowUI;

        /// <summary>
        /// The loaded model; null before any hero is loaded and while a newly chosen one loads,
        /// which blocks placement taps and action playback.
        /// </summary>
        private Transform CurHeroTrans;
        
        private List<ArHeroData> mNeedShowHero = new List<ArHeroData>();

        /// <summary>
        /// -1 means no hero is selected.
        /// </summary>
        private int mSelectHeroIndex;
        private int mSelectActionIndex;

        /// <summary>
        /// True while a model load is pending; hero clicks are ignored meanwhile.
        /// </summary>
        private bool mIsInloadHero;

        private List<string> mCurActions = new List<string>();
        
        /// <summary>
        /// Placement anchor: inactive means not placed, active means placed at a hit point. The tap
        /// handler, Reset and pinch scaling all branch on it.
        /// </summary>
        private Transform mHitTransform;

        /// <summary>
        /// Set once by AfterFindPlane; taps do nothing before it.
        /// </summary>
        private bool mHasFindPlane;
        private RotateController mRotateCtrl;
        private GameObject mMask;
        #endregion

        #region data

        /// <summary>
        /// sdk 关键代码
        /// </summary>
        public GameObject planePrefab; 
        
        /// <summary>
        /// Created in OnSceneLoaded; OnUpdate returns early until it exists.
        /// </summary>
        private UnityARAnchorManager mUnityARAnchorManager;
        
        private float mFlowTime = 0;
        #endregion
        
        public override void OnAwake()
        {
            base.OnAwake();
        }
        /// <summary>
        /// Called when (true) UI is created.
        /// </summary>
        /// 
        protected override void OnStart()
        {
            base.OnStart();
            
            // The config value holds four '+'-separated numbers in order: starting scale, minimum,
            // maximum and pinch factor. They replace the field defaults and must be read before
            // OnSceneLoaded applies curScaleValue.
            var scales = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(72L).value.Split('+');
            curScaleValue = StringUtils.Str2Float(scales[0]);
            minScale = StringUtils.Str2Float(scales[1]);
            maxScale = StringUtils.Str2Float(scales[2]);
            scaleFactor = StringUtils.Str2Float(scales[3]);
            
            Transform panel = transform.Find("Panel");

            var tipStr = Lang.get("AR_Tip_1");
            mMask = panel.Find("Mask").gameObject;
            mMask.transform.Find("Tip").GetComponent<Text>().text = tipStr;
            
            mSetTip = panel.Find("SetTip").GetComponent<Text>();
            mSetTip.text = Lang.get("AR_Tip_2");
            mBlackground = panel.Find("RotateCtrl").GetComponent<Image>();

            mBtnClose = UIUtils.GetChild<AorButton>(panel, "btn_close");

            mHeroScrollList = panel.Find("HeroPanel/ScrollPanel").GetComponent<MyScrollList>();
            mHeroPanelRect = panel.Find("HeroPanel").GetComponent<RectTransform>();
            mActionScrollList = panel.Find("ActionPanel").GetComponent<MyScrollList>();
            mActionPanelRect = mActionScrollList.transform.GetComponent<RectTransform>();
            
            mTakePic = panel.Find("TakePic").GetComponent<RawImage>();
            mTakeAPic = panel.Find("btn_TakeAPic").GetComponent<AorButton>();
            mReset = panel.Find("btn_Reset").GetComponent<AorButton>();
            mHintArrowBtn = panel.Find("HintArrowBtn").GetComponent<AorButton>();

            // Every configured hero is listed; a hero the player holds no card of is locked.
            long[] allHeroId = ConfigManager.Instance.GetConfigSidDic<ArHeroConfig>();
            for (int i = 0; i < allHeroId.Length; i++)
            {
                ArHeroConfig configData = ConfigManager.Instance.GetConfigFromDic<ArHeroConfig>(allHeroId[i]);
                bool isLock = BagManager.Inst.GetRolesBySid(configData.id).Count == 0;
                mNeedShowHero.Add(new ArHeroData(configData, isLock));
            }

            // The rest of the setup waits for this scene load, and OnSceneLoaded continues it.
            Main.Inst.GetManager<SceneManager>().EnterScene("Scenes/testDemo/testdemo_scene_combined", OnSceneLoaded, ELoadType.Default);


        }

        private void OnSceneLoaded(GameScene scene)
        {
            // this == null is true once the Unity window object has been destroyed; the loaded
            // scene is then removed so it does not remain behind a closed window.
            if (this == null || scene.sceneRoot == null)
            {
                Main.Inst.GetManager<SceneManager>().RemoveScene(scene);
                return;
            }

            mScene = scene;
            mScene.sceneRoot.transform.position = new Vector3(0f, 0f, 0f);
            mARRoleRoot = mScene.sceneRoot.transform.Find("HitCubeParent/ModelRoot");
            // Applies the configured starting scale to the model root.
            mARRoleRoot.localScale = Vector3.one * curScaleValue;
            mHitTransform = mScene.sceneRoot.transform.Find("HitCubeParent");
            Camera cam = mHitTransform.transform.Find("ShderCamera").GetComponent<Camera>();
            mRoleCamera = mScene.sceneRoot.transform.Find("Camera").GetComponent<Camera>();
            //初始化变量
            mUnityARAnchorManager = new UnityARAnchorManager();
            UnityARUtility.InitializePlanePrefab(planePrefab);
            
            // The RotateController goes on the transparent background image, and its event
            // listener also receives the placement taps handled below.
            mRotateCtrl = mBlackground.gameObject.AddComponent<RotateController>();
            mRotateCtrl.Inite(mARRoleRoot,true,null);
            var listen = mRotateCtrl.GetComponent<AorUIEventListener>();
            listen.Click = true;
            listen.onEventClick.AddListener((obj, pd) =>
            {
                // Taps are ignored until a plane is found. Once the hit cube is active, the model
                // stays put until Reset hides it.
                if (!mHasFindPlane) return;
                
                if (!mHitTransform.gameObject.activeSelf)
                {
                    // Placement needs a loaded model; otherwise only a tip is shown.
                    if (CurHeroTrans == null)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("AR_Tip_4"), 0.5f, 0);
                        return;
                    }
                    
                    // The hit test takes viewport coordinates in the range 0..1. For a camera
                    // covering a 1080x1920 screen, a tap at (540, 960) becomes (0.5, 0.5).
                    var result  = mRoleCamera.ScreenToViewportPoint(pd.position);
                    var touchPos = new ARPoint
                    {
                        x = result.x,
                        y = result.y
                    };

                    // Result types are tried in order, from an existing plane within its extent
                    // down to a feature point; the first type with any hit wins and the loop
                    // breaks.
                    ARHitTestResultType[] fouceResType = new ARHitTestResultType[]
                    {
                        ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent,
                        ARHitTestResultType.ARHitTestResultTypeEstimatedHorizontalPlane,
                        ARHitTestResultType.ARHitTestResultTypeFeaturePoint
                    };
                    foreach (var type in fouceResType)
                    {
                        ARHitTestResult _Result0;
                        bool Res =HitTestWithResultType(touchPos, type,out _Result0);
                        if (Res)
                        {
                            mSetTip.gameObject.SetActive(false);
                            mHitTransform.gameObject.SetActive(true);

                            mHitTransform.position = UnityARMatrixOps.GetPosition(_Result0.worldTransform);
                            mHitTransform.rotation = UnityARMatrixOps.GetRotation(_Result0.worldTransform);
                            
                            // Plane visuals are hidden once the model is placed; OnReset shows
                            // them again.
                            mUnityARAnchorManager.HideAllAnchors();
                            break;
                        }

                    }
                }
            });
            
            AppMain.Instance.GetManager<GraphicsManager>().SetShadowCamera(cam);
            AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.AlphaMode = true;
            mScene.environmentSet.UpdateEnvironmentData(true);
            // The background is fully transparent but still blocks raycasts, so it keeps receiving
            // taps over the camera view.
            mBlackground.color = new Color(1,1,1,0);
            mBlackground.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

            mBtnClose.onClick.AddListener(OnClickCloseBtn);
            mTakeAPic.onClick.AddListener(OnTakeAPick);
            mReset.onClick.AddListener(OnReset);
            mHintArrowBtn.onClick.AddListener(OnHintArrowBtn);
            
            // Fills the hero list with no selection.
            RefreshUIHero();
        }

        private void RefreshUIHero()
        {
            mSelectHeroIndex = -1;
            mHeroScrollList.StartUpdataDragInfo(mNeedShowHero.Count, RefreshHeroItem,
                "TSUprefabs/ARView/ArWindow_HeroItem");
        }

        /// <summary>
        /// Called by the hero scroll list for an item index; it binds data, gray and marker state,
        /// and a click handler from mNeedShowHero[_Index].
        /// </summary>
        private void RefreshHeroItem(Transform _Trans, int _Index)
        {
            ItemPref _ItemPref = _Trans.GetComponent<ItemPref>();
            ArHeroData curData = mNeedShowHero[_Index];
            _ItemPref.SetData(curData.RoleConfigData);

            _ItemPref.SetSelect(_Index == mSelectHeroIndex);
            // Items with no model path are grayed and show Wait; locked items that have a model
            // are grayed and show Lock.
            _ItemPref.SetItemGray(curData.IsLocked || string.IsNullOrEmpty(curData.configData.ModelPath));
            _Trans.Find("Lock").gameObject.SetActive(curData.IsLocked && !string.IsNullOrEmpty(curData.configData.ModelPath));
            _Trans.Find("Wait").gameObject.SetActive(string.IsNullOrEmpty(curData.configData.ModelPath));
            _ItemPref.SetClick(_Ret =>
            {
                // Clicks are ignored during a load, for heroes without a model, and for locked
                // heroes, which show a tip instead.
                if (mIsInloadHero) return;
                if (string.IsNullOrEmpty(curData.configData.ModelPath)) return;
                if (curData.IsLocked)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("AR_Tip_3"), 0.5f, 0);
                    return;
                }
                
                mSelectHeroIndex = _Index;
                // Redraws the visible items so the highlight moves to the new index.
                mHeroScrollList.RefreshAllShowItem();
                // Clearing the reference before the load makes taps and action clicks no-ops until
                // the new model arrives.
                CurHeroTrans = null;
                ShowRoleModel();
                RefreshUIAction();
            });
        }

        private void RefreshUIAction()
        {
            // Copies the hero's action names and selects the first one; the copy also sets the
            // item count.
            mCurActions = new List<string>(mNeedShowHero[mSelectHeroIndex].configData.Action);
            mSelectActionIndex = 0;
            mActionScrollList.StartUpdataDragInfo(mCurActions.Count, RefreshActionItem,
                "TSUprefabs/ARView/ActionItemPref", mSelectActionIndex);
        }

        private void RefreshActionItem(Transform _Trans,int _Index)
        {
            // Item visuals come from the index alone: icon AR_Action_<index> and a label built
            // from the index. The action name is used only when playing.
            string _Icon = mCurActions[_Index];
            
            // Icon
            _Trans.Find("BG/InnerIcon").GetComponent<AorImage>().LoadImage("AtlasTest/AR/AR2_RGB", "AR_Action_"+ _Index);
            // 选中状态
            _Trans.Find("Selected").gameObject.SetActive(mSelectActionIndex == _Index);
            // 文字
            _Trans.Find("Writing").GetComponent<Text>().text = Lang.get("AR_Action_Name", StringUtils.ConverArabToChinese(_Index));

            // Clears old handlers so an item refreshed again keeps exactly one click listener.
            _Trans.GetComponent<AorButton>().onClick.RemoveAllListeners();
            _Trans.GetComponent<AorButton>().onClick.AddListener(() =>
            {
                mSelectActionIndex = _Index;
                // Redraws the highlight, then plays the chosen action on the current model.
                mActionScrollList.RefreshAllShowItem();
                ShowCurAction();
            });
        }

        private void ShowCurAction()
        {
            // Does nothing while no model is loaded.
            if(CurHeroTrans == null) return;
            var action = mCurActions[mSelectActionIndex];
            // Plays the clip with this name on the model's Animation component.
            CurHeroTrans.GetComponent<Animation>().Play(action);
        }

     

        private void ShowRoleModel()
        {
            // Removes any previous model first, so only one hero sits under the root.
            UIUtils.ClearChildren(mARRoleRoot);
            ArHeroData curData = mNeedShowHero[mSelectHeroIndex];
            mIsInloadHero = true;
            ResourceTool.CreatObj(curData.configData.ModelPath,  (GameObject obj) =>
            {
                // If the window was destroyed during the load, the new object is discarded and the
                // loading flag is cleared.
                if (this == null)
                {
                    Destroy(obj);
                    mIsInloadHero = false;
                    return;
                }
                // Parenting with worldPositionStays false and resetting the local transform puts
                // the model exactly at the root, so its size follows the root's pinch scale.
                obj.transform.SetParent(mARRoleRoot,false);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.Euler(0,0,0);
                obj.transform.localScale = Vector3.one;
                CurHeroTrans = obj.transform;
                AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj);
                AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.AlphaMode = true;
                // Plays the selected action, which is index 0 right after a hero switch.
                ShowCurAction();
                mIsInloadHero = false;
            });
        }

        private void OnClickCloseBtn()
        {
            // Sends SetCloseAR to the AR video component on the role camera.
            if (mRoleCamera != null)
            {
                UnityARVideo arVideo = mRoleCamera.gameObject.GetComponent<UnityARVideo>();
                arVideo.SendMessage("SetCloseAR");
            }
            // Anchor disposal and the swap back to the enter window wait two frames after that
            // message.
            GameUtils.DelayFrameExcute(2,  () =>
            {
                if (mUnityARAnchorManager != null)
                {
                    mUnityARAnchorManager.Dispose();
                }
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.AREnterWindow,ELoadType.Default);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.ARSingleWindow);
            });
            
        }

        private void OnHintArrowBtn()
        {
            mIsShowUI = !mIsShowUI;
            // Shown: hero panel x 0, action panel y 7.5, arrow x 148. Hidden: -150, -150 and 30.
            // Each tween takes mAniDuration seconds.
            var target = mIsShowUI? 0 : -150f;
            mHeroPanelRect.DOAnchorPosX(target, mAniDuration);
            target = mIsShowUI? 7.5f : -150f;
            mActionPanelRect.DOAnchorPosY(target, mAniDuration);

            target = mIsShowUI? 148f : 30f;
            // The arrow is mirrored through x scale only after its slide completes.
            mHintArrowBtn.GetComponent<RectTransform>().DOAnchorPosX(target, mAniDuration).OnComplete((() =>
            {
                mHintArrowBtn.transform.localScale = new Vector3(mIsShowUI? 1 : -1, 1, 1);
            }));
        }   
        
        private void OnTakeAPick()
        {
            StartCoroutine(takePic());
        }
        
        IEnumerator takePic()
        {
            // Waits until the frame has finished rendering before capturing.
            yield return new WaitForEndOfFrame();
            Texture2D tex = null;
            // Captures the full screen through the role camera; tex is filled through ref, shown
            // as an opaque preview, and the returned path goes to the photo SDK.
            var savePath = OtherUtils.CaptrueCamera(mRoleCamera,new Rect(0,0, Screen.width, Screen.height),ref tex);
            mTakePic.texture = tex;
            mTakePic.color = new Color(1,1,1,1);
            SDKHandler.inst.SavePhoto(savePath);
        }

        private void OnReset()
        {
            // Undoes placement: shows plane anchors, hides the preview, shows the tip and
            // deactivates the hit cube so the next tap places again.
            mUnityARAnchorManager.ShowAllAnchor();
            mTakePic.color = new Color(1, 1, 1, 0);
            mSetTip.gameObject.SetActive(true);
            if (mHitTransform.gameObject.activeSelf)
            {
                mHitTransform.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Returns the first hit for one result type. With no hit, the out value is a default
        /// struct and the method returns false.
        /// </summary>
        bool HitTestWithResultType (ARPoint point, ARHitTestResultType resultTypes, out ARHitTestResult _Result0) {
            List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface ().HitTest (point, resultTypes);
            if (hitResults.Count > 0) {
                _Result0 = hitResults[0];
                return true;
            } else {
                _Result0 = new ARHitTestResult();
                return false;
            }
        }

        #region 手势与模型控制

        /// <summary>
        /// Defaults, replaced in OnStart by config values.
        /// </summary>
        private float curScaleValue = 1f;
        private float scaleFactor = 0.5f;
        private float maxScale = 3.0f;
        private float minScale = 0.01f;
        /// <summary>
        /// Finger positions from the last processed two-finger frame; the pinch delta is measured
        /// against them.
        /// </summary>
        private  Vector2 oldPosition1;
        private  Vector2 oldPosition2;
        private Vector2 lastSingleTouchPosition;
        private Vector3 m_CameraOffset;
        private Camera m_Camera;
        bool useMouse = true;
        /// <summary>
        /// True when the last frame had exactly one touch; used to reset the pinch baseline when a
        /// second finger joins.
        /// </summary>
        private bool m_IsSingleFinger;

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Nothing runs until the scene has loaded.
            if (mUnityARAnchorManager == null) return;

            // 判断是否已经找到平面用于显示ARui
            if (!mHasFindPlane)
            {
                // Polls each frame until at least one plane anchor exists; AfterFindPlane then
                // sets the flag, which stops the polling.
                List<ARPlaneAnchorGameObject> arpags = mUnityARAnchorManager.GetCurrentPlaneAnchors();
                if (arpags.Count >= 1)
                {
                    AfterFindPlane();
                }
            }
            
            // With one finger, the start point is recorded and the method returns, so the pinch
            // code below is skipped.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began || !m_IsSingleFinger)
                {
                    lastSingleTouchPosition = Input.GetTouch(0).position;
                }
                m_IsSingleFinger = true;
                return;
            }

            if (Input.touchCount > 1)
            {
                // On the frame a second finger joins, both baselines are set to the current
                // positions, so that frame's scale delta is zero.
                if (m_IsSingleFinger)
                {
                    oldPosition1 = Input.GetTouch(0).position;
                    oldPosition2 = Input.GetTouch(1).position;
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {   
                    ScaleModel();
                } 
                m_IsSingleFinger = false;
            }
        }

        private void ScaleModel()
        {
            // Pinching works only after the model has been placed.
            if (!mHitTransform.gameObject.activeSelf) return;
            
            var tempPosition1 = Input.GetTouch(0).position;
            var tempPosition2 = Input.GetTouch(1).position;
            //获取两次双指点击的距离
            var sqrDistance = Vector3.Distance(tempPosition1, tempPosition2);
            var oldSqrDistance = Vector3.Distance(oldPosition1, oldPosition2);
            // Scale changes by the change in finger distance times scaleFactor times frame time.
            // For example, 200 to 260 px with factor 0.5 and 0.02 s gives 60*0.5*0.02 = +0.6, so
            // 1.0 becomes 1.6 before clamping to [minScale, maxScale].
            curScaleValue += (sqrDistance - oldSqrDistance) * scaleFactor * Time.deltaTime;
            curScaleValue = Mathf.Clamp(curScaleValue, minScale, maxScale);
            // Stores new baselines so the next frame measures only its own movement.
            oldPosition1 = tempPosition1;
            oldPosition2 = tempPosition2;
            
            mARRoleRoot.localScale = Vector3.one*curScaleValue;
        }

        #endregion

        /// <summary>
        /// Runs once: sets the flag, shows the placement tip, slides the panels in and hides the
        /// scanning mask.
        /// </summary>
        private void AfterFindPlane()
        {
            mHasFindPlane = true;
            mSetTip.gameObject.SetActive(true);
            OnHintArrowBtn();
            mMask.SetActive(false);
        }
        protected override void OnDestroy()
        {
            // Turns off the alpha shadow mode set during loading, destroys the model and removes
            // the AR scene.
            AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.AlphaMode = false;
            if (CurHeroTrans != null)
            {
                GameObject.Destroy(CurHeroTrans.gameObject);
            }
            Main.Inst.GetManager<SceneManager>().RemoveScene(mScene);
           
            base.OnDestroy();
        }
    }

    /// <summary>
    /// Pairs a hero's AR config with its locked state, which is fixed when the window starts.
    /// </summary>
    public class ArHeroData
    {
        public ArHeroConfig configData;
        private RoleConfig mRoleConfigData;
        public bool IsLocked;

        public ArHeroData(ArHeroConfig _Config ,bool _IsLocked)
        {
            configData = _Config;
            IsLocked = _IsLocked;
        }

        /// <summary>
        /// Looked up by the same id on first access and cached; a null lookup is retried on the
        /// next access.
        /// </summary>
        public RoleConfig RoleConfigData
        {
            get
            {
                if (mRoleConfigData == null)
                {
                    mRoleConfigData = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(configData.id);
                }
                return mRoleConfigData;
            }
        }
    }
}
