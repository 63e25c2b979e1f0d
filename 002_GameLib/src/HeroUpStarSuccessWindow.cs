/*
 * Shows the result of a hero star-up. It displays current and next-star attack, defence and HP
 * growth values, two star rows, a skill max-level tip, and the hero model rendered into a texture.
 * OnAwake wires the close button on the window object itself, looks up widgets and loads a title
 * effect. OnStart reads the RoleData and a close callback from StartArgs, fills the rows and stars
 * in OnShowRole, then loads the model prefab. Closing invokes the callback, destroys the model
 * object and calls base.Close.
 */
using UnityEngine;
using  GameLib;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using UnityEngine.UI;
using DG.Tweening;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 英雄升星成功界面
    /// </summary>
    class HeroUpStarSuccessWindow : AorWindowBase
    {
         private AorButton mCloseBtn;
        private RenderTXView mRoleTex;
        private Transform mStarGrid;
        private Transform mNextStarGrid;
        private Transform mAttItem;
        private AorText mSkillTips;
        private Transform mAttGrid;
        private RoleData mRoleData;
        /// <summary>
        /// Callback from StartArgs[1], invoked before the window closes.
        /// </summary>
        private CallBack closeCallBack;
        private Transform mEffect;
        private AorText mTittle;
        /// <summary>
        /// Loaded model instance, placed without a parent, so CloseClick destroys it explicitly.
        /// </summary>
        private GameObject m_RoleModelPrefab;
        public override void OnAwake()
        {
            base.OnAwake();

            // The button component sits on the window object itself, so a click anywhere on the
            // window closes it.
            mCloseBtn = gameObject.GetComponent<AorButton>();
            mEffect = UIUtils.GetChild(transform, "Effect", true);
            mRoleTex = UIUtils.GetChild<RenderTXView>(transform, "Root/Card/Image", true);
            mStarGrid = UIUtils.GetChild(transform, "Root/StarGrid/Star", true);
            mNextStarGrid = UIUtils.GetChild(transform, "Root/StarGrid1/Star", true);
            mAttItem = UIUtils.GetChild(transform, "Root/Prefab/Text", true);
            mAttGrid = UIUtils.GetChild(transform, "Root/AttributeGrid", true);
            mSkillTips = UIUtils.GetChild<AorText>(transform, "Root/SkillTips", true);
            mCloseBtn.onClick.AddListener(CloseClick);

            InitLoadHeroUpStarSuccessWindow();
        }


        private void InitLoadHeroUpStarSuccessWindow()
        {
            string path = "Effect/uiEffect/UI_shengxingchenggong_effect/HeroUpStarSuccessWindow";
            ResourceTool.CreatObj(path, (obj) =>
            {
                if (obj == null)
                {
                    return;
                }

                // Unity's overloaded null check is true if the window was destroyed before the
                // load finished. The loaded object is then destroyed instead of being parented.
                if (this == null)
                {
                    GameObject.Destroy(obj.gameObject);
                    return;
                }

                obj.transform.SetParent(mEffect, false);
                var tittle = obj.transform.Find("Root/tittle");
                mTittle = tittle.GetComponent<AorText>();
                // The title text is set from a localisation key once the effect prefab has
                // arrived.
                mTittle.text = Lang.get("MagicDragon_Tab_55");
            });

        }


        protected override void OnStart()
        {
            base.OnStart();

            mRoleData = StartArgs[0] as RoleData;
            closeCallBack = StartArgs[1] as CallBack;

            OnShowRole();
            InitRoleModelPrefab(mRoleData.baseConfig, null);
        }

        private void CloseClick()
        {
            if (closeCallBack != null)
            {
                closeCallBack.Invoke();
            }

            if (m_RoleModelPrefab != null)
            {
                GameObject.Destroy(m_RoleModelPrefab);
            }
            base.Close();
        }

        private void InitAttItem(string type, double curValue, double nextValue)
        {
            GameObject itemObj = UIUtils.AddChild(mAttItem.gameObject, mAttGrid);

            AorText name = itemObj.transform.Find("attributeName").GetComponent<AorText>();
            AorText curText = itemObj.transform.Find("Text").GetComponent<AorText>();
            AorText nextText = itemObj.transform.Find("Text1").GetComponent<AorText>();

            // Values are shown with two decimals.
            curText.text = curValue.ToString("f2");
            nextText.text = nextValue.ToString("f2");
            // The label's localisation key is "UP_" followed by the attribute name, for example
            // "UP_attack".
            name.text = Lang.get("UP_" + type);

        }

        public void OnShowRole()
        {
            int star = mRoleData.Star + 1;//下一星级数
            // The config id is built by string concatenation of commanderType, aptitude, next star
            // and "0". When each part prints as a digit, for example 1, 4 and star 3, the id is
            // "1430".
            string id = mRoleData.baseConfig.commanderType.ToString() + mRoleData.baseConfig.aptitude + star + 0.ToString();//下一星级id
            // Growth arrays are indexed with Star-1 for the current star and Star for the next.
            // For example, Star 2 reads indices 1 and 2, so Star must be at least 1 and below the
            // array length.
            double curStarAttack = GameUtils.GetValue(mRoleData.baseConfig.AttackGrowUpValue[mRoleData.Star - 1].ToString()); ;//当前星级攻击力
            double nextStarAttack = GameUtils.GetValue(mRoleData.baseConfig.AttackGrowUpValue[mRoleData.Star].ToString());//下一星级攻击力
            InitAttItem("attack", curStarAttack, nextStarAttack);

            double curStarDefence = GameUtils.GetValue(mRoleData.baseConfig.defenceGrowUpValue[mRoleData.Star - 1].ToString()); ;
            double nextStarDefence = GameUtils.GetValue(mRoleData.baseConfig.defenceGrowUpValue[mRoleData.Star].ToString());
            InitAttItem("defence", curStarDefence, nextStarDefence);

            double curStarHp = GameUtils.GetValue(mRoleData.baseConfig.HPGrowUpValue[mRoleData.Star - 1].ToString()); ;
            double nextStarHp = GameUtils.GetValue(mRoleData.baseConfig.HPGrowUpValue[mRoleData.Star].ToString());
            InitAttItem("hp", curStarHp, nextStarHp);
            // The concatenated id is converted to long to look up the next star's RiseStarConfig.
            RiseStarConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStarConfig>(StringUtils.ToLong(id));

            ShowStar(mStarGrid, mRoleData.Star, false);
            // The next row shows one more star, and ShowStar places the gain effect on the star at
            // index Star. For example, at Star 2 stars 0 to 2 show and the effect sits on star 2.
            ShowStar(mNextStarGrid, mRoleData.Star + 1, true);

            mSkillTips.text = Lang.get("skill_level_is_Max", config.addSkilLMaxLv);
        }

        /// <summary>
        /// 显示星级
        /// </summary>
        /// <param name="starRoot"></param>
        /// <param name="star"></param>
        /// <param name="isShow"></param>
        private void ShowStar(Transform starRoot, int star, bool isShow)
        {
            // Star children are named by index. The first star count entries are shown and the
            // rest are hidden.
            for (int i = 0; i < starRoot.childCount; i++)
            {
                Transform root = starRoot.Find(i.ToString());
              
                root.gameObject.SetActive(i < star);
                if (isShow)
                {
                    if (i == mRoleData.Star)
                    {
                        HonorFore.Asset.ResourceTool.CreatObj("Effect/uiEffect/UI_wujiangshengxing_effect/ui_wujiangshengxing", (obj) =>
                        {
                            obj.transform.SetParent(root, false);
                        });
                    }
                }
            }
        }

        private void InitRoleModelPrefab(RoleConfig config, CallBack<GameObject> callBack)
        {
            // Element 0 of size_x_y_z is a uniform scale and elements 1 to 3 are the model
            // position passed to the render view.
            Vector3 modelPose = new Vector3(
                config.size_x_y_z[1],
                config.size_x_y_z[2],
                config.size_x_y_z[3]);
            Vector3 scale = Vector3.one * config.size_x_y_z[0];
            HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (obj) =>
            {
                if (null == obj)
                {
                    return;
                }
                m_RoleModelPrefab = obj.gameObject;
                // The model is placed at (0,1000,0) and drawn into mRoleTex by
                // RoleModelRenderView.
                obj.transform.position = new Vector3(0,1000,0);
                obj.transform.localScale = Vector3.one;
                RoleModelRenderView view = obj.GetComponent<RoleModelRenderView>();
                view.InitRoleRenderView(config, mRoleTex, modelPose, scale, callBack,loadType:ELoadType.Default);
                view.SetCameraRolOrthographicSize(1.4f);
            });
        }
    }
}
