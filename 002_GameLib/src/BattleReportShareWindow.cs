/*
 * Lets the player post either a map position or a battle report into a chat channel picked by four
 * tabs. OnStart reads the window's StartArgs: element 0 is the ShareType and element 1 is an
 * object[] payload. Without a payload the window closes itself. InitView greys out the union and
 * legion tabs by the player's sociaty and team membership. The tab handlers set m_nChannel and,
 * for private chat, a target uid taken from the recent-player list or the search window.
 * OnBtnShareClick checks the target and sends through ChatModel.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
	/// <summary>
	/// 战报分享界面
	/// 用于分享战报到世界、帮会和私聊频道
	/// </summary>
    public class BattleReportShareWindow : AorWindowBase
    {
		/// <summary>
		/// Tabs Toggle_1 to Toggle_4 map to the World, Union, Legion and Private channels, in that
		/// order, through their handlers.
		/// </summary>
		private Toggle m_togWorld = null;
		private Toggle m_togUnion = null;
		private Toggle m_togLegion = null;
		private Toggle m_togPrivate = null;
		
		private AorInputField m_inputContent = null;
		
		/// <summary>
		/// These mask buttons cover the union and legion tabs while those tabs are unavailable, so
		/// a click shows a tip instead of switching channel.
		/// </summary>
		private AorButton m_btnUnionMask = null;
		private AorButton m_btnLegionMask = null;
		private AorButton m_btnShare = null;
		private AorButton m_btnClose = null;
		
		/// <summary>
		/// The AorWindowBase on this same object; its StartArgs carry the share type and payload.
		/// </summary>
		private AorWindowBase m_kWindowBase = null;
		private ChatView_RecentlyPlayer m_kRecord = null;

        /// <summary>
        /// Used only for ShareType.Localization, and filled from the payload's two ints.
        /// </summary>
        private UnityEngine.Vector2 m_sharePos;
        /// <summary>
        /// Used only for ShareType.BattleReport.
        /// </summary>
        private MailData m_nMailData = null;

        private ChatChannel m_nChannel = ChatChannel.World;
        /// <summary>
        /// Private-chat recipient; an empty string means none is selected.
        /// </summary>
        private string m_nTargetUid = "";
        /// <summary>
        /// Holds the target that was current when the search window opened, so a share can fall
        /// back to it if the search picks nobody.
        /// </summary>
        private string m_lastTargetUid = "";
        private ShareType m_ShareType = ShareType.Localization;

		protected override void OnStart()
		{
			base.OnStart();

            m_nChannel = ChatChannel.World;
			
			//获取窗口对象
			m_kWindowBase = gameObject.GetComponent<AorWindowBase>();
			
			m_togWorld = UIUtils.GetChild<Toggle>(gameObject, "root/Tab/Toggle_1");
			m_togWorld.onValueChanged.AddListener(OnTogWorld);
			
			m_togUnion = UIUtils.GetChild<Toggle>(gameObject, "root/Tab/Toggle_2");
			m_togUnion.onValueChanged.AddListener(OnTogUnion);
			
			m_togLegion = UIUtils.GetChild<Toggle>(gameObject, "root/Tab/Toggle_3");
			m_togLegion.onValueChanged.AddListener(OnTogLegion);
			
			m_togPrivate = UIUtils.GetChild<Toggle>(gameObject, "root/Tab/Toggle_4");
			m_togPrivate.onValueChanged.AddListener(OnTogPrivate);
			
			m_btnUnionMask = UIUtils.GetChild<AorButton>(gameObject, "root/Tab/Btn_Mask_2");
			m_btnUnionMask.onClick.AddListener(() =>
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HaveNotJoinUnion"));
			});
			
			m_btnLegionMask = UIUtils.GetChild<AorButton>(gameObject, "root/Tab/Btn_Mask_3");
			m_btnLegionMask.onClick.AddListener(() =>
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HaveNotJoinLegion"));
			});
			
			m_inputContent = UIUtils.GetChild<AorInputField>(gameObject, "root/InputField");
			
			m_btnShare = UIUtils.GetChild<AorButton>(gameObject, "root/Btn_Share");
			m_btnShare.onClick.AddListener(OnBtnShareClick);
			
			m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "root/Btn_Close");
			m_btnClose.onClick.AddListener(OnBtnCloseClick);

			m_kRecord = UIUtils.GetChild<ChatView_RecentlyPlayer>(gameObject, "root/Player");

            // StartArgs[0] is unboxed straight to ShareType, so it must be present and of that
            // type.
            m_ShareType = (ShareType)m_kWindowBase.StartArgs[0];

            if(m_kWindowBase.StartArgs.Length > 1)
            {
                // Localization expects boxed ints {x, y}, e.g. {120, 45} gives m_sharePos (120,
                // 45); BattleReport expects {MailData}.
                object[] paramsData = m_kWindowBase.StartArgs[1] as object[];

                if (m_ShareType == ShareType.Localization)
                {
                    int x = (int)paramsData[0];
                    int y = (int)paramsData[1];
                    m_sharePos = new UnityEngine.Vector2(x, y);
                }
                else if (m_ShareType == ShareType.BattleReport)
                {
                    m_nMailData = paramsData[0] as MailData;
                }

                InitView();
            }
            else
            {
                // With no payload there is nothing to share, so the window closes before InitView
                // runs.
                OnBtnCloseClick();
            }
		}
		
		private void InitView()
		{
			// OnClickPlayer receives the picked entry, or null when the user asks to search for
			// someone else.
			m_kRecord.Init(OnClickPlayer, false, 3, 45);
			m_kRecord.Hide();
			
			if (!SociatySystemModel.Inst.HasSociaty())
			{
				m_togUnion.interactable = false;
				UIUtils.SetTogGray(m_togUnion, true);
				m_btnUnionMask.gameObject.SetActive(true);
			}
			else
			{
				m_togUnion.interactable = true;
				UIUtils.SetTogGray(m_togUnion, false);
				m_btnUnionMask.gameObject.SetActive(false);
			}
			
			// The legion tab needs both a sociaty and the current player's membership in its team;
			// otherwise it is greyed and masked like the union tab.
			if (SociatySystemModel.Inst.HasSociaty() && (SociatySystemModel.Inst.MySociatyData.isJoinTeam(PlayerModel.Inst.Uid)))
			{
				m_togLegion.interactable = true;
				UIUtils.SetTogGray(m_togLegion, false);
				m_btnLegionMask.gameObject.SetActive(false);
			}
			else
			{
				m_togLegion.interactable = false;
				UIUtils.SetTogGray(m_togLegion, true);
				m_btnLegionMask.gameObject.SetActive(true);
			}
		}
		
		private void OnTogWorld(bool value)
		{
			// Only the toggle being turned on is handled, so each tab switch runs OnTogChange just
			// once, for the new channel.
			if (!value)
			{
				return;
			}
			OnTogChange(ChatChannel.World);
		}
		
		private void OnTogUnion(bool value)
		{
			if (!value)
			{
				return;
			}
			OnTogChange(ChatChannel.Union);
		}
		
		private void OnTogLegion(bool value)
		{
			if (!value)
			{
				return;
			}
			OnTogChange(ChatChannel.Legion);
		}
		
		private void OnTogPrivate(bool value)
		{
			if (!value)
			{
				return;
			}
			OnTogChange(ChatChannel.Private);
		}
		
		private void OnTogChange(ChatChannel iChannel)
		{
			GameAudioManager.Inst.PlayAudioByID(113);
			
			m_nChannel = iChannel;
			
			if (m_nChannel == ChatChannel.Private)
			{
				// Preselects the newest recent chat partner; if there is none, m_nTargetUid keeps
				// its value.
				UserData kLastChatPlayerData = ChatModel.Instance.GetNewestRecentlyChatUser();
				m_kRecord.Show();
				m_kRecord.UpdateRecentlyData(kLastChatPlayerData);
				if (kLastChatPlayerData != null)
				{
					m_nTargetUid = kLastChatPlayerData.Uid;
				}
			}
			else
			{
				m_kRecord.Hide();
				// Leaving private chat drops the recipient so a later channel share carries no
				// uid.
				m_nTargetUid = "";
			}
		}
		
		//点击最近聊聊天玩家回调
		private void OnClickPlayer(UserData kRole)
		{
			// A null entry opens the player search; the current target moves to m_lastTargetUid
			// until OnSearchUser supplies a new one.
			if (kRole == null)
			{
				CommonModel.Inst.ShowSearchPlayerWindow(SearchUserOp.CallBackUserData, OnSearchUser);
				m_lastTargetUid = m_nTargetUid;
				m_nTargetUid = "";
				return;
			}
			
			m_nTargetUid = kRole.Uid;
		}
		
		//搜索玩家回调
		private void OnSearchUser(UserData kData)
		{
			if (kData.Uid == PlayerModel.Inst.Uid)
			{
				PopViewManager.Instance.ShowPopView(Lang.get("Tips_ChatSelf"));
				return;
			}
			
			// The found player is added to the private-chat list and becomes the target.
			ChatModel.Instance.AddPrivateChatPlayer(kData);
			m_kRecord.Show();
			m_kRecord.UpdateRecentlyData(kData);
			
			m_nTargetUid = kData.Uid;
		}
		
		private void OnBtnShareClick()
		{
			if (m_nChannel == ChatChannel.Private && m_nTargetUid == PlayerModel.Inst.Uid)
			{
				PopViewManager.Instance.ShowPopView(Lang.get("Tips_ChatSelf"));
				return;
			}
			// The share goes ahead if either a current or a saved target exists.
			if (m_nChannel == ChatChannel.Private && m_nTargetUid == "" && m_lastTargetUid == "")
			{
				PopViewManager.Instance.ShowPopView(Lang.get("Chat_TipSelectPrivateChatPlayer"));
				return;
			}

            // Both share paths fall back to m_lastTargetUid when a private share has no current
            // target.
            if (m_ShareType == ShareType.BattleReport)
            {
                // Example: target A is chosen, search is opened and then cancelled, so
                // m_nTargetUid is "" and m_lastTargetUid is A; the share goes to A.
                if (m_nTargetUid == "" && m_lastTargetUid != "" && m_nChannel == ChatChannel.Private)
                {
                    m_nTargetUid = m_lastTargetUid;
                }
			    ChatModel.Instance.ShareBattleReport(m_nMailData, m_inputContent.text, m_nChannel, m_nTargetUid);
            }
            else if(m_ShareType == ShareType.Localization)
            {
                string context = "";
                if(m_inputContent.text != "")
                {
                    // Text "hi" at (120, 45) gives "hi 120,45"; empty text gives "120,45".
                    context = $"{m_inputContent.text} {m_sharePos.x},{m_sharePos.y}";
                }
                else
                {
                    context = $"{m_sharePos.x},{m_sharePos.y}";
                }

                if (m_nTargetUid == "" && m_lastTargetUid != "" && m_nChannel == ChatChannel.Private)
                {
                    m_nTargetUid = m_lastTargetUid;
                }
                // A position share is sent as a plain text message; the success tip appears only
                // in the send callback.
                ChatModel.Instance.SendChatData(m_nChannel, ChatMsgType.Text, context, m_nTargetUid, false, (data) =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ShareSucceed"));
                });
            }
		}

		
		private void OnBtnCloseClick()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportShareWindow, null);
		}
	}
}
