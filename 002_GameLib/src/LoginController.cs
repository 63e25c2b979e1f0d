/*
 * Drives the login window. On start it picks a random background, wires the three buttons and the
 * SDK events, then either waits for an SDK login or loads the local server list. The chosen server
 * is held in serverData, whose setter also fills the selector labels and CommonModel. In SDK mode
 * a start click fetches the server list again; InitServerList then resolves the held server and
 * calls CheckFinalLogin, which asks the SDK for the game server, and OnSDKLoginServerSuccess calls
 * DoLoginGameServer. Without the SDK, CheckFinalLogin calls DoLoginGameServer directly. Once the
 * socket connects, OnLoginResult opens the main page, the guide story or role selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using HonorCore.Enent;
using HonorFore.App;
using HonorCore.Net;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using BattleSystem;
using HonorCore.Config;
using HonorCore.Time;

using HonorFore.GUI.AorUI.effects;
using HonorFore.Asset;

namespace GameLib
{
    public class LoginController : AorWindowBase
    {

        /// <summary>
        /// Story id passed to StoryNodeManager.PrepareStory in the branch of OnLoginResult for a
        /// player with no role while IsShowTeach is set.
        /// </summary>
        public const string CONST_GUIDESTORY_ID = "133";
        #region 登录界面声明
        /// <summary>
        /// 登录界面
        /// </summary>
        private GameObject m_Root;

        /// <summary>
        /// Background image; OnStart loads one of RandombgPaths into it and attaches the matching
        /// effect under its "effect" child.
        /// </summary>
        private AorRawImage bg;
        /// <summary>
        /// Names shared by the background texture and its effect prefab. OnStart reassigns the same
        /// three entries before picking one.
        /// </summary>
        private List<string> RandombgPaths = new List<string>()
        {
            "Loadingbg_1",
            "Loadingbg_2",
            "Loadingbg_3"
        };
        /// <summary>
        /// Static flag: set true in OnStart, and set false once DoLoginGameServer starts, inside
        /// the OnLoginResult loading callbacks, and in OnDestroy.
        /// </summary>
        public static bool isThisOpen = false;
        /// <summary>
        /// 开始游戏
        /// </summary>
        private AorButton _startGameBtn;
        /// <summary>
        /// 重置
        /// </summary>
        private AorButton _resetButton;
        /// <summary>
        /// 切换账号
        /// </summary>
        private AorButton mSwitchAccountBtn;
        /// <summary>
        /// 选择服务器
        /// </summary>
        private AorButton mServerSelector;

        private SDK_ServerListInfo _serverData;
        /// <summary>
        /// Setting a server also writes its name, sid and state into the selector labels and stores
        /// name and sid in CommonModel. Assigning null only clears the field and leaves the labels
        /// showing the previous server.
        /// </summary>
        private SDK_ServerListInfo serverData
        {
            set
            {
                _serverData = value;
                if (_serverData != null)
                {
                    mSelectedServer.text = _serverData.name;
                    mSelectedServerRegion.text = _serverData.sid.ToString();

                    // The state text is coloured through a Gradient component, which is added on
                    // first use and reused after that.
                    var gradient = mSelectedServerState.GetComponent<HonorFore.GUI.AorUI.effects.Gradient>();
                    if (null == gradient)
                    {
                        gradient = mSelectedServerState.gameObject.AddComponent<HonorFore.GUI.AorUI.effects.Gradient>();
                    }
                    mSelectedServerState.text = LoginModel.Inst.GetServerStateWithGradient(_serverData, gradient);

                    CommonModel.Inst.CurServerName = _serverData.name;
                    CommonModel.Inst.CurServerId = _serverData.sid;

                }
            }
            get
            {
                return _serverData;
            }
        }

        private Image m_objLoginBg;
        /// <summary>
        /// 输入用户名框
        /// </summary>
        private AorInputField mLoginName;

        /// <summary>
        /// 托管IP地址
        /// </summary>
        private InputField mTrusteeshipAddress;
        /// <summary>
        /// 服务器选择框
        /// </summary>
        private Transform severSelector;
        /// <summary>
        /// 服务器域
        /// </summary>
        private Text mSelectedServerRegion;
        /// <summary>
        /// (选择服务器时)服务器信息
        /// 服务器大区
        /// </summary>
        private Text mSelectedServer;
        /// <summary>
        /// 服务器状态
        /// </summary>
        private Text mSelectedServerState;

        /// <summary>
        /// Logo object, hidden by HideLightEffect once a login result leads on to loading.
        /// </summary>
        private GameObject mLoGo;

        /// <summary>
        /// 版本号
        /// </summary>
        private Text VerTxt;
        /// <summary>
        /// 版权声明信息
        /// </summary>
        private Text BelnelinTxt;
        #endregion

        /// <summary>
        /// Cached transform used for all child lookups in OnAwake.
        /// </summary>
        private Transform cacheTrans;

        /// <summary>
        /// Set by an SDK start click so the next server list arrival (InitServerList) goes on into
        /// CheckFinalLogin. It also stops OnSDKServerListSuccess from requesting the maintenance
        /// notice during that refresh.
        /// </summary>
        private bool waitCheckServerToLogin;

        #region 隐藏特效
        /// <summary>
        /// Takes params so it has the event handler shape, but it is also called directly; it only
        /// hides the logo.
        /// </summary>
        private void HideLightEffect(params object[] _Args)
        {
            if (mLoGo != null)
            {
                mLoGo.SetActive(false);
            }
        }
        #endregion

        #region 登录初始化逻辑
        /// <summary>
        /// 初始化登录界面数据
        /// </summary>
        private void InitLoginData()
        {

            // SDK mode has three paths: finish a pending account switch, reuse an SDK login that
            // already succeeded, or start a fresh SDK login after 0.1 s. In every case the local
            // server selector, the input background and the name field are hidden.
            if (Main.Inst.IsSDK)
            {
                //切换账号
                if (!string.IsNullOrEmpty(SDKHandler.inst.swicthPlatfromType))
                {
                    // Both handlers are registered before the switch request is sent, so whichever
                    // result arrives is handled; each handler then removes both.
                    HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.swicth_account_success, OnSwicthSuccess);
                    HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.swicth_account_failed, OnSwitchFailed);
                    SDKHandler.inst.SendSwitchAccount(SDKHandler.inst.swicthPlatfromType);
                }
                else if (SDKHandler.inst.isSDKLogindin)
                {
                    OnSDKLoginUserSuccess();
                }
                else
                    HonorCore.Time.TimerManager.AddTimer(0.1f, SDKHandler.inst.SendSDKloginEx, true);
                
                severSelector.gameObject.SetActive(false);
                m_objLoginBg.enabled = false;
                mLoginName.gameObject.SetActive(false);
            }
            else
            {
                m_objLoginBg.enabled = true;
                mLoginName.gameObject.SetActive(true);
                // Without the SDK, the local list is loaded first so that InitServerList sorts and
                // chooses from it.
                LoginModel.Inst.LoadLocalServerList();
                InitServerList();
            }
        }

        /// <summary>
        /// Clearing swicthPlatfromType stops a later InitLoginData from sending the switch again.
        /// After that it continues like a normal start: it reuses the SDK login if one exists, or
        /// else logs in after 0.1 s.
        /// </summary>
        public static void OnSwicthSuccess(params object[] args)
        {
            SDKHandler.inst.swicthPlatfromType = "";
            if (SDKHandler.inst.isSDKLogindin)
            {
                OnSDKLoginUserSuccess();//进行重连
            }
            else
                HonorCore.Time.TimerManager.AddTimer(0.1f, SDKHandler.inst.SendSDKloginEx, true);

            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.swicth_account_success,OnSwicthSuccess);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.swicth_account_failed, OnSwitchFailed);
        }

        /// <summary>
        /// A failed switch is treated as logged out: the flag is cleared and a full SDK login is
        /// scheduled after 0.1 s.
        /// </summary>
        public static void OnSwitchFailed(params object[] args)
        {
            SDKHandler.inst.swicthPlatfromType = "";
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.swicth_account_success, OnSwicthSuccess);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(AccountBindingEnum.swicth_account_failed, OnSwitchFailed);
            SDKHandler.inst.isSDKLogindin = false;
            HonorCore.Time.TimerManager.AddTimer(0.1f, SDKHandler.inst.SendSDKloginEx, true);
        }


        /// <summary>
        /// Static so it can also serve the switch callbacks. It marks the SDK as logged in and
        /// requests the server list, which comes back through GetServerListSuccess to
        /// OnSDKServerListSuccess.
        /// </summary>
        private static void OnSDKLoginUserSuccess(params object[] args)
        {
            SDKHandler.inst.isSDKLogindin = true;
            SDKHandler.inst.SendGetServerListInfo(true);
        }

        /// <summary>
        /// Only clears the flag, so the next start click goes through the re-login branch in
        /// OnClickLoginBtn.
        /// </summary>
        private void OnSDKLoginServerFailed(params object[] args)
        {
            SDKHandler.inst.isSDKLogindin = false;
        }

        private void OnSDKServerListSuccess(params object[] args)
        {

            // The event arguments are expected in this order: full server list first, then the
            // recently used list.
            LoginModel.Inst.ServerList = (List<SDK_ServerListInfo>)args[0];
            LoginModel.Inst.NearList = (List<SDK_ServerListInfo>)args[1];
            if (LoginModel.Inst.NoticeList.Count <= 0 && !waitCheckServerToLogin)
                SDKHandler.inst.SendSDKMsg("getMaintainNotice", PlayerPrefsManager.Instance.GetPlayerPrefSystemLangStr());
            InitServerList();
        }

        private void OnSDKServerListFailed(params object[] args)
        {
            // Confirming the timeout dialog restarts the SDK login, which leads back to a new
            // server list request.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Common_timeoutServerList"), "", "", delegate(object[] obj)
            {
                SDKHandler.inst.SendSDKloginEx();
            });
        }

        private void OnSDKLoginServerSuccess(params object[] args)
        {
            // Stores the address the SDK returned for the chosen server, then connects. In
            // IsTuoGuan mode DoLoginGameServer replaces Ip and Port with the typed address.
            SDK_LoginServerInfo data = args[0] as SDK_LoginServerInfo;
            PlayerModel.Ip = data.ip;
            PlayerModel.Port = data.port;
            PlayerModel.UserName = data.loginUrl;
            DoLoginGameServer();
        }

        /// <summary>
        /// 初始化服务器列表
        /// </summary>
        private void InitServerList()
        {
            // Sort order: new-and-hot first, then hot, then new, then higher sid. Example: A(new,
            // hot, sid 3), B(hot, sid 5), C(new, sid 9), D(sid 10) sorts as A, B, C, D.
            LoginModel.Inst.ServerList = LoginModel.Inst.ServerList.OrderByDescending(v => v.isNew && v.isHot).
            ThenByDescending(v => v.isHot).ThenByDescending(v => v.isNew).ThenByDescending(v => v.sid).ToList();

            mServerSelector = transform.Find("root/SeverSelector").GetComponent<AorButton>();

            // Listeners are cleared on every call and the click handler is only re-added after the
            // frame delay, so repeated calls leave a single listener and clicks before it is
            // re-added do nothing.
            mServerSelector.onClick.RemoveAllListeners();

            GameUtils.DelayFrameExcute(2, () =>
            {
                mServerSelector.onClick.AddListener(OnClickSelectServer);

            });
            // In IsTuoGuan mode the name length limit is removed (0 means unlimited for Unity
            // input fields), the address field is shown, and the last saved address and name are
            // filled in when they are not empty.
            if ((HonorFore.App.AppMain.Instance as Main).IsTuoGuan)
            {
                mLoginName.characterLimit = 0;
                mTrusteeshipAddress.gameObject.SetActive(true);
                if (PlayerPrefsManager.Instance.GetTrusteeshipAddress() != "")
                {
                    mTrusteeshipAddress.text = PlayerPrefsManager.Instance.GetTrusteeshipAddress();
                }
                if (PlayerPrefsManager.Instance.GetTrusteeshipName() != "")
                {
                    mLoginName.text = PlayerPrefsManager.Instance.GetTrusteeshipName();
                }
            }

            // A server chosen earlier is swapped for the entry with the same sid from the
            // refreshed list, so fields such as isOpen are current; if no entry matches, the old
            // object is kept.
            if (null != this.serverData)
            {
                int i = 0;
                int count = LoginModel.Inst.ServerList.Count;
                for (i = 0; i < count; i++)
                {
                    SDK_ServerListInfo server = LoginModel.Inst.ServerList[i];
                    if (this.serverData.sid == server.sid)
                    {
                        this.serverData = server;
                        break;
                    }
                }
                // Reached after an SDK start click: the list refresh is done, so the login check
                // can go on.
                if (waitCheckServerToLogin)
                {
                    waitCheckServerToLogin = false;
                    CheckFinalLogin();
                }
            }
            else
            {
                //默认最近选择服务器，没有以服务列表
                if (LoginModel.Inst.NearList.Count > 0)
                {
                    // Otherwise the most recently used server is preferred, then the top of the
                    // sorted list; with both lists empty serverData stays null and CheckFinalLogin
                    // will show the no-server popup.
                    this.serverData = LoginModel.Inst.NearList[0];
                }
                else if (LoginModel.Inst.ServerList.Count > 0)
                {
                    this.serverData = LoginModel.Inst.ServerList[0];
                }
                else
                {
                    this.serverData = null;
                }
            }

            // When not in SDK mode the saved account is filled in, replacing any trusteeship name
            // set above.
            mLoginName.gameObject.SetActive(!Main.Inst.IsSDK);
            if (!Main.Inst.IsSDK)
            {
                mLoginName.text = PlayerPrefsManager.Instance.GetAccount();
            }
        }


        /// <summary>
        /// 重置，SDK重登陆
        /// </summary>
        private void OnClickResetBtn()
        {
            // SDK reset clears the nickname and logs out of the SDK if logged in. Local reset
            // releases the game and reloads the local server list.
            if (Main.Inst.IsSDK)
            {
                PlayerModel.Inst.Nickname = null;
                if (SDKHandler.inst.isSDKLogindin)
                {
                    SDKHandler.inst.SendSDKMsg("loginout");
                }
            }
            else
            {
                HonorFore.App.AppMain.Instance.ReleaseGame();
                LoginModel.Inst.LoadLocalServerList();
            }
        }

        /// <summary>
        /// 切换账號
        /// </summary>
        private void OnSwitchAccountBtn()
        {
            // Switching goes through the binding manager; the result arrives on the swicth_account
            // events handled above.
            AccountBindingManagement.Instance.GetBindState(PlatfromInfoWindowType.Switch);
        }

        /// <summary>
        /// 登陆
        /// </summary>
        void OnClickLoginBtn()
        {
            //部分手机，由于网络原因SDK没有立即登录，对此进行重登陆
            if (Main.Inst.IsSDK && !SDKHandler.inst.isSDKLogindin)
            {
                SDKHandler.inst.SendSDKloginEx();
                return;
            }

            // The SDK path refreshes the server list before checking, so the open state is
            // current; the reset button stays disabled until DelaySetSubmitBtnInterable runs.
            if (Main.Inst.IsSDK)
            {
                _resetButton.interactable = false;
                waitCheckServerToLogin = true;
                SDKHandler.inst.SendGetServerListInfo(false);
            }
            else
            {
                CheckFinalLogin();
            }

        }

        /// <summary>
        /// 检查最终是否能够成功登陆
        /// </summary>
        private void CheckFinalLogin()
        {
            // The start button is disabled against double clicks, and a 5 s timer re-enables both
            // buttons. Failures found here re-enable the start button at once, but the SDK
            // re-login return relies on the timer.
            _startGameBtn.interactable = false;

            HonorCore.Time.TimerManager.AddTimer(5f, DelaySetSubmitBtnInterable, true);

            // With no server chosen the popup is shown and a BI step is logged; nothing is sent.
            if (null == serverData)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Common_unselectServer"), "", "", "", 0L);
                _startGameBtn.interactable = true;
                SDKHandler.inst.SendBIStep(eBIStep.NoServerDataAlert);
                return;
            }

            // A closed server shows its own notOpenTips when present, otherwise the generic
            // maintenance text.
            if (!serverData.isOpen)
            {
                if (string.IsNullOrEmpty(serverData.notOpenTips))
                {
                    PopViewManager.Instance.ShowPopView(Lang.get("Common_weihu2"), "", "", "", 0L);
                }
                else
                {
                    PopViewManager.Instance.ShowPopView(serverData.notOpenTips);
                }
                _startGameBtn.interactable = true;
                SDKHandler.inst.SendBIStep(eBIStep.MaintenanceServer);
                return;
            }

            if (Main.Inst.IsSDK)
            {
                if (!SDKHandler.inst.isSDKLogindin)
                {
                    SDKHandler.inst.SendSDKloginEx();
                    return;
                }

                // The sid is sent as a string; the reply arrives through LoginServerSuccess or
                // LoginServerFailed.
                SDKHandler.inst.SendLoginServer("" + serverData.sid);
            }
            else
            {
                // In local mode an empty name blocks the login; otherwise the name becomes the
                // user name sent to the server.
                if (mLoginName.text.Equals(string.Empty))
                {
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_LoginName"), "", "", "", 0L);
                    _startGameBtn.interactable = true;
                    return;
                }
                PlayerModel.UserName = mLoginName.text;

                DoLoginGameServer();
            }
        }

        /// <summary>
        /// Timer callback; null checks skip buttons that were never set.
        /// </summary>
        private void DelaySetSubmitBtnInterable()
        {
            if (_startGameBtn != null)
                _startGameBtn.interactable = true;
            if (_resetButton != null)
                _resetButton.interactable = true;
        }

        private void DoLoginGameServer()
        {
            //托管服务器
            if ((HonorFore.App.AppMain.Instance as Main).IsTuoGuan)
            {
                // The address is split on ':', so "host:9000" gives Ip "host" and Port 9000. Text
                // without a colon leaves hostAndPort with a single entry, so reading index 1
                // throws IndexOutOfRangeException. Address and name are saved for the next start.
                String[] hostAndPort = mTrusteeshipAddress.text.Split(':');
                PlayerPrefsManager.Instance.SetTrusteeshipAddress(mTrusteeshipAddress.text);
                PlayerPrefsManager.Instance.SetTrusteeshipName(mLoginName.text);
                PlayerModel.Ip = hostAndPort[0];
                PlayerModel.Port = int.Parse(hostAndPort[1]);
                PlayerModel.UserName = mLoginName.text;
            }
            else if (!Main.Inst.IsSDK)
            {
                // Local mode takes the address from the chosen server and stores both the account
                // and the server in local history.
                PlayerModel.Ip = serverData.ip;
                PlayerModel.Port = serverData.port;
                PlayerModel.UserName = mLoginName.text;
                PlayerPrefsManager.Instance.SetAccount(mLoginName.text);
                LoginModel.Inst.AddLocalHistory(serverData);
            }

            isThisOpen = false;

            // Existing connections are closed first, so only the new game server connection
            // remains.
            ConnectManager.Instance().factory.DisposeAllConnects();

            SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerConnect);

            // The failure handler is added before connecting; both the success callback and
            // CreateConnectFail remove it, so it fires at most once per attempt.
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.CreateConnectFail, CreateConnectFail);


            ConnectManager.Instance().factory.NewConnect(PlayerModel.Ip, PlayerModel.Port, () =>
            {
                // On connect the fail handler is dropped, the reconnect flags are reset, Connected
                // is broadcast, and the login request is sent with OnLoginResult as its reply.
                ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.CreateConnectFail);

                GameNetBase.isCounectEd = true;
                GameNetBase.isReCounecting = false;

                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNetEvent.Connected);
                SDKHandler.inst.SendBIStep(eBIStep.LoginGameServer);
                GameNetBase.getNet<LoginNet>().UserInfoForMyCityMapPos();
                GameNetBase.getNet<LoginNet>().DoLogin(false, OnLoginResult);
            });
        }

        #endregion

        /// <summary>
        /// Removes its own registration, logs the BI step and shows a network error popup; the
        /// buttons come back through the 5 s timer.
        /// </summary>
        private void CreateConnectFail(params object[] args)
        {
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.CreateConnectFail);
            SDKHandler.inst.SendBIStep(eBIStep.ServerConnectFail);
            PopViewManager.Instance.ShowPopView(Lang.get("update_failed_networkAnomaly"), "", "", "", 0);
        }

        #region 打开各种界面

        /// <summary>
        /// 选择服务器界面
        /// </summary>
        private void OnClickSelectServer()
        {
            // The server list window returns the picked server through this callback, which goes
            // through the serverData setter.
            CallBack<SDK_ServerListInfo> callback = delegate(SDK_ServerListInfo data)
            {
                this.serverData = data;
            };
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerListWindow, ELoadType.Default, callback);
        }

        /// <summary>
        /// 登录结果返回
        /// </summary>
        private void OnLoginResult(bool isHaveRole, string ver, string newServerName)
        {
            // The guide step is reset before the branches below; the teaching branch later moves
            // it to 2.
            PlayerModel.Inst.guideStep = 0;
            PlayerModel.Inst.guideWaitFix = true;
            CommonModel.Inst.CurServerName = newServerName;

            // SDK mode requests goods lists from the SDK for the current server id; local mode
            // builds the goods from local data.
            if (Main.Inst.IsSDK)
            {
                RechargeModel.Instance.SendGetSdkGoodList();
                LimitTimeGiftModel.Instance.SendGetSdkGoodList();
                LimitTimeGiftHelpModel.Instance.SendGetSdkGoodList();
                AccountBindingManagement.Instance.GetUserInfo(false);
                SDKHandler.inst.SendSDKMsg("getGoodsList_pro", ""+CommonModel.Inst.CurServerId);
            }
            else
            {
                RechargeModel.Instance.CreateGoodsByLocalData();
                LimitTimeGiftModel.Instance.CreateGoodsByLocalData();
                LimitTimeGiftHelpModel.Instance.CreateGoodsByLocalData();
            }

            // For a player with a role, loading runs in stages: the bar moves to 10, map data is
            // imported (20), player data is loaded (30), then the main page opens and the logo is
            // hidden.
            if (isHaveRole)
            {
                HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(delegate()
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 10);
                    MapModel.Instance.ImportMapAreaData(delegate()
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 20);
                        PlayerNetController playerCtrl = new PlayerNetController();
                        playerCtrl.InitData(delegate()
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 30);
                            isThisOpen = false;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage.ToString(),
                                true, null, ELoadType.Default);
                            HideLightEffect();
                        });
                    });
                }, ELoadType.Default, 100);
            }
            else if (Main.Inst.IsShowTeach)
            {
                // For a player with no role while IsShowTeach is set, a PVE loading scene is shown
                // and local models are filled with placeholder data (nickname from
                // "LoginController_1", level 1) before the guide story is prepared.
                HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(delegate()
                {
                    ChatModel.Instance.Init();
                    SeasonModel.Instance.Init();
                    MSGQuequeManager.Inst.Init();
                    MapModel.Instance.SetDummyMapParam();
                    SociatySystemModel.Inst.MySociatyData = new SociatyData(true);
                    PlayerModel.Inst.Nickname = Lang.get("LoginController_1");
                    PlayerModel.Inst.Lv = 1;//默认等级为1,头像数据
                    isThisOpen = false;
                    TriggerGuideModel.Instance.Init();

                    StoryNodeManager.Instance.PrepareStory(CONST_GUIDESTORY_ID, delegate()
                     {
                         Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                         //新手引导1用于嵌过开场剧情，只要过了开场剧情，业务上认为是形成过通信
                         PlayerModel.Inst.guideStep = 2;
                     });

                }, ELoadType.Default, 0, eSceneType.PVE);
            }
            else
            {
                // Any other case opens role selection once map area data has been imported.
                HideLightEffect();
                HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(delegate()
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 10);
                    isThisOpen = false;
                    MapModel.Instance.ImportMapAreaData(delegate()
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 10);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleSelectPage, ELoadType.Default);
                    });
                }, ELoadType.Default, 100);
            }
        }

        #endregion

        /// <summary>
        /// Unregisters the SDK events and clears the open flag before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            RemoveEvents();
            isThisOpen = false;
            base.OnDestroy();
        }

        /// <summary>
        /// Every child path must exist: Transform.Find returns null for a missing path, and the
        /// chained call then throws NullReferenceException.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            cacheTrans = transform;
            m_Root = cacheTrans.Find("root").gameObject;
            bg = cacheTrans.Find("root/bg").GetComponent<AorRawImage>();
            mLoGo = cacheTrans.Find("root/Logo").gameObject;

            mLoginName = cacheTrans.Find("root/InputID").GetComponent<AorInputField>();
            m_objLoginBg = mLoginName.GetComponent<Image>();
            mTrusteeshipAddress = cacheTrans.Find("root/TrusteeshipAddress").GetComponent<InputField>();
            severSelector = cacheTrans.Find("root/SeverSelector");
            mSelectedServerRegion = severSelector.Find("LeftRegionWriting").GetComponent<Text>();
            mSelectedServer = severSelector.Find("LeftRegionNameWriting").GetComponent<Text>();
            mSelectedServerState = severSelector.Find("MiddleWriting").GetComponent<Text>();

            _startGameBtn = cacheTrans.Find("root/StartGameBtn").GetComponent<AorButton>();
            _resetButton = cacheTrans.Find("root/ResetButton").GetComponent<AorButton>();
            mSwitchAccountBtn = cacheTrans.Find("root/SwitchAccountBtn").GetComponent<AorButton>();
            // The switch account button starts greyed.
            UIUtils.SetButtonGray(mSwitchAccountBtn, true);

            VerTxt = cacheTrans.Find("root/VerTxt").GetComponent<Text>();
            BelnelinTxt = cacheTrans.Find("root/BelnelinTxt").GetComponent<Text>();
        }

        private void AddEvents()
        {
            // Only LoginUserSuccess is checked; if it is already registered, none of the five
            // handlers are added, which keeps repeated calls from adding duplicates.
            if (!AppMain.Instance.GlobalEvent.ContainsEvent(eSDKEvent.LoginUserSuccess))
            {
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginUserSuccess, OnSDKLoginUserSuccess);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.GetServerListSuccess, OnSDKServerListSuccess);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.GetServerListFailed, OnSDKServerListFailed);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginServerSuccess, OnSDKLoginServerSuccess);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginServerFailed, OnSDKLoginServerFailed);
            }
        }

        private void RemoveEvents()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginServerSuccess, OnSDKLoginServerSuccess);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginServerFailed, OnSDKLoginServerFailed);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginUserSuccess, OnSDKLoginUserSuccess);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetServerListSuccess, OnSDKServerListSuccess);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetServerListFailed, OnSDKServerListFailed);
        }

        protected override void OnStart()
        {
            base.OnStart();

            RandombgPaths = new List<string>()
            {
             "Loadingbg_1",
            "Loadingbg_2",
            "Loadingbg_3"
            };
            // Unity's integer Random.Range excludes the upper bound, so with 3 entries the index
            // is 0, 1 or 2.
            string randomPath = RandombgPaths[UnityEngine.Random.Range(0, RandombgPaths.Count)];
            bg.LoadImage(@"Texture/Login/" + randomPath, (image) =>
            {
                GameUtils.ShowEffect(@"Effect/uiEffect/denglu_effect/" + randomPath + "_effect", 0f, bg.transform.Find("effect"),
                    false, true, true, (effect) =>
                    {
                        // The effect loads asynchronously; this Unity null check stops the
                        // callback if the window was destroyed first.
                        if (this == null)
                        {
                            return;
                        }
                        // The effect is scaled from a 1280 base: a 1920 x 1080 background gives
                        // scale (1.5, 0.84375, 1).
                        effect.transform.localScale = new Vector3(bg.rectTransform.sizeDelta.x / 1280, bg.rectTransform.sizeDelta.y / 1280, 1f);
                    });
            });
            isThisOpen = true;
            Reflection2.LauncherComplete();
            BelnelinTxt.text = Lang.get("BelnelinDesc");
            // The version label appends the value of GlobalConfig entry 48 to the localised
            // prefix.
            VerTxt.text = Lang.get("VersionNumber") + ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(48).value;

            _startGameBtn.onClick.AddListener(OnClickLoginBtn);
            _resetButton.onClick.AddListener(OnClickResetBtn);
            mSwitchAccountBtn.onClick.AddListener(OnSwitchAccountBtn);
            // Events are registered before InitLoginData so SDK replies to the requests it sends
            // are not missed.
            AddEvents();
            InitLoginData();
        }
    }
}
