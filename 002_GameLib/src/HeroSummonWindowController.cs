/*
 * Shows one newly obtained hero. OnStart reads a RoleConfig and an optional close callback from
 * the window's start arguments, then finds its child widgets by path. ShowHeroCallCardPrefab fills
 * in the hero's name, aptitude, race, description and one item per skill, and starts two
 * asynchronous loads: an effect prefab and a model render prefab that draws the hero into the card
 * image. Clicking a skill item opens a description panel anchored at that item. Clicking the mask
 * hides the panel again. On destroy, the render view object is destroyed and the close callback is
 * invoked.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorFore.App;
    using HonorFore.Asset;
    using HonorFore.Game;
    using HonorFore.GUI.AorUI;
    using HonorFore.GUI.AorUI.layout;
    using HonorFore.GUI.AorUI.Components;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    internal class HeroSummonWindowController : AorWindowBase
    {
        private AorButton m_btnClose;
        private AorWindowBase m_kAorWindow;
        private GameObject m_objEffect;
        private AorText m_txtName;
        private AorText m_txtAmpitude;
        private AorText m_txtArmy;
        private Animation m_Animation;
        private GameObject m_objRoot;
        private bool isPlayedAnimation;
        private List<AutoHide> hideObjects = new List<AutoHide>();
        private RoleConfig m_RoleConfig;

        private AorButton mClose;
        private Transform mSkillItem;
        private Transform mSkillRoot;
        private AorText mHeroDes;
        private Transform mTran;
        /// <summary>
        /// Render target for the hero model; InitRoleModelPrefab passes it to InitRoleRenderView.
        /// </summary>
        private RenderTXView m_roleImage;
        /// <summary>
        /// Taken from StartArgs[1] with an `as` cast, so it can be null; SendUIEvent checks it
        /// before calling.
        /// </summary>
        private CallBack mCloseCall;

        private AorButton mEquipMaskBtn;
        private Transform mSkillDes_Root;
        private AorText mSkillDes_Text;
        private AorText mSkillDes_name;
        private AorText mSkillDes_Lv;
        private AorRawImage mSkillDes_Icon;
        private Transform mSkillDes_TypeRoot;
        private AorText mSkillDes_Type;
        /// <summary>
        /// The same node as mSkillDes_Root, held as a RectTransform so SetShowPosition can change
        /// its pivot.
        /// </summary>
        private RectTransform panel;

        private GameObject mRole;
        private ModelView modelView;
        /// <summary>
        /// Created on the first InitRoleModelPrefab call and reused after that; OnDestroy destroys
        /// its GameObject explicitly.
        /// </summary>
        private RoleModelRenderView view;

        protected override void OnStart()
        {
            base.OnStart();
            mTran = transform;
            m_kAorWindow = GetComponent<AorWindowBase>();
            // Precondition: the opener passes a RoleConfig at index 0. A different type yields
            // null here, and ShowHeroCallCardPrefab reads its fields without a check.
            m_RoleConfig = m_kAorWindow.StartArgs[0] as RoleConfig;
            mCloseCall = m_kAorWindow.StartArgs[1] as CallBack;
            m_txtName = mTran.GetChild<AorText>("Window#/HeroDesc/Name");
            m_txtAmpitude = mTran.GetChild<AorText>("Window#/HeroDesc/Ampitube/Text");
            m_txtArmy = mTran.GetChild<AorText>("Window#/HeroDesc/Army/Text");
            m_objEffect = this.gameObject.GetChild("Effect");
            m_roleImage = this.gameObject.GetChild<RenderTXView>("Window#/Card/Image");
            m_btnClose = mTran.GetChild<AorButton>("Window#/closeBtn");
            mClose = mTran.GetChild<AorButton>("Window#/HeroDesc/Close");
            mClose.onClick.AddListener(OnBtnCloseClick);
            mSkillItem = mTran.GetChild("Window#/HeroDesc/SkillItem");
            mSkillRoot = mTran.GetChild("Window#/HeroDesc/SkillGrid");
            mHeroDes = mTran.GetChild<AorText>("Window#/HeroDesc/VerticalPanel/Content/Descr");
            mEquipMaskBtn = transform.GetChild<AorButton>("Window#/EquipMask");
            mSkillDes_Root = transform.GetChild("Window#/EquipMask/SkillDes");
            panel = transform.GetChild("Window#/EquipMask/SkillDes") as RectTransform;
            mSkillDes_Text = transform.GetChild<AorText>("Window#/EquipMask/SkillDes/bg/des");
            mSkillDes_name = transform.GetChild<AorText>("Window#/EquipMask/SkillDes/Name");
            mSkillDes_Lv = transform.GetChild<AorText>("Window#/EquipMask/SkillDes/Lv");
            mSkillDes_Icon = transform.GetChild<AorRawImage>("Window#/EquipMask/SkillDes/Head/icon");
            mSkillDes_Type = transform.GetChild<AorText>("Window#/EquipMask/SkillDes/Head/type/type");
            mSkillDes_TypeRoot = transform.GetChild("Window#/EquipMask/SkillDes/Head/type");
            mEquipMaskBtn.onClick.AddListener(EquipMaskClick);
            // Must come after every lookup above, because it writes into those widgets and into
            // m_objEffect.
            ShowHeroCallCardPrefab();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (view != null)
            {
                // View is null if the model prefab load never finished, so nothing is destroyed in
                // that case.
                GameObject.Destroy(view.gameObject);
            }
            // The close callback fires from here, so it runs however the window ends, not only
            // through the close button.
            SendUIEvent();
        }

        private void OnBtnCloseClick()
        {
            CloseView();
        }

        private void CloseView()
        {
            // Only asks the window manager to close this window; the close callback is sent from
            // OnDestroy, not here.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroSummonWindow);
        }

        private void SendUIEvent()
        {
            if (mCloseCall != null)
            {
                mCloseCall();
            }
        }

        private void ShowHeroCallCardPrefab()
        {
          
           string path = "Effect/uiEffect/Hero_huode_Effect/Hero_huode_Effect";
            if (!string.IsNullOrEmpty(path))
            {
                // The load finishes asynchronously. `this == null` uses Unity's destroyed-object
                // check: if the window is already gone, the loaded effect is destroyed instead of
                // being parented to a dead node.
                ResourceTool.CreatObj(path, obj =>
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
                    // worldPositionStays false keeps the effect's local layout under the Effect
                    // node; the sound starts only once the effect exists.
                    obj.transform.SetParent(m_objEffect.transform, false);
                    GameAudioManager.Inst.PlayAudioByID(100032L, false, null);
                }, ELoadType.Default, true, null);
            }

            m_txtName.text = m_RoleConfig.name;
            m_txtName.color = GameUtils.GetColorByQuality(m_RoleConfig.quality);
            int index = m_RoleConfig.originalStar;
            m_txtAmpitude.text = (m_RoleConfig.aptitude).ToString();
            // The language key is built by concatenation, for example heroRace 3 gives
            // "hero_race3".
            m_txtArmy.text = Lang.get("hero_race" + m_RoleConfig.heroRace);
            long[] skillArry = m_RoleConfig.skills;
            for (int i = 0; i < skillArry.Length; ++i)
            {
                // Per-iteration copy so each click closure keeps its own slot number instead of
                // the loop's final i.
                int skillIndex = i;
                SkillConfig skillConfig = ConfigManager.Instance.GetConfigFromDic<SkillConfig>(skillArry[i], null);
                GameObject item = UIUtils.AddChild(mSkillItem.gameObject, mSkillRoot, true);
                SkillItem itemCtrl = item.GetComponent<SkillItem>();
                // Each click builds SkillData from the role id, the skill id, level 1 and the
                // 1-based slot (the first skill is slot 1). It passes the item's transform so the
                // popup can be placed next to it.
                itemCtrl.InitData(skillConfig, ()=> { SkillInfoClcik(new SkillData(m_RoleConfig.id, skillConfig.id, 1, (skillIndex + 1)), item.transform); });
            }
            mHeroDes.text = m_RoleConfig.desc;
            // The callback reads the field view, which InitRoleModelPrefab assigns before calling
            // InitRoleRenderView, so it is set by the time the model reports loaded.
            InitRoleModelPrefab(m_RoleConfig,(obj)=> {
                view.PlayAnimationByClipName("idle");
            });
        }
        private void EquipMaskClick()
        {
            // The mask button and the description panel are shown and hidden together; clicking
            // the mask dismisses the panel.
            mEquipMaskBtn.gameObject.SetActive(false);
            mSkillDes_Root.gameObject.SetActive(false);
        }

        /// <summary>
        /// Picks a pivot so the panel grows from the item toward the screen centre. Example: an
        /// item at viewport (0.8, 0.3) takes the x&gt;0.5, y&lt;0.5 branch, giving pivot (1,0). The
        /// panel's bottom-right corner sits on the item, so the panel extends up and left.
        /// </summary>
        private void SetShowPosition(Vector3 pos)
        {
            Vector3 viewPort = Main.Inst.GetManager<AorUIManager>().UICamera.WorldToViewportPoint(pos);

            if (viewPort.x == 0.5f && viewPort.y == 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 0f);
            }

            // At the exact centre (0.5, 0.5), the previous step sets (0.5,0). This branch then
            // matches neither y>0.5 nor y<0.5, so (0.5,0) stays.
            if (viewPort.x == 0.5f)
            {
                if (viewPort.y > 0.5f)
                {
                    panel.pivot = new Vector2(1, 0.5f);
                }
                else
                     if (viewPort.y < 0.5f)
                {
                    panel.pivot = new Vector2(0, 0.5f);
                }
            }

            else
              if (viewPort.y == 0.5f)
            {
                if (viewPort.x > 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 1f);
                }
                else
                     if (viewPort.x < 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 0f);
                }
            }

            else

            if (viewPort.x > 0.5f && viewPort.y > 0.5f)
            {
                panel.pivot = new Vector2(1, 1);
            }
            else if (viewPort.x < 0.5f && viewPort.y > 0.5f)
            {
                panel.pivot = new Vector2(0, 1);
            }
            else if (viewPort.x < 0.5f && viewPort.y < 0.5f)
            {
                panel.pivot = new Vector2(0, 0);
            }
            else if (viewPort.x > 0.5f && viewPort.y < 0.5f)
            {
                panel.pivot = new Vector2(1, 0);
            }

            // Position is set after the pivot, so the chosen corner or edge is the point that
            // lands on the item.
            panel.position = pos;
        }

        private void SkillInfoClcik(SkillData data, Transform mSkill)
        {
            SetShowPosition(mSkill.position);
            mEquipMaskBtn.gameObject.SetActive(true);
            mSkillDes_Root.gameObject.SetActive(true);

            mSkillDes_Text.text = data.GetSkillDes();
            mSkillDes_name.text = data.baseData.name;
            mSkillDes_Lv.text = Lang.get("Common_Level_4", data.Lv);
            mSkillDes_Icon.LoadImage(data.baseData.icon);
            // The skill type row stays hidden in this window.
            mSkillDes_TypeRoot.gameObject.SetActive(false);
        }

        private void ShowModelAnimationFinish()
        {
            isPlayedAnimation = true;
        }
        /// <summary>
        /// 初始化roleModelPrefab
        /// </summary>
        private void InitRoleModelPrefab(RoleConfig config, CallBack<GameObject> callBack)
        {
            // size_x_y_z needs at least four entries: index 0 is the uniform scale and indices 1–3
            // are the model position. Example: [1.2, 0, -1, 3] gives scale (1.2,1.2,1.2) and pose
            // (0,-1,3).
            Vector3 modelPose = new Vector3(config.size_x_y_z[1], config.size_x_y_z[2], config.size_x_y_z[3]);
            Vector3 scale = Vector3.one * config.size_x_y_z[0];
            // The render prefab is loaded only once; later calls just re-initialise the existing
            // view with the new model.
            if (view == null)
            {
                string path = "CommRes/Common/Model/RoleModelPrefab";
                ResourceTool.CreatObj(path, obj =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    // As with the effect load, a window destroyed before the callback runs
                    // discards the loaded object.
                    if (this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }

                    obj.transform.position = new Vector3(0, -1000, 0);
                    obj.transform.localScale = Vector3.one;

                    view = obj.GetComponent<RoleModelRenderView>();
                    string model = config.GetModel("uishow");
                    view.InitRoleRenderView(model, m_roleImage, modelPose, scale, Vector3.zero, callBack,ELoadType.Sync,35.9f);

                }, ELoadType.Default, true, null);
            }
            else
            {
                string model = config.GetModel("uishow");
                view.InitRoleRenderView(model, m_roleImage, modelPose, scale, Vector3.zero, callBack, ELoadType.Sync, 35.9f);
            }

        }

    }
}
