/*
 * Edits the player's own sociaty: its flag, country, full name and short name NameSX, all read
 * from and written back to SociatySystemModel.Inst.MySociatyData. OnAwake caches the shared
 * change-name panel, and OnStart draws the current values and wires the buttons. The country and
 * flag buttons open child windows and pass them callbacks that redraw this window's icons. Both
 * name buttons open the same panel through OpenChangeName, which sets the ChangeType, price and
 * input validator that OnBtnChangeNameClick later reads. The price colour follows resource updates
 * through an OnResUpdate listener added in OnStart and removed in OnDestroy.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.Asset;
#pragma warning disable CS0618 //忽略Unity提示接口过时警告

namespace GameLib
{
    public class SociatyEditWindow : AorWindowBase
    {
        /// <summary>
        /// The component looked up on this transform in OnStart; only its StartArgs are read.
        /// </summary>
        private AorWindowBase mAorWindowBase;

        private AorButton closeBtn;
        private AorButton editFlagBtn;
        private AorButton editCountryBtn;
        private AorButton editNameBtn;
        private Transform iconRoot;
        private Transform countryRoot;
        private AorImage mCountry;

        /// <summary>
        /// Optional callback taken from StartArgs[0]. The close button invokes it before closing,
        /// and it stays null when no args were passed.
        /// </summary>
        private CallBack mCallBack;

        /// <summary>
        /// Rename price parsed from config in OpenChangeName; it stays 0 until the panel is first
        /// opened, so an UpdateGold call before that compares against 0.
        /// </summary>
        int changeNameCost = 0;

        AorText cost;
        AorText mPlaceholderSX;
        AorText mPlaceholder;

        AorText mChangeNameTittle;
        /// <summary>
        /// Root of the change-name panel shared by the name and NameSX edits; OpenChangeName shows
        /// it and CloseChangeNamePanel hides it.
        /// </summary>
        Transform mChangeName;
        AorButton mCloseChangeName;
        InputField _ChangeNameInput;
        AorText mChangeNameInputPlaceholder;

        public override void OnAwake()
        {
            base.OnAwake();

            mPlaceholder = transform.Find("root/EditPanel/editName/InputField/Placeholder").GetComponent<AorText>();
            mPlaceholderSX = transform.Find("root/EditPanel/editNameSX/InputField/Placeholder").GetComponent<AorText>();

            // These change-panel widgets are cached here so OpenChangeName and
            // OnBtnChangeNameClick can use them. editNameBtn is found under ChangeName and is the
            // panel's confirm button, not one of the two edit buttons wired in OnStart.
            mChangeName = transform.Find("root/ChangeName");
            mChangeNameTittle = transform.Find("root/ChangeName/Txt_Title").GetComponent<AorText>();
            mCloseChangeName = transform.Find("root/ChangeName/Close").GetComponent<AorButton>();
            _ChangeNameInput = transform.Find("root/ChangeName/InputField").GetComponent<InputField>();
            editNameBtn = transform.Find("root/ChangeName/changeBtn/Btn").GetComponent<AorButton>();
            cost = transform.Find("root/ChangeName/changeBtn/TextNum").GetComponent<AorText>();
            mChangeNameInputPlaceholder = transform.Find("root/ChangeName/InputField/Placeholder").GetComponent<AorText>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mAorWindowBase = transform.GetComponent<AorWindowBase>();
            // StartArgs is checked for null and length so the window can also open without a
            // callback.
            if (mAorWindowBase.StartArgs != null && mAorWindowBase.StartArgs.Length > 0)
            {
                mCallBack = mAorWindowBase.StartArgs[0] as CallBack;
            }
            iconRoot = transform.Find("root/EditPanel/editIcon/iconRoot");
            mCountry = transform.Find("root/EditPanel/editCountry/countryRoot/Icon").GetComponent<AorImage>();
            // Draws the current country once on open; countryCallback below reloads it from the
            // current model value when invoked.
            CountryModel.Inst.LoadCountry(mCountry, SociatySystemModel.Inst.MySociatyData.Country);

            countryRoot = transform.Find("root/EditPanel/editCountry/countryRoot");


            closeBtn = transform.Find("root/Background/closeBtn/close").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(closeBtn, () => {

                // The caller's callback runs before CloseUI is called.
                if (mCallBack != null)
                {
                    mCallBack();
                }

                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditWindow);
            });
            this.mCloseChangeName.onClick.AddListener(CloseChangeNamePanel);

            editCountryBtn = transform.Find("root/EditPanel/editCountry/Btn").GetComponent<AorButton>();
            // Handed to SociatyEditCountryWindow; when invoked it reloads the icon from the
            // current MySociatyData.Country.
            CallBack countryCallback = new CallBack(() => {
                CountryModel.Inst.LoadCountry(mCountry, SociatySystemModel.Inst.MySociatyData.Country);
            });
            UIUtils.JustAddOneButtonEvent(editCountryBtn, () => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditCountryWindow, ELoadType.Default, countryCallback);
            });

            editFlagBtn = transform.Find("root/EditPanel/editIcon/Btn").GetComponent<AorButton>();
            CallBack flagCallback = new CallBack(() => {
                SociatyData.SetFlag(iconRoot, SociatySystemModel.Inst.MySociatyData.IconInfoData, true, true);
            });
            // Draws the flag once on open with the same call that flagCallback repeats later.
            SociatyData.SetFlag(iconRoot, SociatySystemModel.Inst.MySociatyData.IconInfoData, true, true);
            UIUtils.JustAddOneButtonEvent(editFlagBtn, () => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditFlagWindow, ELoadType.Default, flagCallback);
            });

            // The edit rows show the current names as placeholders; the success callbacks in
            // OnBtnChangeNameClick update them after a rename.
            this.mPlaceholderSX.text = SociatySystemModel.Inst.MySociatyData.NameSX;
            this.mPlaceholder.text = SociatySystemModel.Inst.MySociatyData.Name;

            AorButton btn = transform.Find("root/EditPanel/editName/Btn").GetComponent<AorButton>();
            AorButton btnSX = transform.Find("root/EditPanel/editNameSX/Btn").GetComponent<AorButton>();
            btn.onClick.AddListener(this.OpenChangeNamePanel);
            btnSX.onClick.AddListener(this.OpenChangeNameSXPanel);

            // Recolours the price whenever resources change. It is paired with RemoveEvent in
            // OnDestroy so the listener does not outlive the window.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, this.UpdateGold);
        }

        private void OpenChangeNamePanel()
        {
            OpenChangeName(0);
        }

        private void OpenChangeNameSXPanel()
        {
            OpenChangeName(1);
        }

        /// <summary>
        /// Only Res_Rmb updates matter. args[0] is cast to ResType, so the event must carry that as
        /// its first argument. The price turns green when changeNameCost is affordable and red
        /// otherwise.
        /// </summary>
        private void UpdateGold(params object[] args)
        {
            var resType = (ResType)args[0];
            if (resType != ResType.Res_Rmb)
                return;
            bool isEnough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, this.changeNameCost, false);
            cost.color = isEnough ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;
        }

        /// <summary>
        /// Validator for the full name; returning (char)0 makes the InputField drop the character.
        /// A keystroke is refused once the text including it would measure over 15 by
        /// GetStringInputLength, which matches the upper bound checked on submit.
        /// </summary>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            var length = GameUtils.GetStringInputLength(text + addedChar);
            if (length > 15)
            {
                return (char)0;
            }
            return addedChar;
        }
        /// <summary>
        /// Validator for NameSX. A character is dropped if CheckIsAllChienseName accepts it, if
        /// IsDigitOrNumber rejects it, or if the text including it would measure over 3.
        /// </summary>
        private char _OnValidateInputSX(string text, int charIndex, char addedChar)
        {
            if (DenyWordModel.Instance.CheckIsAllChienseName(addedChar.ToString()))
            {
                return (char)0;
            }
            if (!DenyWordModel.Instance.IsDigitOrNumber(addedChar.ToString()) || GameUtils.GetStringInputLength(text + addedChar) > 3)
            {
                return (char)0;
            }
            return addedChar;
        }
        void CloseChangeNamePanel()
        {
            mChangeName.gameObject.SetActive(false);
        }

        /// <summary>
        /// 0 selects the full name and 1 selects NameSX. OpenChangeName sets it, and
        /// OnBtnChangeNameClick reads it to pick the checks, the request type and the model field
        /// to update.
        /// </summary>
        private int ChangeType = 0;

        /// <summary>
        /// Configures the shared panel for one name type (title, price, price colour, validator and
        /// placeholder) and clears any earlier input.
        /// </summary>
        private void OpenChangeName(int type)
        {
            ChangeType = type;
            this.mChangeNameTittle.text = type == 0 ? Lang.get("JoinSociatyWindow_13") : Lang.get("SociatyInfoWindow_28");
            mChangeName.gameObject.SetActive(true);
            // The price comes from GlobalConfig entry 101. Its value is split on '+' and the
            // second part is the amount, so a value like "x+50" gives a cost of 50. The value must
            // contain '+' for costRmb[1] to exist.
            var costRmb = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(101).value.Split('+');
            this.changeNameCost = StringUtils.ToInt(costRmb[1]);
            this.cost.text = this.changeNameCost.ToString();
            bool isEnough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, this.changeNameCost, false);

            cost.color = isEnough ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;
            // Input is cleared on every open so text typed for the other name type does not carry
            // over.
            _ChangeNameInput.text = "";
            if (type == 0)
            {
                // The validator is swapped per type, so the same InputField enforces the 15 limit
                // for names and the 3-length IsDigitOrNumber rule for NameSX.
                _ChangeNameInput.onValidateInput = this._OnValidateInput;
                this.mChangeNameInputPlaceholder.text = SociatySystemModel.Inst.MySociatyData.Name;
            }
            else
            {
                _ChangeNameInput.onValidateInput = this._OnValidateInputSX;
                this.mChangeNameInputPlaceholder.text = SociatySystemModel.Inst.MySociatyData.NameSX;
            }
            // JustAddOneButtonEvent is called on each open. The confirm handler reads ChangeType
            // at click time, so it follows the latest type.
            UIUtils.JustAddOneButtonEvent(editNameBtn, OnBtnChangeNameClick);
        }

        /// <summary>
        /// Checks run in a fixed order: spaces, unchanged name, empty, deny words, balance, then
        /// length. Each failure shows a toast (the balance check fails silently) and returns.
        /// ChangeSociatyName is sent only when every check passes, and the model, coin balance and
        /// placeholders change only in its success callback.
        /// </summary>
        private void OnBtnChangeNameClick()
        {
            var c_name = _ChangeNameInput.text;
            if (DenyWordModel.Instance.IsExistSpace(c_name))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0);
                // The input is replaced with its space-stripped form for the player to resubmit;
                // nothing is sent.
                _ChangeNameInput.text = DenyWordModel.Instance.ReplaceSpace(c_name);
                return;
            }

            // An unchanged name is refused locally, so no request is sent for it.
            if ((ChangeType == 0 && c_name == SociatySystemModel.Inst.MySociatyData.Name) || (ChangeType == 1 && c_name == SociatySystemModel.Inst.MySociatyData.NameSX))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyEditWindow_2"), 0.5f, 0);
                return;
            }

            if (string.IsNullOrEmpty(c_name))
            {
                PopViewManager.Instance.ShowFloatView(ChangeType == 0 ? Lang.get("JoinSociatyWindow_12") : Lang.get("JoinSociatyWindow_Tips13"), 0.5f, 0);
                return;
            }

            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(c_name))
            {
                // The toast shows the matched words from replaceResult.Value and the method
                // returns without sending.
                var replaceResult = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(c_name);
                c_name = replaceResult.Key;
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecWord", replaceResult.Value), 0.5f, 0);
                
                return;
            }
            // Uses the two-argument CheckCoinEnough, unlike the colour checks that pass false;
            // this method returns without a toast of its own when the check reports false.
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, this.changeNameCost))
                return;
            // Full names must measure 3 to 15 by GetStringInputLength. NameSX must measure exactly
            // 3, because the checks below refuse both under 3 and over 3. For example, a NameSX
            // measuring 2 gets JoinSociatyWindow_11 and one measuring 4 gets JoinSociatyWindow_10.
            var length = GameUtils.GetStringInputLength(c_name);
            if (ChangeType == 0)
            {
                if (length < 3)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"), 0.5f, 0);
                    return;
                }
                if (length > 15)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"), 0.5f, 0);
                    return;
                }

                GameNetBase.getNet<SociatySystemNet>().ChangeSociatyName(c_name, ChangeType, new CallBack(() =>
                {
                    // c_name is captured by the closure, so the model receives the value that was
                    // sent. The cost is then deducted locally and the price recoloured against the
                    // new balance.
                    SociatySystemModel.Inst.MySociatyData.Name = c_name;
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, this.changeNameCost);
                    PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip6"), 0.5f, 0);
                    

                    bool isEnough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, this.changeNameCost, false);
                    cost.color = isEnough ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;

                    CloseChangeNamePanel();
                    this.mPlaceholder.text = c_name;
                }));
                return;
            }
            // From here ChangeType is not 0, since the type 0 branch always returns.
            if (length < 3)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"), 0.5f, 0);
                return;
            }
            if (length > 3)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"), 0.5f, 0);
                return;
            }

            GameNetBase.getNet<SociatySystemNet>().ChangeSociatyName(c_name, ChangeType, new CallBack(() =>
            {
                SociatySystemModel.Inst.MySociatyData.NameSX = c_name;
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, this.changeNameCost);
                PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip6"), 0.5f, 0);

                bool isEnough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, this.changeNameCost, false);
                cost.color = isEnough ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;

                CloseChangeNamePanel();
                // Unlike the full-name branch, the placeholder is read back from the model, which
                // was just set to c_name.
                this.mPlaceholderSX.text = SociatySystemModel.Inst.MySociatyData.NameSX;
            }));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the listener added in OnStart, using the same method group.
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, this.UpdateGold);
        }
    }
}
