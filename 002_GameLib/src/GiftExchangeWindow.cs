/*
 * A gift-code window where pressing exchange sends the typed code to the server and shows the
 * returned awards, and close shuts the window. Child lookups happen in OnAwake and click handlers
 * are attached in OnStart, so OnStart relies on those fields already being set.
 */
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Time;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib {
    class GiftExchangeWindow : AorWindowBase
    {
        private AorButton m_getGiftBtn;
        private AorInputField m_InputField;
        private AorButton mCloseBtn;

        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();

            mTran = transform;
            m_getGiftBtn = mTran.Find("root/button_exchange").GetComponent<AorButton>();
            m_InputField = mTran.Find("root/InputField").GetComponent<AorInputField>();
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "root/Background/closeBtn");
        }

        protected override void OnStart()
        {
            base.OnStart();

            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseBtnOnClick);
            
            m_getGiftBtn.onClick.AddListener(() =>
            {
                // An empty or null code only shows a localized prompt and sends no request.
                if (string.IsNullOrEmpty(m_InputField.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("GiftCodeActivityWindow_1"));
                    return;
                }
                GameNetBase.getNet<ActivityNet>().GetGiftPack(m_InputField.text, (erlArray) =>
                {
                    // The reply array is parsed into awards by ParseAward with the argument 2, and
                    // the result goes to an award window created with the AutoClose type.
                    GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(erlArray,2),AwardCloseType.AutoClose);
                });
            });
        }

        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GiftExchangeWindow);
        }
    }
}
