/*
 * Shows a swipeable row of chat channel pages in the main view (World, Union, Private, Legion),
 * each previewing the newest two messages of its channel or a membership tip. OnStart builds one
 * SpecChatChannel per child of the panel, pairs each with a tip background in the same order,
 * subscribes to global events and refreshes. Centering a page records its 1-based index, parsed
 * from the page object's name, shows only that page's content and tip, sets the title and stores
 * the index in ChatModel so later refreshes center on it again. The button opens the full chat
 * panel on the centered channel, and OnDestroy removes the subscriptions made in OnStart.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using DG.Tweening;

namespace GameLib
{
	public class MainView_Chat: MonoSwitch
	{
		/// <summary>
		/// Centering component on chatList; its onCenter callback is what switches pages.
		/// </summary>
		private CenterOnChild m_kCenter;

		/// <summary>
		/// Tip backgrounds, index-aligned with m_ChannelList; m_objTips holds the inner "Tip" child
		/// of each.
		/// </summary>
		private List<GameObject> m_objTipsBg = new List<GameObject>();
		private List<GameObject> m_objTips = new List<GameObject>();
        /// <summary>
        /// Entry i wraps panel child i and watches channelState[i].
        /// </summary>
        private List<SpecChatChannel> m_ChannelList = new List<SpecChatChannel>();
        /// <summary>
        /// Channels in page order; entry m_nCurIndex - 1 is the centered channel.
        /// </summary>
        private List<ChatChannel> m_nChannelList = new List<ChatChannel>();
		/// <summary>
		/// Localization keys for the title, in the same order as the channels.
		/// </summary>
		private List<string> mChanneTitleList = new List<string>(){"Chat_Title_World","Chat_Title_Union","Chat_Title_Private","Chat_Title_Legion"};

		private AorButton m_btnChat;
		private AorButton m_btnChatContent;
		private AorText mChatTitle;
		private Transform mTran;

		/// <summary>
		/// 1-based index of the centered page, so 1 is World and 3 is Private.
		/// </summary>
		private int m_nCurIndex = 1;

		public override void OnAwake()
		{
			base.OnAwake();

			mTran = transform;
			// Fetched in OnAwake because OnCenterOn writes the title text.
			mChatTitle = UIUtils.GetChild<AorText>(mTran, "chatTitle",true);
		}

		protected override void OnStart()
		{
			base.OnStart();

			m_kCenter = UIUtils.GetChild<CenterOnChild>(gameObject, "chatList",true);
			m_kCenter.onCenter = this.OnCenterOn;

            // This order defines page order; the Union page must stay at position 1 for
            // OnRecieveUnionUpdate.
            ChatChannel[] channelState = 
            {
                ChatChannel.World,
                ChatChannel.Union,
                ChatChannel.Private,
                ChatChannel.Legion
            };

            m_nChannelList.AddRange(channelState);	

            Transform traPanel = transform.Find("chatList/Panel#");
            Transform traTip = transform.Find("Tip");
			// The panel may hold at most four children, since channelState[i] is read for each,
			// and Tip needs at least as many children.
			int nNum = traPanel.childCount;
			for(int i = 0;i < nNum; i++)
			{
                SpecChatChannel specChannel;
                specChannel = new SpecChatChannel(traPanel.GetChild(i).gameObject, this, channelState[i]);
                m_ChannelList.Add(specChannel);

                m_objTipsBg.Add(traTip.GetChild(i).gameObject);
                m_objTips.Add(m_objTipsBg[i].transform.Find("Tip").gameObject);
			}				

			m_btnChatContent = UIUtils.GetChild<AorButton>(gameObject, "chatList/Btn",true);
			m_btnChatContent.onClick.AddListener(OnBtnChatClick);

			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_NewestMsgUpdate, OnReceiveUpdate);
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, OnRecieveUnionUpdate);
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyQuitSuccessfully, OnRecieveUnionUpdate);


			// Runs after all lists are filled, since UpdateView indexes them.
			UpdateView();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_NewestMsgUpdate, OnReceiveUpdate);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, OnRecieveUnionUpdate);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyQuitSuccessfully, OnRecieveUnionUpdate);
		}

        /// <summary>
        /// Refreshes every page, shows a tip background for each page counted by GetShowNum, and
        /// recenters on the channel saved in ChatModel.
        /// </summary>
        private void UpdateView()
        {
            for (int i = 0; i < m_nChannelList.Count; i++ )
            {
                m_ChannelList[i].UpdateData();
            }

			int nShowNum = GetShowNum();
			for (int i = 0; i < m_objTipsBg.Count; i++) 
			{
				m_objTipsBg[i].SetActive(i < nShowNum);
				// Only the first tip is lit here; OnCenterOn later moves the highlight to the
				// centered page.
				m_objTips[i].SetActive(i == 0);
			}

			int index = ChatModel.Instance.MainViewShowChannel;
            // The saved value is 1-based like m_nCurIndex: a saved 3 centers page index 2,
            // Private.
            m_kCenter.CenterOnIndex(index - 1);
        }

        /// <summary>
        /// args[0] must be a ChatChannel; only pages watching that channel refresh, and null or
        /// empty args are ignored.
        /// </summary>
        private void OnReceiveUpdate(params object[] args)
        {
            if(args != null && args.Length > 0)
            {
                ChatChannel ch = (ChatChannel)args[0];
                for(int i = 0;i < m_ChannelList.Count;i ++ )
                {
                    if(m_ChannelList[i].m_CurChannel == ch)
                    {
                        m_ChannelList[i].UpdateData();
                    }
                }
            }
        }

        private void OnRecieveUnionUpdate(params object[] args)
        {
            // Position 1 holds Union in channelState, so this refreshes or hints on the union
            // page.
            if(SociatySystemModel.Inst.MySociatyData.Uid != "0")
            {
                // UpdateData checks membership again through HasSociaty before filling messages.
                m_ChannelList[1].UpdateData();
            }
            else
            {
                m_ChannelList[1].UpdateTip(Lang.get("Tips_HaveNotJoinUnion"));
            }
        }

        private void OnBtnChatClick()
        {
			// Accepts indexes 1 to the channel count: index 3 opens Private, while 0 or 5 falls
			// back to World.
			if(m_nChannelList.Count > m_nCurIndex - 1 && m_nCurIndex > 0)
				ChatModel.Instance.OpenPanel(m_nChannelList[m_nCurIndex - 1]);
			else
				ChatModel.Instance.OpenPanel(ChatChannel.World);
        }

		private void OnCenterOn(GameObject obj)
		{
			// Page objects are expected to be named 1 to 4; the index also picks the title key
			// below.
			m_nCurIndex = StringUtils.Str2Int(obj.name);

			for (int i = 0; i < m_nChannelList.Count; i++) 
			{
				m_ChannelList[i].ContentObj.SetActive(i == m_nCurIndex - 1);
			}
			for(int i=0; i<m_objTips.Count;i++)
			{
				m_objTips[i].SetActive(i == m_nCurIndex-1);
			}
			mChatTitle.text = Lang.get(mChanneTitleList[m_nCurIndex - 1]);
			// Saved so UpdateView can recenter this page after a refresh.
			ChatModel.Instance.MainViewShowChannel = m_nCurIndex;

		}

		/// <summary>
		/// Counts pages whose m_bShow is set; both UpdateView and UpdateTip of a page set it true.
		/// </summary>
		private int GetShowNum()
		{
			int nNum = 0;
			for (int i = 0; i < m_ChannelList.Count; i++) 
			{
				if(m_ChannelList[i].m_bShow)
					nNum++;
			}

			return nNum;
		}

        /// <summary>
        /// Wraps one channel page, holding the content and name texts of its first showChatItemNum
        /// message rows and filling them from ChatModel or with a tip.
        /// </summary>
        private class SpecChatChannel
        {
            private GameObject m_objItem;
            private GameObject m_contentobj;
            private MainView_Chat m_parent;
            private List<AorTextIncSprites> m_txtDatas = new List<AorTextIncSprites>();
            private List<AorText> m_txtUserName = new List<AorText>();

            /// <summary>
            /// Rows are found as msg1 and msg2 under Viewport/Content.
            /// </summary>
            private const int showChatItemNum = 2;
            public ChatChannel m_CurChannel;

			public bool m_bShow = true;

            public GameObject Obj
            {
                get
                {
                    return m_objItem;
                }
            }

			public GameObject ContentObj
			{
				get
				{
					return m_contentobj;
				}
			}

            public SpecChatChannel(GameObject obj, MainView_Chat parent, ChatChannel channel)
            {
                m_objItem = obj;
                m_parent = parent;
                m_CurChannel = channel;

                Transform itemTrans;

                for (int i = 0; i < showChatItemNum; i++)
                {
                    itemTrans = m_objItem.transform.Find(string.Format("Viewport/Content/msg{0}",i+1));
					// Content node that OnCenterOn shows or hides; every loop pass looks up the
					// same path.
					m_contentobj = m_objItem.transform.Find("Viewport/Content").gameObject;
                    m_txtDatas.Add(itemTrans.Find("content").GetComponent<AorTextIncSprites>());
                    m_txtUserName.Add(itemTrans.Find("name").GetComponent<AorText>());
                }
            }

            /// <summary>
            /// Union needs a union membership, Legion needs membership plus being in a team of that
            /// union for the player's uid, and every other channel always shows messages.
            /// </summary>
            public void UpdateData()
            {
                if(m_CurChannel == ChatChannel.Union)
                {
                    if(SociatySystemModel.Inst.HasSociaty())
                    {
                        UpdateView();
                    }
                    else
                    {
                        UpdateTip(Lang.get("Tips_HaveNotJoinUnion"));
                    }
                }
                else if(m_CurChannel == ChatChannel.Legion)
                {
                    if(SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.isJoinTeam(PlayerModel.Inst.Uid))
                    {
                        UpdateView();
                    }
                    else
                    {
                        UpdateTip(Lang.get("Tips_HaveNotJoinLegion"));
                    }
                }
                else
                {
                    UpdateView();
                }
            }

            private void UpdateView()
            {
				m_bShow = true;
                // Contents and names are read by the same index, so the name list must be at least
                // as long as the content list.
                List<string> lstItemData = ChatModel.Instance.GetNewestDataByChannel(m_CurChannel);
                List<string> lstName = ChatModel.Instance.GetNewsNameByChannel(m_CurChannel);

                for (int i = 0; i < m_txtDatas.Count; i++)
                {
                    // Row i gets the i-th newest message; rows past the end are blanked.
                    if (lstItemData.Count > i)
                    {
                        m_txtDatas[i].text = lstItemData[i];
                        m_txtUserName[i].text = lstName[i];
                    }
                    else
                    {
                        m_txtDatas[i].text = "";
                        m_txtUserName[i].text = "";
                    }
                }

				// With no messages at all, row 0 shows the no-message placeholder and the rest
				// stay blank.
				if(lstItemData.Count == 0)
				{
					for (int i = 0; i < m_txtDatas.Count; i++) 
					{
						if(i == 0)
						{
							m_txtDatas[i].text = Lang.get("Tips_NotChatMsg");
							m_txtUserName[i].text = "";
						}
						else
						{
							m_txtDatas[i].text = "";
							m_txtUserName[i].text = "";
						}
					}
				}
            }

            /// <summary>
            /// Puts the tip, indented by two spaces, in the first content row and clears the other
            /// content rows; name texts are not changed.
            /// </summary>
            public void UpdateTip(string tip)
            {
				m_bShow = true;
                for (int i = 0; i < m_txtDatas.Count;i++ )
                {
                    if(i == 0)
                    {
                        m_txtDatas[i].text = string.Format("  {0}",tip);
                    }
                    else
                    {
                        m_txtDatas[i].text = "";
                    }
                }
            }
        } // SpecChatChannel
	}

}
