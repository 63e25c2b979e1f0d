/*
 * Shows LoginModel's notices as a title list, with the selected notice's title and body in the
 * content area. OnAwake finds the widgets and hides the row template. OnStart clones one row per
 * notice, each of which shows its notice when clicked, and then shows the first notice. The static
 * isThisOpen flag is true from OnStart until OnDestroy.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// The notice board: the titles of LoginModel's notices, the chosen one's text beside them.
    /// </summary>
    public class ServerNoticeWindow : AorWindowBase
    {
        /// <summary>
        /// Set by whoever opens the window so it is not opened twice; cleared when it closes.
        /// </summary>
        public static bool isThisOpen;

        private Transform m_TitleRoot;
        private GameObject m_TitleTemp;
        private AorText m_Title;
        private AorText m_Content;

        public override void OnAwake()
        {
            base.OnAwake();
            m_TitleRoot = transform.Find("Window#/TitleList/Grid");
            m_TitleTemp = transform.Find("Window#/TitleList/Grid/Item").gameObject;
            // The template is hidden; only its clones are shown.
            m_TitleTemp.SetActive(false);
            m_Title = transform.Find("Window#/Content/Title").GetComponent<AorText>();
            m_Content = transform.Find("Window#/Content/Text").GetComponent<AorText>();
            transform.Find("Window#/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            isThisOpen = true;
            for (int i = 0; i < LoginModel.Inst.NoticeList.Count; i++)
            {
                LoginNotice notice = LoginModel.Inst.NoticeList[i];
                GameObject item = UIUtils.AddChild(m_TitleTemp, m_TitleRoot);
                item.SetActive(true);
                item.GetComponentInChildren<AorText>().text = notice.title;
                // notice is declared inside the loop, so each button shows its own entry.
                item.GetComponent<AorButton>().onClick.AddListener(() => ShowNotice(notice));
            }
            // With no notices, both text fields are cleared instead of showing a notice.
            ShowNotice(LoginModel.Inst.NoticeList.Count > 0 ? LoginModel.Inst.NoticeList[0] : null);
        }

        private void ShowNotice(LoginNotice notice)
        {
            m_Title.text = notice == null ? "" : notice.title;
            m_Content.text = notice == null ? "" : notice.content;
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerNoticeWindow);
        }

        protected override void OnDestroy()
        {
            // The flag is cleared on destroy, so the window can be opened again after it has been
            // closed.
            isThisOpen = false;
            base.OnDestroy();
        }
    }
}
