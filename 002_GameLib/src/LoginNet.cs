/*
 * Sends login, role-creation and castle-point requests as Erlang key-value messages and turns the
 * server replies into callbacks and shared state. DoLogin picks the trust route or the normal
 * route and stores the caller's three-argument callback in mCallback2. The matching handler later
 * reads the reply array, sets the static GameNetBase flags and TimeKit.loginServerTime, and
 * invokes that callback. SelectCountry also parks its callback in a field, mCallback, for
 * OnSelectCountryBack, so each field holds only the most recent pending callback. CreateRole
 * instead keeps its callback in a closure, and UserInfoForMyCityMapPos registers a push handler
 * that updates MapModel.
 */
namespace GameLib
{
    using BattleSystem;
    using HonorCore;
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorCore.Time;
    using HonorFore.App;
    using UnityEngine;
    using UnityEngine.UI;

    public class LoginNet : GameNetBase
    {
        /// <summary>
        /// Pending callback for SelectCountry, read by OnSelectCountryBack. A second SelectCountry
        /// call before the reply arrives replaces it.
        /// </summary>
        private HonorCore.Misc.CallBack<bool> mCallback;
        /// <summary>
        /// Pending callback for DoLogin, read by OnLoginCallBack and OnTrustLoginCallBack. Its
        /// arguments are whether a role exists, the server resource version (null on the trust
        /// route) and the server image version.
        /// </summary>
        private HonorCore.Misc.CallBack<bool, string, string> mCallback2;

