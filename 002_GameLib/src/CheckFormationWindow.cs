/*
 * Shows a read-only view of one saved formation. The team index comes from the window's start
 * arguments. The title, team icon, fighting-power label, sixteen position slots and one
 * magic-dragon slot are filled from FormationManager's formation dictionary. OnStart clones a
 * hidden template for the slots, wraps each clone and the dragon node in a SpecArmyItem, and only
 * then calls InitData, so the slot list exists before UpdateArmy walks it. Each SpecArmyItem reads
 * the formation again by team index and decides whether its panel shows a role, the dragon or
 * nothing.
 */
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class CheckFormationWindow : AorWindowBase
    {
        private AorButton m_btnClose;
        protected override void OnStart()
        {
            base.OnStart();
            m_btnClose = (AorButton)transform.Find("btn_close/close").GetComponent<AorButton>();
            m_btnClose.onClick.AddListener(CloseView);

            // The first start argument is unboxed as the team index, so it must be present and be
            // an int, or the indexing or cast throws.
            checkIndex = (int)ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CheckFormationWindow)[0];
            m_fighting = transform.Find("FightValue/value").GetComponent<Text>();
            title = transform.Find("Title/Text").GetComponent<Text>();
            titleIcon = transform.Find("Title/Icon").GetComponent<AorImage>();
            // The template is hidden so only its clones show. Clones are added to the template's
            // parent, so they sit beside it in the same layout.
            GameObject template = UIUtils.GetChild(gameObject, "Army/temp");
            template.SetActive(false);
            // Sixteen slots are built. UpdateArmy passes each slot's list index as its position
            // index, so slot 0 shows position 0, slot 1 shows position 1, and so on.
            for (int i = 0; i < 16; i++)
            {
                GameObject item = UIUtils.AddChild(template, template.transform.parent);
                SpecArmyItem node = new SpecArmyItem(item);
                m_kArmyList.Add(node);
            }
            m_dragonItem = new SpecArmyItem(UIUtils.GetChild(gameObject, "maigcDragonItem"));
            InitData();
        }
        private int checkIndex;
        private FormationData formationData;
        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CheckFormationWindow);
        }
        /// <summary>
        /// Wraps one slot's roleInfo node and level text, and shows either one formation position
        /// or the formation's magic dragon.
        /// </summary>
        private class SpecArmyItem
        {
            private GameObject m_objRoleInfo;
            private Text m_LevelText;
            private int m_nTeamIndex;

            public SpecArmyItem(GameObject obj)
            {
                m_objRoleInfo = UIUtils.GetChild(obj, "roleInfo");
                m_LevelText = UIUtils.GetChild<Text>(m_objRoleInfo, "Level/Text");
            }
            /// <summary>
            /// posIndex defaults to 0 and is ignored when isMagicDragon is true.
            /// </summary>
            public void UpdateData(int teamIndex,bool isMagicDragon, int posIndex = 0)
            {
                m_nTeamIndex = teamIndex;
                UpdateRole(posIndex, isMagicDragon);
            }
            void UpdateRole(int posIndex, bool isMagicDragon)
            {
                // The formation is looked up on every update rather than kept, so the slot
                // reflects the current dictionary entry. A team index missing from the dictionary
                // throws here.
                FormationData formData = FormationManager.Instance.FormationDic[m_nTeamIndex];
                if (isMagicDragon)
                {
                    MagicDragonData magicDragonData = MagicDragonModel.Instance.GetMagicDragonData(formData.mMagicDragonID);
                    // A dragon ID with no data hides the panel. When data is found, the role item
                    // is filled and the panel's active state is left as it is.
                    if (magicDragonData == null)
                    {
                        m_objRoleInfo.SetActive(false);
                    }
                    else
                    {
                        m_objRoleInfo.GetComponent<RoleItem>().SetData(magicDragonData);
                    }
                    return;
                }
                // Locked positions hide the panel before the position array is read.
                if (formData.IsPositionLocked(posIndex))
                {
                    m_objRoleInfo.SetActive(false);
                    return;
                }
                PositionData positionData = formData.PositionDataArray[posIndex];
                if (positionData.roleData != null)
                {
                    m_objRoleInfo.SetActive(true);
                    m_LevelText.text = Lang.get("Common_Level_4", positionData.roleData.Lv);
                    m_objRoleInfo.GetComponent<RoleItem>().SetData(positionData.roleData, false);
                }
                else
                {
                    // Empty positions also clear the level text, so a reused slot does not keep an
                    // old level.
                    m_LevelText.text = "";
                    m_objRoleInfo.SetActive(false);
                }
            }
        }
        private System.Collections.Generic.List<SpecArmyItem> m_kArmyList = new System.Collections.Generic.List<SpecArmyItem>();
        private SpecArmyItem m_dragonItem;
        private Text m_fighting;
        private Text title;
        private AorImage titleIcon;

        public void InitData()
        {
            formationData = FormationManager.Instance.FormationDic[checkIndex];
            // The title gets the team number converted by StringUtils.GetChineseNumDesc, the
            // number of roles in the formation, and the maximum count FormationData allows.
            title.text = Lang.get("Formation_Team", StringUtils.GetChineseNumDesc(checkIndex), formationData.GetRoleList().Count, FormationData.maxInFormationCount);
            // The sprite name is a fixed prefix with the team index appended, e.g. index 2 gives
            // page_team_02.
            titleIcon.LoadImage("Atlas/FormationPanel/RGBA/FormationPanelAtlas_RGBA", "page_team_0" + checkIndex, null, "Atlas/FormationPanel/RGBA/FormationAtlasRGBAMat");
            UpdateArmy();
        }
        /// <summary>
        /// Refreshes every position slot, then the dragon slot, then the fighting-power text from
        /// the cached formationData.
        /// </summary>
        void UpdateArmy()
        {
            for (int i = 0; i < m_kArmyList.Count; i++)
            {
                m_kArmyList[i].UpdateData(checkIndex, false, i);
            }
            m_dragonItem.UpdateData(checkIndex, true);
            m_fighting.text = Lang.get("Formation_FightingValue", formationData.GetFighting());
        }
    }




}
