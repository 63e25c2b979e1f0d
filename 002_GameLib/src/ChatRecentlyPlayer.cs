/*
 * Shows the currently selected chat user in a header, with an expandable list of recent chat users
 * below it. The IsUnfold setter shows or hides the list and rebuilds it from ChatModel, and the
 * CurrentData setter folds the list and redraws the header. Choices from list rows arrive through
 * OnBtnPlayerClick, which hands them to ChatWindow.View.SwitchPlayer.
 */
using HonorCore.Misc;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    public class ChatRecentlyPlayer : HonorFore.App.MonoSwitch
    {
        GameObject m_ScrollPanel;

        Transform m_Content;
        GameObject m_ItemPrefab;

        AorText m_CurrentNameLabel;
        GameObject m_Arrow;
        GameObject m_Arrow1;
        GameObject m_Add;

        CallBack<UserData> m_CallBackSelect;

        bool m_IsUnfold;
        /// <summary>
        /// Every assignment reruns RefreshList, so setting true again refetches and rebuilds the
        /// rows.
        /// </summary>
        public bool IsUnfold { get { return m_IsUnfold; } set { m_IsUnfold = value; RefreshList(); } }

        UserData m_CurrentData;
        /// <summary>
        /// The list is folded before RefreshUI so the header arrows reflect the folded state.
        /// </summary>
        public UserData CurrentData { get { return m_CurrentData; } set { m_CurrentData = value;IsUnfold = false; RefreshUI(); } }
        public override void OnAwake()
        {
            base.OnAwake();
            m_ScrollPanel = transform.Find("Sv").gameObject;

            m_Content = transform.Find("Sv/Panel");
            m_ItemPrefab = transform.Find("Sv/Temp").gameObject;

            m_CurrentNameLabel = transform.Find("Item/Name").GetComponent<AorText>();
            m_Arrow = transform.Find("Item/SelectBg/arrow").gameObject;
            m_Arrow1 = transform.Find("Item/SelectBg/arrow1").gameObject;
            m_Add = transform.Find("Item/Add").gameObject;
            transform.Find("Item").GetComponent<AorButton>().onClick.AddListener(OnChooseEvent);
        }

        void RefreshUI()
        {
            // m_IsNull is true when a user is selected; then the name shows and the Add marker
            // hides.
            var m_IsNull = CurrentData != null;
            m_CurrentNameLabel.text = m_IsNull ? CurrentData.Name : "";
            m_Add.SetActive(!m_IsNull);
            m_Arrow.SetActive(IsUnfold);
            m_Arrow1.SetActive(!IsUnfold);
        }

        void RefreshList()
        {
            m_ScrollPanel.SetActive(m_IsUnfold);
            m_Arrow.SetActive(IsUnfold);
            m_Arrow1.SetActive(!IsUnfold);
            if (m_IsUnfold)
            {
                var datas = ChatModel.Instance.GetRecentlyChatUsers();

                // The loop runs Count + 1 times, and the extra last row becomes the add entry.
                // With 3 users, rows 0 to 2 get user data and row 3 becomes the add row.
                for (int i = 0; i <= datas.Count; i++)
                {
                    if (m_kRecordList.Count <= i)
                    {
                        var itemGo = UIUtils.AddChild(m_ItemPrefab, m_Content, true);
                        ChatRecentlyPlayerItem info = new ChatRecentlyPlayerItem(itemGo, this);
                        m_kRecordList.Add(info);
                    }

                    if (i == datas.Count)
                        m_kRecordList[i].UpdateAddData();
                    else
                        m_kRecordList[i].UpdateData(datas[i]);
                }

                // Rows left over from a longer earlier list are hidden rather than destroyed.
                for (int i = datas.Count + 1; i < m_kRecordList.Count; ++i)
                {
                    m_kRecordList[i].Hide();
                }
            }
        }

        /// <summary>
        /// With no selection, a header tap passes null to the chat window instead of opening the
        /// list.
        /// </summary>
        void OnChooseEvent()
        {
            if (CurrentData == null)
            {
                ChatWindow.View.SwitchPlayer(null);
                return;
            }
            IsUnfold = !m_IsUnfold;
        }

        /// <summary>
        /// 选中一个历史记录
        /// </summary>
        public void OnBtnPlayerClick(UserData role)
        {
            if (role == null)
            {
                IsUnfold = false;
                ChatWindow.View.SwitchPlayer(null);
                return;
            }
            CurrentData = role;
            ChatWindow.View.SwitchPlayer(role);
        }

        /// <summary>
        /// Pool of row wrappers reused across rebuilds; it only grows.
        /// </summary>
        private List<ChatRecentlyPlayerItem> m_kRecordList = new List<ChatRecentlyPlayerItem>();
    }
}
