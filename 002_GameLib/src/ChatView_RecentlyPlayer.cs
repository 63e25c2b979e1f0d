/*
 * Builds a dropdown of recent private-chat partners: a header button shows the current partner's
 * name or an add icon, and clicking it expands or collapses a scroll panel of rows cloned from a
 * template. WidgetInit looks up the widgets once, from whichever of OnStart or Init runs first.
 * Init supplies the selection callback and sizing that UpdateRecentlyData then uses.
 * UpdateRecentlyData keeps one row per recent user plus a trailing add row, reuses pooled
 * SpecRecentItem objects, hides the surplus rows, and sizes the viewport. A row click goes back to
 * OnBtnPlayerClick, which collapses the list, updates the header, and passes the row's user, or
 * null for the add row, to the callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class ChatView_RecentlyPlayer : MonoSwitch
    {
        /// <summary>
        /// Root widget that Show and Hide toggle.
        /// </summary>
        private GameObject m_objWgt;

        private AorButton m_btnPlayerSelect;
        private Text m_txtCurName;
        private GameObject m_objCurAdd;
        private GameObject m_objCurSelectBg;
        private RedPointPref m_kRedPoint;

        private RectTransform m_rectSv;
        private ScrollRect m_svItem;
        private GameObject m_objPlayerTemp;
        private GameObject m_objPlayerPanel;

        /// <summary>
        /// Whether the panel is expanded; the header button flips it.
        /// </summary>
        private bool m_bShowRecentlyData;
        /// <summary>
        /// User count from the last UpdateRecentlyData call; the header uses it to choose between
        /// toggling the panel and invoking the callback with null.
        /// </summary>
        private int m_nRecentUserCount;
        
        /// <summary>
        /// Row height used to size the viewport; Init overrides it.
        /// </summary>
        private int m_nChildHeight = 50;

        private CallBack<UserData> m_callBackSelect;

        private bool m_bShowMsgTip;
        
        /// <summary>
        /// Row pool that grows as needed and never shrinks; unused rows are hidden.
        /// </summary>
        private List<SpecRecentItem> m_kRecordList = new List<SpecRecentItem>();
        
        /// <summary>
        /// True until the widgets have been looked up, and it guards WidgetInit.
        /// </summary>
        private bool m_bInit = true;
        /// <summary>
        /// Number of user rows visible before scrolling; with the default 0, any user list scrolls
        /// inside a viewport one row tall.
        /// </summary>
        private int m_mMaxShowUserNum;
        

        protected override void OnStart()
        {
            base.OnStart();

            WidgetInit();
        }

        private void WidgetInit()
        {
            // Both OnStart and Init call this, so the lookups run only once.
            if (!m_bInit)
            {
                return;
            }
            
            m_objWgt = gameObject;

            m_svItem = UIUtils.GetChild<ScrollRect>(m_objWgt, "Sv");
            m_rectSv = m_svItem.GetComponent<RectTransform>();
            m_btnPlayerSelect = UIUtils.GetChild<AorButton>(m_objWgt, "Item");
            m_btnPlayerSelect.onClick.AddListener(OnBtnRecentSelectClick);
            m_txtCurName = UIUtils.GetChild<Text>(m_btnPlayerSelect.gameObject, "Name");
            m_objCurAdd = UIUtils.GetChild(m_btnPlayerSelect.gameObject, "Add");
            m_objCurSelectBg = UIUtils.GetChild(m_btnPlayerSelect.gameObject, "SelectBg");
            m_kRedPoint = UIUtils.GetChild<RedPointPref>(m_btnPlayerSelect.gameObject, "RedPointPref");
            
            m_objPlayerTemp = UIUtils.GetChild(m_objWgt, "Sv/Temp");
            m_objPlayerPanel = UIUtils.GetChild(m_objWgt, "Sv/Panel");

            m_bInit = false;
        }

        public void Show()
        {
            m_objWgt.SetActive(true);
        }
        
        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        /// <summary>
        /// 继续初始化
        /// </summary>
        /// <param name="bShowMsgTip">没有数据是否提示</param>
        /// <param name="maxRecordPlayer">UI展示的最大数量</param>
        /// <param name="childHeight">每条数据的高度</param>
        public void Init(CallBack<UserData> selectBack, bool bShowMsgTip = false, int maxRecordPlayer = 0,
            int childHeight = 50)
        {
            // Init may run before OnStart, so the widgets are looked up here first.
            WidgetInit();
            this.m_bShowMsgTip = bShowMsgTip;
            this.m_callBackSelect = selectBack;
            this.m_mMaxShowUserNum = maxRecordPlayer;
            this.m_nChildHeight = childHeight;
        }

        public void UpdateRecentlyData(UserData roleData, bool bFirstOpen = false)
        {
            if (bFirstOpen)
            {
                // On first open the panel is collapsed by scaling Y to zero and marked closed,
                // which matches the 0-to-1 expand tween.
                m_objPlayerPanel.GetComponent<RectTransform>().localScale = new Vector3(1f, 0f);
                m_bShowRecentlyData = false;
            }

            UpdateRecentSelectBtnState(roleData);

            var users = ChatModel.Instance.GetRecentlyChatUsers();
            
            // The loop runs users.Count + 1 times, and the last pass fills the add row; for
            // example, with 3 users, rows 0 to 2 show users and row 3 is the add row.
            for (int i = 0; i <= users.Count; i++)
            {
                // The pool grows by cloning the template under the panel.
                if (m_kRecordList.Count <= i)
                {
                    var item = UIUtils.AddChild(m_objPlayerTemp, m_objPlayerPanel.transform);
                    SpecRecentItem recordItem = new SpecRecentItem(item, this);
                    m_kRecordList.Add(recordItem);
                }

                if (i == users.Count)
                {
                    m_kRecordList[i].UpdateAddData();
                }
                else
                {
                    m_kRecordList[i].UpdateData(users[i]);
                }
            }

            // Rows past the add row are hidden; for example, a pool of 6 after the list drops to 3
            // users hides rows 4 and 5.
            for (int i = users.Count + 1; i < m_kRecordList.Count; i++)
            {
                m_kRecordList[i].Hide();
            }


            // Height equals the user rows plus one add row; with height 50 and max 4, 2 users give
            // 150 with scrolling off, and 7 users give 250 with scrolling on.
            if (users.Count <= m_mMaxShowUserNum)
            {
                m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, m_nChildHeight * users.Count + m_nChildHeight);
                m_svItem.enabled = false;
            }
            else
            {
                m_svItem.enabled = true;
                m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, m_nChildHeight * m_mMaxShowUserNum + m_nChildHeight);
            }
            
            
            // The viewport is hidden after each update, and only the header's expand branch shows
            // it again.
            m_rectSv.gameObject.SetActive(false);

            m_nRecentUserCount = users.Count;
        }

        /// <summary>
        /// The header shows the given user, otherwise the newest-at-end recent user, otherwise the
        /// add state.
        /// </summary>
        private void UpdateRecentSelectBtnState(UserData roleData)
        {
            UserData user = roleData;
            var users = ChatModel.Instance.GetRecentlyChatUsers();
            if (roleData == null && users.Count > 0)
            {
                user = users[users.Count - 1];
            }

            // Refreshes the header red point for the private channel.
            m_kRedPoint?.InitChatTip(ChatChannel.Private);

            if (user != null)
            {
                m_txtCurName.gameObject.SetActive(true);
                m_txtCurName.text = user.Name;
                m_objCurAdd.SetActive(false);
                m_objCurSelectBg.SetActive(true);
            }
            else
            {
                m_txtCurName.gameObject.SetActive(false);
                m_objCurAdd.SetActive(true);
                m_objCurSelectBg.SetActive(false);
            }
        }

        private void OnBtnRecentSelectClick()
        {
            GameAudioManager.Inst.PlayAudioByID((int)AudioId.UIClick);
            // With recent users the header toggles the panel; with none it invokes the callback
            // with null.
            if (m_nRecentUserCount > 0)
            {
                if (m_bShowRecentlyData)
                {
                    // When collapsing, the red point comes back, and the viewport is deactivated
                    // only after the 0.2s scale tween ends, so the shrink stays visible.
                    m_kRedPoint?.Show();
                    m_objPlayerPanel.GetComponent<RectTransform>().DOScaleY(0f, 0.2f).OnComplete(() =>
                    {
                        m_rectSv.gameObject.SetActive(false);
                    });
                    m_bShowRecentlyData = false;
                }
                else
                {
                    // When expanding, the viewport is activated before the tween so it can be seen
                    // growing.
                    m_kRedPoint?.Hide();
                    m_rectSv.gameObject.SetActive(true);
                    m_objPlayerPanel.GetComponent<RectTransform>().DOScaleY(1f, 0.2f);
                    m_bShowRecentlyData = true;
                }
            }
            else
            {
                if (m_callBackSelect != null)
                {
                    m_callBackSelect.Invoke(null);
                }
            }
        }
        
        private void OnBtnPlayerClick(UserData role)
        {
            // Reuses the header toggle, which collapses the panel while it is open.
            OnBtnRecentSelectClick();
            // A null role (the add row) makes the header fall back to the last recent user.
            UpdateRecentSelectBtnState(role);
            if (m_callBackSelect != null)
            {
                m_callBackSelect.Invoke(role);
            }
        }
        
        /// <summary>
        /// One pooled row wrapping a cloned template; it remembers the user it shows so clicks can
        /// report that user.
        /// </summary>
        private class SpecRecentItem
        {
            private GameObject m_objItem;
            private ChatView_RecentlyPlayer m_parent;

            private AorButton m_btnItem;
            private GameObject m_objAdd;
            private Text m_txtName;
            private RedPointPref m_kRedPoint;
            
            private GameObject m_objPlayerBg;
            private GameObject m_objSelectBg;

            /// <summary>
            /// Null while the row acts as the add row.
            /// </summary>
            private UserData m_nData;

            public SpecRecentItem(GameObject obj, ChatView_RecentlyPlayer parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_btnItem = m_objItem.GetComponent<AorButton>();
                m_btnItem.onClick.AddListener(OnBtnItemClick);
                m_objAdd = UIUtils.GetChild(m_objItem, "Add");
                m_txtName = UIUtils.GetChild<Text>(m_objItem, "Name");
                m_kRedPoint = UIUtils.GetChild<RedPointPref>(m_objItem, "RedPointPref");
                m_objPlayerBg = UIUtils.GetChild(m_objItem, "PlayerBg");
                m_objSelectBg = UIUtils.GetChild(m_objItem, "SelectBg");
                // The selection background is hidden at creation, and nothing in this class shows
                // it.
                m_objSelectBg.SetActive(false);
            }
            
            public void UpdateData(UserData roleData)
            {
                m_nData = roleData;
                m_objItem.SetActive(true);
                m_objAdd.SetActive(false);
                m_txtName.gameObject.SetActive(true);
                m_txtName.text = roleData.Name;
                m_objPlayerBg.SetActive(true);

                // The red point follows this user's private-chat tip by Uid.
                m_kRedPoint?.Show();
                m_kRedPoint?.InitPrivateChatTip(m_nData.Uid);
            }
            
            public void UpdateAddData()
            {
                m_nData = null;
                m_objItem.SetActive(true);
                m_objPlayerBg.SetActive(true);
                m_objAdd.SetActive(true);
                m_txtName.gameObject.SetActive(false);
                // The add row has no user, so its red point is hidden.
                m_kRedPoint?.Hide();
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }

            private void OnBtnItemClick()
            {
                GameAudioManager.Inst.PlayAudioByID((int)AudioId.UIClick);
                // Passes m_nData up, which is null for the add row.
                m_parent.OnBtnPlayerClick(m_nData);
            }
        }
    }
}
