/*
 * Lets the player type a name, look that user up on the server, and hand the result on. Start
 * arguments give the operation at index 0 and an optional SearchUserOpArg at index 1. For a found
 * user, the window either opens the profile popup or passes the UserData to the caller's callback,
 * then closes.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Search window options. callBack receives the found user in CallBackUserData mode;
    /// bShowShieldBtn is forwarded to the profile popup in ShowUserData mode.
    /// </summary>
    public class SearchUserOpArg
    {
        public CallBack<UserData> callBack;
        public bool bShowShieldBtn = false;
    }

    public class SearchUserWindow : AorWindowBase
    {
        private AorInputField m_inputName;
        private AorButton m_btnFind;
        private AorButton m_btnClose;
        private AorWindowBase m_kAorWindow;
        private SearchUserOp m_kOp;
        private SearchUserOpArg m_kArg;

        protected override void OnStart()
        {
            base.OnStart();
            m_kAorWindow = gameObject.GetComponent<AorWindowBase>();
            // The close button is the component on this window's own root object, not a child, so
            // clicks on the root close the window.
            m_btnClose = transform.GetComponent<AorButton>();
            m_btnClose.onClick.AddListener(CloseView);

            m_btnFind = UIUtils.GetChild<AorButton>(gameObject, "root/Btn_Find",true);
            m_btnFind.onClick.AddListener(OnBtnFindClick);

            m_inputName = UIUtils.GetChild<AorInputField>(gameObject, "root/InputField",true);

            if (m_kAorWindow.StartArgs.Length >= 1)
            {
                m_kOp = (SearchUserOp)m_kAorWindow.StartArgs[0];
            }
            if (m_kAorWindow.StartArgs.Length >= 2)
            {
                m_kArg = m_kAorWindow.StartArgs[1] as SearchUserOpArg;
            }
        }

        private void OnBtnFindClick()
        {
            // Only an exactly empty string is rejected; a name made of spaces is still sent.
            if (m_inputName.text == "")
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_SearchUserName"));
                return;
            }
            CommonModel.Inst.SendFindUserData(m_inputName.text, (UserData data) =>
            {
                if (m_kOp == SearchUserOp.ShowUserData)
                {
                    // These become StartArgs[0] and [1] of OtherUserInfoView, so only its shield
                    // flag is set. Without an arg, the shield button stays hidden.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView,ELoadType.Async,data,m_kArg != null && m_kArg.bShowShieldBtn);
                }
                else if (m_kOp == SearchUserOp.CallBackUserData)
                {
                    if(m_kArg != null && m_kArg.callBack!=null)
                        m_kArg.callBack(data);
                }
                // Closes after every reply, whichever mode is set, even when no callback was
                // given.
                CloseView();
            });
        }
        
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SearchUserWindow, null);
        }
    }
}
