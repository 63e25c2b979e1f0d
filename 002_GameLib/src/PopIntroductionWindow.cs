/*
 * Fills a popup's scrollable text with the first start argument it was opened with. When the close
 * button is pressed, it closes the popup through the window manager, which finds it by its window
 * type.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore;

namespace GameLib
{
    public class PopIntroductionWindow : AorWindowBase
    {
        Text m_txtContent;

        AorWindowBase m_kAorWindow;

        protected override void OnStart()
        {
            base.OnStart();
            AorButton closeBtn = UIUtils.GetChild<AorButton>(gameObject, "Window#/btn_close");
            closeBtn.onClick.AddListener(CloseView);

            m_txtContent = UIUtils.GetChild<Text>(gameObject, "Window#/Scroll/Lbl_Content");
            m_kAorWindow = GetComponent<AorWindowBase>();
            // OnOpen must run after the text and window lookups above, since it reads both of
            // them.
            OnOpen();
        }

        void OnOpen()
        {
            // The first start argument is cast to string, so it must be a string or null, and
            // StartArgs needs at least one entry.
            string param = (string)m_kAorWindow.StartArgs[0];

            m_txtContent.text = param;
        }



        void OnBtnCloseClick()
        {
            CloseView();
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopIntroductionWindow);   
        }


    }
}
