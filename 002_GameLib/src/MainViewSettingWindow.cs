/*
 * Settings panel opened from the main view, where each button opens another window, asks for
 * account info, or shows a not-open notice, while two texts show the server clock and the reset
 * time. OnAwake finds every child by path, and OnStart attaches the click listeners, fills the
 * reset text once and starts a timer that rewrites the clock text. OnDestroy removes that timer,
 * and closing goes through ShowWindowManager with this window's type.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorFore.App;
using HonorCore.Time;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Config;

namespace GameLib {
    /// <summary>
    ///  主界面选项面板
    /// </summary>
    public class MainViewSettingWindow : AorWindowBase
    {
        private AorButton button_AccountManage;
        private AorButton button_SelectLang;
        private AorButton button_GameHelp;
        private AorButton button_BBS;
        private AorButton button_SystemOption;
        private AorButton button_MessageNotify;
        private AorButton button_GameCustomer;
        private AorButton button_GiftExchange;

        private AorText text_curServerTime;
        private AorText text_resetTime;//距离重置时间

        private AorButton mBtnClose;


        private AorButton mTroopImageBtn;
        private GameObject mTroopImageBtnCheck;

        private AorButton mTroopHorseBtn;
        private GameObject mTroopHorseBtnCheck;

        private AorButton mFirstHorseBtn;
        private GameObject mFirstHorseBtnCheck;

        private AorButton mFirstCityBtn;
        private GameObject mFirstCityBtnCheck;


        private Transform cacheTrans;

        public override void OnAwake()
        {
            base.OnAwake();

            cacheTrans = this.transform;
            // All eight buttons sit under root/ButtonRoot; if a child is missing, Find returns
            // null and the GetComponent call on it throws.
            Transform root = cacheTrans.Find("root/ButtonRoot");
            button_AccountManage = root.Find("button_AccountManage").GetComponent<AorButton>();
            button_BBS = root.Find("button_BBS").GetComponent<AorButton>();
            button_GameHelp = root.Find("button_GameHelp").GetComponent<AorButton>();
            button_SelectLang = root.Find("button_SelectLang").GetComponent<AorButton>();
            button_SystemOption = root.Find("button_SystemOption").GetComponent<AorButton>();
            button_MessageNotify = root.Find("button_MessageNotify").GetComponent<AorButton>();
            button_GameCustomer = root.Find("button_GameCustomer").GetComponent<AorButton>();
            button_GiftExchange = root.Find("button_GiftExchange").GetComponent<AorButton>();

            // The close component sits on the close child inside closeBtn, not on closeBtn itself.
            mBtnClose = cacheTrans.Find("root/Background/closeBtn/close").GetComponent<AorButton>();

            text_curServerTime = cacheTrans.Find("root/text_curServerTime").GetComponent<AorText>();
            // The reset-time field is bound to the object named text_resetTimeDayPer.
            text_resetTime = cacheTrans.Find("root/text_resetTimeDayPer").GetComponent<AorText>();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Account management does not open a window here; it calls GetUserInfo with true and
            // leaves the next step to that manager.
            button_AccountManage.onClick.AddListener(() => {
                AccountBindingManagement.Instance.GetUserInfo(true);
            });
            // BBS, game help and customer service each only show the localized not-open notice.
            button_BBS.onClick.AddListener(() => {
                //功能尚未开放
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_function_not_open"));
            });
            // Language, notifications, gift exchange and system options each open their own window
            // by enum type.
            button_SelectLang.onClick.AddListener(() => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectLangWindow);
            });
            button_MessageNotify.onClick.AddListener(() => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MessageNotifyWindow);
            });

            button_GiftExchange.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.GiftExchangeWindow);
            });

            button_SystemOption.onClick.AddListener(() => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SystemOptionWindow);
            });
            button_GameHelp.onClick.AddListener(() => {
                //功能尚未开放
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_function_not_open"));
            });
            button_GameCustomer.onClick.AddListener(() => {
                //功能尚未开放
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_function_not_open"));
               
            });

            // Closing is routed through BtnClose, so the window is shut by its type.
            mBtnClose.onClick.AddListener(BtnClose);

            // The reset text is filled only once here: the value of global config entry 97 is
            // wrapped in the new-green color and passed into the SettingView_18 string.
            text_resetTime.text = Lang.get("SettingView_18", ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(97).value));

            // OnTimer runs once right away, so the clock text is set before the first timer call.
            OnTimer();
            // The timer registered here is removed in OnDestroy through the same OnTimer delegate,
            // which stops it from writing to this window's text after destruction.
            TimerManager.AddTimer(1, OnTimer, false, true);
        }

        private void OnTimer() {
            // TimeKit's current time is formatted as 24-hour HH:mm:ss, for example 14:05:09,
            // colored new-green and put into the SettingView_17 string.
            text_curServerTime.text = Lang.get("SettingView_17", ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, TimeKit.GetNowDateTime().ToString("HH:mm:ss")));
        }

        private void OnClickLogoutBtn() {
            AorButton.IsDisableAllBtn = true;
            AppMain.Instance.ReleaseGame();
            AorButton.IsDisableAllBtn = false;
        }


        private void OnTroopImageBtn() {
            if (mTroopImageBtnCheck.activeInHierarchy) {
                return;
            }
            PopViewManager.Instance.ShowConfirmView(Lang.get("SettingViewTips_3"), Lang.get("Common_Sure"), "", (object[] _Get) => {
                PlayerPrefsManager.Instance.SetTroopsHide(ETroopsHide.Image);
                mTroopImageBtnCheck.SetActive(true);
                mTroopHorseBtnCheck.SetActive(false);
            });
        }
        private void OnTroopHorseBtn() {
            if (mTroopHorseBtnCheck.activeInHierarchy) {
                return;
            }

            PlayerPrefsManager.Instance.SetTroopsHide(ETroopsHide.Horse);
            mTroopImageBtnCheck.SetActive(false);
            mTroopHorseBtnCheck.SetActive(true);
        }
        private void OnFirstHorseBtn() {
            if (mFirstHorseBtnCheck.activeInHierarchy) {
                return;
            }
            PopViewManager.Instance.ShowConfirmView(Lang.get("SettingViewTips_1"), Lang.get("Common_Sure"), "", (object[] _Get) => {
                PlayerPrefsManager.Instance.SetFirstClick(EFirstHorseClick.Horse);
                mFirstHorseBtnCheck.SetActive(true);
                mFirstCityBtnCheck.SetActive(false);
            });
        }
        private void OnFirstCityBtn() {
            if (mFirstCityBtnCheck.activeInHierarchy) {
                return;
            }
            PopViewManager.Instance.ShowConfirmView(Lang.get("SettingViewTips_2"), Lang.get("Common_Sure"), "", (object[] _Get) => {
                PlayerPrefsManager.Instance.SetFirstClick(EFirstHorseClick.City);
                mFirstHorseBtnCheck.SetActive(false);
                mFirstCityBtnCheck.SetActive(true);
            });
        }

        /// <summary>
        /// Closes by this window's enum type rather than destroying the object directly.
        /// </summary>
        private void BtnClose() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MainViewSettingWindow);
        }

        /// <summary>
        /// Without RemoveTimer, TimerManager would keep calling OnTimer on a destroyed window.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
        }
    }
}
