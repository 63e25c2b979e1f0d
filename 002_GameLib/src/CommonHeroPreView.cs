/*
 * Shows a quick preview of one hero. OnAwake resolves every UI element by path and hooks the
 * close, biography and mask buttons. OnStart takes a RoleData from StartArgs[0], and InitInfo
 * fills the level, coloured name, power, stars, aptitude, race and position texts, builds one
 * skill item per skill and loads the hero model into the card image. Biography and skill clicks
 * open popups over a shared mask, and clicking the mask hides both popups. The render view is
 * created once asynchronously, kept in view, and destroyed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI.Components;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class CommonHeroPreView : AorWindowBase
    {

        // 英雄基本信息
        private AorImage _soldierType;      //兵种
        private AorText mLv;                //等级
        private AorText mName;              //名字
        private AorText mfighting;          // 战力   aorText
        /// <summary>
        /// Its children must be named "0", "1" and so on, because InitInfo finds each star by its
        /// index.
        /// </summary>
        private Transform mStarRoot;        // 星阶

        private AorText mAptitude;          // 资质
        private RenderTXView m_roleImage;   // 英雄图像
        private Transform mContent;         // 下面的功能     Trans
        private AorButton mStoryBtn;        // 详细介绍      aorButton
        

        private AorText mHeroInfo1;         // 英雄其他信息
        private AorText mHeroInfo2;
        /// <summary>
        /// Loaded from the RiseStarIcon folder, using the hero's race as the file name.
        /// </summary>
        private AorRawImage mImage;         // 敌军推荐图像


        private Transform mSkillRoot;       // 技能Item集合
        //  详细介绍界面展示
        private AorButton mEquipMaskBtn;    //遮罩
        private EquipInfoPanel nowEquipPanel;
        private AorButton mCloseBtn;        // 关闭界面

        private AorRawImage mBG;            // 活动背景

        // 英雄详细介绍详细介绍
        private Transform mHeroDes_Root;    // 英雄    description Text
        private AorText mHeroDes_Text;
        private AorText mHeroDes_name;      // name

        // 英雄技能详细
        private Transform mSkillDes_Root;   // 技能    description Text

        private AorText mSkillDes_Text;
        private AorText mSkillDes_name;                                 // name 
        private AorText mSkillDes_Lv;
        private AorRawImage mSkillDes_Icon;                             // 图像
        private Transform mSkillDes_TypeRoot;

        private AorText mSkillDes_Type;

        /// <summary>
        /// The same node as mSkillDes_Root, held as a RectTransform so SetShowPosition can set its
        /// pivot and position.
        /// </summary>
        private RectTransform panel;

        // 英雄推荐装备
        private List<GameObject> mEquipList = new List<GameObject>();
        private List<EquipData> equipList = new List<EquipData>();

        /// <summary>
        /// A template that InitInfo clones once per skill under mSkillRoot.
        /// </summary>
        private Transform mSkillItem;       //技能Item集合

        private GameObject heroStageBg;

        // 当前展示信息和模型
        private RoleData roledata;



        /// <summary>
        /// Copied from roledata.baseConfig in InitInfo; StoryBtnClick and the model loader read it
        /// afterwards.
        /// </summary>
        private RoleConfig mRoleConfig;
        /// <summary>
        /// Null until the first model prefab load completes; InitRoleModelPrefab reuses it
        /// afterwards.
        /// </summary>
        private RoleModelRenderView view;

        public override void OnAwake()
        {
            base.OnAwake();

            // Resolved first, because mImage and mSkillRoot are looked up relative to it.
            mContent = transform.Find("root/Content");

            mBG = UIUtils.GetChild<AorRawImage>(transform, "root/Background");
            // The background texture is loaded at awake, independent of which hero is shown.
            mBG.LoadImage("Texture/Common/bg_common_01");

            _soldierType = UIUtils.GetChild<AorImage>(transform, "root/Content/left/Info/Army");
            mLv = UIUtils.GetChild<AorText>(transform, "root/Content/left/Info/lv");
            mName = UIUtils.GetChild<AorText>(transform, "root/Background/Txt_Title");
            mAptitude = UIUtils.GetChild<AorText>(transform, "root/Content/left/Info/aptitude/Text");
            mfighting = UIUtils.GetChild<AorText>(transform, "root/Content/left/Info/power/Lbl_Value");
            mStarRoot = transform.Find("root/Content/left/Info/rank/Star");

            m_roleImage = UIUtils.GetChild<RenderTXView>(transform, "root/Content/left/Card/Image");
            heroStageBg = UIUtils.GetChild(transform, "root/Content/left/Card/Bg_TaiZi").gameObject;

            mStoryBtn = UIUtils.GetChild<AorButton>(transform, "root/Content/left/Info/BtnStory");
            // Opens the biography popup over the mask.
            mStoryBtn.onClick.AddListener(StoryBtnClick);

            mHeroInfo1 = UIUtils.GetChild<AorText>(transform, "root/Content/right/heroInfo/info1");
            mHeroInfo2 = UIUtils.GetChild<AorText>(transform, "root/Content/right/heroInfo/info1/info2");

            mImage = UIUtils.GetChild<AorRawImage>(mContent, "right/heroInfo/RawImage");

            mEquipMaskBtn = UIUtils.GetChild<AorButton>(transform, "root/EquipMask");
            mSkillItem = UIUtils.GetChild(transform, "root/Pre/SkillItem");
            mSkillRoot = UIUtils.GetChild(mContent, "right/SkillRoot/SkillGrid");

            // description Text
            mHeroDes_Root = UIUtils.GetChild(transform, "root/EquipMask/HeroDes");
            mHeroDes_Text = UIUtils.GetChild<AorText>(transform, "root/EquipMask/HeroDes/bg/Viewport/Content/des");
            mHeroDes_name = UIUtils.GetChild<AorText>(transform, "root/EquipMask/HeroDes/bg/Viewport/Content/heroName");

            mSkillDes_Root = UIUtils.GetChild(transform, "root/EquipMask/SkillDes");
            // Fetches the same path as mSkillDes_Root, so both fields refer to one popup.
            panel = UIUtils.GetChild(transform, "root/EquipMask/SkillDes") as RectTransform;
            mSkillDes_Text = UIUtils.GetChild<AorText>(transform, "root/EquipMask/SkillDes/bg/des");
            mSkillDes_name = UIUtils.GetChild<AorText>(transform, "root/EquipMask/SkillDes/Name");
            mSkillDes_Lv = UIUtils.GetChild<AorText>(transform, "root/EquipMask/SkillDes/Lv");
            mSkillDes_Icon = UIUtils.GetChild<AorRawImage>(transform, "root/EquipMask/SkillDes/Head/icon");
            mSkillDes_Type = UIUtils.GetChild<AorText>(transform, "root/EquipMask/SkillDes/Head/type/type");
            mSkillDes_TypeRoot = UIUtils.GetChild(transform, "root/EquipMask/SkillDes/Head/type");

            mCloseBtn = UIUtils.GetChild<AorButton>(transform, "root/closeBtn/close");

            // The mask sits behind both popups, so one click on it closes whichever popup is open.
            mEquipMaskBtn.onClick.AddListener(EquipMaskClick);
            mCloseBtn.onClick.AddListener(CloseClick);
        }

        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CommonHeroPreView);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // StartArgs[0] must be a RoleData, or the cast throws before anything is filled.
            roledata = (RoleData)StartArgs[0];
            InitInfo();
        }
        
        // 点击遮罩隐藏技能详细介绍
        private void EquipMaskClick()
        {

            GameAudioManager.Inst.PlayAudioByID(102, false);
            mEquipMaskBtn.gameObject.SetActive(false);
            mHeroDes_Root.gameObject.SetActive(false);
            mSkillDes_Root.gameObject.SetActive(false);
        }

        // 点击详细介绍英雄传记
        private void StoryBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113, false);
            // The popup starts flattened on Y (scale 0) and DOTween grows it to 1 over 0.2
            // seconds, so it appears to unfold vertically.
            mHeroDes_Root.localScale = new Vector3(1, 0, 1);
            mEquipMaskBtn.gameObject.SetActive(true);
            mHeroDes_Root.gameObject.SetActive(true);
            mHeroDes_Root.DOScaleY(1, 0.2f);

            // These texts come from mRoleConfig, which InitInfo sets during OnStart.
            mHeroDes_name.text = mRoleConfig.name;
            mHeroDes_Text.text = mRoleConfig.desc;
        }


        //------------------------------------ 英雄快速预览系统
        //初始化英雄信息
        public void InitInfo()
        {
            mRoleConfig = roledata.baseConfig;

            // The sprite name is derived from commanderType, and the image is resized to the
            // sprite's native size once it has loaded.
            _soldierType.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(roledata.baseConfig.commanderType), (AorImage image) =>
            {
                image.SetNativeSize();
            });
            mLv.text = "Lv." + roledata.Lv;
            string name = mRoleConfig.name;
            // When the stage maps to a number above zero, it is appended to the name. For example,
            // name "A" with addlv 2 becomes "A+2", which is then coloured by the stage's quality
            // colour.
            int addlv = GameUtils.GetColorByQualityToNum(roledata.Stage);

            if (addlv > 0)
                name += "+" + addlv;

            mName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality2(roledata.Stage), name);
            mfighting.text = roledata.Fighting.ToString();

            // Star child i is active only when i < Star. For example, Star 3 with five children
            // shows "0", "1" and "2" and hides "3" and "4".
            for (int i = 0; i < mStarRoot.childCount; i++)
            {
                mStarRoot.Find(i.ToString()).gameObject.SetActive(i < roledata.Star);
            }

            mAptitude.text = mRoleConfig.aptitude.ToString();
            // 职业优势阵营
            mHeroInfo1.text = Lang.get("CommonHeroPreView_Tips2") + Lang.get("hero_race" + mRoleConfig.heroRace);
            mHeroInfo2.text = Lang.get("CommonHeroPreView_Tips3") + mRoleConfig.heroPosDes;

            // The race id is used both in the Lang key "hero_race" + id and in this icon path.
            mImage.LoadImage("Texture/RiseStarIcon/" + mRoleConfig.heroRace);

            // One item per skill entry; a skill with Lv 0 is passed as not open.
            for (int i = 0; i < roledata.mSkillDatas.Length; i++)
            {
                int index = i;
                bool isOpen = roledata.mSkillDatas[index].Lv > 0;

                // Items are appended under mSkillRoot, and nothing in this method removes earlier
                // ones.
                var item = UIUtils.AddChild(mSkillItem.gameObject, mSkillRoot);
                InitSkillItemInfo(item, roledata.mSkillDatas[index], isOpen);
            }

            // The stage backdrop under the model is hidden when the config sets IsHideHeroStage.
            heroStageBg.SetActive(!mRoleConfig.IsHideHeroStage);

            // Once the model has loaded, the callback plays its "idle" clip through view.
            InitRoleModelPrefab(mRoleConfig, delegate (GameObject obj)
            {
                view.PlayAnimationByClipName("idle");
            });

        }

        /// <summary>
        /// Converts the world point to the UI camera's viewport coordinates (0 to 1 per axis, with
        /// 0.5 at the centre) and picks the panel's pivot from the quadrant. For example, (0.8,
        /// 0.7) is upper right, which gives pivot (1, 1), so the panel's top-right corner sits on
        /// the point and the panel extends toward the centre. An exact centre first gets (0.5, 0);
        /// the x == 0.5 branch then matches neither inner case, so that pivot stays.
        /// </summary>
        private void SetShowPosition(Vector3 pos)
        {
            Vector3 localPos = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>().UICamera.WorldToViewportPoint(pos);
            if (localPos.x == 0.5f && localPos.y == 0.5f)
            {
                //屏幕中心位置
                panel.pivot = new Vector2(0.5f, 0f);
            }
            if (localPos.x == 0.5f)
            {
                //x轴中间位置
                if (localPos.y > 0.5f)
                {
                    panel.pivot = new Vector2(1f, 0.5f);
                }
                else if (localPos.y < 0.5f)
                {
                    panel.pivot = new Vector2(0f, 0.5f);
                }
            }
            else if (localPos.y == 0.5f)
            {
                if (localPos.x > 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 1f);
                }
                else if (localPos.x < 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 0f);
                }
            }
            else
            {
                if (localPos.x > 0.5f && localPos.y > 0.5f)
                {
                    panel.pivot = new Vector2(1f, 1f);
                }
                else if (localPos.x < 0.5f && localPos.y > 0.5f)
                {
                    panel.pivot = new Vector2(0f, 1f);
                }
                else if (localPos.x < 0.5f && localPos.y < 0.5f)
                {
                    panel.pivot = new Vector2(0f, 0f);
                }
                else if (localPos.x > 0.5f && localPos.y < 0.5f)
                {
                    panel.pivot = new Vector2(1f, 0f);
                }
            }
            // With the pivot chosen, the panel is placed so its pivot lands on the world point.
            panel.position = pos;
        }

        //初始化技能项
        private void InitSkillItemInfo(GameObject item, SkillData data, bool isOpen)
        {
            var roleSkillItem = item.GetComponent<SkillItem>();
            // The click callback captures this skill's data and item, so each item opens its own
            // popup next to itself.
            roleSkillItem.InitSkillData(data, isOpen, delegate ()
            {
                SkillInfoClcik(data,item.transform);
            }); ;

            // Skill items here show their level but not their name.
            roleSkillItem.SetActiveName(false);
            roleSkillItem.SetActiveLv(true);
        }

        //技能详细信息
        private void SkillInfoClcik( SkillData data,Transform mSkill)
        {
            // The popup is placed at the clicked item before it is shown, so it opens beside that
            // item.
            SetShowPosition(mSkill.position);

            mEquipMaskBtn.gameObject.SetActive(true);
            mSkillDes_Root.gameObject.SetActive(true);

            mSkillDes_Text.text = data.GetSkillDes();
            mSkillDes_name.text = data.baseData.name;
            // The level text comes from a Lang format with the skill's Lv.
            mSkillDes_Lv.text = Lang.get("Common_Level_4", data.Lv);

            mSkillDes_Icon.LoadImage(data.baseData.icon);

            // The type row is always hidden in this preview.
            mSkillDes_TypeRoot.gameObject.SetActive(false);
        }

        #region 模型展示
        /// <summary>
        /// size_x_y_z holds the scale at index 0 and the model position at indices 1 to 3, so it
        /// needs at least four entries. Its first value is scaled by 0.9, so for example a value of
        /// 2 gives a scale of (1.8, 1.8, 1.8).
        /// </summary>
        private void InitRoleModelPrefab(RoleConfig config, CallBack<GameObject> callBack)
        {
            Vector3 modelPose = new Vector3(config.size_x_y_z[1], config.size_x_y_z[2], config.size_x_y_z[3]);

            Vector3 scale = Vector3.one * config.size_x_y_z[0] * 0.9f;

            if (view == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (GameObject obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    // The window was destroyed before the load finished, so the instance is
                    // discarded.
                    if (null == this)
                    {
                        UnityEngine.Object.Destroy(obj);
                        return;
                    }
                    // Parks the render prefab at y = -1000 in world space.
                    obj.transform.position = new Vector3(0f, -1000, 0f);
                    obj.transform.localScale = Vector3.one;
                    view = obj.GetComponent<RoleModelRenderView>();

                    // The model path is the config's "uishow" model.
                    string path = config.GetModel("uishow");
                    // This wrapper skips a null callBack, whereas the reuse branch below passes
                    // callBack straight through.
                    view.InitRoleRenderView(path, m_roleImage, modelPose, scale, Vector3.zero, 1024, (GameObject model) =>
                    {
                        if (callBack != null)
                            callBack(model);
                    }, ELoadType.Default, 40);
                });
            }
            else
            {
                string path = config.GetModel("uishow");
                view.InitRoleRenderView(path, m_roleImage, modelPose, scale, Vector3.zero, 1024, callBack, ELoadType.Default, 40);
            }
        }
        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Destroys the render view's object, which is created separately from the window.
            if (view != null)
            {
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }
    }
}
