/*
 * Shows the result of a hero stage advance: the hero head and attribute values at the current
 * stage beside those for the next stage, plus a skill the next stage unlocks. All grid, head and
 * close-button references are assigned inside the load callback of an effect prefab started in
 * OnAwake. OnStart reads the RoleData and a close callback from StartArgs and calls InitData,
 * which increments Stage on that same RoleData. Closing invokes the stored callback and then
 * closes the window through ShowWindowManager.
 */
using System;
using HonorFore.Asset;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;


namespace GameLib
{
    /// <summary>
    /// 英雄进阶成功显示界面
    /// </summary>
    public class HeroUpStageSuccessShowWindow : AorWindowBase
    {
        private Transform mAttItem;
        private Transform mText;
        private AorButton mClose;
        private GridLayoutGroup mGrid;
        private GridLayoutGroup mGrid1;
        private Transform mHeadItem1;
        private Transform mHeadItem2;
        private Transform mSkillRoot;
        /// <summary>
        /// Callback taken from StartArgs[1] and invoked when the window closes.
        /// </summary>
        private CallBack ca;
        private Transform mEffect;
        public override void OnAwake()
        {
            base.OnAwake();
            // Container found directly under the window root. The loaded prefab is parented here,
            // and its "Army" child holds the widgets.
            mEffect = transform.Find("Effect");
            InitLoadHeroUpStageSuccessShowWindow();
        }

        private void InitLoadHeroUpStageSuccessShowWindow()
        {
            string path = "Effect/uiEffect/UI_shengjichenggong_effect/HeroUpStageSuccessShowWindow";
            ResourceTool.CreatObj(path, (game) => {
                game.transform.SetParent(mEffect, false);

                Transform parent = game.transform.Find("Army");

                mHeadItem1 = UIUtils.GetChild(parent, "back/Content/Head1", true);
                mHeadItem2 = UIUtils.GetChild(parent, "back/Content/Head2", true);
                mGrid = UIUtils.GetChild<GridLayoutGroup>(parent, "back/Grid", true);
                mGrid1 = UIUtils.GetChild<GridLayoutGroup>(parent, "back/Grid1", true);
                mAttItem = UIUtils.GetChild(parent, "back/Content/Prefab/Item", true);
                mText = UIUtils.GetChild(parent, "back/Content/Prefab/Text1", true);
                // The close target "mask" is looked up on the window's own transform, not inside
                // the loaded prefab.
                mClose = UIUtils.GetChild<AorButton>(transform, "mask", true);
                mSkillRoot = UIUtils.GetChild(parent, "back/Arrow/SkillRoot", true);

                mClose.onClick.AddListener(CloseWindow);
            });

        }

        protected override void OnStart()
        {
            base.OnStart();

            RoleData mRoleData = StartArgs[0] as RoleData;
            ca = StartArgs[1] as CallBack;

            InitData(mRoleData);
        }

        private void CloseWindow()
        {
            if (ca != null)
            {
                ca();
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroUpStageSuccessShowWindow);
        }

        private void InitHead(Transform headRoot, RoleData role, int quality)
        {
            // Existing children are removed before the asynchronous load so a new head replaces
            // the old one.
            UIUtils.ClearChildren(headRoot);

            ResourceTool.CreatObj("CommRes/Common/Items/UpStageRoleItem", (go) =>
            {
                go.transform.SetParent(headRoot, false);
                go.transform.localPosition = Vector3.zero;

                InitHeadData(go, role, quality);
            });
        }

