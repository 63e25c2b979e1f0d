/*
 * Runs the horn message window: the player types a message, sees how many words remain, and sends
 * it along with the item id passed as the window's first start argument. OnStart wires the buttons
 * and input field, reads the word limit from HornModel, and shows the item's name and owned count.
 * OnChange keeps the remaining-word text current, and a successful send shows a tip and closes the
 * window.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorFore.GUI.AorUI.layout;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using HonorFore.App;

    public class HornWindow : AorWindowBase
    {
        private AorButton m_btnClose;
        private AorButton m_btnSend;
        private AorRawImage m_imgBg;
        private Text m_txtWordNum;
        private Text m_txtItemNum;
        private AorImage m_imgInputBg;
        private AorInputField m_kInputField;
        private int m_nMaxCount;
        private long m_nItemId;

        protected override void OnStart()
        {
            base.OnStart();
            GameObject root = UIUtils.GetChild(base.gameObject, "Window#", true);
            this.m_btnClose = UIUtils.GetChild<AorButton>(root, "closeBtn", true);
            this.m_btnClose.onClick.AddListener(new UnityAction(this.OnBtnCloseClick));
            this.m_btnSend = UIUtils.GetChild<AorButton>(root, "BtnSend", true);
            this.m_btnSend.onClick.AddListener(new UnityAction(this.OnBtnSendClick));
            this.m_imgBg = UIUtils.GetChild<AorRawImage>(root, "Img_Bg", true);
            this.m_imgBg.LoadImage("Texture/bg/bg_horn", null);
            this.m_txtWordNum = UIUtils.GetChild<Text>(root, "Content/remainCount", true);
            this.m_txtItemNum = UIUtils.GetChild<Text>(root, "Txt_Num", true);
            this.m_kInputField = UIUtils.GetChild<AorInputField>(root, "Content/InputField", true);
            this.m_kInputField.onValueChange.AddListener(new UnityAction<string>(this.OnChange));
            this.m_nMaxCount = HornModel.Instance.GetMaxWordNum();
            // The character limit is twice the word limit, which matches OnChange treating every
            // two counted characters as one word.
            this.m_kInputField.characterLimit = this.m_nMaxCount * 2;
            this.m_txtWordNum.text = Lang.get("Horn_WordLimit", new object[] { this.m_nMaxCount });
            object[] objArray = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.HornWindow, null);
            // The first start argument must be a boxed long; any other type makes this unbox
            // throw.
            this.m_nItemId = (long) objArray[0];
            ItemConfig fromDic = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.m_nItemId, null);
            int itemDataCountBySid = BagManager.Inst.GetItemDataCountBySid(fromDic.id);
            // Shows the item name, a fixed use of 1 and the number owned, for example "Name:1/3".
            this.m_txtItemNum.text = string.Format("{0}:{1}/{2}", fromDic.name, 1, itemDataCountBySid);
        }

        private void OnBtnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HornWindow, null);
        }

        private void OnBtnSendClick()
        {
            // The window closes only inside the callback passed to SendHornInfo, after the success
            // tip.
            HornModel.Instance.SendHornInfo(this.m_kInputField.text, this.m_nItemId, delegate {
                PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_2", new object[0]), 0.5f, 0f, false);
                this.OnBtnCloseClick();
            });
        }

        private void OnChange(string content)
        {
            int inputLength = StringUtils.CharacterLength(this.m_kInputField.text);
            if (inputLength > (this.m_nMaxCount * 2))
            {
                this.m_kInputField.text = this.m_kInputField.text.Substring(0, this.m_nMaxCount);
            }
            else
            {
                // Words are counted as half of the StringUtils.CharacterLength value, rounded up.
                // With a limit of 50 and a length of 7, usedWords is 4 and 46 remain.
                int usedWords = Mathf.CeilToInt(((float) StringUtils.CharacterLength(this.m_kInputField.text)) * 0.5f);
                int remainingWords = this.m_nMaxCount - usedWords;
                this.m_txtWordNum.text = Lang.get("Horn_WordLimit", new object[] { remainingWords });
            }
        }
    }
}
