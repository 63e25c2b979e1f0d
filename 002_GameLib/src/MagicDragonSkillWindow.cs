/*
 * Shows a panel for a skill that has just gained a level. The skill data comes from the window
 * manager's start arguments for this window type; OnStart stores it, and RefreshUI fills in the
 * name, the old and new levels, the description and the icon. Clicking the mask closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using LitJson;
using HonorFore.GUI;
using HonorFore.App;

namespace GameLib
{
    public class MagicDragonSkillWindow : AorWindowBase
    {
        private MagicDragonSkillData m_Data;

        AorButton m_CloseBtn;

        Transform m_IconPoint;
        AorText m_Name;
        AorText m_OldLv;
        AorText m_NewLv;
        AorText m_Describe;

        ItemPrefBase m_Item;

        public override void OnAwake()
        {
            base.OnAwake();

            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();

            m_IconPoint = transform.Find("Root/content/Icon/ItemPref");
            m_Name = transform.Find("Root/content/Icon/SkillName").GetComponent<AorText>();
            m_OldLv = transform.Find("Root/content/LevelPanel/old").GetComponent<AorText>();
            m_NewLv = transform.Find("Root/content/LevelPanel/new").GetComponent<AorText>();
            m_Describe = transform.Find("Root/content/DescribePanel/value").GetComponent<AorText>();

            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Element 0 of the start arguments is expected to be the skill data; the skill tab
            // passes its chosen skill here when it detects a level-up.
            m_Data = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonSkillWindow)[0] as MagicDragonSkillData;

            RefreshUI();
        }

        void RefreshUI()
        {
            InitItem();

            m_Name.text = m_Data.ConfigData.SkillName;
            // The old level is derived as the current one minus 1, so a skill now at level 4 shows
            // 3 and 4.
            int newLv = m_Data.GetLv();
            m_OldLv.text = Lang.get("Common_Level_4",(newLv - 1).ToString());
            m_NewLv.text = Lang.get("Common_Level_4", newLv.ToString());
            m_Describe.text = m_Data.Describe;
        }
        void InitItem()
        {
            // The icon prefab is loaded only on the first refresh; later refreshes reuse m_Item
            // and just reset its background and data. The load callback destroys the new object if
            // the window is already gone.
            if (m_Item == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (GameObject obj) =>
                {
                    if (obj == null) return;
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_IconPoint, false);

                    m_Item = obj.GetComponent<ItemPrefBase>();
                    m_Item.SetData(m_Data.ConfigData.SkillQuality, m_Data.ConfigData.SkillIconPath, null);
                    m_Item.SetSkillBg();
                    m_Item.ShowQualityBg();
                });
            }
            else
            {               
                m_Item.SetSkillBg();
                m_Item.SetData(m_Data.ConfigData.SkillQuality, m_Data.ConfigData.SkillIconPath, null);
            }
        }

        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonSkillWindow);
        }
    }
}
