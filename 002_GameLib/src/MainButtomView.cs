/*
 * Drives the bottom menu of the main screen. OnAwake looks up fixed child paths, wires each button
 * to open its window or model, and subscribes to the new-mail event. OnStart subscribes to
 * guild-defence and UI-opened events, loads the guild and guild-help effects, and sets the map
 * button's label and icon from the current stage. The map button either recentres the map on the
 * player's city or requests a map loading screen, and OnMapLoadingComplete then opens the map view
 * or the main page. OnDestroy removes the three event subscriptions.
 */
using DG.Tweening;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Game;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG;

namespace GameLib
{
	public class MainButtomView : MonoSwitch
    {
        /// <summary>
        /// Static, so every instance shares it; OnAwake resets it to false before passing it to
        /// SetMenuLayout.
        /// </summary>
        public static bool IsHide = false;
        public static bool IsHideLeftView = false;

        Canvas chatViewCanvas;
        Canvas mainButtomCanvas;
        AorButton heroBtn;
        AorButton formatBtn;
        AorButton magicDragonButton;
        AorButton bagBtn;
        AorButton guildBtn;
        AorButton mapViewBtn;
        AorText mapViewBtnDesc;
        AorImage mapviewBtnIcon;
        AorButton m_mailBtn;
        RectTransform node;
        GameObject mask;
        TaskHintBar mTaskHint;
        QuickQueueView m_QuickQueueView;
        Transform mTran;
        Transform _effectRoot;
        GameObject m_objGuildBtnEffectRoot;
        GameObject m_objGuildBtnEffect;
        Transform mSociatyHelpEffect;
        /// <summary>
        /// Set from outside and checked only while the stage is MapViewPage; when it returns true,
        /// the map button recentres on the player's city instead of changing scene.
        /// </summary>
        public System.Func<bool> MyCityIsOutView;
        public AorButton MapViewBtn
        {
            get { return mapViewBtn; }
        }
        public TaskHintBar TaskHint
        {
            get
            {
                return mTaskHint;
            }
        }
        /// <summary>
        /// Returns the fixed "guildBtn/Effect" container, not the loaded effect instance, so
        /// toggling it shows or hides whatever effect is parented under it.
        /// </summary>
        public GameObject GuildBtnEffect {
            get {
                return m_objGuildBtnEffectRoot;
            }
        }

        /// <summary>
        /// Every lookup uses a fixed hierarchy path; Transform.Find returns null for a missing
        /// path, so a renamed child makes the chained GetComponent call throw here.
        /// </summary>
        public override void OnAwake()
        {
			base.OnAwake ();
            mTran = transform;
            mainButtomCanvas = mTran.GetComponent<Canvas>();
            mapViewBtn = mTran.Find("DownMoveNode/Mask/mapViewBtn").GetComponent<AorButton>();
            mapViewBtnDesc = UIUtils.GetChild<AorText>(mapViewBtn.transform, "Text");
            mapviewBtnIcon = UIUtils.GetChild<AorImage>(mapViewBtn.transform, "icon");
            mask = mTran.Find("DownMoveNode/Mask").gameObject;
            node = mTran.Find("DownMoveNode/Mask/node").GetComponent<RectTransform>();
            heroBtn = node.Find("heroBtn").GetComponent<AorButton>();
            formatBtn = node.Find("formationBtn").GetComponent<AorButton>();
            bagBtn = node.Find("bagBtn").GetComponent<AorButton>();
            guildBtn = node.Find("guildBtn").GetComponent<AorButton>();
            m_objGuildBtnEffectRoot = node.Find("guildBtn/Effect").gameObject;
            magicDragonButton = node.Find("MagicDragonBtn").GetComponent<AorButton>();
            m_QuickQueueView = mTran.Find("LeftView").GetComponent<QuickQueueView>();
            mTaskHint = UIUtils.GetChild<TaskHintBar>(mTran, "TaskHintBar");
            chatViewCanvas = mTran.Find("DownMoveNode/ChatView").GetComponent<Canvas>();
            m_mailBtn = mTran.Find("DownMoveNode/ChatView/Button").GetComponent<AorButton>();
            _effectRoot = mTran.Find("DownMoveNode/ChatView/MailEffect/EffectRoot");

            IsHide = false;
            SetMenuLayout(IsHide, false);


            heroBtn.onClick.AddListener(OnClickHeroBtn);
            formatBtn.onClick.AddListener(() => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, new object[] { FormationShowViewType.FormationView, 1, null, true });
            });

