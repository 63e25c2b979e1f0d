/*
 * Builds one server-list entry from its JSON object, attaching the player's role summary from the
 * separate user list when a user entry's serverid matches sid.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.MiniJson;

namespace GameLib
{
public class SDK_ServerListInfo
{
	public int sid ;
	public string name;
	public bool isHot;
	public bool isNew;
	public bool isOpen;
	public string centerUrl;
	public string ip;
	public int port;
	public string notOpenTips;
    public int openTime;
	/// <summary>
	/// Starts as an empty object, so userInfo is non-null even when no user matches or user parsing
	/// fails.
	/// </summary>
	public SDK_UserInfo userInfo = new SDK_UserInfo ();

    public SDK_ServerListInfo()
	{

    }

    public SDK_ServerListInfo(Dictionary<string, object> data, List<object> users = null)
	{
		// A null item is only logged; the next line then throws.
		if(data==null){
			Log.Error("服务器列表为空!!!!!");
		}
        sid = int.Parse(data["serverId"].ToString());
        name = data["serverName"].ToString();
        isHot = data["hot"].ToString() == "1";
        isNew = data["newServer"].ToString() == "1";
        // Unlike hot and newServer, open counts as true when its text is "0".
        isOpen = data["open"].ToString() == "0";
        if (data.ContainsKey("notOpenTips"))
        {
            notOpenTips = data["notOpenTips"].ToString();
        }
        else
        {
            // Used when the server supplies no notOpenTips of its own.
            notOpenTips = Lang.get("Common_weihu2");
        }
        centerUrl = "";
        ip = "";
        port = 0;
		// Any exception in the user entries is logged and ends the scan; when several entries
		// match, the later one overwrites the earlier.
		try{
	        if (users != null)
	        {
	            for (int i = 0; i < users.Count; i++ )
	            {
	                Dictionary<string, object> user = (Dictionary<string,object>)users[i];
	                if (user["serverid"].ToString().Equals(sid.ToString()))
	                {
	                    Dictionary<string, object> userinfo = Json.Decode(user["userinfo"].ToString()) as Dictionary<string, object>;
						userInfo = new SDK_UserInfo(userinfo["rolename"].ToString(),
	                                                userinfo["rolelevel"].ToString(),
	                                                userinfo["icon"].ToString());
	                }
	            }
	        }
		}catch(Exception e){
			Log.Error("SDK获取玩家详细数据异常:" + e);
		}

    }

	public override string ToString ()
	{
		return "sid: "+sid+"|name: "+name+"|isHot: "+isHot+"|isNew: "+isNew+"|isOpen: "+isOpen+"|centerUrl: "+centerUrl
			+"|ip: "+ip+"|port: "+port+"|";
	}
}
}
