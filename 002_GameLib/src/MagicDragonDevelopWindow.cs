/*
 * Hosts the dragon development window. On awake it caches child controls, wires the close and info
 * buttons and builds the shared resource bar. On start it builds the tab strip, takes the
 * MagicDragonData from the window's start arguments and hooks the dragon model in the loaded
 * dragon scene to the rotate control. Each tab loads its content prefab the first time it is
 * selected and then reuses it, passing the current dragon data. Closing with pending new crest
 * attributes asks for confirmation and waits for the server before the window closes.
 */
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Scene;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Time;
using HonorCore.Net;
namespace GameLib
{
    public class MagicDragonDevelopWindow : AorWindowBase
    {
        #region Data
        /// <summary>
        /// 界面MagicDragonUpLevelContent路径
        /// </summary>
        public const string CONST_UPLEVELCONTENT_PATH = "TSUprefabs/MagicDragonDevelopWindow/MagicDragonUpLevelContent";
        /// <summary>
        /// 界面MagicDragonUpStarContent路径
        /// </summary>
        public const string CONST_UPSTARCONTENT_PATH = "TSUprefabs/MagicDragonDevelopWindow/MagicDragonUpStarContent";
        /// <summary>
        /// 界面MagicDragonSkillContent路径
        /// </summary>
        public const string CONST_SKILL_PATH = "TSUprefabs/MagicDragonDevelopWindow/MagicDragonSkillContent";
        /// <summary>
        /// 关闭按钮
        /// </summary>
        AorButton m_CloseBtn;
        /// <summary>
        /// 页签管理器
        /// </summary>
        PageTagManager m_PageTagManager;
        /// <summary>
        /// 界面容器
        /// </summary>
        Transform m_PageContent;
        /// <summary>
        /// 神龙信息
        /// </summary>
        MagicDragonInfoItem InfoItem;
        /// <summary>
        /// 关闭历史信息
        /// </summary>
        AorButton m_CloseHistoryBtn;


        /// <summary>
        /// 打开神龙充能界面按钮
        /// </summary>
        AorButton m_OpenMagicBtn;
        /// <summary>
        /// 打开神龙恢复界面按钮
        /// </summary>
        AorButton m_OpenMagicRecoveryBtn;
        /// <summary>
        /// 神龙公用资源
        /// </summary>
        Transform m_ResTittleRoot;
        /// <summary>
        /// 神龙升级界面
        /// </summary>
        MagicDragonUpLevelContent m_UpLevelContent;

        /// <summary>
        /// 神龙升星界面
        /// </summary>
        MagicDragonUpStarContent m_UpStarContent;
        /// <summary>
        /// 神龙技能界面
        /// </summary>
        MagicDragonSkillContent m_SkillContent;
        /// <summary>
        /// 神龙纹章界面
        /// </summary>
        MagicDragonCrestWidgets mCrestWidgets;
        /// <summary>
        /// 角色旋转条
        /// </summary>
        RotateController mRotate;
        /// <summary>
        /// 页签图标集合
        /// </summary>
        List<NewTagIconType> m_TagList;
        /// <summary>
        /// 页签图片路径（正常状态）
        /// </summary>
        List<string> m_norIconPath;
        /// <summary>
        /// 页签图片路径（选择状态）
        /// </summary>
        List<string> m_SelectIconPath;
        /// <summary>
        /// 神龙数据
        /// </summary>
        MagicDragonData m_Data;
        /// <summary>
        /// 本窗口
        /// </summary>
        static MagicDragonDevelopWindow m_View;
        /// <summary>
        /// 属性描述
        /// </summary>
        AttributeDescribeView m_AttributeDescribeView;
        /// <summary>
        /// Set only in OnStart when the dragon scene holds a model; if it stays null, PlayAnimation
        /// does nothing.
        /// </summary>
        ModelView modelView;
        /// <summary>
        /// 窗口容器
        /// </summary>
        public static MagicDragonDevelopWindow View
        {
            // Returns null before OnAwake has run and after OnDestroy, so callers must check it.
            get
            {
                return m_View;
            }
        }
        #endregion

