/*
 * Lets the club president rename club positions. OnStart clones one input field per position into
 * four containers and wraps each in an InputItem that remembers the current name. On confirm,
 * SureClick walks those items in creation order, validates each changed one and joins the changes
 * into one comma-separated string for the server. Once the server answers, it raises the
 * position-change event and closes the editor window. InputItem also caps typing at ten length
 * units, and when validation fails it shows a message and may rewrite the field's text.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class SociatyPosNameEditorWidget : MonoSwitch
    {
        private Transform mContent;
        private Transform mInput;
        private AorButton mSure;
        /// <summary>
        /// Holds items in creation order: President, types 1 to 7, Elite, then Normal. SureClick
        /// sends changes in this same order.
        /// </summary>
        private List<InputItem> list = new List<InputItem>();
        private Transform mItemInputRoot1;
        private Transform mItemInputRoot2;
        private Transform mItemInputRoot3;
        private Transform mItemInputRoot4;

        public override void OnAwake()
        {
            base.OnAwake();

            mContent = UIUtils.GetChild(transform, "Content");
            mInput = UIUtils.GetChild(mContent, "Pre/InputField");

            mItemInputRoot1 = UIUtils.GetChild(mContent, "Item1/Input");
            mItemInputRoot2 = UIUtils.GetChild(mContent, "Item2/Input");
            mItemInputRoot3 = UIUtils.GetChild(mContent, "Item3/Input");
            mItemInputRoot4 = UIUtils.GetChild(mContent, "Item4/Input");

            mSure = UIUtils.GetChild<AorButton>(mContent, "sure");

            mSure.onClick.AddListener(SureClick);
            // Only the president sees the confirm button, and InputItem makes the fields read-only
            // for everyone else.
            mSure.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitItem(SociatyPositionType.President, mItemInputRoot1);

            // Enum values 1 through 7 all share the fourth container.
            for (int i = 1; i <= 7; i++)
            {
                InitItem((SociatyPositionType) i, mItemInputRoot4);
            }

            InitItem(SociatyPositionType.Elite, mItemInputRoot2);
            InitItem(SociatyPositionType.Normal, mItemInputRoot3);
        }

        private void InitItem(SociatyPositionType type, Transform root)
        {
            GameObject go = UIUtils.AddChild(mInput.gameObject, root);
            InputItem inputItem = new InputItem(go);
            inputItem.Init(type);
            list.Add(inputItem);
        }

        /// <summary>
        /// Stops at the first changed item that fails validation. Unchanged items are only counted,
        /// so the result depends on that count as well as on the validated entries.
        /// </summary>
        private void SureClick()
        {
            string str = "";
            bool isNull = false;
            bool isOk = true;
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].IsChangeName())
                {
                    if (!list[i].OnCheckEdit())
                    {
                        isOk = false;
                        break;
                    }

                    var changeEntry = list[i].GetChangeEntry();
                    if (!string.IsNullOrEmpty(changeEntry))
                    {
                        // Each entry is "type,name" followed by a comma, so renaming types 1 and 2
                        // to Alpha and Beta sends "1,Alpha,2,Beta,".
                        str += changeEntry + ",";
                    }
                    else
                    {
                        isNull = true;
                        break;
                    }

                }
                else
                {
                    index++;
                }

            }

            // If every item is unchanged, nothing is sent.
            if (index == list.Count)
            {
                isOk = false;
            }

            // A failed validation returns here without a message, because OnCheckEdit has already
            // shown its own.
            if (!isOk)
                return;

            if (isNull)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("SociatyNameEditor1"), "","","",0);
                return;
            }

            // Listeners are told and the editor window is closed only when the server replies.
            GameNetBase.getNet<SociatySystemNet>().SetSociatyPosName(str, () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditorWindow);
            });
        }
    }


    /// <summary>
    /// Wraps one cloned input field for a single position. It tracks the original name and the
    /// latest text so that edits can be detected and checked.
    /// </summary>
    class InputItem
    {
        private AorInputField m_inputName;
        private AorText mPlaceholder;
        private AorText mText;
        private SociatyPositionType mType;
        /// <summary>
        /// Name captured at Init; it is the baseline for IsChangeName.
        /// </summary>
        private string mOldContentText;
        /// <summary>
        /// Latest text, set by Init, by accepted keystrokes and by OnCheckEdit.
        /// </summary>
        private string contentText;
        private AorImage mBG;
        public InputItem(GameObject go)
        {
            m_inputName = go.GetComponent<AorInputField>();
            mPlaceholder = UIUtils.GetChild<AorText>(go.transform, "Placeholder");
            mText = UIUtils.GetChild<AorText>(go.transform, "Text");
            mBG = go.GetComponent<AorImage>();

            m_inputName.onValidateInput = _OnValidateInput;
        }

        /// <summary>
        /// Unity's InputField drops a character when validation returns '\0', so typing stops once
        /// GameUtils.GetStringInputLength of text plus the new character exceeds 10. Accepted text
        /// is stored in contentText, so IsChangeName sees edits as they are typed.
        /// </summary>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (GameUtils.GetStringInputLength(text + addedChar) > 10)
            {
                return '\0';
            }
            contentText = text + addedChar;
            return addedChar;
        }

        public void Init(SociatyPositionType type)
        {
            mType = type;
            // GetHashCode on the enum yields its integer value, which indexes PositionNameList.
            var index = type.GetHashCode();
            mPlaceholder.text = SociatySystemModel.Inst.PositionNameList[index];
            mOldContentText = SociatySystemModel.Inst.PositionNameList[index];
            contentText = SociatySystemModel.Inst.PositionNameList[index];
            // Only the president can edit, and the background sprite is chosen by the same check.
            m_inputName.interactable = SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President;
            string bgStr = SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President
                ? "case_Input_01"
                : "bg_chat_01";
            mBG.LoadImage("Atlas/Common/RGB/Common_RGB", bgStr);
        }

        /// <summary>
        /// Compares against the Init-time name, so typing the original name back counts as
        /// unchanged.
        /// </summary>
        public bool IsChangeName()
        {
            return mOldContentText != contentText;
        }

        public string GetChangeEntry()
        {
            return (int) mType + "," + contentText;
        }

        public bool OnCheckEdit()
        {
            // Re-reads the field, so the checks and any later GetChangeEntry use exactly what is
            // displayed.
            contentText = m_inputName.text;

            if (m_inputName.text.Equals(string.Empty))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyNameEditor1"));
                return false;
            }

            // Names must measure 3 to 10 length units; a length of 2 or of 11 fails, each with its
            // own message.
            int inputLength = GameUtils.GetStringInputLength(contentText);
            if (inputLength < 3)
            {
                PopViewManager.Instance.ShowFloatView(contentText + Lang.get("JoinSociatyWindow_11"));
                return false;
            }
            if (inputLength > 10)
            {
                PopViewManager.Instance.ShowFloatView(contentText + Lang.get("JoinSociatyWindow_10"));
                return false;
            }
            // For spaces, special characters and deny words, the field is rewritten with the
            // cleaned or masked text and false is returned. The user sees the replacement and must
            // confirm again.
            if (DenyWordModel.Instance.IsExistSpace(m_inputName.text))
            {
                PopViewManager.Instance.ShowFloatView(contentText + Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                m_inputName.text = DenyWordModel.Instance.ReplaceSpace(contentText);
                contentText = m_inputName.text;
                return false;
            }
            if (DenyWordModel.Instance.HasSpecialCharcter(m_inputName.text))
            {
                m_inputName.text = DenyWordModel.Instance.ReplaceSpecialCharcter(m_inputName.text);
                PopViewManager.Instance.ShowFloatView(m_inputName.text + Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                contentText = m_inputName.text;
                return false;
            }
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(m_inputName.text))
            {
                var kv = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(m_inputName.text);
                m_inputName.text = kv.Key;
                PopViewManager.Instance.ShowPopView(m_inputName.text + Lang.get("Tips_HasDenyWord_SpecWord", kv.Value), "", "", "", 0);
                contentText = m_inputName.text;
                return false;
            }

            return true;
        }
    }
}
