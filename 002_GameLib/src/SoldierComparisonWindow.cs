/*
 * Shows two soldiers side by side, each with a soldier item in the upper panel and a column of
 * attribute rows in the lower panel. OnStart reads three start arguments from the window manager,
 * and RefreshUI builds the items and asks the role data for each soldier's display attributes from
 * that soldier's config and star level. Both prefabs load asynchronously, so every callback checks
 * that the loaded object and the window's game object are still there before parenting anything.
 * Clicking the mask closes the window through the window manager.
 */
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SoldierComparisonWindow : AorWindowBase
    {
        private Transform m_LeftPoint;
        private Transform m_RightPoint;
        private Transform m_LeftAttribute;
        private Transform m_RightArrtibute;
        private AorButton m_CloseBtn;

        private SoldierData m_LeftData;
        private SoldierData m_RightData;
        private RoleData m_RoleData;
        public override void OnAwake()
        {
            base.OnAwake();
            // The upper and lower anchors share the child name "leftPoint"/"rightPoint" and differ
            // only by their panel, so these paths must match the prefab hierarchy exactly.
            m_LeftPoint = transform.Find("Army/content/upPanel/leftPoint");
            m_RightPoint = transform.Find("Army/content/upPanel/rightPoint");
            m_LeftAttribute = transform.Find("Army/content/downPanel/leftPoint");
            m_RightArrtibute = transform.Find("Army/content/downPanel/rightPoint");
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            // The close listener is added once here, not in OnStart, so showing the window again
            // does not stack handlers.
            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The arguments are read by position: index 0 is the left soldier, 1 the right
            // soldier, 2 the role data; an entry of another type becomes null through the as cast.
            var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SoldierComparisonWindow);
            m_LeftData = args[0] as SoldierData;
            m_RightData = args[1] as SoldierData;
            m_RoleData = args[2] as RoleData;
            RefreshUI();
        }
        void RefreshUI()
        {
            InitItem();
            // The same role data computes both lists, each from its own soldier's config and
            // StarLv, so both columns are built by one rule.
            InitAttribute(m_RoleData.GetSoldierShowAttr(m_LeftData.config,m_LeftData.StarLv), m_RoleData.GetSoldierShowAttr(m_RightData.config, m_RightData.StarLv));
        }
        void InitItem()
        {
            // Old items are cleared before the new loads start, so a refresh replaces the cards
            // instead of adding to them.
            UIUtils.ClearChildren(m_LeftPoint);
            UIUtils.ClearChildren(m_RightPoint);
            ResourceTool.CreatObj("TSUprefabs/HeroView/Item/SoldierItem", (obj) =>
            {
                // If the load failed or the window is gone, any loaded instance is destroyed so
                // nothing is left without a parent.
                if (obj == null || gameObject == null)
                {
                    if (obj != null) Destroy(obj);
                    return;
                }
                var Item = obj.GetComponent<SoldierItem>();
                Item.transform.SetParent(m_LeftPoint, false);
                // Assigning Data runs SoldierItem's full redraw, so the name and stars shown next
                // use this soldier.
                Item.Data = m_LeftData;
                Item.ShowName();
                Item.ShowStar();
            });
            ResourceTool.CreatObj("TSUprefabs/HeroView/Item/SoldierItem", (obj) =>
            {
                if (obj == null || gameObject == null)
                {
                    if (obj != null) Destroy(obj);
                    return;
                }
                var Item = obj.GetComponent<SoldierItem>();
                Item.transform.SetParent(m_RightPoint, false);
                Item.Data = m_RightData;
                Item.ShowName();
                Item.ShowStar();
            });
        }

        /// <summary>
        /// Holds the loaded attribute-row template; each row is a clone of it made by
        /// UIUtils.AddChild.
        /// </summary>
        GameObject mAttributeItemObj;
        void InitAttribute(System.Collections.Generic.List<AttributeEntity> leftAttr, System.Collections.Generic.List<AttributeEntity> rightAttr)
        {
            UIUtils.ClearChildren(m_LeftAttribute);
            UIUtils.ClearChildren(m_RightArrtibute);
            // The method returns only when both lists are null or empty; if either side has
            // entries the prefab still loads and InitAttrsItem skips the empty side.
            if (leftAttr == null || leftAttr.Count == 0)
            {
                if (rightAttr == null || rightAttr.Count == 0)
                {
                    return;
                }
            }
            AorLoadObj("TSUprefabs/HeroView/Item/AttributeItem", (Object obj) =>
            {
                if (obj == null || this.gameObject == null)
                {
                    return;
                }
                mAttributeItemObj = obj as GameObject;
                InitAttrsItem(leftAttr, rightAttr);
            });
        }

        /// <summary>
        /// Adds one AttributeItem per entry in list order, left column first, then right; the first
        /// entry is added before the loop and the loop starts at 1, so each entry appears once.
        /// </summary>
        void InitAttrsItem(System.Collections.Generic.List<AttributeEntity> leftAttr, System.Collections.Generic.List<AttributeEntity> rightAttr)
        {
            if (leftAttr != null && leftAttr.Count > 0)
            {
                var Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                Item.transform.SetParent(m_LeftAttribute, false);
                Item.InitByAttributeEntity(leftAttr[0]);

                for (int i = 1; i < leftAttr.Count; i++)
                {
                    Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                    Item.transform.SetParent(m_LeftAttribute, false);
                    Item.InitByAttributeEntity(leftAttr[i]);
                }
            }
            if (rightAttr != null && rightAttr.Count > 0)
            {
                var Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                Item.transform.SetParent(m_RightArrtibute, false);
                Item.InitByAttributeEntity(rightAttr[0]);

                for (int i = 1; i < rightAttr.Count; i++)
                {
                    Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                    Item.transform.SetParent(m_RightArrtibute, false);
                    Item.InitByAttributeEntity(rightAttr[i]);
                }
            }

        }
        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierComparisonWindow);
        }
    }
}
