using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// One row of the recent private chat list: a partner's name, or the "add" row that picks a
    /// new partner. A click goes to the list's OnBtnPlayerClick (null for the add row).
    /// </summary>
    public class ChatRecentlyPlayerItem
    {
        private GameObject m_objItem;
        private ChatRecentlyPlayer m_parent;
        private AorText m_txtName;
        private GameObject m_objAdd;
        private UserData m_nData;

        public ChatRecentlyPlayerItem(GameObject obj, ChatRecentlyPlayer parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtName = UIUtils.GetChild<AorText>(m_objItem, "Name");
            m_objAdd = UIUtils.GetChild(m_objItem, "Add");
            m_objItem.GetComponent<AorButton>().onClick.AddListener(() => m_parent.OnBtnPlayerClick(m_nData));
        }

        public void UpdateData(UserData user)
        {
            m_nData = user;
            m_objItem.SetActive(true);
            m_txtName.text = user.Name;
            m_objAdd.SetActive(false);
        }

        public void UpdateAddData()
        {
            m_nData = null;
            m_objItem.SetActive(true);
            m_txtName.text = "";
            m_objAdd.SetActive(true);
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }
}
