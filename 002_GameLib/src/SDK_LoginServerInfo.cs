/*
 * Parses the loginServer reply, keeping the login URL and splitting game_base_url into host and
 * port.
 */
using System;
using System.Collections.Generic;

namespace GameLib
{
public class SDK_LoginServerInfo
{
	public string loginUrl;
	public string ip;
	public int port;
	public int sid;
	public string name;
	
	public SDK_LoginServerInfo(Dictionary<string, object> item)
	{
		loginUrl = item["loginurl"].ToString();
		
		string gameCenterUrl = item["game_base_url"].ToString();
		string[] infoArr = gameCenterUrl.Replace("http://", "").Split(':');
		ip = infoArr[0];
		port = int.Parse(infoArr[1]);
	}
}
}
