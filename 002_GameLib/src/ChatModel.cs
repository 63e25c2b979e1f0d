using System.Collections.Generic;
using System.Text.RegularExpressions;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// Chat: the messages of each channel, the blocked players and the recent private chat
    /// partners. The server sends a message as [channel, sender uid, icon, name, level, vip,
    /// show vip (1/0), send time, content, chat skin sid, sociaty uid, sociaty name, fight value,
    /// sociaty short name] (sender uid "-1" for a GM); the login data and get_chat_info send a
    /// list of them, the "chat" push one. A shared battle report travels as content
    /// "[report:uid]text".
    /// </summary>
    public class ChatModel : ModelBase
    {
        private static ChatModel _instance;
        public static ChatModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChatModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set when a battle replay was opened from chat, so the battle's end goes back to chat.
        /// </summary>
        public static bool FromChatModel;

        /// <summary>
        /// Messages kept a channel; older ones are dropped.
        /// </summary>
        public const int CHANNEL_MAX_COUNT = 50;
        public readonly int BLACKLIST_MAX_COUNT = 50;
        /// <summary>
        /// Newest lines the main view shows.
        /// </summary>
        private const int NEWEST_COUNT = 2;
        private const string REPORT_HEAD = "[report:";

        /// <summary>
        /// The channel page the main view shows, counted from 1.
        /// </summary>
        public int MainViewShowChannel = 1;
        public List<UserData> BlackList = new List<UserData>();
        /// <summary>
        /// True while the server has forbidden the player to chat.
        /// </summary>
        public bool IsChatLimit;

        private Dictionary<ChatChannel, ChatData> m_Channels = new Dictionary<ChatChannel, ChatData>();
        private List<UserData> m_RecentlyUsers = new List<UserData>();
        private bool m_Listening;

        public ChatModel()
        {
            foreach (ChatChannel channel in System.Enum.GetValues(typeof(ChatChannel)))
            {
                m_Channels[channel] = new ChatData(channel);
            }
        }

        /// <summary>
        /// Starts listening to the chat pushes (once).
        /// </summary>
        public void Init()
        {
            if (m_Listening)
            {
                return;
            }
            m_Listening = true;
            GameNetBase.getNet<ChatNet>().ChatInfoListner();
            GameNetBase.getNet<ChatNet>().ChatLimitListner();
        }

        public ChatData GetChatData(ChatChannel channel)
        {
            return m_Channels[channel];
        }

        /// <summary>
        /// The whole history (of the login data or get_chat_info): it replaces the one held.
        /// </summary>
        public void OnReceiveAllChatInfo(ErlArray array)
        {
            if (array == null)
            {
                return;
            }
            foreach (ChatData chat in m_Channels.Values)
            {
                chat.ClearChatMsg();
            }
            foreach (ErlType item in array.Value)
            {
                AddMsg(ParseMsg(item as ErlArray), false);
            }
            foreach (ChatChannel channel in m_Channels.Keys)
            {
                OnMsgUpdate(channel);
            }
        }

        /// <summary>
        /// A line the server sends to everyone: the player's own is shown already (SendChatData).
        /// </summary>
        public void OnReceiveOthersChatData(ErlArray array)
        {
            ChatBaseData data = ParseMsg(array);
            if (data == null || data.IsMe || CheckIsInBlackList(data.UserInfo.Uid))
            {
                return;
            }
            AddMsg(data, false);
            if (data.Channel == ChatChannel.Private)
            {
                AddPrivateChatPlayer(data.UserInfo);
            }
            OnMsgUpdate(data.Channel);
        }

        /// <summary>
        /// The chat ban: 1 forbidden, 0 allowed.
        /// </summary>
        public void OnReceiveChatLimit(ErlByte value)
        {
            IsChatLimit = value.GetValueString() == "1";
        }

        private ChatBaseData ParseMsg(ErlArray msg)
        {
            if (msg == null || msg.Value.Length < 10)
            {
                return null;
            }
            string[] v = new string[msg.Value.Length];
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = msg.Value[i].GetValueString();
            }
            ChatBaseData data = new ChatBaseData();
            data.UpdateOtherData((ChatChannel)StringUtils.Str2Int(v[0]), v[1], StringUtils.Str2Int(v[2]), v[3],
                StringUtils.Str2Int(v[4]), StringUtils.Str2Int(v[5]), v[6] == "1", StringUtils.Str2Int(v[7]), ReadReport(data, v[8]),
                StringUtils.Str2Long(v[9]), v.Length > 10 ? v[10] : "", v.Length > 11 ? v[11] : "",
                v.Length > 12 ? StringUtils.Str2Int(v[12]) : 0, v.Length > 13 ? v[13] : "");
            data.UpdateLookState(data.UserInfo.Uid == PlayerModel.Inst.Uid);
            return data;
        }

        /// <summary>
        /// Takes a "[report:uid]" head off the content and marks the message a battle report.
        /// </summary>
        private static string ReadReport(ChatBaseData data, string content)
        {
            if (content.StartsWith(REPORT_HEAD))
            {
                int end = content.IndexOf(']');
                if (end > 0)
                {
                    data.UpdateBattleReport(true, StringUtils.Str2Long(content.Substring(REPORT_HEAD.Length, end - REPORT_HEAD.Length)));
                    return content.Substring(end + 1);
                }
            }
            return content;
        }

        private void AddMsg(ChatBaseData data, bool dispatch = true)
        {
            if (data == null)
            {
                return;
            }
            ChatData chat = m_Channels[data.Channel];
            chat.AddChatMsg(data);
            while (chat.ChatMsgList.Count > CHANNEL_MAX_COUNT)
            {
                chat.RemoveOldChatMsg();
            }
            if (dispatch)
            {
                OnMsgUpdate(data.Channel);
            }
        }

        /// <summary>
        /// The channel's lines changed: the main view's preview of that channel redraws.
        /// </summary>
        private void OnMsgUpdate(ChatChannel channel)
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_MsgUpdate);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_NewestMsgUpdate, channel);
        }

        public void ClearChatRecordByChannel(ChatChannel channel)
        {
            m_Channels[channel].ClearChatMsg();
            OnMsgUpdate(channel);
        }

        /// <summary>
        /// The newest messages of a channel, oldest first, as the main view shows them.
        /// </summary>
        public List<string> GetNewestDataByChannel(ChatChannel channel)
        {
            return GetNewest(channel).ConvertAll(d => d.Type == ChatMsgType.Audio ? Lang.get("Chat_Audio") : d.Content);
        }

        public List<string> GetNewsNameByChannel(ChatChannel channel)
        {
            return GetNewest(channel).ConvertAll(d => d.UserInfo.Name);
        }

        private List<ChatBaseData> GetNewest(ChatChannel channel)
        {
            List<ChatBaseData> list = m_Channels[channel].ChatMsgList;
            int from = System.Math.Max(0, list.Count - NEWEST_COUNT);
            return list.GetRange(from, list.Count - from);
        }

        /// <summary>
        /// Sends a message; the callback gets it once the server took it.
        /// </summary>
        public void SendChatData(ChatChannel channel, ChatMsgType type, string content, string targetUid, bool isReport, CallBack<ChatBaseData> callBack)
        {
            if (IsChatLimit)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_Limit"));
                return;
            }
            GameNetBase.getNet<ChatNet>().SendChatInfo((int)channel, content, targetUid ?? "", () =>
            {
                ChatBaseData data = new ChatBaseData();
                data.UpdateSelfData(channel, ReadReport(data, content), TimeKit.GetSecondTime(), type, ResSkinModel.Inst.mineChatSkinSid);
                data.UpdateLookState(true);
                AddMsg(data);
                if (callBack != null)
                {
                    callBack(data);
                }
            });
        }

        public void ShareBattleReport(MailData mail, string text, ChatChannel channel, string targetUid)
        {
            SendChatData(channel, ChatMsgType.Text, REPORT_HEAD + mail.Uid + "]" + text, targetUid, true, data =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_ShareSucceed"));
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportShareWindow);
            });
        }

        /// <summary>
        /// Opens a report shared in chat. The player's own report is read from the mailbox's
        /// list, as the mailbox reads it. The server answers the report of another role with
        /// {the report as its owner's list holds it, its body}: its kind and title pick the
        /// window's panel.
        /// </summary>
        public void ShowBattleReport(string roleUid, long reportUid)
        {
            MailData own = roleUid == PlayerModel.Inst.Uid ? MailModel.Instance.BattleReportList.Find(v => v.Uid == reportUid) : null;
            if (own != null)
            {
                MailModel.Instance.Read(own, () => ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportWindow.ToString(), false, null, HonorFore.Asset.ELoadType.Default, own));
                return;
            }
            GameNetBase.getNet<BattleReportNet>().GetReportDetail(roleUid, reportUid.ToString(), reply =>
            {
                MailData mail = new MailData();
                mail.ParseData(reply.Value[0] as ErlArray);
                mail.Attachment = reply.Value[1];
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportWindow.ToString(), false, null, HonorFore.Asset.ELoadType.Default, mail);
            });
        }

        /// <summary>
        /// Opens the recommended sociaty's info.
        /// </summary>
        public void ShowUnionRecommend(string unionUid)
        {
            GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(unionUid, arr =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyWindow.ToString(), false, null, HonorFore.Asset.ELoadType.Default, arr);
            });
        }

        /// <summary>
        /// Asks the SDK to translate a message into the game language; the answer fills the
        /// message's translation.
        /// </summary>
        public void TranslateContent(ChatBaseData data)
        {
            AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.Translate_success, args =>
            {
                if (args.Length > 0 && args[0] is string)
                {
                    data.TranlateContent = (string)args[0];
                    OnMsgUpdate(data.Channel);
                }
            }, true);
            SDKHandler.inst.TranslateContent(data.Content, Lang.GetLanguagePackagePath());
        }

        /// <summary>
        /// A link clicked in a chat text: "(u,v)" or "*u,v*" jumps the map there. False when the
        /// link is none of these.
        /// </summary>
        public bool OnClickSpecFuntion(string link)
        {
            Match match = Regex.Match(link ?? "", @"[(*]([0-9]+),([0-9]+)[)*]");
            if (!match.Success)
            {
                return false;
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_Close);
            FunctionGuide.Instance.GuideMapView_Pos(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), null, MapJumpType.JustShowSelect);
            return true;
        }

        /// <summary>
        /// Opens the chat window on a channel; for a private chat, with the partner given.
        /// </summary>
        public void OpenPanel(ChatChannel channel, UserData user = null)
        {
            if (user != null)
            {
                AddPrivateChatPlayer(user);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatWindow.ToString(), false, null, HonorFore.Asset.ELoadType.Default, channel, user);
        }

        public void SelectUserToChat(UserData user)
        {
            OpenPanel(ChatChannel.Private, user);
        }

        public void SelectUserToChat(long uid)
        {
            UserData user = m_RecentlyUsers.Find(u => u.Uid == uid.ToString()) ?? new UserData(uid.ToString());
            OpenPanel(ChatChannel.Private, user);
        }

        /// <summary>
        /// The recent private chat partners, the newest last.
        /// </summary>
        public List<UserData> GetRecentlyChatUsers()
        {
            return m_RecentlyUsers;
        }

        public UserData GetNewestRecentlyChatUser()
        {
            return m_RecentlyUsers.Count > 0 ? m_RecentlyUsers[m_RecentlyUsers.Count - 1] : null;
        }

        public void AddPrivateChatPlayer(UserData user)
        {
            if (user == null || user.Uid == PlayerModel.Inst.Uid)
            {
                return;
            }
            m_RecentlyUsers.RemoveAll(u => u.Uid == user.Uid);
            m_RecentlyUsers.Add(user);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_PrivateChat, user);
        }

        #region 黑名单
        /// <summary>
        /// The blocked players: [[uid, icon, name, level, vip], ...].
        /// </summary>
        public void OnReceiveBlackList(ErlArray array)
        {
            BlackList.Clear();
            foreach (ErlType item in array.Value)
            {
                ErlArray user = item as ErlArray;
                if (user == null || user.Value.Length < 5)
                {
                    continue;
                }
                UserData data = new UserData();
                data.UpdateData(user.Value[0].GetValueString(), user.Value[2].GetValueString(), StringUtils.Str2Int(user.Value[1].GetValueString()),
                    StringUtils.Str2Int(user.Value[4].GetValueString()), false, "0", "", 0, StringUtils.Str2Int(user.Value[3].GetValueString()));
                BlackList.Add(data);
            }
        }

        public bool CheckIsInBlackList(string uid)
        {
            return BlackList.Exists(u => u.Uid == uid);
        }

        public void SendGetBlackList(CallBack callBack)
        {
            GameNetBase.getNet<ChatNet>().SendGetBlackList(callBack);
        }

        public void SendBlackListAdd(string uid, CallBack callBack)
        {
            GameNetBase.getNet<ChatNet>().SendBlackList_Add(uid, () => SendGetBlackList(callBack));
        }

        public void SendBlackListRemove(string uid, CallBack callBack)
        {
            GameNetBase.getNet<ChatNet>().SendBlackList_Remove(uid, () =>
            {
                BlackList.RemoveAll(u => u.Uid == uid);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        #endregion

        #region 语音
        private string m_AudioServer = "";

        /// <summary>
        /// Where recorded voice messages are uploaded and played from.
        /// </summary>
        public void InitChatAudioServer(string url)
        {
            m_AudioServer = url;
        }

        /// <summary>
        /// A recording is uploaded: it goes to the chat window to send.
        /// </summary>
        public void OnRecordAuioSucceed(string url, int time)
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_RecordSucceed, url, time);
        }

        public void OnRecordAudioFail(string json)
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_RecordFail, json);
        }

        /// <summary>
        /// Plays a voice message through the SDK; its end is announced after its length.
        /// </summary>
        public void PlayerAudio(string url, int length, string id)
        {
            SDKHandler.inst.playVedio(m_AudioServer + url);
            System.Action end = null;
            end = () =>
            {
                TimerManager.RemoveTimer(end);
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatplayerEnd, id);
            };
            TimerManager.AddTimer(System.Math.Max(length, 1), end);
        }

        public void OnStartPlayAudio()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatplayerStart);
        }
        #endregion

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
