/*
 * Builds the login screen's server data: LoadLocalServerList turns every TempServerConfig entry
 * into a server record, orders the records, and rebuilds the recent-server list from a '+'-joined
 * id string kept in PlayerPrefsManager. AddLocalHistory moves a chosen server to the front of that
 * recent list and writes the string back in the same format, so it needs LoadLocalServerList to
 * have run first. GetServerStateWithGradient maps a server's open, hot and new flags to a
 * localized status label. The static Inst instance holds the state that other classes, such as
 * ServerChooseItem, read.
 */
namespace GameLib
{
    using HonorCore.Config;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    public class LoginModel
    {
        public List<LoginNotice> NoticeList = new List<LoginNotice>();
        public List<SDK_ServerListInfo> NearList;
        public List<SDK_ServerListInfo> ServerList;

        public void LoadLocalServerList()
        {
            this.ServerList = new List<SDK_ServerListInfo>();
            this.NearList = new List<SDK_ServerListInfo>();
            string str = PlayerPrefsManager.Instance.GetHistoryServer();
            // Each config id yields one record, so ServerList holds exactly one entry per
            // configured server.
            foreach (long num in ConfigManager.Instance.GetConfigSidDic<TempServerConfig>())
            {
                TempServerConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<TempServerConfig>(num, null);
                SDK_ServerListInfo item = new SDK_ServerListInfo {
                    sid = (int) configFromDic.id,
                    name = configFromDic.ServerName,
                    isOpen = configFromDic.IsOpen,
                    isNew = configFromDic.IsNew,
                    isHot = configFromDic.IsHot,
                    ip = configFromDic.IP,
                    port = configFromDic.Port
                };
                this.ServerList.Add(item);
            }
            // Orders by new-and-hot, then hot, then new, then higher sid, all descending. Example:
            // A(sid 3, new), B(sid 5, hot), C(sid 7, hot and new), D(sid 9) becomes C, B, A, D.
            // This order only decides which server the fallback below picks, because ServerList is
            // sorted again by sid at the end.
            Inst.ServerList = Enumerable.ToList<SDK_ServerListInfo>(Enumerable.ThenByDescending<SDK_ServerListInfo, int>(Enumerable.ThenByDescending<SDK_ServerListInfo, bool>(Enumerable.ThenByDescending<SDK_ServerListInfo, bool>(Enumerable.OrderByDescending<SDK_ServerListInfo, bool>(Inst.ServerList, delegate (SDK_ServerListInfo v) {
                return v.isNew && v.isHot;
            }), v => v.isHot), v => v.isNew), v => v.sid));
            // Keeps only history ids that match a known sid, in their stored order. An empty
            // history string splits into one empty piece that matches nothing.
            foreach (string sidText in (from v in str.Split(new char[] { '+' })
                where Enumerable.Any<SDK_ServerListInfo>(this.ServerList, delegate (SDK_ServerListInfo o) {
                    return o.sid.ToString().Equals(v);
                })
                select v).ToArray<string>())
            {
                // ElementAt(0) cannot fail here because the filter above already found a server
                // with this sid.
                this.NearList.Add(Enumerable.ElementAt<SDK_ServerListInfo>(Enumerable.Where<SDK_ServerListInfo>(this.ServerList, delegate (SDK_ServerListInfo o) {
                    return o.sid.ToString().Equals(sidText);
                }), 0));
            }
            // With no usable history, the first server in the flag order above becomes the only
            // recent entry.
            if (this.NearList.Count == 0 && this.ServerList.Count > 0)
            {
                this.NearList.Add(Enumerable.ElementAt<SDK_ServerListInfo>(this.ServerList, 0));
            }
            // Final display order is ascending sid, for example 9, 3, 7 becomes 3, 7, 9.
            this.ServerList.Sort((a, b) => (a.sid >= b.sid) ? 1 : -1);
        }

        public void AddLocalHistory(SDK_ServerListInfo info)
        {
            // Removing before inserting keeps a server from appearing twice and puts the latest
            // choice first.
            if (this.NearList.Contains(info))
            {
                this.NearList.Remove(info);
            }
            this.NearList.Insert(0, info);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < this.NearList.Count; i++)
            {
                // Writes the format that LoadLocalServerList parses, e.g. sids [7, 3] give "7+3+".
                builder.Append(this.NearList[i].sid).Append("+");
            }
            // The list holds at least the inserted server, so the builder always ends with a '+'
            // that can be dropped, giving "7+3".
            builder.Remove(builder.Length - 1, 1);
            PlayerPrefsManager.Instance.SaveHistoryServer(builder.ToString());
        }

        public string GetServerStateWithGradient(SDK_ServerListInfo data, HonorFore.GUI.AorUI.effects.Gradient gradient)
        {
            string str = "";
            GradientColorKey[] colorKeys = new GradientColorKey[2];
            GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2];
            // Checks run in order, so a closed server gets the LoginVIew_SeverState_Fix label even
            // when flagged hot or new.
            if (!data.isOpen)
            {
                colorKeys[0].color = new Color(0.39607844f, 0.39607844f, 0.39607844f);
                colorKeys[0].time = 0f;
                colorKeys[1].color = new Color(0.7882353f, 0.7882353f, 0.7882353f);
                colorKeys[1].time = 1f;
                str = Lang.get("LoginVIew_SeverState_Fix", new object[0]);
            }
            else if (data.isHot && data.isNew)
            {
                colorKeys[0].color = new Color(0.64705884f, 0.5372549f, 0.33333334f);
                colorKeys[0].time = 0f;
                colorKeys[1].color = new Color(0.9098039f, 0.8745098f, 0.36078432f);
                colorKeys[1].time = 1f;
                str = Lang.get("LoginVIew_SeverState_Recommend", new object[0]);
            }
            else if (data.isHot)
            {
                colorKeys[0].color = new Color(0.627451f, 0.09019608f, 0.09019608f);
                colorKeys[0].time = 0f;
                colorKeys[1].color = new Color(0.9607843f, 0.23529412f, 0.23529412f);
                colorKeys[1].time = 1f;
                str = Lang.get("LoginVIew_SeverState_Hot", new object[0]);
            }
            else if (data.isNew)
            {
                colorKeys[0].color = new Color(0.023529412f, 0.24705882f, 0.23921569f);
                colorKeys[0].time = 0f;
                colorKeys[1].color = new Color(0.44705883f, 0.99215686f, 0.972549f);
                colorKeys[1].time = 1f;
                str = Lang.get("LoginVIew_SeverState_New", new object[0]);
            }
            alphaKeys[0].alpha = 1f;
            alphaKeys[0].time = 0f;
            alphaKeys[1].alpha = 1f;
            alphaKeys[1].time = 1f;
            // An open server with neither the hot nor the new flag returns the empty string.
            return str;
        }

        public void Dispose()
        {
            // Both lists exist only after LoadLocalServerList has run, hence the null checks.
            // NoticeList is created with the object.
            if (this.NearList != null)
            {
                this.NearList.Clear();
            }
            if (this.ServerList != null)
            {
                this.ServerList.Clear();
            }
            this.NoticeList.Clear();
        }

        /// <summary>
        /// Shared instance that ServerChooseItem reads for status labels.
        /// </summary>
        public static LoginModel Inst = new LoginModel();
    }
}
