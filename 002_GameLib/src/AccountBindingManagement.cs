/*
 * Keeps the account's bind flag and nickname, and opens the two binding windows when the SDK
 * answers. GetUserInfo and GetBindState only send a request. The matching handler (OnUserInfo or
 * OnBindState) stores the answer and then opens the window, so what to open is remembered in
 * m_OpenManageWindow or m_WindowType between request and reply. OnBindSuccess only marks the
 * account bound. The handlers are registered when the instance is created, and Dispose removes
 * them and drops the singleton, so the next Instance read registers them again.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Binding the game account to sign-in platforms (PlatfromInfoConfig rows), through the SDK.
    /// The SDK answers with AccountBindingEnum events; without the SDK nothing answers, the
    /// platforms stay unbound and the windows open at once.
    /// </summary>
    public class AccountBindingManagement : ModelBase
    {
        private static AccountBindingManagement _instance;
        public static AccountBindingManagement Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Creating the instance also subscribes its three SDK event handlers.
                    _instance = new AccountBindingManagement();
                }
                return _instance;
            }
        }

        private List<PlatfromInfo> m_PlatfromList;
        /// <summary>
        /// Set by GetUserInfo and read by the next user-info answer; OpenManageWindow clears it, so
        /// a later answer that nobody asked to open the window for leaves it closed.
        /// </summary>
        private bool m_OpenManageWindow;
        /// <summary>
        /// Kept from GetBindState until the bind-state answer arrives, then passed to
        /// PlatfromInfoWindow as its first start arg.
        /// </summary>
        private PlatfromInfoWindowType m_WindowType;

        public bool IsBind;
        public string NickName = "";

        public AccountBindingManagement()
        {
            AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.getUserInfo, OnUserInfo);
            AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.getBindState_success, OnBindState);
            AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.bind_success, OnBindSuccess);
        }

        /// <summary>
        /// Every platform, bound or not.
        /// </summary>
        public List<PlatfromInfo> PlatfromList
        {
            get
            {
                // Built once from config on first read; every bind-state answer rewrites IsBind on
                // these same objects rather than building a new list.
                if (m_PlatfromList == null)
                {
                    List<PlatfromInfoConfig> configs = new List<PlatfromInfoConfig>();
                    ConfigManager.Instance.GetConfigDic(configs);
                    m_PlatfromList = configs.ConvertAll(c => new PlatfromInfo(c));
                }
                return m_PlatfromList;
            }
        }

        /// <summary>
        /// Asks the SDK for the account's name and bind state; with openWindow the account window
        /// opens on the answer.
        /// </summary>
        public void GetUserInfo(bool openWindow)
        {
            m_OpenManageWindow = openWindow;
            if (Main.Inst.IsSDK)
            {
                SDKHandler.inst.SendGetUserInfo();
            }
            else if (openWindow)
            {
                OpenManageWindow();
            }
        }

        private void OnUserInfo(params object[] args)
        {
            // Only a first arg that parses to 1 counts as bound; missing or null args give unbound
            // and an empty name, e.g. ["1", "x"] gives IsBind true and NickName "x".
            IsBind = args.Length > 0 && args[0] != null && StringUtils.Str2Int(args[0].ToString()) == 1;
            NickName = args.Length > 1 && args[1] != null ? args[1].ToString() : "";
            // Listeners are told before the window opens, so they see the new name and flag.
            AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.Info_Change);
            if (m_OpenManageWindow)
            {
                OpenManageWindow();
            }
        }

        private void OpenManageWindow()
        {
            m_OpenManageWindow = false;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.AccountManagementWindow.ToString());
        }

        /// <summary>
        /// Asks the SDK which platforms are bound, then opens the platform list to bind one or to
        /// switch to one. fromManageWindow closes the account window first.
        /// </summary>
        public void GetBindState(PlatfromInfoWindowType type, bool fromManageWindow = false)
        {
            m_WindowType = type;
            if (fromManageWindow)
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.AccountManagementWindow);
            }
            if (Main.Inst.IsSDK)
            {
                SDKHandler.inst.GetBindState();
            }
            else
            {
                OpenPlatfromWindow();
            }
        }

        private void OnBindState(params object[] args)
        {
            List<PlatfromInfo> bound = args.Length > 0 ? args[0] as List<PlatfromInfo> : null;
            foreach (PlatfromInfo info in PlatfromList)
            {
                // A platform is bound only if the answer lists the same type with IsBind set; a
                // missing list or one of another type leaves every platform unbound.
                info.IsBind = bound != null && bound.Exists(b => b.PlatfromType == info.PlatfromType && b.IsBind);
            }
            OpenPlatfromWindow();
        }

        private void OpenPlatfromWindow()
        {
            // Whether the login page is open is passed to the platform window as its second start
            // arg, after the window type.
            bool fromLogin = ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PlatfromInfoWindow.ToString(), false, null, ELoadType.Default, m_WindowType, fromLogin);
        }

        public void StartBind(string platfromType)
        {
            SDKHandler.inst.SendStartBind(platfromType);
        }

        private void OnBindSuccess(params object[] args)
        {
            // Only the account flag changes; the entries of PlatfromList keep their state until
            // the next bind-state answer.
            IsBind = true;
            AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.Info_Change);
        }

        public void SwicthAccount(string platfromType)
        {
            SDKHandler.inst.SendSwitchAccount(platfromType);
        }

        public override void Dispose()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.getUserInfo, OnUserInfo);
            AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.getBindState_success, OnBindState);
            AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.bind_success, OnBindSuccess);
            // With the instance gone, the next Instance read builds a fresh model and subscribes
            // its handlers again.
            _instance = null;
        }
    }
}
