/*
 * A window that only wires its close button, found under Window#/Background, to close the
 * BBSWindow type through ShowWindowManager.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib {
    class BBSWindow : AorWindowBase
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
            // The type passed here must match the one used to open this window.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BBSWindow);
        }
    }
}
