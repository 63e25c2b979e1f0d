/*
 * Shows one chat channel at a time and sends typed text to it. OnAwake wires the buttons and
 * publishes the window through the static View. OnStart reads the channel and partner from the
 * start args, subscribes to message updates and close requests, switches to the channel, and asks
 * the server for chat info, redrawing when it answers. Each redraw takes the channel's list from
 * ChatModel and narrows it to the partner in private chat. OnDestroy unsubscribes and clears View,
 * so View is only set between awake and destroy.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The chat window: one channel's messages, an input line to send to it, for private chat
    /// the partner picked from the recent partners (or found by name), and the chat settings.
    /// Opened through ChatModel.OpenPanel with [channel, partner or null].
    /// </summary>
    public class ChatWindow : AorWindowBase
    {
        private static ChatWindow m_View;
        /// <summary>
        /// The open chat window; null when none is open.
        /// </summary>
        public static ChatWindow View { get { return m_View; } }

        /// <summary>
        /// World unless the first start arg names another channel.
        /// </summary>
        private ChatChannel m_Channel = ChatChannel.World;
        private UserData m_Partner;
        private List<ChatBaseData> m_Msgs = new List<ChatBaseData>();

        private MyScrollList m_MsgList;
        private AorInputField m_Input;
        private ChatRecentlyPlayer m_Recently;

        public override void OnAwake()
        {
            base.OnAwake();
            m_View = this;
            m_MsgList = transform.Find("root/content/ScrollList").GetComponent<MyScrollList>();
            m_Input = transform.Find("root/inputPanel/InputField").GetComponent<AorInputField>();
            m_Recently = transform.Find("root/inputPanel/RecentlyPlayer").GetComponent<ChatRecentlyPlayer>();
            transform.Find("root/inputPanel/SendBtn").GetComponent<AorButton>().onClick.AddListener(OnSendClick);
            transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
            transform.Find("root/settingBtn").GetComponent<AorButton>().onClick.AddListener(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatSettingWindow));
            // Each button is found by the channel's enum name under root/channels, so the scene
            // objects must carry exactly those names.
            ChatChannel[] channels = { ChatChannel.World, ChatChannel.Union, ChatChannel.Legion, ChatChannel.Private };
            foreach (ChatChannel channel in channels)
            {
                // A local copy gives each listener its own channel value.
                ChatChannel c = channel;
                transform.Find("root/channels/" + c).GetComponent<AorButton>().onClick.AddListener(() => SwitchChannel(c));
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ChatWindow);
            // A missing first arg, or one that is not a channel, keeps the current channel.
            if (args != null && args.Length > 0 && args[0] is ChatChannel)
            {
                m_Channel = (ChatChannel)args[0];
            }
            if (args != null && args.Length > 1)
            {
                // A second arg that is not UserData leaves the window with no partner.
                m_Partner = args[1] as UserData;
            }
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_MsgUpdate, OnMsgUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_Close, OnCloseEvent);
            // Switching first marks the channel read and draws the cached messages; the server
            // reply then redraws them.
            SwitchChannel(m_Channel);
            GameNetBase.getNet<ChatNet>().SendGetChatInfo(RefreshList);
            if (m_Partner != null)
            {
                // The partner is shown in the recent-player bar, which SwitchChannel has made
                // visible only if the channel is Private.
                m_Recently.CurrentData = m_Partner;
            }
        }

        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_MsgUpdate, OnMsgUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_Close, OnCloseEvent);
            m_View = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Picks the private chat partner; null asks to pick one from the player search.
        /// </summary>
        public void SwitchPlayer(UserData user)
        {
            if (user == null)
            {
                // The search window calls SwitchPlayer back with the chosen user, which then takes
                // the path below.
                CommonModel.Inst.ShowSearchPlayerWindow(SearchUserOp.CallBackUserData, SwitchPlayer);
                return;
            }
            m_Partner = user;
            m_Recently.CurrentData = user;
            // The partner is also added to ChatModel's private chat players, besides becoming the
            // current partner.
            ChatModel.Instance.AddPrivateChatPlayer(user);
            RefreshList();
        }

        private void SwitchChannel(ChatChannel channel)
        {
            m_Channel = channel;
            m_Recently.gameObject.SetActive(channel == ChatChannel.Private);
            // Entering a channel clears its unread state.
            ChatModel.Instance.GetChatData(channel).ClearUnlookState();
            RefreshList();
        }

        private void OnMsgUpdate(params object[] args)
        {
            RefreshList();
        }

        /// <summary>
        /// The channel's messages; in private chat only those with the partner.
        /// </summary>
        private void RefreshList()
        {
            m_Msgs = ChatModel.Instance.GetChatData(m_Channel).ChatMsgList;
            if (m_Channel == ChatChannel.Private && m_Partner != null)
            {
                // Keeps the partner's messages and every message the player sent, whoever it was
                // sent to.
                m_Msgs = m_Msgs.FindAll(d => d.UserInfo.Uid == m_Partner.Uid || d.IsMe);
            }
            // Passes the newest message's index as the last argument, which is -1 when there are
            // no messages.
            m_MsgList.StartUpdataDragInfo(m_Msgs.Count, RefreshItem, null, m_Msgs.Count - 1);
        }

        private void RefreshItem(Transform tran, int index)
        {
            tran.GetComponent<ChatInfoItem>().Data = m_Msgs[index];
        }

        private void OnSendClick()
        {
            // Banned words are masked first, and the masked text (the pair's Key) is what gets
            // sent.
            string content = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(m_Input.text).Key;
            // Empty or whitespace-only input is dropped with no tip.
            if (string.IsNullOrEmpty(content.Trim()))
            {
                return;
            }
            // Private chat needs a partner; without one, a floating tip is shown and nothing is
            // sent.
            if (m_Channel == ChatChannel.Private && m_Partner == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_NoPartner"));
                return;
            }
            // A partner picked earlier is still passed as the target uid in other channels. The
            // input is cleared in the send callback, not here.
            ChatModel.Instance.SendChatData(m_Channel, ChatMsgType.Text, content, m_Partner == null ? "" : m_Partner.Uid, false, data => m_Input.text = "");
        }

        private void OnCloseEvent(params object[] args)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChatWindow);
        }
    }
}
