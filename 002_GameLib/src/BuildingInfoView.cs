/*
 * Fills a building's info page from its BuildingItemData. InitBuildingInfoView finds the texts,
 * the list root and the row template once, then RefreshInfoPanel redraws them. Init must run
 * before any refresh. Later refreshes read the same data object, so they show its level and values
 * as they stand at that moment.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The building info page of the upgrade window: name and level, description, and what the
    /// building gives at its level.
    /// </summary>
    public class BuildingInfoView
    {
        public GameObject gameObject;
        private BuildingItemData m_Data;
        private AorText m_txtName;
        private AorText m_txtDesc;
        private Transform m_AttrRoot;
        private GameObject m_AttrTemp;

        public void InitBuildingInfoView(Transform root, BuildingItemData data)
        {
            gameObject = root.gameObject;
            m_Data = data;
            m_txtName = UIUtils.GetChild<AorText>(gameObject, "Title/Name");
            m_txtDesc = UIUtils.GetChild<AorText>(gameObject, "Desc");
            m_AttrRoot = UIUtils.GetChild(root, "AttrList");
            m_AttrTemp = UIUtils.GetChild(gameObject, "AttrTemp");
            // The template stays hidden and is only cloned; each clone is switched on.
            m_AttrTemp.SetActive(false);
            RefreshInfoPanel();
        }

        public void RefreshInfoPanel()
        {
            m_txtName.text = m_Data.GetName() + " Lv." + m_Data.LV;
            m_txtDesc.text = m_Data.GetDescription();
            // Old rows are removed first, so repeated refreshes never stack duplicate rows.
            UIUtils.ClearChildren(m_AttrRoot);
            // Each label/value pair becomes one row, in the order the manager returns them, for
            // the building's current level.
            List<KeyValuePair<string, string>> attrs = BuildingManager.Inst.GetUpgradeItemPairDes3(m_Data, m_Data.LV, false);
            foreach (KeyValuePair<string, string> attr in attrs)
            {
                GameObject go = UIUtils.AddChild(m_AttrTemp, m_AttrRoot, true);
                go.SetActive(true);
                UIUtils.GetChild<AorText>(go, "Name").text = attr.Key;
                UIUtils.GetChild<AorText>(go, "Value").text = attr.Value;
            }
        }
    }
}
