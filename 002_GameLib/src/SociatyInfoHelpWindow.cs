/*
 * Help window that shows lines of text passed in at open. Index 0 of the start args must be a
 * List<string>, and an optional Vector3 at index 1 places the panel. OnStart reads the args, fills
 * the text and wires the close button, which closes the window through ShowWindowManager.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Config;
using UnityEngine.EventSystems;

namespace GameLib
{
    public class SociatyInfoHelpWindow : AorWindowBase
    {
        AorWindowBase m_AorWindowBase;
        List<string> m_infoList;
        Transform mPanel;
        
        protected override void OnStart()
        {
            base.OnStart();
            m_AorWindowBase = transform.GetComponent<AorWindowBase>();
            // The list is read through ShowWindowManager.GetStartArgs, while the position below
            // comes from StartArgs.
            m_infoList = (List<string>)ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyInfoHelpWindow)[0];
            InitView();

            var m_closeBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
            mPanel = transform.Find("Window#/Panel");
            m_closeBtn.onClick.AddListener(OnClickCloseBtn);
            // Without a second arg the panel keeps its prefab position.
            if (StartArgs.Length > 1)
            {
                var position = (Vector3)StartArgs[1];
                mPanel.localPosition = position;

            }


        }

        void InitView()
        {
            var text = transform.Find("Window#/Panel/TextPrefab").GetComponent<AorText>();
            var info = "";
            // Lines are joined with a newline between them and none after the last. For example,
            // a, b, c become a\nb\nc, and an empty list leaves the text empty.
            for (int i = 0; i < m_infoList.Count; ++i)
            {
                info += m_infoList[i];
                if (i != m_infoList.Count - 1)
                {
                    info += "\n";
                }
            }
            text.text = info;
        }

        public void OnClickCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoHelpWindow);
        }
    }
}
