/*
 * Bridges the game and a native platform SDK through string commands: each public Send method
 * packs its arguments, often as one JSON string, and forwards a command name through SendSDKMsg,
 * which finds the SDKManager component by reflection on first use and registers this object as its
 * Handler. Private methods named after results (login_success, auth_failed and so on) each take
 * one string payload, parse it, update ServerInfo, AppInfo and isSDKLogindin, and raise events on
 * AppMain's GlobalEvent. Requests that dispatch BeginConnect before sending are matched by result
 * methods that dispatch FinishedConnect, so the two must stay paired. Most stages also report a BI
 * step through SendBIStep, which is itself an SDK message. Of the login commands, getServerList's
 * success also requests getAppInfo, and loginServer's success fills ServerInfo, which several
 * later sends require to be non-null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore;
using HonorCore.Net;
using HonorCore.MiniJson;
using HonorFore.App;

namespace GameLib
{
public class SDKHandler
{
	/// <summary>
	/// Command names passed as the first argument of SendSDKMsg; the receiving SendMsg gets the
	/// text unchanged, so editing any value changes the command actually sent.
	/// </summary>
	public const string SEND_LOGIN_EX="loginEx";
	public const string SEND_GET_SERVER_LIST="getServerList";
	public const string SEND_GET_APPINFO="getAppInfo";
	public const string SEND_GET_MAINTAIN_NOTICE = "getMaintainNotice";
	public const string SEND_LOGIN_SERVER="loginServer";
	public const string SEND_LOGINOUT="loginout";
	public const string SEND_SHOW_EXIT="showExit";
	public const string SEND_EXIT="exit";
	public const string SEND_UPLOAD_ROLE="uploadGameRoleInfo";

	public const string SEND_PUSH_NOTIFICATION = "pushNotification";
	public const string SEND_CLEAR_ALL_NOTIFICATION = "cleanAllNotifi";
	public const string SEND_CLEAR_NOTIFICATION_IOS = "cleanNotifi";
	public const string SEND_UDP_PUSH = "udpPush";

	public const string SEND_SHARE_WEIXIN = "sharePlatform_WX";
	public const string SEND_SHARE_Facebook = "sharePlatform_FB";

	//备用通道
	public const string SEND_BUY = "buy";
	public const string SEND_GET_GOODS_LIST = "getGoodsList";
	//正式通道
	public const string SEND_BUY_LIMIT_TIME_GOOD = "buy_pro";
	public const string SEND_GET_GOODS_LIST_PRO = "getGoodsList_pro";

	public const string SEND_GET_TENCENT_Q = "selectMoney";
	public const string SEND_BUY_TENCENT_Q = "buyTencent";

	public const string SEND_START_RECORD_VEDIO="startRecordVedio";
	public const string SEND_STOP_RECORD_VEDIO="stopRecordVedio";
	public const string SEND_PLAY_VEDIO="playVedio";
	public const string SEND_STEP_INFO="gameStepInfo";
	public const string SEND_GET_BATTERY="getBattery";
	public const string SEND_SAVE_PHOTO = "svaePhotos";

	public const string SEND_TRANSLATE="translateContent";
	public const string START_NEW_GAME = "startNewGame";

	public const string SEND_GET_KEYBOARDHEIGHT="getKeyboardHeight";
	public const string SEND_REPORTERROR="reportError";
	public const string SEND_GUIDE_FINISH = "sendGuideFinish";

	public const string SEND_GETBINDSTATE="getBindState";
	public const string SEND_STARTBIND="startBind";
	public const string SEND_GETUSERINFO="getUserInfo";
	public const string SEND_SWITCHACCOUNT="switchAccount";

	/// <summary>
	/// Filled by auth_success; SendCreateRole, SendLevelUp, TranslateContent, SendGetUserInfo and
	/// GetKeyboardHeight send nothing while it is null.
	/// </summary>
	public SDK_LoginServerInfo ServerInfo;
    public SDK_AppInfo AppInfo;
	/// <summary>
	/// Set true by login_success and auth_success, and false by login_failed, login_cancel,
	/// auth_failed and auth_logout.
	/// </summary>
	public bool isSDKLogindin =false;
    public string swicthPlatfromType;
	/// <summary>
	/// Shared instance created when the type is first used; several methods call through inst
	/// rather than this, so even on another instance those calls act on the shared one and its own
	/// SDKManager reference.
	/// </summary>
	public static SDKHandler inst = new SDKHandler();

    /// <summary>
    /// Cached bridge component; stays null until the first SendSDKMsg on this instance.
    /// </summary>
    Component SDKManager;
    
	public SDKHandler()
	{
        
	}
    
    /// <summary>
    /// Always makes sure the bridge exists first, then invokes SendMsg with two arguments: the
    /// command name and the args array as one object[], which is empty when no extra arguments are
    /// given.
    /// </summary>
    public void SendSDKMsg(string msg,  params object[] args)
    {
        InitSDKManager();
        SDKManager.ref_InvokeMethod_Inst_Public("SendMsg", new object[]{msg, args});
    }

    /// <summary>
    /// The lookup and the Handler assignment happen only while the cached reference is null, so
    /// each instance does both once, on its first send.
    /// </summary>
    void InitSDKManager()
    {
        if (SDKManager == null)
        {
            SDKManager = Reflection2.GetComponent("SDKManager", "SDKManager");
            SDKManager.ref_SetField_Inst_Public("Handler", this);
        }
    }

	void show_exit_success(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.show_exit_success, new object[]{args});
	}

	public void SendPushNotif(string content, int seconds, int id){
		SendSDKMsg (SEND_PUSH_NOTIFICATION, new object[] {content, seconds, id});
	}

	public void SendClearAllNotif(){
		SendSDKMsg (SEND_CLEAR_ALL_NOTIFICATION);
	}

	/// <summary>
	/// iOS clears the single notification with this id; other platforms send the clear-all command,
	/// passing the id along as an extra argument.
	/// </summary>
	public void SendClearNotif(int id){
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			SendSDKMsg (SEND_CLEAR_NOTIFICATION_IOS, new object[]{id});
		} else {
			SendSDKMsg (SEND_CLEAR_ALL_NOTIFICATION, new object[]{id});
		}
	}

	/// <summary>
	/// On any platform other than Android nothing is sent.
	/// </summary>
	public void SendAndroidUdpPush(string serverIp, string serverPort, string userId){
		if (Application.platform == RuntimePlatform.Android) {
			SendSDKMsg(SEND_UDP_PUSH, new object[]{serverIp, serverPort, userId});
		}
	}

	public void SendBIStep(eBIStep step)
	{
		SendBIStep((int)step);
	}

	/// <summary>
	/// The step goes out as its decimal text, e.g. 12 becomes "12"; the editor-only log does not
	/// prevent the send.
	/// </summary>
	public void SendBIStep(int step)
	{
		if(Application.platform==RuntimePlatform.WindowsEditor)
		{
            Log.Info("SendBIStep:" + step + " " + step.ToString());
		}
		SendSDKMsg(SEND_STEP_INFO,new object[]{step.ToString()});
	}

	/// <summary>
	/// Opens a connect phase that login_success, login_failed or login_cancel closes with
	/// FinishedConnect.
	/// </summary>
	public void SendSDKloginEx()
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

		SendSDKMsg(SEND_LOGIN_EX);
		SendBIStep(eBIStep.SDKLoginUserEx);
	}

	void login_success(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		isSDKLogindin=true;

		SendBIStep(eBIStep.SDKLoginUserExSuccess);
		
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginUserSuccess);
	}

	/// <summary>
	/// Each failure immediately resends loginEx, after FinishedConnect and without a new
	/// BeginConnect; only the BI step records the failed attempt.
	/// </summary>
	void login_failed(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		isSDKLogindin = false;

		SendSDKMsg(SEND_LOGIN_EX);
		SendBIStep(eBIStep.SDKLoginUserExFailed);
	}

	/// <summary>
	/// Same retry as login_failed, differing only in the BI step reported.
	/// </summary>
	void login_cancel(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		isSDKLogindin=false;

		SendSDKMsg(SEND_LOGIN_EX);
		SendBIStep(eBIStep.SDKLoginUserExCancel);
	}

	/// <summary>
	/// isBiStep controls only the analytics step; BeginConnect and the request are always sent.
	/// </summary>
	public void SendGetServerListInfo(bool isBiStep)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

		if(isBiStep)
			inst.SendBIStep(eBIStep.SDKGetServerListInfo);

		inst.SendSDKMsg(SEND_GET_SERVER_LIST);
	}

	void get_server_list_success(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		inst.SendBIStep(eBIStep.SDKServerListSuccess);

        Dictionary<string, object> data = Json.Decode(args) as Dictionary<string, object>;

        List<SDK_ServerListInfo> list = new List<SDK_ServerListInfo>();
		List<SDK_ServerListInfo> recentList = new List<SDK_ServerListInfo>();

        // serversList is required: if it is absent, or the payload does not decode to a JSON
        // object, this throws and neither getAppInfo nor GetServerListSuccess is sent.
        List<object> json = (List<object>)data["serversList"];
        List<object> users = null;
        // serverUserinfo is optional; if it is not a list the cast failure is logged and users
        // stays null, so every entry keeps empty user info.
        if(data.ContainsKey("serverUserinfo"))
        {
			try{
            	users = (List<object>)data["serverUserinfo"];
        	}catch(Exception e){
				Log.Error("SDK获取玩家详细数据异常:" + e);
			}
        }
        string[] recentServers = null;
        // currLoginServers holds server ids joined by '|'; an empty value leaves recentServers
        // null and recentList empty.
        if(data.ContainsKey("currLoginServers"))
        {
            string str = data["currLoginServers"].ToString();
			if(!string.IsNullOrEmpty(str)){
				recentServers = str.Split('|');
			}
        }
            
        for (int i = 0; i < json.Count; i++)
        {
            Dictionary<string, object> item = (Dictionary<string,object>)json[i];
            list.Add(new SDK_ServerListInfo(item, users));
        }

		// recentList follows the order of currLoginServers and skips ids not in list; e.g.
		// "7|3|99" with servers 3 and 7 gives [7, 3], and a repeated id is added twice.
		if(recentServers != null){
			for (int i = 0; i < recentServers.Length; i++)
			{
				if(list.Exists(v=>v.sid.ToString().Equals(recentServers[i]))){
					recentList.Add(list.Find(v=>v.sid.ToString().Equals(recentServers[i])));
				}
			}
		}


		// A successful server list also triggers the app-info request handled by get_app_info; the
		// event carrying both lists is raised afterwards.
		SendSDKMsg(SEND_GET_APPINFO);
		inst.SendBIStep(eBIStep.SDKGetAppInfo);

		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetServerListSuccess, new object[]{list, recentList});
	}

	void get_server_list_failed(string _args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		inst.SendBIStep(eBIStep.SDKServerListFailed);

		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetServerListFailed);
    }

	/// <summary>
	/// serverId goes as the single extra argument; auth_success or auth_failed closes the connect
	/// phase.
	/// </summary>
	public void SendLoginServer(string serverId){
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

		inst.SendSDKMsg(SEND_LOGIN_SERVER,serverId);
		inst.SendBIStep(eBIStep.SDKLoginServer);
	}

	void auth_success(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		isSDKLogindin = true;

		inst.SendBIStep(eBIStep.SDKLoginServerSuccess);

		Dictionary<string, object> data = Json.Decode(args) as Dictionary<string, object>;

		// If SDK_LoginServerInfo cannot be built from the payload, ServerInfo keeps its previous
		// value, LoginServerSuccess is not raised and only the exception step and an error log
		// remain, while isSDKLogindin is already true.
		try{
			ServerInfo = new SDK_LoginServerInfo(data);
			AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginServerSuccess, new object[]{ServerInfo});
		}catch(Exception e){
			inst.SendBIStep(eBIStep.SDKLoginServerException);
			Log.Error(e.Message + "\n" + e.StackTrace);
		}
	}
	void auth_failed(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		isSDKLogindin = false;

		SendBIStep(eBIStep.SDKLoginServerFailed);

		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginServerFailed);
	}

	void get_app_info(string args)
	{
		inst.SendBIStep(eBIStep.SDKGetAppInfoSuccess);

		AppInfo = new SDK_AppInfo(args);
		// The flag is true only when platform equals the text of GetHashCode() for either of the
		// two PlatFormType values named here.
		Main.Inst.IsShowTecentCoin = AppInfo.platform==Def.PlatFormType.Yingyongbao_Android.GetHashCode().ToString() || AppInfo.platform==Def.PlatFormType.Yingyongbao_Android_2.GetHashCode().ToString();
    }

	/// <summary>
	/// Clears login state, releases the running game only if a nickname was loaded, then starts a
	/// fresh loginEx with its own BeginConnect.
	/// </summary>
	void auth_logout(string args)
	{
		isSDKLogindin=false;
		Log.Warning("注销成功");
		if(PlayerModel.Inst.Nickname!=null){
			AppMain.Instance.ReleaseGame();
		}
        SendSDKloginEx();
	}

	void get_maintainnotice(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetMaintainNoticeSuccess, new object[]{args});
	}

	void share_success(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.ShareSuccess);
	}

	void share_fail(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.ShareFail);
	}

	#region 支付

	void select_success(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetTencentQSuccess, new object[] { args });
	}

	void buy_tencent_success(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.BuyTencentQSuccess, new object[] { args });
	}

	/// <summary>
	/// Payload must decode to a JSON array of goods objects; the success step is reported only for
	/// a non-empty list, but the event is raised even when it is empty.
	/// </summary>
	void pay_goods_list(string args)
	{
		inst.SendBIStep(eBIStep.SDKGetGoodList);

        List<Json_Goods> list = new List<Json_Goods>();

		List<object> json = Json.Decode(args) as List<object>;

        for (int i = 0; i < json.Count; i++)
        {
            list.Add(new Json_Goods(json[i] as Dictionary<string, object>));
        }

		if(list.Count>0)
			inst.SendBIStep(eBIStep.SDKGetGoodListSucceed);
		
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetGoodListSuccess, new object[]{list});
	}

	void get_change_order(string args)
	{
		Log.Info("get_change_order    " + args);
	}


	//备用通道
	public void SendBuyGood(string serverId,string serverName,string goodId, string amount,string buyCount,string fristRecharge)
	{
		// All fields travel as one JSON-encoded string passed as the single extra argument, under
		// exactly these key names.
		Dictionary<string, string> str=new Dictionary<string, string>();
		str.Add("serverId",serverId);
		str.Add("serverName",serverName);
		str.Add("goodId",goodId);
		str.Add("amount",amount);
		str.Add("buyCount",buyCount);
		str.Add("fristRecharge",fristRecharge);
		SendSDKMsg(SEND_BUY,Json.Encode(str));
	}

	/// <summary>
	/// noNeedTimeHandler works as a one-shot suppressor: when set, this success is swallowed and
	/// the flag cleared, so only the following pay_success raises the event.
	/// </summary>
	void pay_success(string args)
	{
		if (RechargeModel.Instance.noNeedTimeHandler)
		{
			RechargeModel.Instance.noNeedTimeHandler = false;
			return;
		}
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.pay_success);
	}

	void pay_failed(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.pay_failed,args);
	}

	/// <summary>
	/// Same parsing as pay_goods_list but with no BI steps, and the one list instance is dispatched
	/// under two events, so both sets of listeners share it.
	/// </summary>
	void pay_goods_list_pro(string args)
	{
		List<Json_Goods> list = new List<Json_Goods>();
		
		List<object> json = Json.Decode(args) as List<object>;
		for (int i = 0; i < json.Count; i++)
		{
			list.Add(new Json_Goods(json[i] as Dictionary<string, object>));
		}
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetLimitTimeGoodsSuccess, new object[]{list});
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, new object[]{list});
	}

	//正式通道
	public void SendBuyLimitTimeGood(string serverId,string serverName,string goodId, string amount,string buyCount,string itemId, string fristRecharge)
	{
		// Same JSON layout as SendBuyGood plus itemId, sent under the buy_pro command.
		Dictionary<string, string> str=new Dictionary<string, string>();
		str.Add("serverId",serverId);
		str.Add("serverName",serverName);
		str.Add("goodId",goodId);
		str.Add("amount",amount);
		str.Add("buyCount",buyCount);
		str.Add("itemId",itemId);
		str.Add("fristRecharge",fristRecharge);
		SendSDKMsg(SEND_BUY_LIMIT_TIME_GOOD,Json.Encode(str));
	}
	#endregion

	//上传角色信息
    public void SendCreateRole()
	{
        // Sends only in SDK mode once loginServer has succeeded; type "1" carries the full role
        // record, while SendLevelUp's type "2" carries only uid and level.
        if (Main.Inst.IsSDK && ServerInfo != null)
		{
			Dictionary<string, string> roleInfo = new Dictionary<string, string>();

			roleInfo.Add("type", "1");
			roleInfo.Add("uid", PlayerModel.Inst.Uid);
			roleInfo.Add("nickName",PlayerModel.Inst.Nickname);//角色名
			roleInfo.Add("lv", PlayerModel.Inst.Lv.ToString());//主角等级
			roleInfo.Add("serverSid",ServerInfo.sid.ToString());//服务器id
			roleInfo.Add("serverName",WWW.UnEscapeURL(ServerInfo.name));//服务器名
			roleInfo.Add("iconPath", UserIconModel.Inst.GetIcon(PlayerModel.Inst.IconId));//头像路径
			roleInfo.Add("createTime",PlayerModel.Inst.createTime.ToString());
			
			SendSDKMsg(SEND_UPLOAD_ROLE, Json.Encode(roleInfo));
		}
	}
	public void SendLevelUp(int lv)
	{
        if (Main.Inst.IsSDK && ServerInfo != null)
		{
			Dictionary<string, string> roleInfo = new Dictionary<string, string>();
			
			roleInfo.Add("type", "2");
			roleInfo.Add("uid", PlayerModel.Inst.Uid);
			roleInfo.Add("lv", lv.ToString());//主角等级
			
			SendSDKMsg(SEND_UPLOAD_ROLE, Json.Encode(roleInfo));
		}
	}

	public void SavePhoto(string _Photo)
	{
		SendSDKMsg(SEND_SAVE_PHOTO, _Photo);
	}

	#region 录音
	public void playVedio(string vedioUrl)
	{
		SendSDKMsg(SEND_PLAY_VEDIO, vedioUrl);
	}

	void start_playvedio(string str)
	{
		ChatModel.Instance.OnStartPlayAudio();
	}

	public void stopRecordVedio()
	{
		SendSDKMsg(SEND_STOP_RECORD_VEDIO);
	}

	/// <summary>
	/// iOS sends iurl and Android aurl, with quality and the maximum time as text; other platforms
	/// send nothing.
	/// </summary>
	public void startRecordVedio(string aurl,string iurl,int quality,int vedioMaxTime)
	{
		if(Application.platform==RuntimePlatform.IPhonePlayer)
		{
			SendSDKMsg(SEND_START_RECORD_VEDIO,iurl.ToString(), quality.ToString(), vedioMaxTime.ToString());
		}
		else if(Application.platform==RuntimePlatform.Android)
		{
			SendSDKMsg(SEND_START_RECORD_VEDIO,aurl.ToString(), quality.ToString(), vedioMaxTime.ToString());
		}
	}

	void record_vedio_sucess(string str)
	{
		// Expects JSON with url and time; time is converted with StringUtils.Str2Int before
		// ChatModel is told.
		Dictionary<string, object> json = Json.Decode(str) as Dictionary<string, object>;
		string url = json["url"].ToString();
        int time = StringUtils.Str2Int(json["time"].ToString());
		ChatModel.Instance.OnRecordAuioSucceed(url, time);
	}

	void record_vedio_failed(string str)
	{
		string json = str;
		ChatModel.Instance.OnRecordAudioFail(json);
	}
    #endregion

    #region 翻译

    public void TranslateContent(string content, string targetLan)
    {
        // Without SDK mode and ServerInfo the request is dropped and no translate event follows.
        if (Main.Inst.IsSDK && ServerInfo != null)
        {
            SendSDKMsg(SEND_TRANSLATE, content, targetLan);
        }
    }

    void translate_sucess(string args)
    {
            Dictionary<string, object> data = Json.Decode(args) as Dictionary<string, object>;
            string content = "";
            string targetLan = "";
            // Missing or non-string content or target fall back to empty strings; the event goes
            // through Main.Inst.GlobalEvent rather than AppMain's.
            if (data.ContainsKey("content") && data["content"] is string)
            {
                content = data["content"] as string;
            }
            if(data.ContainsKey("target") && data["target"] is string)
            {
                targetLan = data["target"] as string;
            }
            Main.Inst.GlobalEvent.DispatchEvent(eSDKEvent.Translate_success,new object[]{content, targetLan});
    }

	void translate_failure(string args) {
		
	}
	#endregion

	public void GetBindState()
	{
		if(Main.Inst.IsSDK)
		{
			ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

			SendSDKMsg(SEND_GETBINDSTATE);
		}
	}

	void get_bind_state_success(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		List<object> data= Json.Decode(args) as List<object>;
		List <PlatfromInfo> bindedList=new List<PlatfromInfo>();
		if(data!=null && data.Count>0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				// Each entry is "name:number" split on ':'; e.g. "abc:2" becomes
				// PlatfromInfo("abc", 2). A payload that is not a list yields an empty list that
				// is still dispatched, and an entry without ':' throws.
				string [] bind= (data[i] as string).Split(':');
				bindedList.Add(new PlatfromInfo(bind[0],StringUtils.Str2Int(bind[1])));

			}
		}
		AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.getBindState_success,new object[]{bindedList});
	}

	//绑定渠道账号
	public void SendStartBind(string platformType)
	{
		if(Main.Inst.IsSDK)
		{
			SendSDKMsg(SEND_STARTBIND,platformType);
		}
	}

	void bind_success(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.bind_success,new object[]{args});
	}

	void bind_failed(string args)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.bind_failed,new object[]{args});
	
	}

	//拉取渠道账号用户信息
	public void SendGetUserInfo()
	{
		if(Main.Inst.IsSDK && ServerInfo!=null)
		{
			ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

			SendSDKMsg(SEND_GETUSERINFO);
		}
	}
	void get_userinfo(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		// An empty payload raises no event; otherwise bindState and nickName are passed as the raw
		// decoded objects, and a missing key throws.
		if(!string.IsNullOrEmpty(args))
		{
			Dictionary<string, object> data= Json.Decode(args) as Dictionary<string, object>;
			AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.getUserInfo,new object[]{data["bindState"] ,data["nickName"]});
		}
	}

	public void SendSwitchAccount(string platformType)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.BeginConnect);

		SendSDKMsg(SEND_SWITCHACCOUNT,platformType);
        // Success is raised right after sending, with null args, without waiting for a reply;
        // swicth_account_failed can still arrive later.
        swicth_account_success(null);
	}
	void swicth_account_success(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.swicth_account_success,new object[]{args});
	}

	void swicth_account_failed(string args)
	{
		ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.FinishedConnect);

		AppMain.Instance.GlobalEvent.DispatchEvent(AccountBindingEnum.swicth_account_failed,new object[]{args});
	}


	#region 获取电池信息
    /// <summary>
    /// 获取当前电量。    
    /// </summary>
    void current_battery(string str)
	{
		Dictionary<string, object> json = Json.Decode(str) as Dictionary<string, object>;
		// level and scale are passed separately and no ratio is computed here; int.Parse throws on
		// non-integer text.
		int level = int.Parse(json["level"].ToString());
		int scale = int.Parse(json["scale"].ToString());
		AppMain.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetBatteryPower, new object[]{level, scale});
	}
	#endregion



    #region KeyboardHeight
    public void GetKeyboardHeight()
	{
		if(Main.Inst.IsSDK && ServerInfo!=null)
		{
			SendSDKMsg(SEND_GET_KEYBOARDHEIGHT);
		}

	}
	void get_keyboard_height(string args)
	{
	}
	#endregion

	public void SendReportError(string errorInfo)
	{
		if(Main.Inst.IsSDK)
		{
			SendSDKMsg(SEND_REPORTERROR, errorInfo);
		}
	}

	public void SendGuideFinish()
	{
		if(Main.Inst.IsSDK)
		{
			SendSDKMsg(SEND_GUIDE_FINISH);
		}
	}

	public void StartNewGame()
	{
		SendSDKMsg(START_NEW_GAME);
        // As with SendSwitchAccount, the success event is raised immediately after sending.
        start_new_game_success("");
	}
	
	void start_new_game_success(string str)
	{
		AppMain.Instance.GlobalEvent.DispatchEvent(eName.StartNewGameSuccess);
	}

	void start_new_game_fail(string str)
	{
		Log.Error("start_new_game_fail:"+ str);
		// Raises the same StartNewGameSuccess event as success, but with the error text as its
		// argument, so listeners tell the two apart by the arguments.
		AppMain.Instance.GlobalEvent.DispatchEvent(eName.StartNewGameSuccess, new object[]{str});
	}
}
}
