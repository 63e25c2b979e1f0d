/*
 * Shows one soldier's detail page: the name as title, the description, a soldier item and a
 * scrolling list of attribute rows. RefreshUI takes the role data from start argument 0, reads its
 * SoldierInfo and gets the display attributes for the role's SoldierStarLv. The soldier item is
 * created by an async load the first time and updated in place after that. The attribute row
 * prefab is loaded once per refresh and cloned for each entry.
 */
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SoldierDetailAttributeWindow : AorWindowBase
    {
        private AorText m_Title;
        private Transform m_ItemPoint;
        private AorText m_Describe;
        private Transform m_ArrtibutePoint;
        private AorButton m_CloseBtn;

        private RoleData m_Data;
        private SoldierData m_SoldierData;

        private SoldierItem m_Item;
        public override void OnAwake()
        {
            base.OnAwake();
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            m_Title = transform.Find("Army/title").GetComponent<AorText>();
            m_ItemPoint = transform.Find("Army/content/itemPoint");
            m_Describe = transform.Find("Army/content/describePanel/Scroll View/Viewport/Content/describe").GetComponent<AorText>();
            m_ArrtibutePoint = transform.Find("Army/downContent/ScrollList/Viewport/Content");
            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefreshUI();
        }
        void RefreshUI()
        {
            // Only argument 0 is read, and it must be a RoleData; any other type becomes null
            // here.
            m_Data = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SoldierDetailAttributeWindow)[0] as RoleData;
            m_SoldierData = m_Data.SoldierInfo;
            // The star level comes from the role's SoldierStarLv, not from SoldierData.StarLv.
            var attribute = m_Data.GetSoldierShowAttr(m_Data.SoldierStarLv);
            m_Title.text = m_SoldierData.config.SoldierName;
            m_Describe.text = m_SoldierData.config.desc;
            ShowItem();
            ShowAttribute(attribute);
        }
        void ShowItem()
        {
            // The first call loads and caches the item; later calls only reassign Data and reset
            // its name and star visibility.
            if (m_Item==null)
            {
                ResourceTool.CreatObj("TSUprefabs/SoldierDetailAttributeWindow/SoldierItem", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // Comparing this with null uses Unity's destroyed-object check, so a window
                    // closed during the load discards the new object.
                    if (this == null || gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_ItemPoint,false);
                    m_Item = obj.GetComponent<SoldierItem>();
                    m_Item.Data = m_SoldierData;
                    // The soldier name is already shown in m_Title, so the item's own name label
                    // is hidden.
                    m_Item.HideName();
                    m_Item.ShowStar();
                });
            }
            else
            {
                m_Item.Data = m_SoldierData;
                m_Item.HideName();
                m_Item.ShowStar();
            }
        }

        GameObject mAttributeItemObj;
        void ShowAttribute(System.Collections.Generic.List<AttributeEntity> attribute)
        {
            // An empty or null list returns before clearing, so rows from an earlier refresh stay
            // in place.
            if (attribute == null || attribute.Count == 0)
            {
                return;
            }
            UIUtils.ClearChildren(m_ArrtibutePoint);
            AorLoadObj("TSUprefabs/SoldierDetailAttributeWindow/AttributeItem", (Object obj) =>
            {
                if (obj == null || this.gameObject == null)
                {
                    return;
                }
                mAttributeItemObj = obj as GameObject;
                InitAttrsItem(attribute);
            });
        }


        /// <summary>
        /// Needs at least one entry, which ShowAttribute checks before loading; rows are added in
        /// list order.
        /// </summary>
        void InitAttrsItem(System.Collections.Generic.List<AttributeEntity> attribute)
        {
            var Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
            Item.transform.SetParent(m_ArrtibutePoint, false);
            Item.InitByAttributeEntity(attribute[0]);

            for (int i = 1; i < attribute.Count; i++)
            {
                Item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                Item.transform.SetParent(m_ArrtibutePoint, false);
                Item.InitByAttributeEntity(attribute[i]);
            }
        }
        /// <summary>
        /// Scans rows shaped as [key, value] and returns the value of the first row whose key
        /// matches; for [["atk","10"]] and "atk" it gives "10", and with no match it gives "0".
        /// </summary>
        string GetAttributeByType(string[][] attr, string type)
        {
            for (int i = 0; i < attr.Length; i++)
            {
                if (attr[i][0] == type)
                {
                    return attr[i][1];
                }
            }

            return "0";
        }
        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierDetailAttributeWindow);
        }
    }
}
