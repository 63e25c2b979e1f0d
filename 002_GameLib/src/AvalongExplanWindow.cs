/*
 * Shows an explanation panel whose only control is a close button: OnAwake finds it under
 * root/btn_close, OnStart attaches CloseView, and CloseView asks ShowWindowManager to close this
 * window type.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    class AvalongExplanWindow : AorWindowBase
    {
        private Transform mTran;
        private AorButton mCloseBtn;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = this.transform;
            // The button is looked up in OnAwake so it exists before OnStart registers its
            // handler.
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran,"root/btn_close",true);
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitBtnEvent();
        }
        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AvalongExplanWindow);
        }
    }
}
