/*
 * Stage-up attribute popup for a hero. InitData lists the current stage's attributes with icons
 * under one hero head and, unless the hero is at max stage, the next stage's values under a second
 * head with arrows between the two. Hero heads are RoleItem prefabs created through ResourceTool
 * and filled when the load callback runs. At max stage the second column is cleared and the first
 * is moved to x 0; otherwise the x positions saved in OnAwake are restored. Tapping the mask plays
 * a sound and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;
using System;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class UpStageAttributeWidgets:MonoSwitch
    {
        private Transform mAttItem;
        private AorText mText;
        private AorButton mClose;
        GridLayoutGroup mGrid;
        GridLayoutGroup mGrid1;
        Transform mHeadItem1;
        Transform mHeadItem2;
        Transform mArrow1;
        Transform mArrow2;
        /// <summary>
        /// Starting x positions of the first head and grid, saved in OnAwake so InitData can move
        /// them back after a max-stage layout has centered them.
        /// </summary>
        float mHeadItem1X;
        float mGridX;
        /// <summary>
        /// Only stores the given references; OnAwake reassigns every one of them from the
        /// hierarchy.
        /// </summary>
        public UpStageAttributeWidgets(Transform mAttItem, AorButton mClose,GridLayoutGroup mGrid, Transform mHeadItem1, Transform mHeadItem2)
        {
            this.mAttItem = mAttItem;
            this.mClose = mClose;
            this.mGrid = mGrid;
            this.mHeadItem1 = mHeadItem1;
            this.mHeadItem2 = mHeadItem2;
        }
        public override void OnAwake()
        {
            base.OnAwake();
            mHeadItem1 = UIUtils.GetChild(transform, "back/Content/Head1");
            mHeadItem2 = UIUtils.GetChild(transform, "back/Content/Head2");

            mGrid = UIUtils.GetChild<GridLayoutGroup>(transform, "back/Grid");
            mGrid1 = UIUtils.GetChild<GridLayoutGroup>(transform, "back/Grid1");
            mHeadItem1X = mHeadItem1.localPosition.x;
            mGridX = mGrid.transform.localPosition.x;
            mAttItem = UIUtils.GetChild(transform, "back/Content/Prefab/Item");
            mText = UIUtils.GetChild<AorText>(transform, "back/Content/Prefab/Text1");
            mArrow1 = UIUtils.GetChild(transform, "back/Content/Image");
            mArrow2 = UIUtils.GetChild(transform, "back/Arrow/Image1");
            mClose = UIUtils.GetChild<AorButton>(transform, "mask");
            mClose.onClick.AddListener(CloseClick);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        void CloseClick()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 头部英雄界面
        /// </summary>
        void InitHead(Transform headRoot, RoleData role,int quality)
        {
            // Old heads are removed first; the new RoleItem is parented and filled in the creation
            // callback, so it may appear after InitHead returns.
            UIUtils.ClearChildren(headRoot);
            HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Items/RoleItem",
             go =>
             {
                 go.transform.SetParent(headRoot, false);
                 go.transform.localPosition = Vector3.zero;
                 InitHeadData(go, role, quality);
             }
            );
        }

        void InitHeadData(GameObject item,RoleData role,int quality)
        {
            ItemPrefBase icon = item.transform.Find("RoleItemBase").GetComponent<ItemPrefBase>();
            icon.Itemtype = ItemPrefBase.ItemBaseType.role;
            icon.SetData(quality, role.baseConfig.icon);
            Transform grid = item.transform.Find("StageGrid");
            AorText text = item.transform.Find("name").GetComponent<AorText>();
            text.text = role.name;
            // quality here is the stage value passed by InitData; it picks both the star sprite
            // and how many stars are shown.
            string name = GameUtils.GetSpriteNameByQuality(quality);
            int num = GameUtils.GetColorByQualityToNum(quality);
            bool showFlag = num > 0;
            // A count of zero hides the stars: num becomes 6 with showFlag false, so stars "0" to
            // "5" are turned off. A count of 3 shows stars "0", "1" and "2" with the sprite for
            // that quality and leaves the rest as they were.
            num = num == 0 ? 6 : num;
            for (int i = 0; i < num; i++)
            {
                Transform star = grid.Find(i.ToString());
                star.gameObject.SetActive(showFlag);
                AorImage image = star.GetComponent<AorImage>();
                image.LoadImage("Atlas/Common/RGB/Common_RGB", name);
            }
        }

        public void InitData(RoleData mRoleData)
        {
            UIUtils.ClearChildren(mGrid.transform);
            UIUtils.ClearChildren(mGrid1.transform);
            UIUtils.ClearChildren(mHeadItem1);
            // Each attribute entry is a string pair: a PropType name, which Enum.Parse converts
            // and throws on if the name is unknown, and a value read by GameUtils.GetValue.
            RiseStageConfig current = mRoleData.GetCurRiseStageConfig(mRoleData.Stage);
            string[][] att = current.Attribute;
            InitHead(mHeadItem1, mRoleData, mRoleData.Stage);
            for (int i = 0; i < att.Length; i++)
            {
                string[] curAtt = att[i];
                GameObject go = UIUtils.AddChild(mAttItem.gameObject, mGrid.transform);
                AorImage icon = go.transform.Find("icon").GetComponent<AorImage>();
                AorText value = go.transform.Find("Text").GetComponent<AorText>();
                PropType propType = (PropType)Enum.Parse(typeof(PropType), curAtt[0]);
                double attValue = GameUtils.GetValue(curAtt[1]);
                // Two decimals, so 12.5 becomes "12.50"; the icon sprite is icon_ followed by the
                // PropType name.
                string valueText = attValue.ToString("f2");
                icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + propType);
                value.text = valueText;

            }
            // The next stage column holds values only, cloned from the Text1 template into mGrid1,
            // so its rows line up with the icon rows when both configs list attributes in the same
            // order.
            if (mRoleData.IsMaxStage() == false)
            {
                mHeadItem1.transform.localPosition = new Vector3(mHeadItem1X, mHeadItem1.localPosition.y, 0);
                mGrid.transform.localPosition = new Vector3(mGridX, mGrid.transform.localPosition.y, 0);
                mArrow1.gameObject.SetActive(true);
                mArrow2.gameObject.SetActive(true);
                RiseStageConfig next = mRoleData.GetCurRiseStageConfig(mRoleData.Stage+1);
                string[][] nextAtt = next.Attribute;
                InitHead(mHeadItem2, mRoleData, mRoleData.Stage+1);
                for (int i = 0; i < nextAtt.Length; i++)
                {
                    string[] curAtt = nextAtt[i];
                    GameObject go = UIUtils.AddChild(mText.gameObject, mGrid1.transform);
                    AorText value = go.GetComponent<AorText>();
                    PropType propType = (PropType)Enum.Parse(typeof(PropType), curAtt[0]);
                    double attValue = GameUtils.GetValue(curAtt[1]);
                    value.text = attValue.ToString("f2");
                }
            }
            else
            {
                // At max stage the second column is cleared, the first head and grid move to x 0,
                // and both arrows are hidden.
                UIUtils.ClearChildren(mHeadItem2);
                UIUtils.ClearChildren(mGrid1.transform);
                mHeadItem1.transform.localPosition = new Vector3(0,mHeadItem1.localPosition.y,0);
                mGrid.transform.localPosition = new Vector3(0, mGrid.transform.localPosition.y, 0);
                mArrow1.gameObject.SetActive(false);
                mArrow2.gameObject.SetActive(false);
            }
        }
    }
}
