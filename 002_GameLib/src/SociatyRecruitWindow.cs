/*
 * Lets an alliance manager edit the alliance's public recruiting notice and its join conditions:
 * whether applications need review, and a minimum player level. OnAwake caches the window parts.
 * OnStart requests the current conditions from the server and builds the toggle and level controls
 * only after they arrive. Meanwhile the notice field starts read-only, showing the stored notice.
 * The write button unlocks the field and swaps in the send button, and SendClick checks length and
 * denied words before saving. m_needApply and m_needPlayerLevel are shared by the controls and
 * SureClick, which sends them when the window is closed.
 */
using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SociatyRecruitWindow : AorWindowBase
    {
        private AorWindowBase m_AorWindowBase;
        private AorButton m_close;

        /// <summary>
        /// 1 when applications need review, otherwise 0; the toggle keeps it in step.
        /// </summary>
        private int m_needApply;
        private int m_applySet;
        /// <summary>
        /// Minimum player level, held between 0 and 60 by the level controls.
        /// </summary>
        private int m_needPlayerLevel;
        private int m_oldNeedPlayerLevel;
        /// <summary>
        /// Set once the server's conditions arrive; until then SureClick closes the window without
        /// sending anything.
        /// </summary>
        private bool m_conditionLoaded;

        private Transform m_Transform;

        InputField mInputField;
        AorRawImage mBG;
        AorButton mWriteBtn;
        AorButton mSendBtn;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            m_AorWindowBase = GetComponent<AorWindowBase>();
            Transform window = transform.Find("Window#");
            mBG = window.GetChild<AorRawImage>("Background");
            m_close = window.Find("Background/closeBtn").GetComponent<AorButton>();
            mInputField = m_Transform.Find("Window#/Panel/InputField").GetComponent<InputField>();

            mWriteBtn = window.GetChild<AorButton>("Panel/BtnWriteNotice");
            mSendBtn = window.GetChild<AorButton>("Panel/BtnSendNotice");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
            // Reply elements 0 to 2 are read as strings and converted to ints. The controls are
            // built only in this callback, so they never show values before the server's.
            GameNetBase.getNet<SociatySystemNet>().GetCondition( SociatySystemModel.Inst.MySociatyData.Uid,
                new CallBack<ErlArray>(erlArray =>
                {
                     //公会是否需要审核
                    m_needApply = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
                    //自动通过失败人数
                    m_applySet = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
                    //限制玩家等级
                    m_needPlayerLevel = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
                    m_oldNeedPlayerLevel = m_needPlayerLevel;
                    m_conditionLoaded = true;

                    Init();
                    // From here on the close button has two listeners. SureClick was added first,
                    // so it sends the conditions, and then Close closes the window without waiting
                    // for the reply.
                    m_close.onClick.AddListener(Close);
                }));

            mWriteBtn.onClick.AddListener(WriteClick);
            mSendBtn.onClick.AddListener(SendClick);

            // Closing sends the conditions once they have loaded, so leaving the window saves them.
            m_close.onClick.AddListener(SureClick);
            mInputField.text = SociatySystemModel.Inst.MySociatyData.publicNotice;
            // The notice stays read-only until WriteClick enables the field.
            mInputField.enabled = false;
            mInputField.onValidateInput = _OnValidateInput;
        }

        /// <summary>
        /// Runs for each typed character; returning '\0' makes the InputField reject it. With 150
        /// GameUtils input units already typed, any further character is refused.
        /// </summary>
        char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (GameUtils.GetStringInputLength(text + addedChar.ToString()) > 150)
            {
                return '\0';
            }
            return addedChar;
        }

        void WriteClick()
        {
            mInputField.enabled = true;
            mInputField.Select();
            mWriteBtn.gameObject.SetActive(false);
            mSendBtn.gameObject.SetActive(true);
        }

        void SendClick()
        {
            // The length is checked again here as well as in _OnValidateInput before anything is
            // sent.
            int length = GameUtils.GetStringInputLength(mInputField.text);
            if (length > 150)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_5"), 0.5f, 0, false);
                return;
            }

            // Denied words are masked in the field and listed in a popup. The notice is not sent,
            // so the player must press send again with the masked text.
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mInputField.text))
            {
                var pair = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mInputField.text);
                mInputField.text = pair.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", pair.Value), "", "", "", 0);
                return;
            }
            string recruit = mInputField.text;
            // Only after the server confirms does the model's notice change, the field lock again
            // and the write button return.
            GameNetBase.getNet<SociatySystemNet>().SetNotice(1, recruit,
                new CallBack(() =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip6"), 0.5f, 0, false);
                    SociatySystemModel.Inst.MySociatyData.publicNotice = recruit;
                    mInputField.enabled = false;
                    mWriteBtn.gameObject.SetActive(true);
                    mSendBtn.gameObject.SetActive(false);

                    // Change time and watch time for the public notice are both set to the same
                    // current Unix time.
                    SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(HonorCore.Time.TimeKit.GetNowUnixTime());
                    SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Public(HonorCore.Time.TimeKit.GetNowUnixTime());
                    mInputField.text = SociatySystemModel.Inst.MySociatyData.publicNotice;
                }));
        }

        private void Init()
        {
            Transform upRootTr = m_Transform.Find("Window#/Panel/UpRoot");
            Toggle upRootToggle = upRootTr.Find("toggle").GetComponent<Toggle>();

            initUpRoot();
            initDownRoot();

            // Set after initUpRoot has registered its listener, so any change of isOn here also
            // runs that listener and updates the on and off images.
            upRootToggle.isOn = m_needApply == 1;
        }

        private void initUpRoot()
        {
            Transform upRootTr = m_Transform.Find("Window#/Panel/UpRoot");
            Toggle toggleBox = upRootTr.Find("toggle").GetComponent<Toggle>();
            GameObject onGo = toggleBox.transform.Find("on").gameObject;
            GameObject offGo = toggleBox.transform.Find("off").gameObject;
            bool isOn = m_needApply == 1;
            onGo.SetActive(isOn);
            offGo.SetActive(!isOn);
            // Normalises any value other than 1 to 0, so a stored 2 becomes 0.
            m_needApply = isOn ? 1 : 0;

            toggleBox.onValueChanged.RemoveAllListeners();
            toggleBox.onValueChanged.AddListener(s =>
            {
                onGo.SetActive(s);
                offGo.SetActive(!s);
                m_needApply = s ? 1 : 0;
            });
        }

        private void initDownRoot()
        {
            Transform downRootTr = m_Transform.Find("Window#/Panel/DownRoot");
            Transform playerLevelRootTr = null;
            playerLevelRootTr = downRootTr.transform.Find("root1_0");
            // The player level limit is allowed from 0 to 60.
            initPlayerLevelRoot(playerLevelRootTr, 0, 60);
        }

        private void initPlayerLevelRoot(Transform root, int min, int max)
        {
            AorButton leftBtn = root.Find("leftBtn").GetComponent<AorButton>();
            AorButton rightBtn = root.Find("rightBtn").GetComponent<AorButton>();
            InputField mField = root.Find("TextBg").GetComponent<InputField>();
            mField.text = m_needPlayerLevel.ToString();
            // Typed text is clamped into range and written back, so typing 75 becomes 60. Empty
            // text is ignored, so the field can be cleared while typing and m_needPlayerLevel
            // keeps its last value.
            mField.onValueChanged.AddListener(str =>
            {
                if (!string.IsNullOrEmpty(str))
                {
                    int typedLevel = StringUtils.ToInt(str);
                    m_needPlayerLevel = typedLevel > max ? max : (typedLevel < min ? min : typedLevel);
                    mField.text = m_needPlayerLevel.ToString();
                }
            });

            UIUtils.JustAddOneButtonEvent(leftBtn, () =>
            {
                // Steps by one and then clamps, so pressing left at 0 stays at 0 and pressing
                // right at 60 stays at 60.
                m_needPlayerLevel--;
                m_needPlayerLevel = Mathf.Clamp(m_needPlayerLevel, min, max);
                mField.text = m_needPlayerLevel.ToString();
            });
            UIUtils.JustAddOneButtonEvent(rightBtn, () =>
            {
                m_needPlayerLevel++;
                m_needPlayerLevel = Mathf.Clamp(m_needPlayerLevel, min, max);
                mField.text = m_needPlayerLevel.ToString();
            });
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyRecruitWindow);
        }

        /// <summary>
        /// 设置入盟条件
        /// </summary>
        void SureClick()
        {
            if (!m_conditionLoaded)
            {
                Close();
                return;
            }
            // Sends the review flag, the fixed value 1 and the level limit. The window closes when
            // the server confirms.
            GameNetBase.getNet<SociatySystemNet>().SetCondition(m_needApply, 1,
                m_needPlayerLevel, new CallBack(() =>
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyRecruitWindow);
                }));
        }
    }
}
