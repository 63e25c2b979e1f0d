/*
 * Drives a nickname-change dialog. OnAwake finds the child widgets by path. OnStart reads five
 * start arguments from the window manager, wires the buttons and the input, and fills in the cost
 * line through RefreshInfo. Each edit of the input re-runs local checks that set mIsValid and a
 * hint text. The confirm button then closes the window, cleans up rejected text with a float tip,
 * or passes the accepted name to the caller's callback, which is left to carry out the rename.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    public class ChangeNickNameWindow : AorWindowBase
    {
        private AorWindowBase mThisWindowBase;
        private AorInputField mInputField;
        private Text mInputPlaceHolder;
        private AorButton mEnsureBtn;
        private Text mCostNum;
        private GameObject mCostIcon;
        private AorButton mCloseBtn;
        private Text mHintTip;

        /// <summary>
        /// 本地检测 目标是否合法
        /// </summary>
        bool mIsValid = false;
        /// <summary>
        /// 改名花费
        /// </summary>
        int mCostIngot;
        /// <summary>
        /// 是否可改名
        /// </summary>
        bool mIsCanChange = true;
        /// <summary>
        /// 改名剩余时间
        /// </summary>
        int mNextChangeTime = -1;
        /// <summary>
        /// 改名提示
        /// </summary>
        string mHintString;
        /// <summary>
        /// 已改名次数
        /// </summary>
        int mChangeTimes = -1;

        /// <summary>
        /// Caller-supplied handler that receives the accepted name. It comes from the fifth start
        /// argument and may be null, in which case confirming a valid name does nothing.
        /// </summary>
        HonorCore.Misc.CallBack<string> SureCallBack;

        public override void OnAwake()
        {
            base.OnAwake();
            mThisWindowBase = this.transform.GetComponent<AorWindowBase>();
            mInputField = this.transform.Find("Confirm/InputField").GetComponent<AorInputField>();
            mInputPlaceHolder = mInputField.transform.Find("Placeholder").GetComponent<Text>();
            mEnsureBtn = this.transform.Find("Confirm/EnsureBtn/Btn").GetComponent<AorButton>();
            mCostNum = this.transform.Find("Confirm/EnsureBtn/Info/Cost").GetComponent<Text>();
            mCostIcon = this.transform.Find("Confirm/EnsureBtn/Info/Icon").gameObject;
            mCloseBtn = this.transform.Find("Confirm/Background/CloseBtn").GetComponent<AorButton>();
            mHintTip = this.transform.Find("Confirm/HintTip").GetComponent<Text>();

            // Default wait in seconds: the global interval setting, read as hours, times
            // ONE_HOUR_SECOND. OnStart overwrites it with the third start argument, so this value
            // only stands until OnStart runs.
            mNextChangeTime = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickInterval)) * GameUtils.ONE_HOUR_SECOND;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The start arguments are positional: hint text, ingot cost, next change time, change
            // count, callback. The unboxing casts to int throw if those slots hold anything but a
            // boxed int.
            var _Args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ChangeNickNameWindow);

            mHintString = (string)_Args[0];
            mCostIngot = (int)_Args[1];
            mNextChangeTime = (int)_Args[2];
            mChangeTimes = (int)_Args[3];
            SureCallBack = _Args[4] as HonorCore.Misc.CallBack<string>;

            mEnsureBtn.onClick.AddListener(OnEnsureBtn);
            mInputField.onValueChange.AddListener(OnCheckInvalid);
            mCloseBtn.onClick.AddListener(OnCloseBtn);

            RefreshInfo();
        }
        
        /// <summary>
        /// 刷新改名窗口内容
        /// </summary>
        private void RefreshInfo()
        {
            // Every refresh starts from an enabled state; only a negative change count turns
            // mIsCanChange off below.
            mIsCanChange = true;

            mInputField.interactable = true;

            mInputPlaceHolder.text = mHintString;

            mCostNum.gameObject.SetActive(true);
            mCostIcon.SetActive(false);

            // A change count of zero shows a localized tip in place of a price. A positive count
            // shows the ingot cost, purple when the player has enough and red when not, plus the
            // currency icon. For example, a cost of 100 with 50 on hand shows a red "100".
            if (mChangeTimes == 0)
            {
                mCostNum.text = Lang.get("ChangeNickName_Tip10");
            }
            else if (mChangeTimes > 0)
            {
                mCostNum.text = ColorTools.HandlerTextAddColor( PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, mCostIngot)?  ColorTools.Color_NewPurple: ColorTools.Color_NewRed, mCostIngot.ToString());
                mCostIcon.SetActive(true);
            }
            else
            {
                // A negative count, including the -1 default, is treated as an error: the window
                // stays open, but confirming just closes it.
                Debug.LogError("这里有错");
                mIsCanChange = false;
            }
        }

        // 本地判断合法性
        private void OnCheckInvalid(string _InputString)
        {
            // 3本地判断输入框是否为空
            if (string.IsNullOrEmpty(_InputString))
            {
                // Empty input is rejected first, so the later DenyWordModel checks never see an
                // empty string.
                mIsValid = false;
                mHintTip.text = Lang.get("ChangeNickName_Tip1");
            }
            // 2本地判断敏感词
            else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputString))
            {
                // Deny words, spaces and special characters all show the same Tip2 hint, so the
                // user is not told which check failed; OnEnsureBtn tells them apart when
                // confirming.
                mIsValid = false;
                mHintTip.text = Lang.get("ChangeNickName_Tip2");
            }
            // 2本地判断空格
            else if (DenyWordModel.Instance.IsExistSpace(_InputString))
            {
                mIsValid = false;
                mHintTip.text = Lang.get("ChangeNickName_Tip2");
            }
            //特殊字符
            else if (DenyWordModel.Instance.HasSpecialCharcter(_InputString))
            {
                mIsValid = false;
                mHintTip.text = Lang.get("ChangeNickName_Tip2");
            }
            // 4本地判断可改名
            else if (_InputString == PlayerModel.Inst.Nickname)
            {
                // Compared with the current nickname by exact, case-sensitive string equality, so
                // "Abc" counts as a different name from "abc".
                mIsValid = false;
                mHintTip.text = Lang.get("ChangeNickName_Tip3");
            }
            else
            {
                // 5新名字可用
                mIsValid = true;
                // An empty hint marks acceptance. mIsValid is the only state OnEnsureBtn reads to
                // decide whether to invoke the callback.
                mHintTip.text = "";
            }
        }

        private void OnEnsureBtn()
        {
            // 1冷却到了可用
            if (!mIsCanChange)
            {
                // When RefreshInfo found a negative change count, confirming only closes the
                // window.
                OnCloseBtn();
            }
            else
            {
                //不合法
                if (!mIsValid)
                {
                    //-----------------先区分空格特殊字符排除----------
                    //空格
                    if (DenyWordModel.Instance.IsExistSpace(mInputField.text))
                    {
                        // The order here differs from OnCheckInvalid: spaces first, then special
                        // characters, then deny words. Each branch writes a cleaned version back
                        // into the input and shows a float tip, and only the first matching kind
                        // is cleaned per click.
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                        mInputField.text = DenyWordModel.Instance.ReplaceSpace(mInputField.text);
                    }
                    //特殊字符
                    else if (DenyWordModel.Instance.HasSpecialCharcter(mInputField.text))
                    {
                        mInputField.text = DenyWordModel.Instance.ReplaceSpecialCharcter(mInputField.text);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                    }
                    //--------------忽略无效字符 屏蔽字检查--------------
                    else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mInputField.text))
                    {
                        // The replacement returns a pair: Key is the masked text written back to
                        // the input, and Value is the matched word inserted into the tip.
                        var res = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mInputField.text);
                        mInputField.text = res.Key;
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecWord", res.Value));
                    }else
                    if (string.IsNullOrEmpty(mInputField.text))
                    {
                        mIsValid = false;
                        PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip1"), 0.5f);
                    }
                    else
                    {
                        // Input that passes these checks but is still invalid, such as the
                        // unchanged current nickname, gets the generic Tip7 float tip.
                        PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip7"), 0.5f);
                    }
                }
                else
                {
                    //合法就是可用了…合法肯定可用 直接改名结束
                    if (SureCallBack != null)
                    {
                        // The name is passed exactly as typed. The window does not close here, so
                        // closing after a successful rename is up to the callback.
                        SureCallBack.Invoke(mInputField.text);
                    }
                }
            }
        }

        private void OnCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeNickNameWindow);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


    }
}
