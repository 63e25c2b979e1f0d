/*
 * Lets the player compose and send a mail. StartArgs[0] is the mail type as an int, and an
 * optional StartArgs[1] is the recipient. OnAwake caches the input fields and buttons. OnStart
 * reads the start arguments, loads the background, locks the recipient field according to the type
 * and attaches a per-character length validator to the content. Sending checks the content, both
 * lengths and deny words in that order, then calls MailNet and closes the window on success.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class WriteMailWindow : AorWindowBase
    {
        /// <summary>
        /// Only the values 1 and 0 change the recipient field in InitView. Any other type leaves it
        /// editable and empty.
        /// </summary>
        private int m_type = 1;
        private AorButton m_BtnSend;
        private InputField mReceiverInputField;
        private AorInputField mTitleInputField;
        private InputField mContentInputField;
        private AorRawImage mBG;
        private AorButton mClose;

        /// <summary>
        /// These are the maximum title and body lengths as measured by StringUtils.CharacterLength
        /// in SendBtn. The body limit also sets the counter's denominator.
        /// </summary>
        private readonly int m_titleLength = 20;
        private readonly int m_contentLength = 300;
        private string m_Recipient;
        private Text m_remainCount;
        private Transform m_Transform;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            m_remainCount = m_Transform.Find("Window#/Content/remainCount").GetComponent<Text>();
            mReceiverInputField = base.transform.Find("Window#/Recipient/InputField").GetComponent<InputField>();
            mTitleInputField = base.transform.Find("Window#/Theme/InputField").GetComponent<AorInputField>();
            mContentInputField = base.transform.Find("Window#/Content/InputField").GetComponent<InputField>();

            AorButton mClose = m_Transform.Find("Window#/Background/closeBtn/close").GetComponent<AorButton>();
            mClose.onClick.AddListener(Close);
            m_BtnSend = m_Transform.Find("Window#/BtnSend").GetComponent<AorButton>();
            mBG = UIUtils.GetChild<AorRawImage>(m_Transform, "Window#/Background", true);
        }


        protected override void OnStart()
        {

            base.OnStart();

            // StartArgs[0] must be a boxed int, because the unboxing cast throws for any other
            // type. StartArgs[1] is optional and read with ToString.
            m_type = (int)(StartArgs[0]);

            if (StartArgs.Length > 1)
            {
                m_Recipient = StartArgs[1].ToString();
            }

            mBG.LoadImage("Texture/Common/bg_common_01");

            InitView();

            mContentInputField.onValidateInput = _OnValidateInput;
            // The counter starts at "0/300" and is then updated by _OnValidateInput.
            m_remainCount.text = 0 + "/" + m_contentLength;


        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.WriteMailWindow, null);
        }

        private void InitView()
        {

            // Type 1 shows a fixed localized recipient and type 0 shows the passed recipient. Both
            // lock the field against editing.
            if (m_type.Equals(1))
            {
                mReceiverInputField.text = Lang.get("WriteMailWindow_1");
                mReceiverInputField.enabled = false;
            }
            else if (m_type.Equals(0))
            {
                mReceiverInputField.text = m_Recipient;
                mReceiverInputField.enabled = false;
            }
            UIUtils.JustAddOneButtonEvent(m_BtnSend, SendBtn);
        }


        protected override void OnUpdate()
        {
            base.OnUpdate();
        }
        /// <summary>
        /// Runs for each character typed. If the text plus the new character would measure over 300
        /// by GetStringInputLength, it returns '\0', which makes the InputField drop the character,
        /// and the counter keeps its value. Otherwise the counter shows the new length, for example
        /// "120/300".
        /// </summary>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (GameUtils.GetStringInputLength(text + addedChar.ToString()) > 300)
            {
                return '\0';
            }
            m_remainCount.text = GameUtils.GetStringInputLength(text + addedChar.ToString()) + "/" + m_contentLength;
            return addedChar;
        }
        /// <summary>
        /// 发送按钮
        /// </summary>
        private void SendBtn()
        {
            // The checks run in order, and the first one that fails shows its message and stops
            // the send.
            if (string.IsNullOrEmpty(mContentInputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_3"));
                return;
            }
            if (StringUtils.CharacterLength(mTitleInputField.text) > m_titleLength)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_4"));
                return;
            }
            if (StringUtils.CharacterLength(mContentInputField.text) > m_contentLength)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_5"));
                return;
            }

            // If the title contains a deny word, the field is replaced with its masked version
            // (Key), a popup lists the masked word (Value), and sending stops so the player can
            // press send again.
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mTitleInputField.text))
            {
                var replacedTitle = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mTitleInputField.text);
                mTitleInputField.text = replacedTitle.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", replacedTitle.Value));

                return;
            }


            // The content goes through the same deny-word handling as the title: it is masked in
            // place and sending stops.
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mContentInputField.text))
            {
                var replacedContend = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mContentInputField.text);
                mContentInputField.text = replacedContend.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", replacedContend.Value));
                return;
            }

            // The typed title is only validated above, and the literal "null" is what gets sent.
            mTitleInputField.text = "null";//服务器如果该值为空会报错；
            // On success, a tip is shown and the window closes. On failure, the window stays open.
            GameNetBase.getNet<MailNet>().SendMail(m_type, mTitleInputField.text, mContentInputField.text, "0", delegate()
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_2"));
                Close();
            });

        }
    }
}