        #region OverFlow
        public override void OnAwake()
        {
            base.OnAwake();
            // From here until OnDestroy, the static View property returns this instance.
            m_View = this;
            InfoItem = transform.Find("Root/MagicDragonInfoItem").GetComponent<MagicDragonInfoItem>();
            m_CloseBtn = transform.Find("Root/closeBtn").GetComponent<AorButton>();

            m_PageTagManager = transform.Find("Root/TabContent/TabBtnPanel").GetComponent<PageTagManager>();
            m_PageContent = transform.Find("Root/TabContent/Content");

            m_OpenMagicBtn = transform.Find("Root/MagicDragonInfoItem/magicInfoPanel/magicValue/Button").GetComponent<AorButton>();
            m_OpenMagicRecoveryBtn = transform.Find("Root/MagicDragonInfoItem/magicInfoPanel/magicRecovery/Button").GetComponent<AorButton>();
            mRotate = UIUtils.GetChild<RotateController>(transform, "Root/Card/RotateController");
            m_ResTittleRoot = transform.Find("Root/ResTitle");
            m_CloseBtn.onClick.AddListener(CloseWindow);
            m_OpenMagicBtn.onClick.AddListener(OpenMagicBtn);
            m_OpenMagicRecoveryBtn.onClick.AddListener(OpenMagicRecoveryBtn);
            // The resource bar is created once per window instance, during awake.
            CreatResTitle();
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefreshTab();
            // The window must be opened with a MagicDragonData as its first start argument; the
            // as-cast yields null for any other type.
            RefreshUI(ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonDevelopWindow, null)[0] as MagicDragonData);
            SceneManager sceneManager = AppMain.Instance.GetManager<SceneManager>();
            GameScene dragonScene = sceneManager.GetLoadedScene("Scenes/molong/molong_scene_combined");
            // The model is taken only when the dragon scene is loaded and its "point" node has a
            // child, and only the first child is used.
            if (dragonScene != null)
            {
                Transform pointRoot = dragonScene.sceneRoot.transform.Find("point");
                if (pointRoot.childCount > 0)
                {
                    GameObject dragonModel = pointRoot.GetChild(0).gameObject;
                    modelView = dragonModel.GetComponent<ModelView>();
                    // The Animator and the legacy Animation are found among the model's children
                    // and handed to the ModelView before anything plays.
                    modelView.ModelAnimator = dragonModel.GetComponentInChildren<Animator>();
                    modelView.ModelAnimation = dragonModel.GetComponentInChildren<Animation>();
                    // This callback is the only route to PlayAnim in this class.
                    mRotate.Inite(dragonModel.transform, true, () => { PlayAnim(); });
                }
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The content panels are created with new rather than as components, so each one that
            // was created gets its OnDestroy called here by hand.
            if (m_UpLevelContent != null)
            {
                m_UpLevelContent.OnDestroy();
            }

            if (m_UpStarContent != null)
            {
                m_UpStarContent.OnDestroy();
            }
            if (m_SkillContent != null)
            {
                m_SkillContent.OnDestroy();
            }
            // Drops the pending return-to-stand timer so PlayAnimation_2 does not run for a window
            // that is gone.
            TimerManager.RemoveTimer(PlayAnimation_2);
            // Cleared so View stops returning this destroyed instance.
            m_View = null;
        }
        #endregion
        #region Method
        /// <summary>
        /// 创建共用资源
        /// </summary>
        private void CreatResTitle()
        {
            List<object> resList = new List<object>() 
            {
                ResType.Res_MagicDragonExpPool,ResType.Res_Money,ResType.Res_Rmb
            };
            // The three resource types listed above are passed to the title widget once its prefab
            // has loaded and been parented under the resource root.
            ResourceTool.CreatObj("CommRes/Common/ResTittleWidget", (GameObject view) =>
                {
                    view.transform.SetParent(m_ResTittleRoot,false);
                    RestittleWidget mRestittle = view.GetComponent<RestittleWidget>();
                    mRestittle.InitResTittle(resList);
                });
        }
        /// <summary>
        /// 刷新界面
        /// </summary>
        public void RefreshUI(MagicDragonData data)
        {
            // m_Data is what the tab contents and tab red points later receive; this method
            // updates only the info item and does not refresh a tab that is already open.
            m_Data = data;
            InfoItem.IsShowDragon = false;
            InfoItem.Data = m_Data;
        }


