/*
 * Displays one hero or wall entry of a team battle report: icon, level, troop type icon and a bar
 * of remaining forces. Assigning Info redraws it. The first time, a role icon prefab is requested
 * from the TeamReportWinOrFailContent view and set up under the icon point when the callback
 * arrives. Later redraws refill the cached RoleItem directly. Wall entries hide the icon
 * background, the bar and the type icon, and show their second force value as a negative number.
 */
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TeamReportHeroItem : MonoSwitch
    {
        private Transform m_IconPoint;
        private AorText m_Name;
        private Slider m_BattleDamage;
        private AorText m_DamageNum;
        private AorText m_LvLabel;
        private AorImage m_Type;

        private RoleItem m_Item;
        private TeamHeroInfo m_Info;

        /// <summary>
        /// The setter redraws at once, so OnAwake must have run before Info is assigned.
        /// </summary>
        public TeamHeroInfo Info
        {
            get
            {
                return m_Info;
            }

            set
            {
                m_Info = value;
                RefereshUI();
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();

            m_IconPoint = transform.Find("IconRoot/point");
            m_LvLabel = transform.Find("IconRoot/Lv/value").GetComponent<AorText>();
            m_Type = transform.Find("IconRoot/type/icon").GetComponent<AorImage>();

            m_Name = transform.Find("name").GetComponent<AorText>();
            m_BattleDamage = transform.Find("Bar/slider").GetComponent<Slider>();
            m_DamageNum = transform.Find("Bar/num").GetComponent<AorText>();
        }

        private void RefereshUI()
        {
            if (null == m_Item)
            {
                // The callback reads m_Info when it runs, so it uses whatever Info is current at
                // that moment.
                TeamReportWinOrFailContent.View.GetRoleItemPrefabe((prefab) =>
                {
                    // this == null uses Unity's overloaded equality to detect a destroyed item;
                    // the delivered prefab is then destroyed instead of used.
                    if(this == null || prefab == null)
                    {
                        if (prefab != null)
                            GameObject.Destroy(prefab);
                        return;
                    }
                    // The object returned by UIUtils.AddChild is the one that is parented, shown
                    // and queried for RoleItem.
                    prefab = UIUtils.AddChild(prefab);
                    prefab.transform.SetParent(m_IconPoint, false);
                    prefab.SetActive(true);
                    m_Item = prefab.GetComponent<RoleItem>();
                    m_Item.OnAwake();
                    if (!m_Info.IsWall)
                    {
                        m_Item.SetData(m_Info.quality, m_Info.Config.IconBig);
                    }
                    else
                    {
                        m_Item.HideBg();
                        // A HeroSid of 90000 selects the first texture name; any other wall id
                        // selects the second.
                        m_Item.SetIcon("Texture/Mail/" + (m_Info.HeroSid == 90000 ? "Unbtn_Refuse horse" : "Unbtn_Arrow tower"));
                    }
                });
            }
            else
            {
                if (!m_Info.IsWall)
                {
                    m_Item.SetData(m_Info.quality, m_Info.Config.IconBig);
                }
                else
                {
                    m_Item.HideBg();
                    m_Item.SetIcon("Texture/Mail/" + (m_Info.HeroSid == 90000 ? "Unbtn_Refuse horse" : "Unbtn_Arrow tower"));
                }
            }

            m_Name.text = "";
            // Forces needs at least three entries; for [1000, 300, 100] the bar spans 0–1000 with
            // value 600, shown as "600", or as "-300" for a wall.
            m_BattleDamage.maxValue = m_Info.Forces[0];
            m_BattleDamage.minValue = 0;
            m_BattleDamage.value = m_Info.Forces[0] - m_Info.Forces[1] - m_Info.Forces[2];

            m_BattleDamage.gameObject.SetActive(!m_Info.IsWall);
            m_DamageNum.text = m_Info.IsWall ? "-" + m_Info.Forces[1].ToString() : (m_Info.Forces[0] - m_Info.Forces[1] - m_Info.Forces[2]).ToString();
            m_LvLabel.text = m_Info.Lv.ToString();
            if (!m_Info.IsWall)
            {
                m_Type.transform.parent.gameObject.SetActive(true);
                // Non-wall entries load the troop type sprite from the common atlas, chosen by the
                // hero config's commanderType.
                m_Type.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(m_Info.Config.commanderType), null);
            }
            else
            {
                m_Type.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
