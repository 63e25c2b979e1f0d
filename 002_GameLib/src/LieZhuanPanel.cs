/*
 * Shows a dragon config's name and history text. Assigning Data stores the config and writes both
 * texts immediately, so OnAwake must already have found the text components. Clicking the mask
 * plays a sound and deactivates the panel without destroying it, so it can be shown again with new
 * Data.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class LieZhuanPanel : MonoSwitch
    {
        private AorText m_Name;
        private AorText m_Describe;
        private AorButton m_CloseBtn;
        private MagicDragonConfig m_Config;

        public MagicDragonConfig Data
        {
            set
            {
                m_Config = value;
                RefreshUI();
            }
            get
            {
                return m_Config;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_Name = base.transform.Find("content/name/text").GetComponent<AorText>();
            m_Describe = base.transform.Find("content/describe/ScrollList/Viewport/Content/text").GetComponent<AorText>();
            m_CloseBtn = base.transform.Find("mask").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(ClosePanel);
        }

        private void RefreshUI()
        {
            m_Name.text = m_Config.name;
            m_Describe.text = m_Config.history;
        }

        private void ClosePanel()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            gameObject.SetActive(false);
        }
    }
}
