/*
 * Fills the panel above a formation slot's model. The child widgets are looked up once, on first
 * use. Each InitRole overload then writes the name, the level text and the soldier bar. The
 * own-hero overload shows the soldier bar only when it is given a maximum above zero. The enemy
 * overload reads the name from RoleConfig by sid and leaves the level and soldiers hidden. Hiding
 * the panel through SetHeroInfoState also hides the soldier bar, and showing it again does not
 * bring the bar back; only InitRole does.
 */
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// The info above a formation slot's model: the hero's name and level, and for SLG formations
    /// the soldiers the hero leads.
    /// </summary>
    public class ShowFormationPanelItemInfoRoot : MonoSwitch
    {
        private AorText m_Name;
        private AorText m_Lv;
        private GameObject m_HeroInfo;
        private GameObject m_Soldier;
        private Slider m_SoldierSlider;
        private AorText m_SoldierNum;

        private void FindChildren()
        {
            // m_HeroInfo also serves as the already-found flag. Every public method calls
            // FindChildren first, so the methods can be called in any order.
            if (m_HeroInfo != null)
            {
                return;
            }
            m_HeroInfo = transform.Find("HeroInfo").gameObject;
            m_Name = UIUtils.GetChild<AorText>(m_HeroInfo, "Name");
            m_Lv = UIUtils.GetChild<AorText>(m_HeroInfo, "Lv");
            m_Soldier = transform.Find("Soldier").gameObject;
            m_SoldierSlider = UIUtils.GetChild<Slider>(m_Soldier, "Slider");
            m_SoldierNum = UIUtils.GetChild<AorText>(m_Soldier, "Num");
        }

        /// <summary>
        /// Shows the hero; with a maximum above 0 also the soldiers, current of maximum.
        /// </summary>
        public void InitRole(RoleData role, int soldierCount = 0, int maxSoldierCount = 0)
        {
            FindChildren();
            SetHeroInfoState(true);
            m_Name.text = role.name;
            m_Lv.text = Lang.get("Common_Level_4", role.Lv);
            m_Soldier.SetActive(maxSoldierCount > 0);
            if (maxSoldierCount > 0)
            {
                // The float cast avoids integer division: 30 of 120 soldiers gives a fill of 0.25
                // rather than 0.
                m_SoldierSlider.value = soldierCount / (float)maxSoldierCount;
                m_SoldierNum.text = soldierCount + "/" + maxSoldierCount;
            }
        }

        /// <summary>
        /// An enemy: its name only.
        /// </summary>
        public void InitRole(FightRoleData data)
        {
            FindChildren();
            SetHeroInfoState(true);
            RoleConfig config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(data.sid);
            // A sid with no RoleConfig entry gives an empty name instead of throwing.
            m_Name.text = config == null ? "" : config.name;
            m_Lv.text = "";
            m_Soldier.SetActive(false);
        }

        public void SetHeroInfoState(bool isShow)
        {
            FindChildren();
            m_HeroInfo.SetActive(isShow);
            if (!isShow)
            {
                m_Soldier.SetActive(false);
            }
        }
    }
}