        /// <summary>
        /// 刷新页签
        /// </summary>
        private void RefreshTab()
        {
            // The list is reused across calls and cleared, so its order is rebuilt from scratch
            // each time.
            if (m_TagList == null)
            {
                m_TagList = new List<NewTagIconType>();
            }
            List<string> tagNameList = new List<string>();
            m_TagList.Clear();
            m_TagList.Add(NewTagIconType.UpLevel);
            tagNameList.Add("");
            m_TagList.Add(NewTagIconType.UpStar);
            tagNameList.Add("");
            m_TagList.Add(NewTagIconType.DragonSkill);
            tagNameList.Add("");
            // Without this function the strip has three tags and tag index 3 never occurs.
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.MagicDragonCrest, false))
            {
                m_TagList.Add(NewTagIconType.DragonCrest);
                tagNameList.Add("");
            }
            m_norIconPath = new List<string>();
            m_SelectIconPath = new List<string>();
            // Entry i of both icon lists belongs to tag i of m_TagList, and tagNameList holds one
            // entry per tag, so all three lists have the same length.
            for (int i = 0; i < m_TagList.Count; i++)
            {
                m_norIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.UnSelect));
            }
            for (int i = 0; i < m_TagList.Count; i++)
            {
                m_SelectIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.Select));
            }
            m_PageTagManager.needInitCallBack = true;
            m_PageTagManager.IconAtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
            m_PageTagManager.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
            // The switch maps fixed positions 0 to 3 to red point types; this matches m_TagList
            // only because the tags are always added in this order, with crest last.
            m_PageTagManager.OnInitTagCallback = (int i, GameObject obj) =>
            {
                RedPointPref mRedPointPrefUpLevel = UIUtils.GetChild<RedPointPref>(obj.transform, "RedPointPref");
                switch (i)
                {
                    case 0:
                        // m_Data is read when the callback runs, not when the callback is
                        // assigned.
                        mRedPointPrefUpLevel.Init(RedPointType.MagicDragonUpLevel, m_Data);
                        break;
                    case 1:
                        mRedPointPrefUpLevel.Init(RedPointType.MagicDragonUpStar, m_Data);
                        break;
                    case 2:
                        mRedPointPrefUpLevel.Init(RedPointType.MagicDragonSkillUp, m_Data);
                        break;
                    case 3:
                        mRedPointPrefUpLevel.Init(RedPointType.MagicDragonCrest, m_Data);
                        break;
                    default:
                        break;
                }
            };
            m_PageTagManager.InitData(tagNameList, m_norIconPath, m_SelectIconPath, OnTagChange, null, Vector2.zero, 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB", null);
        }
        /// <summary>
        /// 页签转变
        /// </summary>
        private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // index is a position in m_TagList, so switching on the tag type keeps the mapping
            // correct whether or not the crest tab is present.
            switch (m_TagList[index])
            {
                case NewTagIconType.UpLevel:
                    SetUpLevelContent();
                    break;
                case NewTagIconType.UpStar:
                    SetUpStarContent();
                    break;
                case NewTagIconType.DragonSkill:
                    SetSkillContent();
                    break;
                case NewTagIconType.DragonCrest:
                    OpenMagicDragonCrestWidgets();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 设置技能界面
        /// </summary>
        private void SetSkillContent()
        {
            // On the first selection the prefab is loaded and the panel built inside the load
            // callback; later selections only show it again and reassign the data.
            if (m_SkillContent == null)
            {
                ResourceTool.CreatObj(CONST_SKILL_PATH, (GameObject obj) =>
                {
                    if(null == obj)
                    {
                        return;
                    }
                    // Unity's null check is true once the window is destroyed; the newly loaded
                    // object is then destroyed so it is not left without an owner.
                    if(null == this || null == gameObject)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_PageContent, false);
                    // The panel receives this window as its owner, and in both branches Show runs
                    // before Data is set.
                    m_SkillContent = new MagicDragonSkillContent(obj, this);
                    m_SkillContent.Show();
                    m_SkillContent.Data = m_Data;
                });
            }
            else
            {
                m_SkillContent.Show();
                m_SkillContent.Data = m_Data;
            }
            // Each non-crest tab hides the crest widgets if they exist; the crest tab instead
            // calls MagicDragonWidget.CurrentHide.
            if (mCrestWidgets != null)
            {
                mCrestWidgets.Hide();
            }
        }
        /// <summary>
        /// 设置升星界面
        /// </summary>
        private void SetUpStarContent()
        {
            if (m_UpStarContent == null)
            {
                ResourceTool.CreatObj(CONST_UPSTARCONTENT_PATH, (GameObject obj) =>
                {
                    if(null == obj)
                    {
                        return;
                    }
                    if (null == this || null == gameObject)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_PageContent, false);
                    m_UpStarContent = new MagicDragonUpStarContent(obj, this);
                    m_UpStarContent.Show();
                    m_UpStarContent.Data = m_Data;
                });
            }
            else
            {
                m_UpStarContent.Show();
                m_UpStarContent.Data = m_Data;
            }
            if (mCrestWidgets != null)
            {
                mCrestWidgets.Hide();
            }
        }
        /// <summary>
        /// 设置神龙升级界面
        /// </summary>
        private void SetUpLevelContent()
        {
            // Unlike the other tabs, this one re-reads the current dragon from the model and
            // replaces m_Data. Later tabs and the close check then use that dragon.
            m_Data = MagicDragonModel.Instance.GetCurDragonData();
            if (m_UpLevelContent == null)
            {
                ResourceTool.CreatObj(CONST_UPLEVELCONTENT_PATH, (GameObject obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (null == this || null == gameObject)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_PageContent, false);
                    m_UpLevelContent = new MagicDragonUpLevelContent(obj, this);
                    m_UpLevelContent.Show();
                    m_UpLevelContent.Data = m_Data;
                });
            }
            else
            {
                m_UpLevelContent.Show();
                m_UpLevelContent.Data = m_Data;
            }
            if (mCrestWidgets != null)
            {
                mCrestWidgets.Hide();
            }
        }
        /// <summary>
        /// 打开神龙纹章界面
        /// </summary>
        void OpenMagicDragonCrestWidgets()
        {
            if (mCrestWidgets == null)
            {
                ResourceTool.CreatObj("TSUprefabs/MagicDragonView/MagicDragonCrestWidgets", (GameObject obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (null == this)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_PageContent, false);
                    // The component is added when the prefab lacks it, so mCrestWidgets is
                    // non-null after a successful load.
                    mCrestWidgets = obj.GetComponent<MagicDragonCrestWidgets>();
                    if (mCrestWidgets == null)
                    {
                        mCrestWidgets = obj.AddComponent<MagicDragonCrestWidgets>();
                    }
                    // Clears the static AorButton.IsDisableAllBtn flag once the crest widgets are
                    // in place.
                    AorButton.IsDisableAllBtn = false;
                });
            }
            else
            {
                // Later selections show the widgets again and call UpdateWidgets(false); the
                // first-load path calls neither.
                mCrestWidgets.Show();
                mCrestWidgets.UpdateWidgets(false);
            }
            MagicDragonWidget.CurrentHide();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // A non-empty newAttributeList means there are pending new crests, so the player must
            // confirm before closing.
            if (m_Data.newAttributeList.Count > 0)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("MagicDragon_tips19"), Lang.get("Common_Title"), "",
                    (args) =>
                    {
                        //关闭界面
                        GameNetBase.getNet<MagicDragonNet>().SendSureCrest(m_Data.mSid.ToString(), "0",
                            () =>
                            {
                                //清除新纹章数据
                                m_Data.ClearNewCrest();
                                // The window closes only inside the SendSureCrest callback, after
                                // ClearNewCrest, so it stays open until that callback runs.
                                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonDevelopWindow);
                                //玩家点击窗口关闭时关闭
                                if (TriggerGuideModel.Instance.IsGuidingById(5500))
                                {
                                    // Guide 5500 is closed only if it is currently guiding.
                                    TriggerGuideModel.Instance.CloseTriggerGuideById(5500);
                                }
                            });
                    });
            }
            else
            {
                // With no pending crests, the window closes at once and no request is sent.
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonDevelopWindow);
            }
        }

        /// <summary>
        /// 打开神龙充能界面
        /// </summary>
        private void OpenMagicBtn()
        {
            // Both info buttons open the same MagicDragonInfoView with the current data and the
            // mouse position. They differ only in the number argument: 2 here and 3 for recovery.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonInfoView, ELoadType.Async, m_Data, 2, Input.mousePosition);
        }
        /// <summary>
        /// 打开神龙恢复界面
        /// </summary>
        private void OpenMagicRecoveryBtn()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonInfoView, ELoadType.Async, m_Data, 3, Input.mousePosition);
        }
        /// <summary>
        /// 打开神龙属性描述界面
        /// </summary>
        /// <param name="str"></param>
        public void OpenShowAttribute(string str)
        {
            if (m_AttributeDescribeView == null)
            {
                // The popup is parented to the window root rather than the page content, so it
                // does not belong to any tab. It is loaded once and reused, and each call replaces
                // its text.
                ResourceTool.CreatObj("TSUprefabs/MagicDragonView/AttributeDescribeView", (GameObject obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (null == this || null == gameObject)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(transform, false);
                    m_AttributeDescribeView = new AttributeDescribeView(obj);
                    m_AttributeDescribeView.Show(str);
                });
            }
            else
            {
                m_AttributeDescribeView.Show(str);
            }

        }

        void PlayAnim()
        {
            PlayAnimation("fire");
        }
        void PlayAnimation(string animName)
        {
            if (null == modelView)
            {
                return;
            }
            // The clip length is read before playing because it sets when the timer returns the
            // model to stand.
            float time = ModelView.GetClipLength(modelView.ModelAnimator, animName);
            modelView.PlayAnim(animName, WrapMode.Default, 1, 0);
            // The rotate control stays hidden while the clip plays and is shown again by
            // PlayAnimation_2.
            mRotate.gameObject.SetActive(false);
            // Any earlier PlayAnimation_2 timer is removed before the new one is added, so a
            // replay does not queue a second return to stand.
            TimerManager.RemoveTimer(PlayAnimation_2);
            TimerManager.AddTimer(time, PlayAnimation_2, true, false);
        }
        public void PlayAnimation_2()
        {
            // Both checks cover the case where OnStart found no model, in which case modelView
            // stays null.
            if (modelView != null)
                modelView.CrossFadeAnim("stand", 0, WrapMode.Default);
            if (mRotate != null)
            {
                mRotate.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
