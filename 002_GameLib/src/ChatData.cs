/*
 * Keeps the ordered message list of one chat channel. New ChatBaseData entries are appended at the
 * end, and the oldest can be dropped from the front. The read state across the list can be reset,
 * or counted for an unread indicator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameLib
{
    public class ChatData
    {
        ChatChannel m_Channel;
        private List<ChatBaseData> m_chatMsgList;   
        
        public ChatChannel Channel
        {
            get 
            {
                return m_Channel;
            }
        }
        public List<ChatBaseData> ChatMsgList   ///  获取聊天UI数据
        {
            get
            {
                // Returns the live list, so callers see, and can change, the stored messages
                // directly.
                return m_chatMsgList;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChatData(ChatChannel channel)
        {
            m_Channel = channel;
            m_chatMsgList = new List<ChatBaseData>();   ///   初始化聊天UI数据     
        }

        /// <summary>
        ///  清除聊天UI数据
        /// </summary>
        public void ClearChatMsg()
        {
            m_chatMsgList.Clear();
        }

        /// <summary>
        /// 添加一条聊天UI数据
        /// </summary>
        /// <param name="data"></param>
        public void AddChatMsg(ChatBaseData data)
        {
            m_chatMsgList.Add(data);
        }

        /// <summary>
        ///  移除一条旧的聊天UI数据
        /// </summary>
        public void RemoveOldChatMsg()
        {
            if (m_chatMsgList.Count > 0)
            {
                // Index 0 is the earliest added message; on an empty list nothing is removed.
                m_chatMsgList.RemoveAt(0);
            }
        }

        /// <summary>
        /// 清除所有聊天数据的阅读状态
        /// </summary>
        public void ClearUnlookState()
        {
            for (int i = 0; i < m_chatMsgList.Count; i++)
            {
                // Sets every message to read, including the player's own messages.
                m_chatMsgList[i].UpdateLookState(true);
            }
        }

        /// <summary>
        /// 获取未读消息数（只获取其他用户发来的）
        /// </summary>
        /// <returns></returns>
        public int GetUnreadMsgCount()
        {
            int iResult = 0;

            for (int i = 0; i < m_chatMsgList.Count; i++)
            {
                // Counts unread messages whose sender is not the local player; GM messages are not
                // excluded. Example: three entries, one own and unread and two from others with
                // one of those read, give 1.
                if (m_chatMsgList[i].UserInfo.Uid != PlayerModel.Inst.Uid && !m_chatMsgList[i].IsLook)
                {
                    iResult++;
                }
            }

            return iResult;
        }
    }
}
