/*
 * Drives the hero detail window, which pairs a 3D showcase scene with tabbed info panels for one
 * role at a time. OnAwake caches UI children and starts loading the showcase scene; its callback
 * stores the camera, star slots and role point. OnStart builds the sorted role list, then either
 * shows the current role fully (tabs, stars, red points, event subscriptions) or, in show-only
 * mode, hides the top bar and left buttons. Each tab's panel is loaded from a prefab on first
 * selection, cached by tag, and fed from m_RoleData, which OnShowRole replaces. OnDestroy removes
 * the scene, closes the panels and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Game;
using HonorFore.Graphics;
using HonorFore.Graphics.FastShadowProjector;
using HonorFore.Scene;
using HonorFore.GUI;
using HonorFore.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
/// <summary>
/// Window class whose static View points at the live instance between OnAwake and OnDestroy, so
/// child panels and other code can reach it.
/// </summary>
public class HeroWindow : AorWindowBase
{
    private AorButton m_btnClose;

    private AorWindowBase m_AorWindowBase;

    private PageTagManager m_PageTagManager;

    /// <summary>
    /// Position of the selected right tab in m_TagList. It is kept when the role changes, so the
    /// same tab is reselected after the tabs are rebuilt.
    /// </summary>
    private int m_currentBtnIndex = 0;
    /// <summary>
    /// Position of the selected left tab in m_LeftTagList.
    /// </summary>
    private int m_LeftcurrentBtnIndex = 0;

    private HeroViewCard m_card;

    private HeroWindowInfo m_HeroWindowInfo;

    private HeroWindowRiseStage m_HeroWindowRiseStage;

    private HeroWindowRiseStar m_HeroWindowRiseStar;

    private HeroWindowEquip m_HeroWindowEquip;

    private HeroWindowSoldier m_HeroWindowSoldier;

	private HeroWindowBiography m_HeroWindowBiography; 

    private RedPointPref m_kRedPoint_UpLevel;

    private RedPointPref m_kRedPoint_Skill;

    private RedPointPref m_kRedPoint_RiseStage;

    private RedPointPref m_kRedPoint_RiseStar;

    private RedPointPref m_kRedPoint_Equip;

    private RedPointPref m_kRedPoint_Soldier;

    /// <summary>
    /// Copied from HeroInfoModel.OnlyShow in OnStart. When true, the window skips the full
    /// OnShowRole path and its role event subscriptions.
    /// </summary>
    private bool m_onlyShow;

    /// <summary>
    /// Roles from the bag, sorted for the hero view. LeftChange and RightChange step through this
    /// list by m_currentIndex.
    /// </summary>
    private List<RoleData> m_roleList;
    /// <summary>
    /// The role every tab panel, red point and star slot reads. OnShowRole, RefreshSoldier and
    /// OnStart replace it.
    /// </summary>
    private RoleData m_RoleData;
    private int m_currentIndex;
    /// <summary>
    /// False until the first OnShowRole. This lets the first call run even though m_RoleData
    /// already holds the same uid.
    /// </summary>
    private bool m_inited = false;

    private AorButton mHistoryBtn;

    private GameObject m_objRiseStarEffectRoot;
    private GameObject m_objRiseStarEffect;

    private List<string> m_norIconPath;
    private List<string> m_SelectIconPath;

    private List<string> m_LeftnorIconPath;
    private List<string> m_LeftSelectIconPath;

    /// <summary>
    /// Seven offsets spaced 26.5 apart on x, filled in OnStart: 0, 26.5, 53, ..., 159.
    /// </summary>
    private List<Vector2> m_nPos_RiseStarEffect = new List<Vector2>();

    /// <summary>
    /// Right-tab panels by tag. A key mapped to null means the prefab is still loading, and it
    /// stops a second load from starting.
    /// </summary>
    private Dictionary<TagIconType, HeroChildPanel> m_TagViewDic = new Dictionary<TagIconType, HeroChildPanel>();

    /// <summary>
    /// Left-tab panels by tag, following the same null-while-loading rule as m_TagViewDic.
    /// </summary>
    private Dictionary<TagIconType, HeroChildPanel> m_LeftTagViewDic = new Dictionary<TagIconType, HeroChildPanel>();


    /// <summary>
    /// Set in OnAwake and cleared at the end of OnDestroy.
    /// </summary>
    private static HeroWindow m_View;
    public static HeroWindow View
    {
        get
        {
            return m_View;
        }
    }

    private List<TagIconType> m_TagList;
    private List<TagIconType> m_LeftTagList;

    private AorButton mLeftMoveBtn;
    private Transform mOtherInfoPanel;
    private RectTransform mMoveRoot;
    private PageTagManager mPageTag;
    private Transform mPanelRoot;
    private Transform mHeroWindowInfoPanel;
    private AorButton mRightMoveBtn;
    private AorRawImage mOtherInfoBG;
    private CanvasGroup mCanvasGroup;
    private Transform resTittleRoot;
    private Transform mStarRoot;
    /// <summary>
    /// Local x that LeftMove slides MoveRoot to; set to 600 in OnStart. RightMove slides it back to
    /// 0.
    /// </summary>
    private float moveX;
    /// <summary>
    /// The most recent slide tween. Its completion resets isOver and reveals the opposite move
    /// button.
    /// </summary>
    private Sequence ThisSequence;

    /// <summary>
    /// Hides the window through the CanvasGroup until OnStart has a role to show, then wires the
    /// slide buttons and starts the scene load.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        mCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        // Alpha stays 0 until OnStart sets it to 1 in either branch.
        mCanvasGroup.alpha = 0;
        resTittleRoot = UIUtils.GetChild(transform, "ResTitle");
        mOtherInfoPanel = UIUtils.GetChild(transform, "MoveRoot/OtherInfoPanel");

        mHeroWindowInfoPanel = UIUtils.GetChild(transform, "MoveRoot/HeroWindow_Info");
        mMoveRoot = UIUtils.GetChild(transform, "MoveRoot") as RectTransform;
        mPageTag = UIUtils.GetChild<PageTagManager>(transform, "MoveRoot/OtherInfoPanel/Root/PageTagPref");

        mPanelRoot = UIUtils.GetChild(transform, "MoveRoot/OtherInfoPanel/Root/Panel");

        mOtherInfoBG = UIUtils.GetChild<AorRawImage>(transform, "MoveRoot/OtherInfoPanel/Root/BG");
        
        mLeftMoveBtn = UIUtils.GetChild<AorButton>(transform, "LeftBtn");
        mRightMoveBtn = UIUtils.GetChild<AorButton>(transform, "RightBtn");
        m_View = this;
        mLeftMoveBtn.onClick.AddListener(LeftMove);
        mRightMoveBtn.onClick.AddListener(RightMove);
        // The layout starts in its unshifted position, so only the left button is offered at
        // first. Each slide hides its own button and reveals the other when the tween finishes.
        mRightMoveBtn.gameObject.SetActive(false);
        // mCamera, m_Camera, mStarRoot, rolePoint and mCameraInitPos are assigned only inside this
        // load callback. They stay null until it has run.
        this.InitBackGroundModel(() =>
        {

        });
        
    }
    /// <summary>
    /// Picks the role to show and finds its place in the sorted list, then takes either the full or
    /// the show-only path. The UI-opened, UI-closed and bag events are subscribed on both paths.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        WidgetInit();

        m_RoleData = HeroInfoModel.Instance.CurRoleData;

        m_roleList = GameUtils.HeroSortOrder(BagManager.Inst.GetRoleData(), RoleSortViewOrder.HeroView, false, true, null, null);
        m_onlyShow = HeroInfoModel.Instance.OnlyShow;
        mOtherInfoBG.LoadImage(@"Texture/Common/bg_role_01");

        GameObject wdg_card = transform.Find("MoveRoot/HeroWindow_Card").gameObject;
        m_card = new HeroViewCard(wdg_card);

        m_PageTagManager = UIUtils.GetChild<PageTagManager>(transform, "MoveRoot/HeroWindow_Info/RightPageTagPref");

       UIUtils.GetChild<AorRawImage>(transform, "MoveRoot/HeroWindow_Info/back").LoadImage(@"Texture/Common/bg_role_01");

        // With no role handed over by the model, the first card in the bag is used. This must
        // happen before the loop below, which reads m_RoleData.uid.
        if (m_RoleData == null)
        {
            m_RoleData = BagManager.Inst.GetItemByIndex(ItemBagType.card, 0) as RoleData;
        }
         InitResTittle();

        // Finds the shown role in the sorted list so left and right stepping start from it. If no
        // uid matches, the index stays 0.
        int roleIndex = 0;
        for (int i = 0; i < m_roleList.Count; i++)
        {
            if (m_roleList[i].uid.Equals(m_RoleData.uid))
            {
                roleIndex = i;
                break;
            }
        }

        m_currentIndex = roleIndex;
        m_objRiseStarEffectRoot = UIUtils.GetChild(this.gameObject, "RiseStarEffectRoot");
        for (int i = 0; i < 7; i++)
        {
            m_nPos_RiseStarEffect.Add(new Vector2(26.5f * i, 0));
        }
        if (!m_onlyShow)
        {
            // Full path. m_inited is still false, so OnShowRole runs all the way and builds the
            // stars, tabs and red points.
            OnShowRole(m_RoleData.sid,m_RoleData.uid);
            mCanvasGroup.alpha = 1;

            Main.Inst.GlobalEvent.AddEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.RiseStar, OnRedPointUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.RiseStar, RefreshScenceStar);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RedPoint_Update, OnRedPointUpdate);
        }
        else
        {
            // Show-only path. It loads the card model directly and builds both tab bars, then
            // hides the resource title and the left button root.
            m_TagList = new List<TagIconType>();

            m_TagList.Add(TagIconType.UpLevel);
            m_card.OnShowRole(rolePoint, m_RoleData.sid,m_RoleData.uid);
            mCanvasGroup.alpha = 1;
            _RefreshTab(m_currentBtnIndex);
            _RefreshLeftTab(m_LeftcurrentBtnIndex);
            transform.Find("ResTitle").gameObject.SetActive(false);
            transform.Find("LeftButtonRoot").gameObject.SetActive(false);
        }
        moveX = 600;
        Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
    }

    /// <summary>
    /// Re-feeds the selected right tab's panel with the current role when bag items change.
    /// RefreshChildView calls that panel's object, so the panel must already have been created.
    /// </summary>
    private void OnRefreshRightPanelInfo(params object[] args)
    {
        RefreshChildView(m_TagList[m_currentBtnIndex]);
    }

    /// <summary>
    /// Releases the showcase role model when the formation view opens. OnUIClosed brings it back
    /// later.
    /// </summary>
    private void OnUIOpened(params object[] args)
    {
        string windowName = args[0] as string;
        

        if (windowName == Def.eWindowType.LevelFormationView.ToString() && m_card != null)
        {
            m_card.DesRoleModel();
        }
    }

    /// <summary>
    /// Rebuilds the role model once the hero window is current again and the card has no model,
    /// which is the state OnUIOpened leaves behind.
    /// </summary>
    private void OnUIClosed(params object[] args)
    {
        string windowName = args[0] as string;
        
        if (ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.HeroWindow && m_card.mRole==null)
        {
                m_card.OnShowRole(rolePoint, m_RoleData.sid, m_RoleData.uid);
        }
    }

    public void IsShowOtherPanel(bool isShow)
    {
        mOtherInfoPanel.gameObject.SetActive(isShow);
    }

    public void IsShowInfoPanel(bool isShow)
    {
        mHeroWindowInfoPanel.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Steps to the previous role and wraps around. With 5 roles, index 0 becomes 4. The list must
    /// not be empty.
    /// </summary>
    public void LeftChange()
    {
        
        m_currentIndex--;
        if (m_currentIndex < 0)
        {
            m_currentIndex = m_roleList.Count - 1;
        }
        ShowRoleWithBtn(m_roleList[m_currentIndex]);
    }

    /// <summary>
    /// Steps to the next role and wraps around. With 5 roles, index 4 becomes 0.
    /// </summary>
    public void RightChange()
    {
        
        m_currentIndex++;


        if (m_currentIndex >= m_roleList.Count)
        {
            m_currentIndex = 0;
        }
        ShowRoleWithBtn(m_roleList[m_currentIndex]);
    }
    /// <summary>
    /// Blocks a new slide while a tween runs. It is set false when a slide starts and true in the
    /// sequence's OnComplete.
    /// </summary>
    private bool isOver = true;
    /// <summary>
    /// Slides MoveRoot to x = moveX over 0.5 seconds and moves the card and camera in step. The
    /// left button hides at once; the right button appears only after the tween completes.
    /// </summary>
    private void LeftMove()
    {
        if (!isOver)
        {
            return;
        }
        GameAudioManager.Inst.PlayAudioByID(113);
        isOver = false;
        ThisSequence = DOTween.Sequence();
        ThisSequence.OnComplete(() => { isOver = true; 
            mRightMoveBtn.gameObject.SetActive(true); 
        });
        ThisSequence.Append(mMoveRoot.DOLocalMove(new Vector3(moveX, mMoveRoot.localPosition.y, 0), 0.5f));
        CarmerLeftMove();
        mLeftMoveBtn.gameObject.SetActive(false);
    }


    /// <summary>
    /// Moves the camera to local x 1.95 over 0.5 seconds, keeping the y and z recorded when the
    /// scene loaded. This tween runs apart from ThisSequence, so it does not affect isOver.
    /// </summary>
    public void CarmerLeftMove()
    {
        
        m_card.LeftMove();
        mCamera.transform.DOLocalMove(new Vector3(1.95f, mCameraInitPos.y, mCameraInitPos.z), 0.5f);
    }
    /// <summary>
    /// Mirror of CarmerLeftMove; it returns the camera to local x -0.55 with the recorded y and z.
    /// </summary>
    public void CarmerRightMove()
    {
        m_card.RightMove();
        mCamera.transform.DOLocalMove(new Vector3(-0.55f, mCameraInitPos.y, mCameraInitPos.z), 0.5f);
    }
    /// <summary>
    /// Slides MoveRoot back to x 0 and moves the card and camera in step. It is guarded by isOver
    /// and shows the left button when the tween completes.
    /// </summary>
    private void RightMove()
    {
        if (!isOver)
        {
            return;
        }
        GameAudioManager.Inst.PlayAudioByID(113);
        isOver = false;
        ThisSequence = DOTween.Sequence();
        ThisSequence.OnComplete(() => { isOver = true; 
            this.mLeftMoveBtn.gameObject.SetActive(true);
        });
        CarmerRightMove();
        ThisSequence.Append(mMoveRoot.DOLocalMove(new Vector3(0, mMoveRoot.localPosition.y, 0), 0.5f));
        mRightMoveBtn.gameObject.SetActive(false);
    }

    private SceneManager sceneManager;
    private GameScene sameScene;
    public GameObject mCamera;
    public Camera m_Camera;
    public float oldField;
	bool canLook;
    CameraResolutionAdjust mAdjust;
    public Transform rolePoint;
    private Vector3 mCameraInitPos;
    /// <summary>
    /// Enters the showcase scene and, in its callback, sets shadows, then captures the camera, star
    /// root, role point, initial field of view and camera position. It adds CameraResolutionAdjust
    /// before calling callBack, if one was given.
    /// </summary>
    private void InitBackGroundModel(CallBack callBack)
    {
        sceneManager = AppMain.Instance.GetManager<SceneManager>();
        sceneManager.EnterScene("Scenes/roleshowscene/roleshow_scene_combined", (GameScene sc) =>
        {
            AddShadow();
            sameScene = sc;
            mCamera = sc.sceneRoot.transform.Find("LookAt/Camera").gameObject;
            m_Camera = mCamera.GetComponent<Camera>();
            mStarRoot = sc.sceneRoot.transform.Find("starRoot");
            rolePoint = sc.sceneRoot.transform.Find("RolePoint");
            oldField = m_Camera.fieldOfView;
            mCameraInitPos = mCamera.transform.localPosition;
            mCamera.AddComponent<CameraResolutionAdjust>();
            if (callBack != null)
            {
                callBack.Invoke();
            }

        }, ELoadType.Default, true);

    }

    /// <summary>
    /// Sets the global projector shadows to real-time low-res mode at high resolution while the
    /// showcase scene is in use.
    /// </summary>
    private void AddShadow()
    {
        AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.GlobalShadowType = GlobalProjectorManager.ShadowType.RealtimeLowRes;
        AppMain.Instance.GetManager<GraphicsManager>().ShadowResolution = GlobalProjectorManager.ShadowResolutions.High;
    }
    /// <summary>
    /// Binds each red point field to the RedPointPref inside the tag object at the same index as
    /// its tag. This relies on GetTagObjects returning objects in m_TagList order, so it must run
    /// right after InitData has rebuilt the tabs.
    /// </summary>
    private void InitRedPoint()
    {
        List<GameObject> tagObjects = m_PageTagManager.GetTagObjects();

        for (int i = 0; i < m_TagList.Count; i++)
        {
            switch (m_TagList[i])
            {
                case TagIconType.UpLevel:
                    m_kRedPoint_UpLevel = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                case TagIconType.UpStage:
                    m_kRedPoint_RiseStage = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                case TagIconType.UpStar:
                    m_kRedPoint_RiseStar = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                case TagIconType.Skill:
                    m_kRedPoint_Skill = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                case TagIconType.Equip:
                    m_kRedPoint_Equip = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                case TagIconType.Soldier:
                    m_kRedPoint_Soldier = UIUtils.GetChild<RedPointPref>(tagObjects[i], "RedPointPref");
                    break;
                default:
                    break;
            }
            
        }
    }

    /// <summary>
    /// Forwards role experience changes to the level panel. That panel must have been created by
    /// selecting its tab.
    /// </summary>
    private void OnReceiveRoleExpUpdate(params object[] args)
    {
        m_HeroWindowInfo.RoleExpUpdate();
    }

    /// <summary>
    /// Refreshes both the level panel and the card after a stage cell changes.
    /// </summary>
    private void OnReceiveRoleStageCellUpdate(params object[] args)
    {
        m_HeroWindowInfo.UpdateView();
        m_card.UpdateView();
    }
    private void ShowRoleWithBtn(RoleData data)
    {
        OnShowRole(data.sid,data.uid);
    }

    /// <summary>
    /// Loads the resource title widget under ResTitle and fills it with the hero card experience
    /// pool, money and premium currency. The list is captured by the load callback.
    /// </summary>
    private void InitResTittle()
    {
        List<object> resList = new List<object>
        {
            ResType.Res_HeroCardExpPool,
            ResType.Res_Money,
            ResType.Res_Rmb,
        };
        ResourceTool.CreatObj("CommRes/Common/ResTittleWidget", (GameObject view) =>
        {
            view.transform.SetParent(resTittleRoot, false);
            RestittleWidget restittleWidget = view.GetComponent<RestittleWidget>();
            restittleWidget.InitResTittle(resList);
        }, ELoadType.Default, true);
    }


    private void WidgetInit()
    {
        m_btnClose = UIUtils.GetChild<AorButton>(transform, "closeBtn");
        UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
    }




    /// <summary>
    /// Closes through ShowWindowManager rather than destroying directly, so the manager's own close
    /// path ends in OnDestroy.
    /// </summary>
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroWindow);
    }

    /// <summary>
    /// Rebuilds the right tab list in a fixed order: level, equip, star, stage, plus soldier only
    /// when that function is open. That gives 5 tabs when open and 4 when closed. Each tag gets one
    /// placeholder entry so the label, normal-icon and selected-icon lists stay the same length for
    /// InitData.
    /// </summary>
    private void _RefreshTab(int currentIndex)
    {
        if (m_TagList == null)
        {
            m_TagList = new List<TagIconType>();
        }
        else
        {
            m_TagList.Clear();
        }

        List<string> tabIcon = new List<string>();

        m_TagList.Add(TagIconType.UpLevel);
        tabIcon.Add("");

        m_TagList.Add(TagIconType.Equip);
        tabIcon.Add("");
        m_TagList.Add(TagIconType.UpStar);
        tabIcon.Add("");
        m_TagList.Add(TagIconType.UpStage);
        tabIcon.Add("");
        if (FunctionModel.Instance.IsOpen(FUNCTION_ID.SoldierStrengthen, false))
        {
            m_TagList.Add(TagIconType.Soldier);
            tabIcon.Add("");
        }

        // Normal and selected icon names come from the same tag list in the same order, so index i
        // means the same tab in every list.
        m_norIconPath = new List<string>();

        for (int i = 0; i < m_TagList.Count; i++)
        {
            m_norIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.UnSelect));
        }

       

        m_SelectIconPath = new List<string>();
        for (int i = 0; i < m_TagList.Count; i++)
        {
            
            m_SelectIconPath.Add(GameUtils.GetTagIconName(m_TagList[i],TagState.Select));
        }

        // OnTagChange is the only way panels are created, through RefreshPanel. The tab manager is
        // asked to fire its init callback so the preselected tab also gets its panel.
        m_PageTagManager.needInitCallBack = true;
            m_PageTagManager.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
            m_PageTagManager.InitData(tabIcon,
                                m_norIconPath,
                                m_SelectIconPath,
                                OnTagChange,
                                null,
                                new Vector2(0, -102),
                                currentIndex, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");



        InitRedPoint();
    }



    /// <summary>
    /// Rebuilds the left tab bar, which holds only the biography tab. InitData is given index 0
    /// whatever currentIndex is passed.
    /// </summary>
    private void _RefreshLeftTab(int currentIndex)
    {
        if (m_LeftTagList == null)
        {
            m_LeftTagList = new List<TagIconType>();
        }
        else
        {
            m_LeftTagList.Clear();
        }

        List<string> tabIcon = new List<string>();

        m_LeftTagList.Add(TagIconType.Biography);
        tabIcon.Add("");


        m_LeftnorIconPath = new List<string>();

        for (int i = 0; i < m_LeftTagList.Count; i++)
        {
           
            m_LeftnorIconPath.Add(GameUtils.GetTagIconName(m_LeftTagList[i], TagState.UnSelect));
        }



        m_LeftSelectIconPath = new List<string>();
        for (int i = 0; i < m_LeftTagList.Count; i++)
        {

            m_LeftSelectIconPath.Add(GameUtils.GetTagIconName(m_LeftTagList[i], TagState.Select));
        }

        mPageTag.needInitCallBack = true;
        mPageTag.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
        mPageTag.InitData(tabIcon,
                            m_LeftnorIconPath,
                            m_LeftSelectIconPath,
                            OnLeftTagChange,
                            null,
                            new Vector2(0, -102),
                            0, true, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
    }

    /// <summary>
    /// Switches the window to the role with this uid. It returns early when the same role is
    /// already shown after the first call. The role is reread from the bag by uid, and sid goes
    /// only to the card. Stars and both tab bars are rebuilt before the red points, because
    /// _RefreshTab rebinds the red point fields. The model is updated last with the new role.
    /// </summary>
    public void OnShowRole(long sid, string uid)
    {
        if (m_RoleData.uid.Equals( uid) && m_inited)
        {
            return;
        }
        m_inited = true;

        m_RoleData=BagManager.Inst.GetRoleDataByUid(uid);
        int temp = m_currentBtnIndex;
        m_card.OnShowRole(rolePoint, sid, uid);
        InitStar();
        _RefreshTab(m_currentBtnIndex);
        _RefreshLeftTab(m_LeftcurrentBtnIndex);

        if (m_kRedPoint_UpLevel != null)
            m_kRedPoint_UpLevel.InitHeroInfo_Tag(m_RoleData);
        if (m_kRedPoint_RiseStage != null)
            m_kRedPoint_RiseStage.InitHeroRiseStage_Tag(m_RoleData);
        if (m_kRedPoint_RiseStar != null)
            m_kRedPoint_RiseStar.InitHeroRiseStar_Tag(m_RoleData);
        if (m_kRedPoint_Equip != null)
            m_kRedPoint_Equip.InitHeroEquip_Tag(m_RoleData);
        if ( m_kRedPoint_Soldier != null)
        {
             m_kRedPoint_Soldier.InitHeroSoldier_Tag(m_RoleData);
             m_kRedPoint_Soldier.Show();
        } 
        HeroInfoModel.Instance.UpdateRoleData(m_RoleData);
    }


    /// <summary>
    /// Shows a star gem in each slot below the role's star count and hides the rest. Slots are
    /// children of starRoot named "0", "1" and so on. With Star 3 and 6 slots, slots 0 to 2 show
    /// and 3 to 5 hide. An empty slot that should show gets its gem loaded by prefab; otherwise the
    /// existing first child is toggled.
    /// </summary>
    private void InitStar()
    {
        for (int i = 0; i < mStarRoot.childCount; i++)
        {
            Transform root = mStarRoot.Find(i.ToString());
            if (i < m_RoleData.Star)
            {
                if (root.childCount == 0)
                {
                    ResourceTool.CreatObj("Scenes/roleshowscene/prefab/rolestar_baoshi", (GameObject star) =>
                    {
                        star.transform.SetParent(root, false);
                        
                    }, ELoadType.Default, true);
                }
                else
                {
                    root.GetChild(0).gameObject.SetActive(true);
                }
            }
            else {
                if(root.childCount>0)
                {
                    root.GetChild(0).gameObject.SetActive(false);
                }
                
            }

        }

    }
    /// <summary>
    /// Re-runs InitStar when a rise-star event arrives, so the scene gems match the new star count.
    /// </summary>
    private void RefreshScenceStar(params object[] args)
    {
        InitStar();
    }
    /// <summary>
    /// Recomputes every bound red point for the current role. It uses the same calls as the end of
    /// OnShowRole, and each field is null-checked because a tag may be absent.
    /// </summary>
    private void OnRedPointUpdate(params object[] args)
    {
        if (m_kRedPoint_UpLevel != null)
            m_kRedPoint_UpLevel.InitHeroInfo_Tag(m_RoleData);
        if (m_kRedPoint_RiseStage != null)
            m_kRedPoint_RiseStage.InitHeroRiseStage_Tag(m_RoleData);
        if (m_kRedPoint_RiseStar != null)
            m_kRedPoint_RiseStar.InitHeroRiseStar_Tag(m_RoleData);
        if (m_kRedPoint_Equip != null)
            m_kRedPoint_Equip.InitHeroEquip_Tag(m_RoleData);
        if (m_kRedPoint_Soldier != null)
        {
            m_kRedPoint_Soldier.InitHeroSoldier_Tag(m_RoleData);
            m_kRedPoint_Soldier.Show();
        }
    }

    /// <summary>
    /// Shows the panel for the tab at index and hides the other loaded right panels. It then either
    /// refreshes the cached panel or starts loading its prefab.
    /// </summary>
    private void RefreshPanel(int index)
    {
        TagIconType _nowShowTag = m_TagList[index];

        for (int i = 0; i < m_TagList.Count; i++)
        {
            TagIconType eachTag = m_TagList[i];
            if (m_TagViewDic.ContainsKey(eachTag) && m_TagViewDic[eachTag] != null)
            {
                if (m_TagList[i] == _nowShowTag)
                {
                    m_TagViewDic[eachTag].ShowWgt();
                }
                else
                {
                    m_TagViewDic[eachTag].HideWgt();
                }
            }
        }

        if (!m_TagViewDic.ContainsKey(_nowShowTag))
        {
            // The null placeholder marks the load as started, so a fast second click cannot load
            // the same prefab twice.
            m_TagViewDic.Add(_nowShowTag, null);
            ResourceTool.CreatObj(GetTagViewPath(_nowShowTag), (GameObject obj) =>
            {
                if (obj == null)
                {
                    return;
                }

                // The window may have been destroyed while the prefab loaded. Unity's overloaded
                // null check catches that, and the new object is destroyed instead of being
                // attached.
                if (this == null || this.gameObject == null)
                {
                    UnityEngine.GameObject.Destroy(obj);
                    return;
                }
                obj.transform.SetParent(transform.Find("MoveRoot/HeroWindow_Info"), false);
                obj.transform.localPosition = Vector3.zero;
                InitChildView(_nowShowTag, obj);

                RefreshChildView(_nowShowTag);
                // The user may have switched tabs during the load. The panel is shown only if its
                // tag is still the selected one.
                if (m_TagList[m_currentBtnIndex] == _nowShowTag)
                {
                    m_TagViewDic[_nowShowTag].ShowWgt();
                }
                else
                {
                    m_TagViewDic[_nowShowTag].HideWgt();
                }
            }, ELoadType.Default, true);
        }
        else
        {
            // A null entry means the load is still pending, and the load callback will refresh the
            // panel itself.
            if (m_TagViewDic[_nowShowTag] != null)
            {
                RefreshChildView(_nowShowTag);
            }
        }
    }


    /// <summary>
    /// Handles a right tab click. The equip tab opens only when its function is unlocked. Otherwise
    /// the index stays unchanged and the tab bar's selection and icons are put back on the previous
    /// tag object, whose name holds its index.
    /// </summary>
    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        if (m_TagList[index]==TagIconType.Equip)
        {
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.Hero_Equip, true))
            {
                m_currentBtnIndex = index;
                RefreshPanel(index);
            }
            else
            {
                //恢复上次所选页签图标
                m_PageTagManager.nowselectIndex = StringUtils.ToInt(oldObj.name);
                m_PageTagManager.SetTagShow(newObj, false);
                m_PageTagManager.SetTagShow(oldObj, true);
            }
        }
        else
        {
            m_currentBtnIndex = index;
            RefreshPanel(index);
        }
        
    }


    /// <summary>
    /// Left-tab counterpart of RefreshPanel. It follows the same show, hide and lazy-load steps,
    /// using m_LeftTagViewDic and parenting under the left panel root.
    /// </summary>
    private void OnLeftTagChange(int index, GameObject newObj, GameObject oldObj)
    {
      
            m_LeftcurrentBtnIndex = index;

        TagIconType _nowShowTag = m_LeftTagList[index];

        for (int i = 0; i < m_LeftTagList.Count; i++)
        {
            TagIconType eachTag = m_LeftTagList[i];
            if (m_LeftTagViewDic.ContainsKey(eachTag) && m_LeftTagViewDic[eachTag] != null)
            {
                if (m_LeftTagList[i] == _nowShowTag)
                {
                    m_LeftTagViewDic[eachTag].ShowWgt();
                }
                else
                {
                    m_LeftTagViewDic[eachTag].HideWgt();
                }
            }
        }
        
        if (!m_LeftTagViewDic.ContainsKey(_nowShowTag))
        {
           
            m_LeftTagViewDic.Add(_nowShowTag,null);
            ResourceTool.CreatObj(GetTagViewPath(_nowShowTag), (GameObject obj) =>
            {
                if (obj == null)
                {
                    return;
                }

                if (this == null || this.gameObject == null)
                {
                    UnityEngine.GameObject.Destroy(obj);
                    return;
                }
                obj.transform.SetParent(mPanelRoot,false);
                obj.transform.localPosition = Vector3.zero;
                // The left panel is stored in m_LeftTagViewDic by InitLeftChildView, not in the
                // right-tab dictionary.
                InitLeftChildView( _nowShowTag,obj);

                RefreshChildView(_nowShowTag);
                if (m_LeftTagList[m_LeftcurrentBtnIndex] == _nowShowTag)
                {
                    m_LeftTagViewDic[_nowShowTag].ShowWgt();
                }
                else
                {
                    m_LeftTagViewDic[_nowShowTag].HideWgt();
                }
            }, ELoadType.Default, true);

        }
        else
        {
            if (m_LeftTagViewDic[_nowShowTag] != null)
            {
                RefreshChildView(_nowShowTag);
            }

        }
    }

    // 根据当前的选项卡flag构造读取路径
    private string GetTagViewPath(TagIconType _nowShowTag)
    {
        // Example: Equip gives "TSUprefabs/HeroWindow_Equip/HeroWindow_Equip". A tag with no case,
        // such as the default branch, returns only the "TSUprefabs/" prefix.
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("TSUprefabs/");
        switch (_nowShowTag)
        {
            case TagIconType.UpLevel:
                stringBuilder.Append("HeroWindow_Info/HeroWindow_Info");
                break;
            case TagIconType.UpStage:
                stringBuilder.Append("HeroWindow_RiseStage/HeroWindow_RiseStage");
                break;
            case TagIconType.UpStar:
                stringBuilder.Append("HeroWindow_RiseStar/HeroWindow_RiseStar");
                break;
            case TagIconType.Skill:
                stringBuilder.Append("HeroWindow_Skill/HeroWindow_Skill");
                break;
            case TagIconType.Equip:
                stringBuilder.Append("HeroWindow_Equip/HeroWindow_Equip");
                break;
            case TagIconType.Soldier:
                stringBuilder.Append("HeroWindow_Soldier/HeroWindow_Soldier");
                break;
            case TagIconType.Biography:
                stringBuilder.Append("HeroWindow_Biography/HeroWindow_Biography");
                break;
            default:
                break;
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Wraps the loaded prefab in the panel class for its tag. It stores the wrapper in both the
    /// typed field and m_TagViewDic, replacing the null placeholder. A tag with no case is stored
    /// as null.
    /// </summary>
    private void InitChildView(TagIconType _nowShowTag , GameObject _panel)
    {
        HeroChildPanel _childPanel = null;
        switch (_nowShowTag)
        {
            case TagIconType.UpLevel:
                m_HeroWindowInfo = new HeroWindowInfo(_panel, this);
                _childPanel = m_HeroWindowInfo;
                break;
            case TagIconType.UpStage:
                m_HeroWindowRiseStage = new HeroWindowRiseStage(_panel , this);
                _childPanel = m_HeroWindowRiseStage;
                break;
            case TagIconType.UpStar:
                m_HeroWindowRiseStar = new HeroWindowRiseStar(_panel, this);
                _childPanel = m_HeroWindowRiseStar;
                break;

            case TagIconType.Equip:
                m_HeroWindowEquip = new HeroWindowEquip(_panel, this);
                _childPanel = m_HeroWindowEquip;
                break;
            case TagIconType.Soldier:
                m_HeroWindowSoldier = new HeroWindowSoldier(_panel, this);
                _childPanel = m_HeroWindowSoldier;
                break;


            case TagIconType.Biography:
                m_HeroWindowBiography = new HeroWindowBiography(_panel, this);
                _childPanel = m_HeroWindowBiography;
                break;
            default:
                break;
        }
        m_TagViewDic[_nowShowTag] = _childPanel;
    }

    /// <summary>
    /// Left-tab version of InitChildView; only Biography makes a panel. It shares
    /// m_HeroWindowBiography with the right-tab path.
    /// </summary>
    private void InitLeftChildView(TagIconType _nowShowTag, GameObject _panel)
    {
        HeroChildPanel _childPanel = null;
        switch (_nowShowTag)
        {
            case TagIconType.Biography:
                m_HeroWindowBiography = new HeroWindowBiography(_panel, this);
                _childPanel = m_HeroWindowBiography;
                break;
            default:
                break;
        }
        m_LeftTagViewDic[_nowShowTag] = _childPanel;
    }

    /// <summary>
    /// Pushes the current m_RoleData into the panel for a tag. Soldier is fed through its RoleInfo
    /// and Data properties, and Biography gets the role's description and name. The typed field for
    /// the tag must already be set.
    /// </summary>
    private void RefreshChildView(TagIconType _nowShowTag)
    {
        switch (_nowShowTag)
        {
            case TagIconType.UpLevel:
                m_HeroWindowInfo.OnShowRole(m_RoleData.sid, m_RoleData.uid, m_onlyShow);
                break;

            case TagIconType.UpStage:
                m_HeroWindowRiseStage.OnShowRole(m_RoleData.sid, m_RoleData.uid);
                break;

            case TagIconType.UpStar:
                m_HeroWindowRiseStar.OnShowRole(m_RoleData, 0);
                break;

            case TagIconType.Equip:
                m_HeroWindowEquip.OnShowRole(m_RoleData, false);
                break;

            case TagIconType.Soldier:
                m_HeroWindowSoldier.RoleInfo = m_RoleData;
                m_HeroWindowSoldier.Data = new SoldierData(m_RoleData.SoldierSid, m_RoleData.SoldierStarLv, m_RoleData.sid, m_RoleData.uid);
                break;


            case TagIconType.Biography:
                m_HeroWindowBiography.ShowRole(m_RoleData.baseConfig.desc, m_RoleData.name);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Takes updated soldier data only for the role on screen and ignores any other uid. It
    /// refreshes the soldier red point and reassigns the soldier panel's data. The soldier panel
    /// must already exist.
    /// </summary>
    public void RefreshSoldier(RoleData data)
    {
        if (m_RoleData.uid != data.uid) return;
        m_RoleData = data;

        if (m_kRedPoint_Soldier != null)
        {
            m_kRedPoint_Soldier.InitHeroSoldier_Tag(m_RoleData);
            m_kRedPoint_Soldier.Show();
        }
        m_HeroWindowSoldier.RoleInfo = m_RoleData;
        m_HeroWindowSoldier.Data = new SoldierData(m_RoleData.SoldierSid, m_RoleData.SoldierStarLv, m_RoleData.sid, m_RoleData.uid);
    }


    /// <summary>
    /// Forwards to the card only while it exists; OnDestroy sets m_card to null.
    /// </summary>
    public void ShowRiseStarEffect(int index)
    {
        if (m_card != null)
        {
            m_card.ShowRiseStarEffect(index);
        }
    }

    public void ShowCard()
    {
        if (m_card != null) m_card.ShowRole();
    }
    public void HideCard()
    {
        if (m_card != null) m_card.HideRole();
    }
    /// <summary>
    /// Removes the showcase scene, exits each child panel and the card, and resets shadow alpha
    /// mode. It then unsubscribes the handlers and tells HeroInfoModel the panel closed. It
    /// dispatches red point updates for the hero tags and main view so other views recompute, and
    /// finally clears the static View.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (sceneManager != null)
        {

            sceneManager.RemoveScene(sameScene);
        }
        if (m_HeroWindowRiseStage != null)
        {
            m_HeroWindowRiseStage.Close();
            m_HeroWindowRiseStage = null;
        }
        if (m_HeroWindowRiseStar != null)
        {
            m_HeroWindowRiseStar.OnExit();
            m_HeroWindowRiseStar = null;
        }

        if (m_HeroWindowInfo != null)
        {
            m_HeroWindowInfo.OnExit();
            m_HeroWindowInfo = null;
        }

        if (m_HeroWindowEquip != null)
        {
            m_HeroWindowEquip.OnExit();
            m_HeroWindowEquip = null;
        }
        if (m_card != null)
        {
            m_card.OnExit();
            m_card = null;
        }
        if (m_HeroWindowSoldier != null)
        {
            m_HeroWindowSoldier.OnExit();
        }
        AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.AlphaMode = false;
        AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
        AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
        AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, OnRedPointUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RiseStar, RefreshScenceStar);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RedPoint_Update, OnRedPointUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
        HeroInfoModel.Instance.ClosePanel();
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.HeroViewTag);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Hero_MainView);
        m_View = null;
    }
}
}
