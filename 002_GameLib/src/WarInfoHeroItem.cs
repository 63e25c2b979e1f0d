/*
 * Fills one hero row of the war info window with the role's icon, level, soldier bar, soldier
 * count and soldier-type image. OnAwake caches the child widgets and hides the icon template, so
 * it must run before Data is set. Setting a non-null Data redraws everything, and each redraw
 * replaces the previous icon object with a new one made from the template.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
namespace GameLib
{
    public class WarInfoHeroItem : MonoSwitch
    {
        private Transform m_IconPoint;
        private AorText m_Lv;
        private Slider m_ForceSlider;
        private AorText m_ForceNum;
        private AorImage m_ForceType;
        private RoleData m_Data;

        /// <summary>
        /// Hidden template that each InitIcon passes to UIUtils.AddChild.
        /// </summary>
        private GameObject roleItem;
        /// <summary>
        /// Icon object from the last refresh, kept so the next refresh can destroy it.
        /// </summary>
        private GameObject m_IconGO;
        public RoleData Data
        {
            set
            {
                this.m_Data = value;
                // A null value is stored but the UI keeps showing the previous role.
                if (this.m_Data != null)
                {
                    this.RefreshUI();
                }
            }
            get
            {
                return this.m_Data;
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            this.m_IconPoint = base.transform.Find("root/icon");
            this.roleItem = m_IconPoint.Find("ItemPref").gameObject;
            roleItem.SetActive(false);
            this.m_Lv = base.transform.Find("root/lvPanel/value").GetComponent<AorText>();
            this.m_ForceSlider = base.transform.Find("root/forcePanel/Slider").GetComponent<Slider>();
            this.m_ForceNum = base.transform.Find("root/forcePanel/Slider/TimeValue").GetComponent<AorText>();
            this.m_ForceType = base.transform.Find("root/type").GetComponent<AorImage>();
        }
        private void RefreshUI()
        {
            this.InitIcon();
            this.m_Lv.text = this.m_Data.Lv.ToString();
            // Fill ratio of current to maximum soldiers; 300 of 1200 gives 0.25.
            this.m_ForceSlider.value = ((float)this.m_Data.CurrentSoldierCount) / ((float)this.m_Data.MaxSoldierCount);
            this.m_ForceNum.text = this.m_Data.CurrentSoldierCount.ToString();
            this.m_ForceType.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(this.m_Data.baseConfig.commanderType), null, "");
        }
        private void InitIcon()
        {
            // Destroying the old icon first keeps only one icon under the icon point after
            // repeated refreshes.
            if (this.m_IconGO != null)
            {
                UnityEngine.Object.Destroy(this.m_IconGO);
            }
            // The object returned from the template and icon point becomes m_IconGO, and its
            // ItemPrefBase is set to the role type before it gets the stage and large icon.
            GameObject roleIconGO = UIUtils.AddChild(roleItem, this.m_IconPoint, true);
            this.m_IconGO = roleIconGO;
            ItemPrefBase iconScript = roleIconGO.GetComponent<ItemPrefBase>();
            iconScript.Itemtype = ItemPrefBase.ItemBaseType.role;
            iconScript.SetData(this.m_Data.Stage, this.m_Data.baseConfig.IconBig);
        }
    }
}
