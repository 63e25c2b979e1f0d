/*
 * Shows a help popup with a title and a body text, and hides itself when its "ExpDesc" button is
 * clicked. The InitData overloads fill the texts and position the popup either next to a button,
 * through a mouse-position component, or at a given panel position.
 */
using DG.Tweening;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyAllyHelpInfo : MonoSwitch
    {

        private AorText tittleText;
        private AorText mText;
        private Transform panel;

        private OpenPanelFollowMousePosition m_OpenPanel;
        public override void OnAwake()
        {

            base.OnAwake();

            panel = UIUtils.GetChild<Transform>(gameObject, "ExpDesc/Panel");
            tittleText = UIUtils.GetChild<AorText>(panel, "BG/Title/Text");
            mText = UIUtils.GetChild<AorText>( panel, "Text");
            m_OpenPanel = transform.GetComponentInChildren<OpenPanelFollowMousePosition>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            AorButton mBackMask = transform.Find("ExpDesc").GetComponent<AorButton>();
            mBackMask.onClick.AddListener(OnClickCloseBtn);
        }


        /// <summary>
        /// When a button is given, the popup is moved to the button's parent and the panel is
        /// offset from the button's local position, for example a button at (100, 50) puts the
        /// panel at (88, 32).
        /// </summary>
        public void InitData(string tittle, string content, Transform infoBtn = null)
        {
            tittleText.text = tittle;
            mText.text = content;
            if (infoBtn != null)
            {
                base.transform.SetParent(infoBtn.parent);
                panel.localPosition =  infoBtn.localPosition + new Vector3(-12,-18,0);
            }

        }
        public void InitData(string tittle, string content, Vector3 pos )
        {
            tittleText.text = tittle;
            mText.text = content;
            // The mouse-follow component is optional; without it, only the texts are set.
            if (m_OpenPanel != null)
            {
                m_OpenPanel.MousePosition = pos;
            }

        }
        public void InitDataWithPanelPos(string tittle, string content, Vector3 Panelpos)
        {
            tittleText.text = tittle;
            mText.text = content;
            panel.localPosition = Panelpos;
        }
        /// <summary>
        /// Only deactivates the popup, so a caller holding the instance can show it again with
        /// SetActive(true).
        /// </summary>
        public void OnClickCloseBtn()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            gameObject.SetActive(false);
        }
    }
}
