/*
 * Shows one skill-upgrade cost as the item's alpha icon on the raw image plus an owned/needed
 * count, with the plain icon hidden. InitOfDragon stores the CostInfo and refreshes.
 */
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class MagicDragonSkillCostItem : MonoSwitch
    {
        private AorRawImage m_RawIcon;
        private AorImage m_Icon;
        private AorText m_NumLabel;

        private CostInfo m_CostInfo;


        public override void OnAwake()
        {
            base.OnAwake();

            m_RawIcon = transform.Find("RawIcon").GetComponent<AorRawImage>();
            m_Icon = transform.Find("icon").GetComponent<AorImage>();
            m_NumLabel = transform.Find("Text").GetComponent<AorText>();
        }

        public void InitOfDragon(CostInfo info)
        {
            m_CostInfo = info;
            RefreshUI();
        }

        private void RefreshUI()
        {
            m_Icon.gameObject.SetActive(false);
            m_RawIcon.LoadImage(m_CostInfo.ItemInfo.baseData.alphaIcon);

            // The owned count is red when it is below the need and green otherwise; for example, 2
            // of 5 shows a red "2" followed by "/5".
            m_NumLabel.text = ColorTools.HandlerTextAddColor(m_CostInfo.ItemInfo.count < m_CostInfo.NeedCount ? ColorTools.red : ColorTools.LabelColor_Green, m_CostInfo.ItemInfo.count.ToString()) + "/" + m_CostInfo.NeedCount;
        }
    }
}
