/*
 * An account management window with two buttons: close shuts the AccountManageWindow type, and
 * bind shows a brief float message and then opens the AccountBindWindow type.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib {
    class AccountManageWindow : AorWindowBase
    {
        private AorButton _closeBtn;
        private AorButton _bindBtn;

        public override void OnAwake()
        {
            base.OnAwake();
            _closeBtn = UIUtils.GetChild<AorButton>(this.transform, "Window#/Background/closeBtn");
            UIUtils.JustAddOneButtonEvent(_closeBtn, CloseBtnOnClick);
            _bindBtn = UIUtils.GetChild<AorButton>(this.transform, "Window#/BindBtn/BindBtn");
            UIUtils.JustAddOneButtonEvent(_bindBtn, BindBtnOnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void BindBtnOnClick()
        {
            // The float message is shown with a duration argument of 0.5 and does not stop the
            // bind window from opening on the next line.
            PopViewManager.Instance.ShowFloatView("UI已做,功能没有", 0.5f);//功能尚未开放
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.AccountBindWindow);
        }

        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AccountManageWindow);
        }
    }
}