        private void InitHeadData(GameObject item, RoleData role, int quality)
        {
            var baseItem = item.transform.Find("RoleItemBase").GetComponent<ItemPrefBase>();
            baseItem.Itemtype = ItemPrefBase.ItemBaseType.role;
            baseItem.SetData(quality, role.baseConfig.icon);
             var stage = item.transform.Find("StageGrid");
            var star = item.transform.Find("star/Star");
            var nametxt = item.transform.Find("name").GetComponent<AorText>();
            nametxt.text = role.name;
            string qualityStr = GameUtils.GetSpriteNameByQuality(quality);

            // num is the number of stage pips for this quality. At 0, isStage is false and num
            // becomes 6, so all six pips are hidden. For example, with 3, pips 0 to 2 are shown.
            int num = GameUtils.GetColorByQualityToNum(quality);
            bool isStage = (num > 0);
            num = num == 0 ? 6 : num;
            for (int i = 0; i < num; i++)
            {
                // Pips are children named by their index, "0", "1" and so on.
                var level = stage.Find(i.ToString());
                level.gameObject.SetActive(isStage);
                AorImage sprite = level.Find("Icon").GetComponent<AorImage>();
                sprite.LoadImage("Atlas/Common/RGB/Common_RGB", qualityStr);
            }

            // Turns on one star object per role.Star. The others keep the prefab's state.
            for (int i = 0; i < role.Star; i++)
            {
                star.Find(i.ToString()).gameObject.SetActive(true);
            }
        }

        public void InitData(RoleData mRoleData)
        {
            UIUtils.ClearChildren(mGrid.transform);
            UIUtils.ClearChildren(mGrid1.transform);
             // Each Attribute entry holds a PropType member name in item[0]. Enum.Parse needs an
             // exact match.
             RiseStageConfig config = mRoleData.GetCurRiseStageConfig(mRoleData.Stage);
            string[][] att = config.Attribute;

            InitHead(mHeadItem1, mRoleData, mRoleData.Stage);

            for (int i = 0; i < att.Length; i++)
            {
                string[] item = att[i];
                GameObject itemObj = UIUtils.AddChild(mAttItem.gameObject, mGrid.transform);
                AorImage icon = itemObj.transform.Find("Image").GetComponent<AorImage>();
                AorText text = itemObj.transform.Find("Text").GetComponent<AorText>();

                var propType = (PropType)Enum.Parse(typeof(PropType), item[0]);
                // The shown value is the role's own property value, not a number from the stage
                // config.
                double propValue = mRoleData.GetPropByType(propType);

                string str = propValue.ToString();
                string iconName = "icon_" + propType;

                icon.LoadImage("Atlas/Common/RGB/Common_RGB", iconName, (img) =>
                {
                    img.SetNativeSize();
                });
                text.text = str;
            }


            // Stage is raised on the RoleData passed in, so the caller's object also sees the new
            // stage.
            mRoleData.Stage += 1;
            // When the stage exceeds maxStageCount, there is no next stage to preview.
            bool isMaxStage = mRoleData.Stage > mRoleData.baseConfig.maxStageCount;
            if (!isMaxStage)
            {
                RiseStageConfig newConfig = mRoleData.GetCurRiseStageConfig(mRoleData.Stage);
                string[][] attributes = newConfig.Attribute;

                InitHead(mHeadItem2, mRoleData, mRoleData.Stage);

                for (int i = 0; i < attributes.Length; i++)
                {
                    string[] item = attributes[i];
                    GameObject itemObj = UIUtils.AddChild(mText.gameObject, mGrid1.transform);

                    AorText text = itemObj.transform.Find("Text1").GetComponent<AorText>();

                    var propType = (PropType)Enum.Parse(typeof(PropType), item[0]);
                    double propValue = mRoleData.GetPropByType(propType);
                    string str = propValue.ToString();

                    text.text = str;

                }
                if (newConfig.openLockSkillID > 0)
                {
                    HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Items/SkillItem", (go) =>
                    {
                        go.transform.SetParent(mSkillRoot, false);
                        go.transform.localPosition = Vector3.zero;

                        SkillItem item = go.GetComponent<SkillItem>();

                        // openLockSkillID is treated as a 1-based index into mSkillDatas, and IDs
                        // of 0 or less skip this block.
                        SkillConfig skillConfig = mRoleData.mSkillDatas[newConfig.openLockSkillID -1].baseData;
                        item.InitData(skillConfig, null);
                    });
                }
            }
            else
            {
                // At max stage the right column is emptied, and the left grid and head are moved
                // to x = 0 to centre them.
                UIUtils.ClearChildren(mGrid1.transform);
                mGrid.transform.localPosition = new Vector3(0, mGrid.transform.localPosition.y, 0);
                mHeadItem1.localPosition = new Vector3(0, mHeadItem1.localPosition.y, 0);
            }
        }
    }
}
