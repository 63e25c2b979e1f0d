/*
 * A window whose only behavior is its close button, found by path under Window#/Background, which
 * asks ShowWindowManager to close the AccountBindWindow type.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib {
    class AccountBindWindow : AorWindowBase
    {
        private AorButton _closeBtn;

        public override void OnAwake()
        {
            base.OnAwake();

            _closeBtn = UIUtils.GetChild<AorButton>(this.transform, "Window#/Background/closeBtn");
            UIUtils.JustAddOneButtonEvent(_closeBtn, CloseBtnOnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void CloseBtnOnClick()
        {
            // Closes by window type, so this enum entry must match the one the window was opened
            // under.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AccountBindWindow);
        }
    }
}
