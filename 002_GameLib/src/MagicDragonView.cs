/*
 * Runs a full-screen window for browsing a collection of dragons. It loads a 3D backdrop scene,
 * places the selected dragon's model in it, and fills the right-hand panel with name, level,
 * stars, power, merged attributes, skill and talent buttons, and the unlock item requirement for
 * locked dragons. OnStart reorders model.BaseConfigs so that owned dragons lead in star and level
 * order, picks the first selection, enters the scene and then calls InitInfo; the first model load
 * schedules InitView, whose tweens build the circular head list and light the stars. The
 * isCameraMove flag marks the opening camera phase and gates head selection, cultivate clicks and
 * skill-button building until a tween chain or a 5.7 s timer clears it. Skill preview, talent and
 * global attribute popups are created on first use, reused afterwards, and closed together through
 * SkillPreCloseCB. OnDestroy undoes the event subscriptions, named timers, music fade and scene
 * load made earlier.
 */
using DG.Tweening;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorCore.Net;
using HonorCore.Enent;

namespace GameLib
{
    public class MagicDragonView : AorWindowBase
    {
        AorButton mClose;
        GridLayoutGroup mHeadGroup;
        RenderTXView image;
        Transform mAttributeItem, mSkillItem, mGrid, mSkillGrid, mShowItem;
        AorRawImage mShowIcon;
        AorText mNameText, mLvText;
        Transform mStarRoot;
        AorText mFighText;
        MagicDragonModel model;
        RectTransform mMoveRoot;
        RectTransform mMoveStarRoot;
        Transform globalAttributeTransform;
        RectTransform mTittleTra;
        MagicDragonGlobalAttribute globalAttribute;
        MagicDragonGlobalAttributeInfo globalAttributeInfo;
        MagicDragonTalent magicDragonTalent;
        SkillPreView mSkillPreView;
        AorButton mCultivateBtn, mShareBtn, mCommentsBtn;
        CanvasGroup mGroup;
        LoopScroolList mHeadList;
        ItemPref mItemPref;
        AorText mNumber;
        AorButton mOpenLockBtn;
        Transform mGlobalPanel, mBtnRoot, openConditionRoot;
        /// <summary>
        /// Set only when the first dragon model finishes loading during the camera intro; until
        /// then OnEnable returns without refreshing, so an enable that fires before OnStart's scene
        /// load touches nothing.
        /// </summary>
        bool IsInit;
        RotateController mRotate;
        /// <summary>
        /// True from creation through the opening camera move and cleared by EnableBtn (5.7 s after
        /// the scene loads) or at the end of TweenMoveRight, whichever comes first. While it is
        /// true, head clicks and cultivate clicks are ignored, InitInfo leaves the skill buttons to
        /// InitView, and the first model load takes the intro path.
        /// </summary>
        bool isCameraMove = true;
        AorButton rightBtn, leftBtn;
        Transform mRightPanelRoot,mRightPanel;
        PageTagManager mPageTag;
        AorRawImage mBG;
        Transform mHeadItem;
        Transform mRightTop;
        Transform mModelRoot;
        /// <summary>
        /// The title's starting local y, read in OnAwake: TweenMove(false) returns the title to
        /// this y and TweenMove(true) moves it to 0.
        /// </summary>
        float mTittle_Y;
        Transform mBottom;
        GameObject mMaskObj;
        Transform mContent;
        Transform mPanel;
        GameObject mOpenLockEffect, mCultivateEffect;
        Transform mOpenLockEffectRoot, mCultivateEffectRoot;
        /// <summary>
        /// A tag maps to null while its prefab is still loading, so OnLeftTagChange sees the key
        /// and does not start a second load for the same tag.
        /// </summary>
        Dictionary<TagIconType, HeroChildPanel> m_LeftTagViewDic = new Dictionary<TagIconType, HeroChildPanel>();
        List<TagIconType> m_LeftTagList;//按照左侧标签顺序排列的列表
        List<string> m_LeftnorIconPath, m_LeftSelectIconPath;
        int m_LeftcurrentBtnIndex;//正在显示的标签在列表中对应的下标
        HeroWindowBiography m_HeroWindowBiography;
        /// <summary>
        /// isLeftMoveing blocks RightClick during its 0.5 s slide; isLeftMove records which layout
        /// is current and flips only when the slide completes.
        /// </summary>
        bool isLeftMoveing;
        bool isLeftMove;
        List<GameObject> starList = new List<GameObject>();
        /// <summary>
        /// Pools reused across selections: rows and buttons are created only when a dragon needs
        /// more than already exist, and surplus entries are hidden rather than destroyed.
        /// </summary>
        List<GameObject> attributeList = new List<GameObject>();
        List<SkillBtn> skilList = new List<SkillBtn>();
        List<MagicDragonHead> headList = new List<MagicDragonHead>();
        GameObject mGlobalAttributeInfo;
        MagicDragonConfig selecDragonConfig;
        /// <summary>
        /// Star count of the selected dragon (0 when locked), kept in a field so TweenMoveRight can
        /// light the stars after its tweens finish.
        /// </summary>
        int star;
        ModelView modelView;
        public override void OnAwake()
        {
            base.OnAwake();
            // Every widget is looked up once by hierarchy path; later methods use these fields
            // without null checks, so they assume each lookup here succeeded.
            mContent = transform.Find("Content");
            mPanel = mContent.Find("Panel");

            mBtnRoot = transform.Find("Btns");

            mClose = UIUtils.GetChild<AorButton>(transform, "Btns/Btn_Close", true);

            mHeadGroup = UIUtils.GetChild<GridLayoutGroup>(mContent, "Right/HeadList/Content", true);

            mRotate = UIUtils.GetChild<RotateController>(mContent, "Card/RotateController", true);

            // mGroup sits on the same ShowItem node as mShowItem, so fading mGroup fades the whole
            // item card.
            mGroup = UIUtils.GetChild<CanvasGroup>(mContent, "Right/Root/ShowItem", true);
            mHeadList = UIUtils.GetChild<LoopScroolList>(mContent, "Right/HeadList", true);

            image = UIUtils.GetChild<RenderTXView>(mContent, "Card/Image", true);

            mGrid = UIUtils.GetChild(mContent, "Right/Root/Dragonattribute/Grid", true);
            mAttributeItem = mContent.Find("Prefab/attribute");

            mSkillItem = mContent.Find("Prefab/SkillBtn");
            mHeadItem = mContent.Find("Prefab/Item");

            {
                mMoveRoot = UIUtils.GetChild(mContent, "Right/Root", true) as RectTransform;
                mMoveStarRoot = UIUtils.GetChild(mContent, "Right/StarBG", true) as RectTransform;
                mGlobalPanel = UIUtils.GetChild(mContent, "Right/GlobalPanel", true);
                mOpenLockEffectRoot = UIUtils.GetChild(mContent, "Right/Root/OpenCondition/OpenLockBtn/effect", true);
                mCultivateEffectRoot = UIUtils.GetChild(mContent, "Right/Root/cultivateBtn/effect", true);

            }

            mSkillGrid = UIUtils.GetChild(transform, "bottom/Content/SkillGrid", true);
            

            mRightTop = mContent.Find("RightTop");
            globalAttributeTransform = transform.Find("Title");
            mBottom = UIUtils.GetChild(transform, "bottom", true);

            mTittleTra = globalAttributeTransform as RectTransform;
            // The title's y is captured before any tween moves it, so TweenMove(false) has its
            // original position to return to.
            mTittle_Y = mTittleTra.transform.localPosition.y;

            {

                mShowItem = UIUtils.GetChild(mContent, "Right/Root/ShowItem", true);
                mShowIcon = UIUtils.GetChild<AorRawImage>(mContent, "Right/Root/ShowItem/icon", true);
                mNameText = UIUtils.GetChild<AorText>(mContent, "Right/Root/ShowItem/name", true);
                mLvText = UIUtils.GetChild<AorText>(mContent, "Right/Root/ShowItem/Lv", true);

                mStarRoot = mContent.Find("Right/StarBG/star/StarBg");

                mFighText = UIUtils.GetChild<AorText>(mContent, "Right/Root/powerPanel/fight", true);

                mCultivateBtn = UIUtils.GetChild<AorButton>(mContent, "Right/Root/cultivateBtn", true);

                mShareBtn = UIUtils.GetChild<AorButton>(mContent, "RightTop/ShareBtn", true);

                mCommentsBtn = UIUtils.GetChild<AorButton>(mContent, "Right/Root/commentsBtn", true);

            }

            {

                mItemPref = UIUtils.GetChild<ItemPref>(mContent, "Right/Root/OpenCondition/CommonItem", true);
                mNumber = UIUtils.GetChild<AorText>(mContent, "Right/Root/OpenCondition/number", true);

                mOpenLockBtn = UIUtils.GetChild<AorButton>(mContent, "Right/Root/OpenCondition/OpenLockBtn", true);
                openConditionRoot = UIUtils.GetChild(mContent, "Right/Root/OpenCondition", true);
            }


            rightBtn = UIUtils.GetChild<AorButton>(transform, "Btns/RightBtn", true);
            leftBtn = UIUtils.GetChild<AorButton>(transform, "Btns/LeftBtn", true);

            mRightPanelRoot = UIUtils.GetChild(mContent, "RightPanel/OtherInfoPanel", true);
            mRightPanel = UIUtils.GetChild(mContent, "RightPanel/OtherInfoPanel/Root/Panel", true);
            mPageTag = UIUtils.GetChild<PageTagManager>(mContent, "RightPanel/OtherInfoPanel/Root/PageTagPref", true);
            mBG = UIUtils.GetChild<AorRawImage>(mContent, "RightPanel/OtherInfoPanel/Root/BG", true);

            model = MagicDragonModel.Instance;

            // Both side buttons stay inert until EnableBtn runs, 5.7 s after the backdrop scene
            // loads.
            leftBtn.enabled = false;
            rightBtn.enabled = false;

            mClose.onClick.AddListener(CloseClick);
            mCultivateBtn.onClick.AddListener(CultivateBtnClick);
            mShareBtn.onClick.AddListener(ShareBtnClick);
            mCommentsBtn.onClick.AddListener(CommentsBtnClick);
            mOpenLockBtn.onClick.AddListener(OpenLockBtnClick);
            rightBtn.onClick.AddListener(RightClick);
            // Both side buttons share RightClick, which chooses the direction from isLeftMove.
            leftBtn.onClick.AddListener(RightClick);
            // OnDestroy removes these two subscriptions with fresh EventCallBack instances; .NET
            // delegate equality compares target and method, so those instances match the ones
            // added here.
            Main.Inst.GlobalEvent.AddEvent(eName.MagicDragonDrag, new EventCallBack(DragMaigcDragon));
            Main.Inst.GlobalEvent.AddEvent(HonorFore.Game.GameEvent.SG_OnUIClosed, new EventCallBack(OnUIClosed));
            // Paired with FadeResetMainBg in OnDestroy.
            GameAudioManager.Inst.FadeChangeMainBg(0.5f, 1f);

        }
        void OnUIClosed(params object[] args)
        {
            // args[0] is expected to be the closed window's name; a non-string value becomes null
            // through the as-cast and matches neither branch.
            string winName = args[0] as string;
            if (winName == Def.eWindowType.DropSourceWindow.ToString())
            {
                // Brings back the item card that OpenLockBtnClick hid when it opened the drop
                // source window.
                mShowItem.gameObject.SetActive(true);
            }
            // Back from the develop window, the dragon's level, star and power are read again,
            // as OnEnable reads them.
            else if (winName == Def.eWindowType.MagicDragonDevelopWindow.ToString())
            {
                // isInitModel false keeps the dragon model already in the scene.
                InitInfo(MagicDragonModel.Instance.GetCurDragonData().mBaseConfig, true, false);
                InitGlobalAttribute();
                mHeadList.RefreshAllShowItem();
            }
        }
        //背景建模
        void InitBackGroundModel(CallBack callBack)
        {
            // Stored so OnDestroy can remove the scene; if OnStart never got this far the field
            // stays null and OnDestroy skips the removal.
            sceneManager = AppMain.Instance.GetManager<SceneManager>();
            sceneManager.EnterScene("Scenes/molong/molong_scene_combined", (sc) =>
            {
                // The 5.7 s countdown to EnableBtn starts at scene load, independent of the model
                // load that callBack triggers.
                TimerManager.AddTimer(5.7f, EnableBtn, true, false);
                AddShadow();
                sameScene = sc;
                // The point node hosts the dragon model and the camera node is what RightClick
                // slides along z; both are found before callBack runs, because callBack's InitInfo
                // loads the model under mModelRoot.
                mModelRoot = sc.sceneRoot.transform.Find("point");
                mCamera = sc.sceneRoot.transform.Find("ani/ML_molong_ALL/ML_molong/ML_xiangji/ML_xiangji/Camera");

                if (callBack != null)
                {
                    callBack();
                }
            }, ELoadType.Default);
        }