        /// <summary>
        /// Asks the server to create the role with the given style, sex, language and country. A
        /// failed reply whose msg is "exist" counts as success and clears IsErrorTips. The four
        /// validation codes keep the error tip and report false.
        /// </summary>
        public void CreateRole(int styleSid, int sex, string gameLang, int gameCountry, CallBack<bool> callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/create_role");
            message.AddValue("style", new ErlInt(styleSid));
            message.AddValue("sex", new ErlInt(sex));
            message.AddValue("lang", new ErlString(gameLang));
            message.AddValue("country", new ErlInt(gameCountry));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                // On failure the callback runs only for the five known codes. Any other code, a
                // msg that is not an ErlString, or a null callback ends without calling it.
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlKVMessage response = obj as ErlKVMessage;
                    ErlString reply = response.GetValue("msg") as ErlString;
                    if ((callback != null) && (reply != null))
                    {
                        switch (reply.GetValueString())
                        {
                            case "sex_error":
                            case "trust_no_create":
                            case "input_error":
                            case "same_name":
                                response.IsErrorTips = true;
                                callback(false);
                                return;

                            case "exist":
                                response.IsErrorTips = false;
                                callback(true);
                                return;
                        }
                    }
                }
                else
                {
                    callback(true);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Builds the login request. Main's trust flag chooses both the route and the reply
        /// handler. The SDK flag chooses whether the user name goes under "url" together with the
        /// device id, or under "userid".
        /// </summary>
        public void DoLogin(bool isReConnect, HonorCore.Misc.CallBack<bool, string, string> callback)
        {
            ErlKVMessage message = null;
            bool isTuoGuan = ((Main) AppMain.Instance).IsTuoGuan;
            if (isTuoGuan)
            {
                message = new ErlKVMessage("/game/trust");
            }
            else
            {
                message = new ErlKVMessage("/game/user_login");
            }
            if (((Main) AppMain.Instance).IsSDK)
            {
                message.AddValue("url", new ErlString(PlayerModel.UserName));
                message.AddValue("deviceId", new ErlString(SDKHandler.inst.AppInfo.deviceId));
            }
            else
            {
                message.AddValue("userid", new ErlString(PlayerModel.UserName));
            }
            // Sent as the string form of the seconds since app start, e.g. "12.5".
            message.AddValue("timestamp", new ErlString(Time.realtimeSinceStartup.ToString()));
            // login_type is 1 for a reconnect and 0 for a first login.
            message.AddValue("login_type", new ErlInt(!isReConnect ? 0 : 1));
            if (isTuoGuan)
            {
                base.Access(message, new ReceiveFun(this.OnTrustLoginCallBack), NetDef.SendType.NORMAL);
            }
            else
            {
                base.Access(message, new ReceiveFun(this.OnLoginCallBack), NetDef.SendType.NORMAL);
            }
            // The callback is stored after the request is handed to Access, and a later DoLogin
            // call replaces it.
            this.mCallback2 = callback;
        }

        /// <summary>
        /// Handles the normal login reply. On failure it reports a BI step, and when msg is
        /// "pid_disable" it marks the client as banned in player prefs. On success it sets the
        /// static login flags and then reads the msg array: index 0 is the role marker, 1 the
        /// server time, 2 the resource version, 3 a float time value and 4 the image version.
        /// </summary>
        private void OnLoginCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage message = obj as ErlKVMessage;
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerFailed);
                if (((message != null) && (message.GetValue("msg") is ErlString)) && ((message.GetValue("msg") as ErlString).GetValueString() == "pid_disable"))
                {
                    PlayerPrefsManager.Instance.SetClientBanded(true);
                }
            }
            else
            {
                GameNetBase.isUidOk = true;
                GameNetBase.isCounectEd = true;
                GameNetBase.isLogin = true;
                SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerSuccess);
                if ((message != null) && (message.GetValue("msg") is ErlArray))
                {
                    ErlArray array = message.GetValue("msg") as ErlArray;
                    // Any value other than "no_role" means a role already exists.
                    bool notCreateRole = array.Value[0].GetValueString() != "no_role";
                    string serverRes = array.Value[2].GetValueString();
                    // now minus p reduces to the index-3 value, so loginServerTime equals the
                    // server time minus that value cast to int. For example, server time 1000000
                    // and "12.5" give 1000000 - 12 = 999988.
                    float p = Time.realtimeSinceStartup - float.Parse(array.Value[3].GetValueString());
                    TimeKit.loginServerTime = int.Parse(array.Value[1].GetValueString()) - ((int) (Time.realtimeSinceStartup - p));
                    string configManifesVersion = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(0x24L, null).value;
                    // The local config value must equal the server resource version, either bare
                    // or wrapped in double quotes. If it does not, all connections are dropped,
                    // the connected and login flags are cleared, a tip shows both versions, and
                    // mCallback2 is never called.
                    if ((configManifesVersion != serverRes) && (configManifesVersion != ("\"" + serverRes + "\"")))
                    {
                        ConnectManager.Instance().factory.DisposeAllConnects();
                        GameNetBase.isCounectEd = false;
                        GameNetBase.isLogin = false;
                        SDKHandler.inst.SendBIStep(eBIStep.LoginServerVersionFailed);
                        string tips = Lang.get("Common_Net_Tips4", new object[] { serverRes, configManifesVersion });
                        PopViewManager.Instance.ShowPopView(tips, "", "", Lang.get("Common_Sure", new object[0]), new HonorCore.Misc.CallBack<object[]>(delegate (object[] o) {
                        }), null, false, 0L, new object[0]);
                    }
                    else
                    {
                        string serverImageVersion = array.Value[4].GetValueString();
                        this.mCallback2(notCreateRole, serverRes, serverImageVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the castle-point reply. On failure, "born_point_error" keeps the error tip and
        /// reports false, "have_country" clears it and reports true, and the relogin code starts a
        /// reconnect and reports false. Other codes leave the callback uncalled. On success it
        /// parses msg index 1 into the city map position before reporting true.
        /// </summary>
        private void OnSelectCountryBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                if (this.mCallback != null)
                {
                    ErlKVMessage message = obj as ErlKVMessage;
                    ErlString reply = message.GetValue("msg") as ErlString;
                    string errorCode = reply.GetValueString();
                    if (errorCode == "born_point_error")
                    {
                        message.IsErrorTips = true;
                        this.mCallback(false);
                        return;
                    }
                    if (errorCode == "have_country")
                    {
                        message.IsErrorTips = false;
                        this.mCallback(true);
                        return;
                    }
                    if (errorCode == CommonModel.NET_ERROR_TIP_NEED_RELOGIN)
                    {
                        Main.Inst.ReConnectAndAccess(null);
                        this.mCallback(false);
                        return;
                    }
                }
            }
            else
            {
                ErlKVMessage message = obj as ErlKVMessage;
                if ((message != null) && (message.GetValue("msg") is ErlArray))
                {
                    ErlArray array = message.GetValue("msg") as ErlArray;
                    string detail = array.Value[1].GetValueString();
                    MapModel.Instance.myCityMapPos = MapUtils.StrToUV(detail);
                    this.mCallback(true);
                }
            }
        }

        /// <summary>
        /// Requests the castle point. The callback waits in mCallback until OnSelectCountryBack
        /// runs.
        /// </summary>
        public void SelectCountry(CallBack<bool> callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_castle_point");
            base.Access(message, new ReceiveFun(this.OnSelectCountryBack), NetDef.SendType.NoWaiting);
            this.mCallback = callback;
        }

        /// <summary>
        /// Handles the trust login reply, and only a success changes anything. It sets only
        /// isUidOk, passes null as the resource version and does no version check. After the
        /// callback it sets loginServerTime to the server time minus the current realtime.
        /// </summary>
        private void OnTrustLoginCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state == NetDef.ReceiveFunState.Succeed)
            {
                ErlKVMessage message = obj as ErlKVMessage;
                if ((message != null) && (message.GetValue("msg") is ErlArray))
                {
                    ErlArray array = message.GetValue("msg") as ErlArray;
                    GameNetBase.isUidOk = true;
                    bool notCreateRole = array.Value[0].GetValueString() != "no_role";
                    string serverImageVersion = array.Value[4].GetValueString();
                    this.mCallback2(notCreateRole, null, serverImageVersion);
                    TimeKit.loginServerTime = int.Parse(array.Value[1].GetValueString()) - (int) Time.realtimeSinceStartup;
                }
            }
        }

        /// <summary>
        /// Registers a push handler for "new_castle_point" that stores the pushed point as the city
        /// map position and sets IsNoOffline.
        /// </summary>
        public void UserInfoForMyCityMapPos()
        {
            GlobalNet.addEvent("new_castle_point", new CallBack<ErlKVMessage>(delegate (ErlKVMessage msg) {
                ErlType type = msg.GetValue("msg") as ErlInt;
                MapModel.Instance.myCityMapPos = MapUtils.StrToUV(type.GetValueString());
                MapModel.Instance.IsNoOffline = true;
            }), false);
        }
    }
}
