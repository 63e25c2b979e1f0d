/*
 * Shows a chat panel for the currently selected magic dragon. On start it builds 50 messages with
 * random support counts, pins the three most-supported at the top and orders the rest by send
 * time, newest first. It then hands the count to a MyScrollList, which calls InitItemData for each
 * visible row. Each row is wrapped in a ChatItem that fills its texts, shows the hot tag for the
 * first three indexes and counts support clicks. Sending is allowed only when the current dragon
 * has at least two stars; a sent message is inserted into the shared list and the scroll list is
 * restarted.
 */
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class MagicDragonChatWidgets : AorWindowBase
    {
         AorButton mClose;
         Transform mChatRoot;
         Transform mChatItem;
         MyScrollList scrollList;
         AorButton mSendBtn;
         AorInputField mSendText;
         AorText mPlaceholder;
        private PageTagManager m_PageTagManager;

        List<TagIconType> m_TagList = new List<TagIconType>();
        private List<string> m_norIconPath;
        private List<string> m_SelectIconPath;
        /// <summary>
        /// Shared by OnStart, SendBtnClick and InitItemData. Row i of the scroll list shows
        /// list[i], so the order of this list is the display order, and its first three entries are
        /// the hot rows.
        /// </summary>
        List<MagicDragonChatData> list;
        public override void OnAwake()
        {
            base.OnAwake();
            mChatRoot   = UIUtils.GetChild(transform, "Content/ScrollView/Panel", true);
            scrollList =  UIUtils.GetChild<MyScrollList>(transform, "Content/ScrollView", true);
            mChatItem   = UIUtils.GetChild(transform, "Prefab/Item", true);
            mClose      = UIUtils.GetChild<AorButton>(transform, "Background/Close", true);
            mSendBtn    = UIUtils.GetChild<AorButton>(transform, "Common/Text/Btn_Send", true);
            mSendText   = UIUtils.GetChild<AorInputField>(transform, "Common/Text/InputField", true);
            mPlaceholder   = UIUtils.GetChild<AorText>(transform, "Common/Text/InputField/Placeholder", true);
            m_PageTagManager = UIUtils.GetChild<PageTagManager>(transform, "TabBtnPanel", true);
            mClose.onClick.AddListener(CloseClick);
            mSendBtn.onClick.AddListener(SendBtnClick);
        }
        /// <summary>
        /// Sets up a single tab. The unselected and selected icon lists are built in the same order
        /// as m_TagList, so entry i of each belongs to tag i.
        /// </summary>
        void InitTab()
        {
            if (m_TagList == null)
                m_TagList = new List<TagIconType>();
            List<string> buttonNameList = new List<string>();

            m_TagList.Clear();
            m_TagList.Add(TagIconType.MagicDragonChat);
            buttonNameList.Add(Lang.get("MagicDragon_tips11"));

            m_norIconPath = new List<string>();
            m_SelectIconPath = new List<string>();
            for (int i = 0; i < m_TagList.Count; ++i)
            {
                m_norIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.UnSelect));
            }
            for (int i = 0; i < m_TagList.Count; ++i)
            {
                m_SelectIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.Select));
            }
            m_PageTagManager.needInitCallBack = true;
            m_PageTagManager.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
            m_PageTagManager.InitData(buttonNameList, m_norIconPath, m_SelectIconPath, OnTagChange, null, Vector3.zero,
                0, true, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }
        void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            TagIconType currType = m_TagList[index];
        }
        protected override void OnStart()
        {
            base.OnStart();
            // Below two stars only the placeholder text changes and the input stays editable;
            // SendBtnClick is what refuses the send.
            if (!CheckCurDragonIsOpenLockChat())
            {
                mPlaceholder.text= Lang.get("MagicDragon_tips12");
            }
            InitTab();
            list = new List<MagicDragonChatData>();
            System.Random randomSupport = new System.Random();
            for (int i = 0; i < 50; i++)
            {
                int r = randomSupport.Next(0, 100);
                MagicDragonChatData data = new MagicDragonChatData(i, i, i.ToString(), i.ToString(), r);
                list.Add(data);
            }
            // Example: support counts 90, 75, 60 and 40 give the hot rows 90, 75 and 60. The
            // remaining rows, including the one with 40, are then ordered by mSendTime,
            // descending.
            list = list.OrderByDescending(v => v.mSupportCount).ToList();
            List<MagicDragonChatData> hotList = new List<MagicDragonChatData>();
            for (int i = 0; i < 3; i++)
            {
                if (i< list.Count)
                {
                    hotList.Add(list[ i]);
                }
            }
            // RemoveRange uses hotList.Count rather than 3, so a list shorter than three loses
            // only the entries that were copied into hotList.
            list.RemoveRange(0, hotList.Count);
            list = list.OrderByDescending(v => v.mSendTime).ToList();
            hotList.AddRange(list);
            list = hotList;

            InitChatItem(list);
        }
        void SendBtnClick()
        {
            if (!CheckCurDragonIsOpenLockChat())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_tips12"), 0.5f, 0, false);
                return;
            }
            System.Random randomSupport = new System.Random();
            int r = randomSupport.Next(0, 100);
            // sendCount is one past the current size, e.g. 51 with 50 messages. It fills the first
            // three constructor arguments, and the typed text is passed as the fourth.
            int sendCount = list.Count + 1;
            MagicDragonChatData data = new MagicDragonChatData(sendCount, sendCount, sendCount.ToString(), mSendText.text, r);
            // With fewer than four messages the new one is appended, since Insert at Count is
            // allowed. Otherwise it goes to index 4. Example: with 50 messages, rows 0 to 2 stay
            // hot, one older row follows, and the new message becomes the fifth row.
            int index = list.Count;
            if (index > 3)
                index = 4;
            list.Insert(index, data);
            // Restarts the scroll list with the new count so the added row gets a slot.
            InitChatItem(list);

        }
        void CloseClick()
        {
            Close();
        }
        void InitChatItem(List<MagicDragonChatData> list)
        {
            scrollList.StartUpdataDragInfo(list.Count, InitItemData);
        }

        /// <summary>
        /// Called by the scroll list for each row it shows; index reads the field list, not the
        /// parameter of InitChatItem. A new ChatItem wraps the row on every call, and InitInfo
        /// clears old listeners, so a reused row never keeps the click of the message it showed
        /// before.
        /// </summary>
        void InitItemData(Transform tran, int index)
        {
            ChatItem itemChat = new ChatItem(tran.gameObject);
            itemChat.InitInfo(list[index], index < 3);
        }

        /// <summary>
        /// Chat is unlocked when the current dragon's star value is 2 or higher.
        /// </summary>
        bool CheckCurDragonIsOpenLockChat()
        {
            if (MagicDragonModel.Instance.GetCurDragonData().star >= 2)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Looks up one row's widgets by child name. The row prefab must contain tag, Name, Text and
    /// supportBtn/Text, or the GetComponent chain fails.
    /// </summary>
    class ChatItem
    {
        Transform mTag;
        AorText mName;
        AorText mContent;
        AorButton mSupportBtn;
        AorText mSupportCount;
        MagicDragonChatData mData;
        public ChatItem(GameObject go)
        {
            mTag = go.transform.Find("tag");
            mName = go.transform.Find("Name").GetComponent<AorText>();
            mContent = go.transform.Find("Text").GetComponent<AorText>();
            mSupportCount = go.transform.Find("supportBtn/Text").GetComponent<AorText>();
            mSupportBtn = go.transform.Find("supportBtn").GetComponent<AorButton>();
           
        }

        public void InitInfo(MagicDragonChatData data, bool isHot)
        {
            mData = data;
            mTag.gameObject.SetActive(isHot);
            mName.text = data.mName;
            mContent.text = data.mContent;
            mSupportCount.text = data.mSupportCount.ToString();
            mSupportBtn.onClick.RemoveAllListeners();
            mSupportBtn.onClick.AddListener(() =>
            {
                // Increments the message object held in the shared list, so the new count survives
                // the row being redrawn. The list is not re-sorted, so the row keeps its position.
                mData.mSupportCount++;
                mSupportCount.text = data.mSupportCount.ToString();
            });
        }
    }
}
