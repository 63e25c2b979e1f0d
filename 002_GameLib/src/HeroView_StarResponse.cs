/*
 * Popup that lists a hero's summed star-up attribute bonuses. Show resets four fixed entries
 * (attack, defence, hp and soldier_num) to 0, adds each RiseStarConfig attribute whose name
 * matches one of them, and adds one row per entry to the grid. Clicking the widget itself hides it
 * and clears the rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using  GameLib;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class HeroView_StarResponse
    {
        private GameObject m_objWgt;
        private AorButton m_btnHide;
        private GameObject m_objAttrTemp;
        private GameObject m_objGrid;

        /// <summary>
        /// Running totals keyed by PropType name, rebuilt on each Show call.
        /// </summary>
        private Dictionary<string, double>  dic = new Dictionary<string, double>();
        public HeroView_StarResponse(GameObject obj)
        {

            m_objWgt = obj;
            m_btnHide = m_objWgt.GetComponent<AorButton>();
            m_btnHide.onClick.AddListener(Hide);
            m_objGrid = UIUtils.GetChild(m_objWgt, "Sv/Grid", true);

            m_objAttrTemp = UIUtils.GetChild(m_objWgt, "Prefab/AttItem", true);

        }

        public void Show(RoleData roleData)
        {
            dic.Clear();
            dic.Add(PropType.attack.ToString(), 0);
            dic.Add(PropType.defence.ToString(), 0);
            dic.Add(PropType.hp.ToString(), 0);
            dic.Add(PropType.soldier_num.ToString(), 0);
            UIUtils.ClearChildren(m_objGrid.transform);
            m_objWgt.SetActive(true);
            RiseStarConfig config = roleData.GetRiseStarConfig();
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                var item = config.Attribute[i];
                // Attributes whose name is not one of the four keys are ignored, and repeated
                // names are summed.
                if (dic.ContainsKey(item[0]))
                {
                    dic[item[0]] += StringUtils.ToDouble(item[1]);
                }
            }
            foreach (string key in  dic.Keys)
            {
                var addone = UIUtils.AddChild(m_objAttrTemp, m_objGrid.transform);
                var icon = addone.transform.Find("Icon").GetComponent<AorImage>();
                AorText attvalue = addone.transform.Find("Value").GetComponent<AorText>();

                icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + key);
                // The sum is converted to text, passed through GameUtils.GetValue, and the result
                // is shown.
                attvalue.text = GameUtils.GetValue(dic[key].ToString()).ToString();
            }


        }


        public void Hide()
        {
            GameAudioManager.Inst.PlayAudioByID(102);

            m_objWgt.SetActive(false);
            // Rows are removed on hide, and Show clears them again before rebuilding.
            UIUtils.ClearChildren(m_objGrid.transform);

        }

    }
}