        void EnableBtn()
        {
            isCameraMove = false;
            leftBtn.enabled = true;
            rightBtn.enabled = true;
        }
        /// <summary>
        /// Reacts to the drag event by fading the item card to transparent over 0.5 s and
        /// deactivating it afterwards; InitDragonHead's final callback fades it back in from alpha
        /// 0.
        /// </summary>
        void DragMaigcDragon(params object[] args)
        {
            mGroup.DOFade(0, .5f).OnComplete(() =>
            {
                mShowItem.gameObject.SetActive(false);
            });
        }
        // 显示标签相关信息
        void refreshLeftTab()
        {
            #region 标签层
            // Rebuilds the tag list and both icon path lists on every call. Only Biography is
            // added, so each list holds one entry and tagParam holds one empty label.
            if (m_LeftTagList == null)
            {
                m_LeftTagList = new List<TagIconType>();
            }
            else
            {
                m_LeftTagList.Clear();
            }
            List<string> tagParam = new List<string>();
            m_LeftTagList.Add(TagIconType.Biography);//生平介绍标签
            tagParam.Add("");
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
            // OnLeftTagChange receives an index into m_LeftTagList, so both icon lists must follow
            // that list's order, which the loops above guarantee.
            mPageTag.InitData(tagParam, m_LeftnorIconPath, m_LeftSelectIconPath, OnLeftTagChange, null, new Vector2(0, -102), 0, true,"Atlas/NewTagIcon/NewTagIconAtlas_RGB");
            #endregion
        }
        /// <summary>
        /// 标签层子界面点击函数
        /// </summary>
        void OnLeftTagChange(int index, GameObject newObj, GameObject oldObj)
        {

            // The index is stored before the asynchronous load so the load callback can check
            // which tag is current when it finishes.
            m_LeftcurrentBtnIndex = index;
            TagIconType _nowShowTag = m_LeftTagList[index];

            // Shows the chosen tag's view and hides the others; tags whose entry is missing or
            // still null are skipped.
            for (int i = 0; i < m_LeftTagList.Count; i++)
            {
                TagIconType _tag = m_LeftTagList[i];
                if (m_LeftTagViewDic.ContainsKey(_tag) && m_LeftTagViewDic[_tag] != null)
                {
                    if (m_LeftTagList[i] == _nowShowTag)
                    {
                        m_LeftTagViewDic[_tag].ShowWgt();
                    }
                    else
                    {
                        m_LeftTagViewDic[_tag].HideWgt();
                    }

                }
            }


            if (!m_LeftTagViewDic.ContainsKey(_nowShowTag))
            {
                // The null placeholder marks the load as in progress: a repeated click before it
                // finishes takes the else branch, finds null, and does nothing.
                m_LeftTagViewDic.Add(_nowShowTag, null);
                ResourceTool.CreatObj(GetTagViewPath(_nowShowTag), (obj) =>
                {

                    //子界面克隆出来之后，界面可能已经关闭
                    if (null == obj)
                    {
                        return;
                    }
                    // Unity's overloaded equality makes this == null true once the window
                    // component is destroyed, so a clone that arrives after the window closed is
                    // destroyed instead of parented.
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(mRightPanel, false);
                    obj.transform.localPosition = Vector3.zero;
                    // InitLeftChildView replaces the null placeholder with the real panel before
                    // the show/hide check below reads the dictionary.
                    InitLeftChildView(_nowShowTag, obj);
                    //默认显示左侧界面，和页签状态一致
                    if (m_LeftTagList[m_LeftcurrentBtnIndex] == _nowShowTag)
                    {
                        m_LeftTagViewDic[_nowShowTag].ShowWgt();
                    }
                    else
                    {
                        m_LeftTagViewDic[_nowShowTag].HideWgt();
                    }

                });
            }
            else
            {
                // A null entry here means the load is still running, so nothing is refreshed.
                if (m_LeftTagViewDic[_nowShowTag] != null)
                {
                    RefreshChildView(_nowShowTag);
                }
            }
        }
        void RefreshChildView(TagIconType _nowShowTag)
        {
            // Only Biography has a view to refresh; it rereads history and name from the current
            // dragon, so the panel follows head selection.
            if (_nowShowTag == TagIconType.Biography)
            {//生平介绍
                m_HeroWindowBiography.ShowRole(MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.history, MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.name);
            }
        }
        string GetTagViewPath(TagIconType _nowShowTag)
        {
            // For any tag other than Biography the result is only the folder prefix TSUprefabs/.
            StringBuilder panelSB = new StringBuilder();
            panelSB.Append("TSUprefabs/");
            if (_nowShowTag == TagIconType.Biography)
            {//生平介绍
                panelSB.Append("HeroWindow_Biography/HeroWindow_Biography");
            }
            return panelSB.ToString();
        }
        void InitLeftChildView(TagIconType _nowShowTag, GameObject _panel)
        {
            // Tags other than Biography leave the dictionary entry null.
            HeroChildPanel _com = null;
            if (_nowShowTag == TagIconType.Biography)
            {
                m_HeroWindowBiography = new HeroWindowBiography(_panel, null);
                _com = m_HeroWindowBiography;
                m_HeroWindowBiography.ShowRole(MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.history, MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.name);
            }
            m_LeftTagViewDic[_nowShowTag] = _com;
        }
        /// <summary>
        /// After the first model load, each re-enable refreshes text, attributes, the global
        /// attribute bar and every head item for the current dragon. It keeps the loaded model
        /// (isInitModel false) and redraws the stars without delay.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (IsInit == false)
            {
                return;
            }
            InitInfo(MagicDragonModel.Instance.GetCurDragonData().mBaseConfig, true, false);
            InitGlobalAttribute();
            mHeadList.RefreshAllShowItem();
        }
        protected override void OnStart()
        {
            // The background image loads before the scene and the head sorting below.
            mBG.LoadImage("Texture/Common/bg_role_01");
            InitGlobalAttribute();
            // Owned dragons are sorted by star descending, then level descending, then config id
            // ascending.
            var datas = model.BaseDatas.Values.ToList();
            datas = datas.OrderByDescending(star => star.star).ThenByDescending(lv => lv.lv).ThenBy(id => id.mBaseConfig.id).ToList();
            // Swaps model.BaseConfigs in place so its first datas.Count entries follow the sorted
            // order. With config ids [A,B,C] and sorted owned data [C,A]: i=0 swaps A and C to
            // give [C,B,A], and i=1 swaps B and A to give [C,A,B]. Every owned dragon's config is
            // expected to be in BaseConfigs.
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].mBaseConfig.id != model.BaseConfigs[i].id)
                {
                    MagicDragonConfig temp = model.BaseConfigs[i];
                    int index = model.BaseConfigs.FindIndex(p => p.id == datas[i].mBaseConfig.id);
                    model.BaseConfigs[i] = model.BaseConfigs[index];
                    model.BaseConfigs[index] = temp;
                }
            }

            // Owned dragons exist: the dragon set in formation 1 is selected if its id is
            // non-zero, otherwise the top sorted owned dragon.
            if (model.BaseDatas.Count > 0)
            {
                FormationData data = FormationManager.Instance.FormationDic[1];
                if (data.mMagicDragonID != 0)
                {
                    // The formation's dragon is looked up only among owned data, so it is expected
                    // to be owned.
                    int ind = datas.FindIndex(p => p.mBaseConfig.id == data.mMagicDragonID);
                    selecDragonConfig = datas[ind].mBaseConfig;
                }
                else
                {
                    selecDragonConfig = datas[0].mBaseConfig;
                }
            }
            else
            {
                // With nothing owned the loop above made no swaps, so this is the first config in
                // its stored order.
                selecDragonConfig = model.BaseConfigs[0];
            }

            // base.OnStart and InitInfo wait for the scene because InitInfo's model load needs
            // mModelRoot. isInitStar false leaves the stars to TweenMoveRight's delayed lighting.
            InitBackGroundModel(() =>
            {
                base.OnStart();
                InitInfo(selecDragonConfig, false);
            });
        }
        /// <summary>
        /// Runs 2.6 s after the first model load: activates the button root, content and bottom
        /// bar, builds the skill buttons, slides the title to y 0 and starts the right-panel tween
        /// chain.
        /// </summary>
        void InitView()
        {
            mBtnRoot.gameObject.SetActive(true);
            mContent.gameObject.SetActive(true);
            mBottom.gameObject.SetActive(true);
            InitSkillBtn(model.GetCurDragonData().SkillList);
            TweenMove(true);
            TweenMoveRight();
        }
        void RightClick()
        {
            // Clicks during the 0.5 s slide are dropped.
            if (isLeftMoveing) { return; }
            isLeftMoveing = true;
            // Every value uses isLeftMove before it flips. From the starting state (false) the
            // camera goes to z -4.6, content to x 640, bottom to x 290 and the panel to x -75; the
            // next click moves them to -2.06, 0, -250 and 0.
            mCamera.DOLocalMoveZ(isLeftMove ? -2.06f : -4.6f, 0.5f);
            mContent.DOLocalMove(new Vector3(isLeftMove ? 0 : 640, 0, 0), 0.5f).OnComplete(() =>
            {
                isLeftMoveing = false;
                isLeftMove = !isLeftMove;
            });
            // Button visibility and the title tween below are also chosen from the pre-flip value.
            rightBtn.gameObject.SetActive(!isLeftMove);
            leftBtn.gameObject.SetActive(isLeftMove);
            mBottom.DOLocalMoveX(isLeftMove ? -250 : 290, 0.5f);
            mPanel.DOLocalMoveX(isLeftMove ? 0 : -75, 0.5f);
            TweenMove(isLeftMove);
            // Any open skill, talent or attribute popup closes on every side switch.
            SkillPreCloseCB();
        }
        /// <summary>
        /// Acts as a toggle for the global attribute detail panel. The first click loads the prefab
        /// under mGlobalPanel; later clicks hide it if it is open, or close the other popups, show
        /// it and refresh its data.
        /// </summary>
        void LookGlobalAttributeInfo()
        {
            if (globalAttributeInfo == null)
            {
                SkillPreCloseCB();
                ResourceTool.CreatObj("TSUprefabs/MagicDragonView/GlobalAttributeInfo", (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    mGlobalAttributeInfo = obj;
                    obj.transform.SetParent(mGlobalPanel, false);
                    globalAttributeInfo = new MagicDragonGlobalAttributeInfo(obj);
                    globalAttributeInfo.InitGlobalInfo();
                });
            }
            else
            {
                // SkillPreCloseCB also hides this panel, so a click while it is open just closes
                // it.
                if (mGlobalAttributeInfo.activeSelf)
                {
                    SkillPreCloseCB();
                    return;
                }
                SkillPreCloseCB();
                mGlobalAttributeInfo.SetActive(true);
                globalAttributeInfo.InitGlobalInfo();
            }
        }
        /// <summary>
        /// Creates the attribute bar once under the title and passes LookGlobalAttributeInfo as its
        /// click handler; later calls only refresh the existing bar.
        /// </summary>
        void InitGlobalAttribute()
        {
            if (globalAttribute == null)
            {
                ResourceTool.CreatObj("TSUprefabs/MagicDragonView/Attribute", (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(globalAttributeTransform, false);
                    globalAttribute = new MagicDragonGlobalAttribute(obj, LookGlobalAttributeInfo);
                    globalAttribute.InitAttribute();
                    AorButton.IsDisableAllBtn = false;
                });
            }
            else
            {
                globalAttribute.InitAttribute();
            }
        }
        /// <summary>
        /// Central refresh for one dragon, used on first show, head clicks, unlock replies,
        /// OnEnable and return from the develop window. isInitStar false skips the star row, and
        /// isInitModel false keeps the current model.
        /// </summary>
        public void InitInfo(MagicDragonConfig dragonConfig, bool isInitStar = true, bool isInitModel = true)
        {
            model.mCurSelectID = dragonConfig.id;
            selecDragonConfig = dragonConfig;
            MagicDragonData data = null;
            // An entry in BaseDatas means the dragon is owned: it shows its real level and the
            // attribute grid, cultivate and share buttons, and hides the unlock requirement.
            if (model.BaseDatas.ContainsKey(dragonConfig.id))
            {
                data = model.BaseDatas[dragonConfig.id];
                // Owned dragons take their stored star value; locked ones are reset to 0 in the
                // branch below.
                star = model.BaseDatas[dragonConfig.id].star;
                mNameText.text = selecDragonConfig.name;
                mLvText.text = Lang.get("Common_Level_4", model.BaseDatas[dragonConfig.id].lv);
                openConditionRoot.gameObject.SetActive(false);
                mGrid.gameObject.SetActive(true);
                mFighText.gameObject.SetActive(true);
                mCultivateBtn.gameObject.SetActive(true);
                mShareBtn.gameObject.SetActive(true);

            }
            else
            {
                // Locked dragons show level 1 and zero stars, and the unlock requirement takes the
                // place of the attribute grid, cultivate and share buttons.
                star = 0;
                openConditionRoot.gameObject.SetActive(true);
                mGrid.gameObject.SetActive(false);
                mCultivateBtn.gameObject.SetActive(false);
                mShareBtn.gameObject.SetActive(false);
                mNameText.text = selecDragonConfig.name;
                mLvText.text = Lang.get("Common_Level_4", 1);
            }
            ShowEffect(data);
            mShowIcon.LoadImage(selecDragonConfig.icon);
            if (isInitStar)
            {
                InitStar(star);
            }
            if (isInitModel)
            {
                InitRoleModelPrefab(selecDragonConfig, null);
            }
            var att = new Dictionary<string, int>();
            if (model.BaseDatas.ContainsKey(dragonConfig.id))
            {
                MagicDragonData config = model.BaseDatas[dragonConfig.id];
                // Owned dragons use level index lv - 1, so a level 1 dragon and a locked dragon
                // both read index 0.
                att = model.GetDragonMergeAttribute(selecDragonConfig.AttributeID, config.lv - 1, 1);
            }
            else
            {
                att = model.GetDragonMergeAttribute(selecDragonConfig.AttributeID, 0, 1);
            }
            mFighText.text = model.GetCurDragonData().Fight.ToString();
            // The unlock requirement is filled for owned dragons too, although its root was hidden
            // above.
            InitOpenCondition();
            InitAttribute(att);
            // During the camera intro the skill buttons are left to InitView.
            if (isCameraMove == false)
            {
                InitSkillBtn(model.GetCurDragonData().SkillList);
            }
        }
        /// <summary>
        /// Turns on the cultivate highlight when the model reports a red dot for this owned dragon;
        /// locked dragons (null data) hide it. The effect loads once and stays under its root, so
        /// later calls only toggle the root and the object.
        /// </summary>
        private void ShowEffect(MagicDragonData data)
        {
            if (data == null)
            {
                mCultivateEffectRoot.gameObject.SetActive(false);
                return;
            }
            var showRed = MagicDragonModel.Instance.CheckCurDrgonIsShowRed(data.mSid);
            if (showRed)
            {
                if (mCultivateEffect == null)
                {
                    mCultivateEffectRoot.gameObject.SetActive(true);
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", obj =>
                    {
                        mCultivateEffect = obj;
                        obj.transform.SetParent(mCultivateEffectRoot, false);
                    });
                }
                else
                {
                    mCultivateEffectRoot.gameObject.SetActive(true);
                    mCultivateEffect.gameObject.SetActive(true);
                }
            }
            else
            {
                mCultivateEffectRoot.gameObject.SetActive(false);
            }
        }
        private void InitOpenCondition()
        {
            // openCondition[0] is the required item's sid and openCondition[1] the required count;
            // an item absent from the bag is replaced by fresh item data for display.
            var condition = selecDragonConfig.openCondition;
            var item = BagManager.Inst.GetItemDataBySid(condition[0]);
            if (item == null)
            {
                item = ItemData.GetNewItemData(condition[0]);
            }
            mItemPref.SetData(item);
            mItemPref.ShowName(false);
            string numStr = item.count.ToString();
            // Holding 3 of 10 gives the red-styled 3 followed by /10. Holding 10 or more uses the
            // green style and switches on the unlock effect below.
            numStr = (item.count < condition[1]) ? Lang.get("SociatyColor_Red", numStr) : Lang.get("SociatyColor_Green", numStr);
            mNumber.text = numStr + "/" + condition[1];
            if (item.count >= condition[1])
            {
                // Like ShowEffect, the effect object is created on first need and afterwards only
                // reactivated.
                if (mOpenLockEffect == null)
                {
                    mOpenLockEffectRoot.gameObject.SetActive(true);
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", obj =>
                    {
                        mOpenLockEffect = obj;
                        obj.transform.SetParent(mOpenLockEffectRoot, false);
                    });
                }
                else
                {
                    mOpenLockEffectRoot.gameObject.SetActive(true);
                    mOpenLockEffect.gameObject.SetActive(true);
                }
            }
            else
            {
                mOpenLockEffectRoot.gameObject.SetActive(false);
            }
        }
        void TweenMove(bool isShow)
        {
            mTittleTra.DOAnchorPosY(isShow ? 0 : mTittle_Y, 0.5f);
        }
        /// <summary>
        /// Chains two 0.5 s slides, the root to y 389 and then the star bar to y 603. Only after
        /// both does the intro end, the head ring get built, and the stars light one at a time.
        /// </summary>
        void TweenMoveRight()
        {
            mMoveRoot.DOAnchorPosY(389, 0.5f).OnComplete(() =>
            {
                mMoveStarRoot.DOAnchorPosY(603, 0.5f).OnComplete(() =>
                {
                    isCameraMove = false;
                    InitDragonHead();
                    InitStar(star, true);
                });
            });
        }
        /// <summary>
        /// Each child of mStarRoot is a star slot whose first child is the lit image, shown when
        /// the slot index is below star. With 5 slots and star 3, slots 0 to 2 light. Delayed
        /// lighting starts at 0.3 s and adds 0.2 s per slot, so slot 4 lights at 1.1 s.
        /// </summary>
        public void InitStar(int star, bool isDelay = false)
        {
            for (int i = 0; i < mStarRoot.childCount; i++)
            {
                // id is copied on each pass so every timer closure lights its own slot.
                var id = i;
                if (isDelay)
                {
                    TimerManager.AddTimer(0.3f + i * 0.2f, () =>
                    {
                        // The timer can fire after the window is destroyed, which is why mStarRoot
                        // is checked first.
                        if (mStarRoot != null)
                        {
                            mStarRoot.GetChild(id).GetChild(0).gameObject.SetActive((id) < star);
                        }
                    }, true, false);
                }
                else
                {
                    mStarRoot.GetChild(id).GetChild(0).gameObject.SetActive((id) < star);
                }
            }
        }
        /// <summary>
        /// Fills one pooled row per attribute key in dictionary order, creating rows only when the
        /// pool is short. A null dictionary leaves every row as it was.
        /// </summary>
        void InitAttribute(Dictionary<string, int> att)
        {
            if (att != null)
            {
                int i = 0;
                foreach (var name in att.Keys)
                {
                    GameObject attItem = null;
                    if (attributeList.Count <= i)
                    {
                        attItem = UIUtils.AddChild(mAttributeItem.gameObject, mGrid.transform);
                        attributeList.Add(attItem);
                    }
                    else
                    {
                        attItem = attributeList[i];
                        attItem.SetActive(true);
                    }
                    string value = GameUtils.GetValueDes(att[name].ToString());
                    SetAttributeInfo(attItem, name, value);
                    ++i;
                }
                // Rows past the key count are hidden: 4 attributes with 6 pooled rows hides rows 4
                // and 5.
                for (int j = att.Keys.Count; j < attributeList.Count; j++)
                {
                    attributeList[j].SetActive(false);
                }
            }
        }
        void SetAttributeInfo(GameObject item, string attrKey, string value)
        {
            // Each row must have key and num children; the key is localized through Lang.get, and
            // the value arrives already formatted by GetValueDes.
            AorText key = item.transform.Find("key").GetComponent<AorText>();
            key.text = Lang.get(attrKey);
            AorText numText = item.transform.Find("num").GetComponent<AorText>();
            numText.text = value;

        }
        /// <summary>
        /// Slot 1 of the skill grid holds the talent button, and skill i goes in slot i + 2. The
        /// talent icon comes from the talent config looked up by selecDragonConfig.talentID, so
        /// selecDragonConfig must already be set.
        /// </summary>
        void InitSkillBtn(List<MagicDragonSkillData> skills)
        {
            MagicDragonTalentBaseConfig config = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentBaseConfig>(selecDragonConfig.talentID);
            Transform talentSlot = mSkillGrid.Find("1");
            GameObject talenItem = null;
            if (talentSlot.childCount == 0)
            {
                talenItem = UIUtils.AddChild(mSkillItem.gameObject, talentSlot);
            }
            else
            {
                talenItem = talentSlot.GetChild(0).gameObject;
            }
            // The talent button resets to y -100 and rises to 0 after a 0.1 s delay with an
            // InOutBack ease.
            talenItem.transform.localPosition = new Vector3(0, -100, 0);
            var moveTalent = talenItem.transform.DOLocalMoveY(0, 0.5f).SetDelay(0.1f);
            moveTalent.SetEase(Ease.InOutBack);
            AorRawImage talentIcon = talenItem.transform.Find("RawImage").GetComponent<AorRawImage>();
            AorButton talentButton = talenItem.GetComponent<AorButton>();
            // The talent button is reused across selections, so old listeners are cleared before
            // adding one; otherwise each refresh would stack another handler.
            talentButton.onClick.RemoveAllListeners();
            talentButton.onClick.AddListener(() => { TalentBtnClick(talenItem); });
            talentIcon.LoadImage(config.icon);
            

            for (int i = 0; i < skills.Count; i++)
            {
                GameObject skillItem = null;
                // The slot is used only when the button is first created, so an existing SkillBtn
                // stays in the slot it was made in.
                Transform skillSlot = mSkillGrid.Find((i + 2).ToString());
                if (skilList.Count <= i)
                {
                    skillItem = UIUtils.AddChild(mSkillItem.gameObject, skillSlot);
                    var skill = new SkillBtn(skillItem, this);
                    skilList.Add(skill);
                }
                skilList[i].SetIsShow(true);
                skilList[i].RefreshInfo(skills[i], i, SkillBtnClickDwon);
                // DOKill stops any running tween before the reset. Skill i rises after (i + 1) ×
                // 0.1 s, so skill 0 starts with the talent and each later skill 0.1 s after the
                // one before.
                skilList[i].mObj.transform.DOKill();
                skilList[i].mObj.transform.localPosition = new Vector3(0, -100, 0);
                var move = skilList[i].mObj.transform.DOLocalMoveY(0, 0.5f).SetDelay((i + 1) * .1f);
                move.SetEase(Ease.InOutBack);
            }
            // Buttons beyond this dragon's skill count are hidden.
            for (int i = skills.Count; i < skilList.Count; i++)
            {
                skilList[i].SetIsShow(false);
            }
        }
        /// <summary>
        /// Shared close for every popup: lowers the talent button from its raised y 30 to 0, lowers
        /// all skill buttons, and hides the talent, skill preview and global info panels. It takes
        /// child 0 of slot 1 unchecked, so it expects InitSkillBtn to have built the talent button.
        /// </summary>
        private void SkillPreCloseCB()
        {
            Transform talentSlot = mSkillGrid.Find("1");
            Transform talenItem = talentSlot.GetChild(0);
            talenItem.DOLocalMoveY(0, 0.2f);
            for (int i = 0; i < skilList.Count; i++)
            {
                skilList[i].DoMoveDown();
            }
            if (magicDragonTalent != null)
            {
                magicDragonTalent.mObj.SetActive(false);
            }
            if (mSkillPreView != null)
            {
                mSkillPreView.gameObject.SetActive(false);
            }
            if (mGlobalAttributeInfo != null)
            {
                mGlobalAttributeInfo.SetActive(false);
            }
        }
        /// <summary>
        /// Like SkillPreCloseCB, but keeps the skill preview open and leaves the clicked skill
        /// raised, matching skills by config id.
        /// </summary>
        void SkillClickCloseOther(MagicDragonSkillData data)
        {
            Transform talentSlot = mSkillGrid.Find("1");
            Transform talenItem = talentSlot.GetChild(0);
            talenItem.DOLocalMoveY(0, 0.2f);
            if (magicDragonTalent != null)
            {
                magicDragonTalent.mObj.SetActive(false);
            }
            if (mGlobalAttributeInfo != null)
            {
                mGlobalAttributeInfo.SetActive(false);
            }
            for (int i = 0; i < skilList.Count; i++)
            {
                if (skilList[i].mMagicDragonSkillData.ConfigData.id != data.ConfigData.id)
                {
                    skilList[i].DoMoveDown();
                }
            }
        }
        /// <summary>
        /// isShow true opens the preview for data, positioned by index; false closes everything.
        /// The preview prefab loads once under mPanel and is reused afterwards.
        /// </summary>
        void SkillBtnClickDwon(MagicDragonSkillData data, bool isShow, GameObject go, int index)
        {
            if (isShow)
            {
                if (mSkillPreView == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/MagicDragonView/SkillPreView", (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(mPanel, false);
                        mSkillPreView = obj.GetComponent<SkillPreView>();
                        mSkillPreView.InitInfo(data, SkillPreCloseCB);
                        mSkillPreView.SetPos(index);
                    });
                }
                else
                {
                    mSkillPreView.gameObject.SetActive(true);
                    mSkillPreView.InitInfo(data, SkillPreCloseCB);
                    mSkillPreView.SetPos(index);
                }
                // Runs at once, even while the preview is still loading, so the other popups close
                // before it appears.
                SkillClickCloseOther(data);
            }
            else
            {
                SkillPreCloseCB();
            }
        }
        void InitDragonHead()
        {
            // Once the ring items exist, the grid starts rotated -179 degrees on z and spins back
            // to 0 over 0.5 s. RefreshCirclePos runs on every tween update so the items follow the
            // turn, and the item card shows when the spin ends.
            this.mHeadList.InitItemFinish = () =>
            {
                this.mHeadList.Grid.transform.localEulerAngles = new Vector3(0, 0, -179);
                mHeadList.Grid.transform.DOLocalRotate(Vector3.zero, 0.5f).SetDelay(0.1f).OnUpdate(this.mHeadList.RefreshCirclePos).OnComplete(() =>
                    {
                        mShowItem.gameObject.SetActive(true);
                    });
            };
            // The ring has at least 8 items: 5 configs still give 8, 12 configs give 12. The final
            // callback fades the item card in from alpha 0 only once the intro has ended.
            mHeadList.StartUpdataDragInfo(model.BaseConfigs.Count < 8 ? 8 : model.BaseConfigs.Count, (item, i) => { InitHead(item, i); }, "TSUprefabs/MagicDragonView/MagicDragonItem", 0, null,  () =>
            {
                if (isCameraMove == false)
                {
                    mGroup.alpha = 0;
                    mShowItem.gameObject.SetActive(true);
                    mGroup.DOFade(1f, 0.5f);
                }
            });
        }
        void InitHead(Transform headItem, int i)
        {

            MagicDragonHead head = headItem.GetComponent<MagicDragonHead>();
            MagicDragonConfig config = null;
            // Items 0 and 1 always get a null config. Others map to BaseConfigs[Count - i + 1]:
            // with 5 configs, items 2 to 6 show configs 4 down to 0, and item 7 gives -1 and stays
            // empty.
            if (i >= 2)
            {
                var index = model.BaseConfigs.Count - i + 1;

                if (index < model.BaseConfigs.Count && index >= 0)
                {
                    config = model.BaseConfigs[index];
                }
            }
            head.InitMagicDragonHead(config, i, HeadCallBack, this);
        }
        public void HeadCallBack(MagicDragonConfig config, int index)
        {
            // Clicking the dragon already shown, or any head during the camera intro, does
            // nothing.
            if (config.id == model.mCurSelectID || isCameraMove)
            {
                return;
            }
            SkillPreCloseCB();
            InitInfo(config);
            // The biography, once loaded, is refreshed even when its tag is not visible.
            if (m_HeroWindowBiography != null)
            {
                m_HeroWindowBiography.ShowRole(MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.history, MagicDragonModel.Instance.GetCurDragonData().mBaseConfig.name);
            }
        }
        void CloseClick()
        {
            // Closing also asks the red-dot system to update the dragon main entry.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonView);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonMain);
        }
        void TalentBtnClick(GameObject talenItem)
        {
            // A raised talent button (y 30 or more from an earlier click) makes this click a
            // close.
            if (talenItem.transform.localPosition.y >= 30)
            {
                SkillPreCloseCB();
                return;
            }
            if (mSkillPreView != null)
            {
                // SkillPreCloseCB also lowers the talent button, which is why the raise to 30
                // comes after it.
                SkillPreCloseCB();
                mSkillPreView.gameObject.SetActive(false);
            }
            if (mGlobalAttributeInfo != null)
            {
                mGlobalAttributeInfo.gameObject.SetActive(false);
            }
            talenItem.transform.DOLocalMoveY(30, 0.2f);
            // The talent panel gets the owned star count, or 0 for a locked dragon.
            int star = 0;
            if (model.BaseDatas.ContainsKey(selecDragonConfig.id))
            {
                star = model.BaseDatas[selecDragonConfig.id].star;
            }
            if (magicDragonTalent == null)
            {
                ResourceTool.CreatObj("TSUprefabs/MagicDragonView/MagicDragonTalent", (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(mPanel, false);
                    magicDragonTalent = new MagicDragonTalent(obj, selecDragonConfig);
                    magicDragonTalent.SetTalent(selecDragonConfig, star, SkillPreCloseCB);
                    // The panel is placed from the talent button's world position.
                    magicDragonTalent.SetPos(talenItem.transform.position);
                    AorButton.IsDisableAllBtn = false;
                });
            }
            else
            {
                magicDragonTalent.mObj.SetActive(true);
                magicDragonTalent.SetTalent(selecDragonConfig, star, SkillPreCloseCB);
                magicDragonTalent.SetPos(talenItem.transform.position);
            }
        }
        void CultivateBtnClick()
        {
            // Blocked during the camera intro; when the develop window closes, OnUIClosed
            // refreshes this view.
            if (isCameraMove)
            {
                return;
            }
            SkillPreCloseCB();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonDevelopWindow, ELoadType.Default, MagicDragonModel.Instance.GetCurDragonData());
        }
        void ShareBtnClick()
        {

        }

        void CommentsBtnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonChatWidgets, ELoadType.Default);
        }

        void OpenLockBtnClick()
        {
            // Performs the same item count check as InitOpenCondition, using the bag item or fresh
            // item data.
            var condition = selecDragonConfig.openCondition;
            var item = BagManager.Inst.GetItemDataBySid(condition[0]);
            if (item == null)
            {
                item = ItemData.GetNewItemData(condition[0]);
            }
            if (item.count >= condition[1])
            {
                // On the server's reply the view refreshes with the unlocked dragon's data and
                // MagicDragonHeadRefresh is broadcast carrying its config.
                GameNetBase.getNet<MagicDragonNet>().SendOpenLockMagicDragion(selecDragonConfig.id, delegate (MagicDragonData data)
                {
                    InitInfo(data.mBaseConfig);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.MagicDragonHeadRefresh, data.mBaseConfig);
                });
            }
            else
            {
                // With too few items it opens the drop source info and hides the item card;
                // OnUIClosed shows the card again when DropSourceWindow closes.
                DropSourceModel.Instance.ShowDropSourceInfo(item);
                mShowItem.gameObject.SetActive(false);
            }
            SkillPreCloseCB();
        }
        #region 模型相关

        /// <summary>
        /// Plays a named clip and hides the rotate controller for the clip's length, after which
        /// PlayAnimation_2 crossfades back to stand and shows the controller again.
        /// </summary>
        private void PlayAnimation(string animName)
        {
            if (null == modelView)
            {
                return;
            }
            float fAnimTime = ModelView.GetClipLength(modelView.ModelAnimator, animName);
            modelView.PlayAnim(animName, WrapMode.Default, 1, 0);
            mRotate.gameObject.SetActive(false);
            // Removing first leaves one pending return-to-stand timer, so a clip started mid-play
            // restarts the countdown with its own length.
            TimerManager.RemoveTimer(PlayAnimation_2);
            TimerManager.AddTimer(fAnimTime, PlayAnimation_2, true);
        }

        public void PlayAnimation_2()
        {
            modelView.CrossFadeAnim("stand", 0, WrapMode.Default, 1, 0);
            mRotate.gameObject.SetActive(true);
        }
        /// <summary>
        /// Loads the dragon prefab and parents it under the scene's point node at 0.8 scale, giving
        /// it a ModelView wired to its Animator and Animation.
        /// </summary>
        void InitRoleModelPrefab(MagicDragonConfig config, CallBack<GameObject> callBack)
        {
            ResourceTool.CreatObj(config.model, (obj) =>
            {
                if (this == null || gameObject == null)
                {
                    GameObject.Destroy(obj);
                    return;
                }
                // Clearing the root first leaves one dragon model in the scene when selection
                // changes.
                UIUtils.ClearChildren(mModelRoot);
                AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().AddShadow(obj.gameObject);
                obj.transform.SetParent(mModelRoot, false);
                obj.transform.localScale = Vector3.one * 0.8f;
                modelView = obj.AddComponent<ModelView>();
                modelView.ModelAnimator = obj.GetComponentInChildren<Animator>();
                modelView.ModelAnimation = obj.GetComponentInChildren<Animation>();
                // On the first load during the intro it builds the biography tab, sets IsInit, and
                // schedules the fire animation and InitView 2.6 s later; later loads play the fire
                // animation at once.
                if (isCameraMove)
                {
                    refreshLeftTab();
                    IsInit = true;
                    TimerManager.AddTimer(2.6f, PlayAnim, true, false);
                    TimerManager.AddTimer(2.6f, InitView, true, false);
                }
                else
                {
                    PlayAnim();
                }
                // The rotate controller takes the new model, and its callback replays the fire
                // animation.
                mRotate.Inite(obj.transform, true, () =>
                {
                    PlayAnim();
                });
            }, ELoadType.Default);
        }

        void PlayAnim()
        {
            // A fireAudio id of 0 means the dragon has no fire sound.
            if (selecDragonConfig != null && selecDragonConfig.fireAudio != 0)
            {
                GameAudioManager.Inst.PlayAudioByID(selecDragonConfig.fireAudio);
            }

            PlayAnimation("fire");
        }
        void AddShadow()
        {
            // Switches the shared graphics manager to low-res realtime shadows at high resolution
            // for the backdrop scene.
            AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().shadowMgr.GlobalShadowType = HonorFore.Graphics.FastShadowProjector.GlobalProjectorManager.ShadowType.RealtimeLowRes;
            AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().ShadowResolution = HonorFore.Graphics.FastShadowProjector.GlobalProjectorManager.ShadowResolutions.High;

        }

        #endregion

        SceneManager sceneManager;
        GameScene sameScene;
        /// <summary>
        /// The camera inside the backdrop scene that RightClick moves along z.
        /// </summary>
        Transform mCamera;
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.MagicDragonDrag, new EventCallBack(DragMaigcDragon));
            Main.Inst.GlobalEvent.RemoveEvent(HonorFore.Game.GameEvent.SG_OnUIClosed, new EventCallBack(OnUIClosed));
            GameAudioManager.Inst.FadeResetMainBg(1f);
            // Named timers are removed by method; the anonymous star timers from InitStar instead
            // check mStarRoot when they fire.
            TimerManager.RemoveTimer(EnableBtn);
            TimerManager.RemoveTimer(PlayAnim);
            TimerManager.RemoveTimer(PlayAnimation_2);
            TimerManager.RemoveTimer(InitView);
            // Null when the scene was never entered, in which case there is nothing to remove.
            if (sceneManager != null)
            {
                sceneManager.RemoveScene(sameScene);
            }

        }

    }
}
