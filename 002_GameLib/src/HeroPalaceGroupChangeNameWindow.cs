/*
 * Window for renaming the hero palace group whose id is HeroPalaceModel.Instance.mCurGroupID.
 * OnAwake finds the child controls, and OnStart loads the background, wires the buttons and adds a
 * per-keystroke length limit. Confirm checks the text locally, then sends it to the server. Only
 * after the server callback does it store the name in the local group, notify listeners and close.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    class HeroPalaceGroupChangeNameWindow : AorWindowBase
    {
        private Transform mContent;                   //主容器

        private AorButton mClose;                       //关闭按钮
        private AorButton mSure;                        //确定按钮
        private AorButton mCancle;                      //取消按钮
        private AorInputField mInputField;            //输入框
        private AorRawImage mBG;

        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mBG = UIUtils.GetChild<AorRawImage>(mContent, "Background", true);
            mClose = UIUtils.GetChild<AorButton>(mContent, "closeBtn", true);
            mSure = UIUtils.GetChild<AorButton>(mContent, "Sure", true);
            mCancle = UIUtils.GetChild<AorButton>(mContent, "Cancle", true);
            mInputField = UIUtils.GetChild<AorInputField>(mContent, "InputField", true);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
            mClose.onClick.AddListener(CloseClick);
            mCancle.onClick.AddListener(CloseClick);
            mSure.onClick.AddListener(SureClick);
            // The validator runs for each typed character and decides whether it is kept.
            mInputField.onValidateInput = delegate (string text, int charIndex, char addedChar)
            {
                return _OnValidateInput(text, charIndex, addedChar);
            };
        }



        /// <summary>
        /// 输入
        /// </summary>
        /// <returns></returns>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            // Returning '\0' makes the input field drop the character, so typing stops once
            // GameUtils.GetStringInputLength would pass 10.
            if (GameUtils.GetStringInputLength(text + addedChar) > 10)
            {
                return '\0';
            }
            return addedChar;
        }

        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupChangeNameWindow);
        }

        /// <summary>
        /// Checks run in order, and the first failure shows its tip and stops: empty, deny words,
        /// spaces, special characters, length above 10, length below 1. All three character checks
        /// share one tip.
        /// </summary>
        private void SureClick()
        {
            if (string.IsNullOrEmpty(mInputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip1"));
                return;
            }
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mInputField.text))    //敏感词
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip2"));
                return;
            }
            if (DenyWordModel.Instance.IsExistSpace(mInputField.text))      //有空格
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip2"));
                return;
            }
            if(DenyWordModel.Instance.HasSpecialCharcter(mInputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip2"));
                return;
            }

            int num = GameUtils.GetStringInputLength(mInputField.text);
            if (num > 10)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"));
                return;
            }
            if (num < 1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"));
                return;
            }

            GameNetBase.getNet<HeroPalaceNet>().HeroPalaceGroupChangeName((int)HeroPalaceModel.Instance.mCurGroupID, mInputField.text, new CallBack(() =>
            {
                // The stored name is read from the input field when the callback runs, not when
                // the request is sent.
                HeroPalaceModel.Instance.FindGroupDataByID(HeroPalaceModel.Instance.mCurGroupID).mName = mInputField.text;
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceChangeName_Tip6"));
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceRefresh, HeroPalaceModel.Instance.mCurGroupID);
                CloseClick();
            }));
        }
    }
}
