/*
 * Parses the app-info JSON from get_app_info into strings; appVersion comes from the "version"
 * key, and any missing key throws.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.MiniJson;

namespace GameLib
{
public class SDK_AppInfo
{
	public string appName = "";
	public string appId;
	public string appVersion;
    public string deviceId;
    public string platform;
    public SDK_AppInfo(string msg)
	{
		Dictionary<string, object> data = Json.Decode(msg) as Dictionary<string, object>;
		appName = data["appName"].ToString();
		appId = data["appId"].ToString();
		appVersion = data["version"].ToString(); ;
		deviceId = data["deviceId"].ToString();
        platform = data["platform"].ToString();
    }
}
}