            // The task hint is visible only when no MapViewController instance exists at awake
            // time.
            mTaskHint.gameObject.SetActive(MapViewController.Instance == null);
            bagBtn.onClick.AddListener(OnClickBagBtn);
            guildBtn.onClick.AddListener(OnClickGuildBtn);
            mapViewBtn.onClick.AddListener(OnClickMapViewBtn);
            magicDragonButton.onClick.AddListener(OnMagicDragonClick);

            // Clearing first leaves the mail button with this one handler, whatever listeners it
            // already carried.
            m_mailBtn.onClick.RemoveAllListeners();
            m_mailBtn.onClick.AddListener(() => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Default);
            });
            // Paired with RemoveEvent in OnDestroy; a handler left registered would keep receiving
            // events after this view is gone.
            AppMain.Instance.GlobalEvent.AddEvent(eName.NewMail, NewMail);
        }

        protected override void OnStart()
        {
            base.OnStart();
			AppMain.Instance.GlobalEvent.AddEvent (eName.SociatyDefenceCityUpdate, UpdateGuildEffectBtn);

            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened, false, true);

            // The mail effect starts hidden; only OnUIOpened touches it afterwards, and it also
            // hides it.
            ShowMailEffectRoot(false);
            UpdateGuildEffectBtn();
            ShowSociatyHelpBtnEcceft();
            // Label and icon follow the stage: on TS_MainPage the button gets the "icon_world"
            // sprite, otherwise "icon_my land". SetNativeSize runs after the asynchronous load so
            // the image takes the loaded sprite's size.
            mapViewBtnDesc.text = ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage ? Lang.get("TS_MainButtomView_5") : Lang.get("TS_MainButtomView_11");
            mapviewBtnIcon.LoadImage(
                "Atlas/MainPage/RGBA/MainPageAtlas_RGBA",
                ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage ? "icon_world" : "icon_my land",
                (AorImage img) =>
                {
                    img.SetNativeSize();
                });

        }

        /// <summary>
        /// Hides the quick-queue view, chat view, button row and map button; nothing in this class
        /// turns them back on.
        /// </summary>
        public void SetGuideBtn()
        {
            m_QuickQueueView.gameObject.SetActive(false);
            chatViewCanvas.gameObject.SetActive(false);
            node.gameObject.SetActive(false);
            mapViewBtn.gameObject.SetActive(false);
        }
        /// <summary>
        /// 设置所有特效 开关
        /// </summary>
        public void SetAllEffectState(bool _state)
        {
            // Each effect is null-checked because the guild-help effect is assigned only after its
            // asynchronous load finishes, and the task hint effect may not exist.
            if (TaskHint.EffectObj!=null)
            {
                TaskHint.EffectObj.SetActive(_state);
            }
            // This toggles the same root that UpdateGuildEffectBtn sets, so whichever of the two
            // runs last decides its visibility.
            if (GuildBtnEffect != null)
            {
                GuildBtnEffect.gameObject.SetActive(_state);
            }
            if (mSociatyHelpEffect!=null)
            {
                mSociatyHelpEffect.gameObject.SetActive(_state);
            }
        }
        public Transform SocitayHelpEffect
        {
            get{ return mSociatyHelpEffect;}
        }
        /// <summary>
        /// 玩家加入工会后显示帮助按钮
        /// </summary>
        public void ShowSociatyHelpBtnEcceft()
        {
            // Each call adds one more click listener and starts one more effect load, so it is
            // called once, from OnStart.
            RedPointPref socitayRed=    this.mTran.Find("SociatyHelp").GetComponent<RedPointPref>();
            socitayRed.InitMainSociatySupport();
            AorButton socitayHelpButton=    socitayRed.transform.Find("SociatySupportHintBtn").GetComponent<AorButton>();
            socitayHelpButton.onClick.AddListener(() => {
				SociatySupportModel.Inst.OnOneKeySpeed();
            });
            // The current window is read before the asynchronous load, so the particle-hide
            // controller binds to the window that was open when loading was requested.
            var _type= ShowWindowManager.Instance.CurrentWindow;
            //工会特效
			ResourceTool.CreatObj("Effect/uiEffect/UI_renwulingqu_effect/ui_gonghuibangzhu_effect", (GameObject go) =>
            {
                if (go == null) 
                {
                    return;
                }
                // Unity's overloaded equality makes "this == null" true once the component is
                // destroyed; the loaded effect is then destroyed so it does not remain unparented
                // in the scene.
                if (this == null) 
                {
                    GameObject.Destroy(go);
                    return;             
                
                }
                mSociatyHelpEffect= go.transform;
                // After reparenting, local position and scale are reset so the effect sits at the
                // anchor's origin at unit scale.
                mSociatyHelpEffect.SetParent(socitayRed.transform.Find("SociatySupportHintBtn/effect"));
                GameUtils.AddParticleHideController(mSociatyHelpEffect, _type);
                mSociatyHelpEffect.localPosition = Vector3.zero;
                mSociatyHelpEffect.localScale = Vector3.one;
			}, ELoadType.Default);
        }

        void OnUIOpened(params object[] args)
        {
            // args[0] is the opened window's identifier; if IsLucencyWindow rejects it, the mail
            // effect's children are destroyed and the effect hidden.
            if (!ShowWindowManager.Instance.IsLucencyWindow(args[0].ToString()))
            {
                UIUtils.ClearChildren(_effectRoot);
                ShowMailEffectRoot(false);
            }
        }

        private void NewMail(params object[] args)
        {
        }
        void ShowMailEffectRoot(bool show)
        {
            // The root, the sibling Image and the EffectCamera always switch together; the null
            // checks skip the work once the component or mail button is gone.
            if (null != this && null != m_mailBtn)
            {
                _effectRoot.gameObject.SetActive(show);
                Transform image = transform.Find("DownMoveNode/ChatView/MailEffect/Image");
                Transform camera = transform.Find("DownMoveNode/ChatView/MailEffect/EffectCamera");
                image.gameObject.SetActive(show);
                camera.gameObject.SetActive(show);
            }
        }

        void UpdateGuildEffectBtn(params object[] arg)
        {
            // The effect root is shown while the guild has a defended or attacked city or map
            // building. The effect itself loads once and is reused, but because loading is
            // asynchronous the root can become active before its child arrives.
            if (SociatySystemModel.Inst.CheckHasDefenceCityOrMapBuilding() ||
               SociatySystemModel.Inst.CheckHasAttackCityOrMapBuilding())
            {
				if (null == m_objGuildBtnEffect) {
					ResourceTool.CreatObj ("Effect/uiEffect/Gonghui_beigongji/Gonghui_beigongji", (GameObject obj) => {
						if (null == obj) {
							return;
						}
						if (this == null) {
							GameObject.Destroy (obj);
							return;
						}
						obj.transform.SetParent (m_objGuildBtnEffectRoot.transform);
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = new Vector3 (0f, 0f, 0f);
						obj.transform.localScale = Vector3.one;
						m_objGuildBtnEffect = obj;
						ParticleHideController m_objParticle = m_objGuildBtnEffect.AddComponent<ParticleHideController> ();
						// The hide controller's root name follows the scene type; any other scene
						// type leaves rootName at its default.
						switch (Main.Inst.GetManager<StageManager> ().CurSceneType) {
						case SceneType.MainGame:
							m_objParticle.rootName = Def.eWindowType.TS_MainPage.ToString ();
							break;
						case SceneType.MapView:
							m_objParticle.rootName = Def.eWindowType.MapViewPage.ToString ();
							break;
						default:
							break;
						}
					}, ELoadType.Default);

				}
                m_objGuildBtnEffectRoot.SetActive(true);
            }
            else
            {
                m_objGuildBtnEffectRoot.SetActive(false);
            }
        }

        void OnMagicDragonClick()
        {
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonView, ELoadType.Default);
        }

        void OnClickBagBtn()
        {
            BagViewModel.Inst.OpenViewInChild(ItemBagType.goods, 0, 0);
        }

        void OnClickGuildBtn()
        {
            SociatySystemModel.Inst.SociatyButton();
        }

        void OnClickHeroBtn()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView, ELoadType.Default);
        }

        bool OnChangeSence = false;
        void OnClickMapViewBtn()
        {
            // Clicks are ignored while a window is opening or a scene change is already in
            // progress.
            if (ShowWindowManager.Instance.isInOpenWindow || OnChangeSence)
                return;
			// In map view with the player's city off screen, the click plays sound 113 and jumps
			// the camera to the city, and does not leave the map.
			if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage && MyCityIsOutView != null && MyCityIsOutView())
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                MapViewController.JumpMapPoint(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY);
                return;
            }
            // The scene changes in guide mode, on any stage other than the main page, or on the
            // main page once the Map function is open. Example: on the main page, outside the
            // guide, with Map locked, nothing happens.
            if (TriggerGuideModel.Instance.IsInGuide ||
                ShowWindowManager.Instance.CurrentStage != Def.eWindowType.TS_MainPage || (
                ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage &&
                FunctionModel.Instance.IsOpen(FUNCTION_ID.Map, true)))
            {
                // Set before the loading request so further clicks during the transition return at
                // the first check.
                OnChangeSence = true;
                AppMain.Instance.GetManager<StageManager>().currentStage.ShowMapLoading(OnMapLoadingComplete);
            }
        }

        /// <summary>
        /// Projects the hero button's world position through the UI camera; the returned Vector2
        /// keeps the screen x and y and drops depth.
        /// </summary>
        public Vector2 GetHeroScreenAnchorPosition()
        {
            return AppMain.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(heroBtn.transform.position);
        }

        void OnMapLoadingComplete() {
            // When main UI is present the loading leads into the map, so favourite info is
            // requested before the map page opens; otherwise it returns to the main page.
            if (ShowWindowManager.Instance.ContainMainUI())
            {
                FavoriteWindowModel.Inst.GetNetInfo();
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage, ELoadType.Default);
                return;
            }
            if (TriggerGuideModel.Instance.IsNoviceGuide)
            {
                SDKHandler.inst.SendBIStep(eBIStep.LoadingToMainView);
                // The novice-guide path reports a BI step, opens the main page through the
                // string-keyed overload and clears DummyMap.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage.ToString(), true, null, ELoadType.Default);
                MapModel.Instance.DummyMap = false;
            }
            else
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage, ELoadType.Default);
        }

        void SetMenuLayout(bool isHide, bool enableEffect)
        {
        }

        public void ShowView(bool isShow)
        {
            // Only the two canvases are disabled, so the GameObjects and their scripts stay active
            // and keep handling events while hidden.
            mainButtomCanvas.enabled = isShow;
            chatViewCanvas.enabled = isShow;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.NewMail, NewMail);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyDefenceCityUpdate, UpdateGuildEffectBtn);
			Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
        }
    }
}
