/*
 * Drives the chat blacklist panel. UpdateView shows the widget and loads the row prefab through
 * the given MonoSwitch. Once the prefab is loaded, UpdateList syncs a pool of SpecUserItem rows to
 * ChatModel's BlackList. Each row's remove button asks the parent to send a removal for that user;
 * on success the view reloads and a float message appears. Hide only deactivates the widget, and
 * the pooled rows stay in place.
 */
using HonorFore.App;
using UnityEngine;
using System.Collections.Generic;
using HonorFore.Asset;

namespace GameLib
{
    public class ChatView_BlackList
    {
        private GameObject m_objWgt;
        private GameObject m_objGrid;

        private ChatModel m_kModel;

        /// <summary>
        /// This plain class needs a MonoSwitch to load assets for it. The grid is looked up once,
        /// at Panel/Grid.
        /// </summary>
        public ChatView_BlackList(GameObject obj,MonoSwitch mono)
        {
            m_objWgt = obj;

            m_objGrid = UIUtils.GetChild(obj, "Panel/Grid");
            m_kModel = ChatModel.Instance;
            mMono = mono;
        }


        public static string BlackItemPath = "TSUprefabs/ChatSettingWindow/ChatView_BlackListItem";
        private GameObject m_objUserTemp;
        private MonoSwitch mMono;

        public void UpdateView()
        {
            m_objWgt.SetActive(true);
           // The row template is loaded again on every call. A null result leaves the current list
           // as it was.
           mMono.AorLoadObj(BlackItemPath, (obj) =>
               {
                   if (null == obj)
                   {
                       return;
                   }
                   m_objUserTemp = obj as GameObject;
                    UpdateList();

               }, ELoadType.Default);

        }

        private List<SpecUserItem> m_UserList = new List<SpecUserItem>();
        /// <summary>
        /// Rows are reused by index. With 3 users and 5 pooled rows, rows 0–2 get data and rows 3–4
        /// are hidden. With 6 users, a sixth row is cloned from the template. Pooled rows are not
        /// destroyed here.
        /// </summary>
        private void UpdateList()
        {
            List<UserData> list = m_kModel.BlackList;

            for (int i = 0; i < list.Count; i++)
            {
                if (m_UserList.Count <= i)
                {
                    GameObject obj = UIUtils.AddChild(m_objUserTemp, m_objGrid.transform);
                    SpecUserItem item = new SpecUserItem(obj, this);
                    m_UserList.Add(item);
                }

                m_UserList[i].UpdateData(list[i]);
            }

            for (int i = list.Count; i < m_UserList.Count; i++)
            {
                m_UserList[i].HideItem();
            }
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }


        /// <summary>
        /// On success, the callback rebuilds the list through UpdateView and then shows the
        /// removal-succeeded float message.
        /// </summary>
        void SendRemoveData(string uid)
        {
            m_kModel.SendBlackListRemove(uid,delegate
                {
                    UpdateView();
                    PopViewManager.Instance.ShowFloatView(Lang.get("Chat_BlackListRemoveSucceed"), 0.5f, 0f, false);
                });
        }

        class SpecUserItem
        {
            private GameObject m_objItem;
            private ChatView_BlackList m_parent;

            private ItemPref m_kIcon;
            private AorText m_txtName;
            private AorText m_txtOffice;
            private AorText m_txtUnion;
            private AorText m_Vip;

            private AorButton m_btnRemove;

            /// <summary>
            /// The user last passed to UpdateData. The remove button acts on this user's Uid.
            /// </summary>
            private UserData m_nData;

            public SpecUserItem(GameObject obj, ChatView_BlackList parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_txtName = UIUtils.GetChild<AorText>(m_objItem, "root/root/Txt_Name");
                m_txtOffice = UIUtils.GetChild<AorText>(m_objItem, "root/root/Txt_Office");
                m_txtUnion = UIUtils.GetChild<AorText>(m_objItem, "root/root/Txt_Union");
                m_Vip = UIUtils.GetChild<AorText>(m_objItem,"root/itemRoot/vipbg/Text");
                
                m_kIcon = UIUtils.GetChild<ItemPref>(m_objItem, "root/itemRoot/RoleItem");
                m_kIcon.PrefType = ItemPref.ItemPrefType.userIcon;
                m_btnRemove = UIUtils.GetChild<AorButton>(m_objItem, "root/root/Btn_Remove");

                // The listener is added only once, here, so refreshing a row with new data does
                // not stack handlers.
                m_btnRemove.onClick.AddListener(OnBtnRemoveClick);
            }

            public void UpdateData(UserData user)
            {
                m_nData = user;

                m_txtName.text = user.Name;
                // The VIP badge lives on the text's parent and is hidden entirely for users whose
                // VIP is not shown.
                m_Vip.transform.parent.gameObject.SetActive(user.IsShowVIP);
                if (user.IsShowVIP)
                {
                    m_Vip.text = string.Format("VIP{0}", user.Vip);
                }
                m_txtOffice.text = Lang.get("Common_Official", user.OfficialName);

                // Without a union, the Common_Null text fills the slot. Otherwise the short-name
                // prefix from chat_04 is joined to the full union name.
                if (!user.HasUnion())
                {
                    m_txtUnion.text = Lang.get("Common_Union", Lang.get("Common_Null"));
                }
                else
                {
                    string title = Lang.get("chat_04", user.UnionNameSX) + user.UnionName;
                    m_txtUnion.text = Lang.get("Common_Union", title);
                }

                UserIconConfig iconcfg = UserIconModel.Inst.GetConfig(user.Style);
                // The icon is left unchanged when no config matches the user's style.
                if (iconcfg != null)
                {
                    m_kIcon.SetData(iconcfg);
                    m_kIcon.SetQuality((int)ItemQuality.blue);
                }

                m_objItem.SetActive(true);
            }
            public void HideItem()
            {
                m_objItem.SetActive(false);
            }

            void OnBtnRemoveClick()
            {
                m_parent.SendRemoveData(m_nData.Uid);
            }
        }
    }

}
