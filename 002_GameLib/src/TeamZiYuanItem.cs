/*
 * Draws one resource or loot entry: an icon, the formatted count and a debris node that shows when
 * the item has a role id. Setting Item refreshes the display, so OnAwake must already have
 * resolved the children. The serialized m_Type chooses between loading the icon image directly and
 * cloning the shared item template taken from TeamReportWinOrFailContent.View, which must
 * therefore still exist.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TeamZiYuanItem : MonoSwitch
    {
        [SerializeField]
        private TeamZiYuanItemEnum m_Type;

        private AorRawImage m_Icon;
        private AorText m_Num;
        private Transform m_IconPoint;
        private ItemPrefBase m_IconItem;
        private Transform m_DebrisTran;

        private ItemData m_Item;

        private Transform mTran;
        #region mono
        public ItemData Item
        {
            get
            {
                return m_Item;
            }
            set
            {
                m_Item = value;
                RefreshUI();
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            // Only the ZiYuan type has a raw image under icon; for other types that node serves as
            // the parent of a cloned item template.
            if (m_Type == TeamZiYuanItemEnum.ZiYuan)
            {
                m_Icon = mTran.Find("icon").GetComponent<AorRawImage>();
            }
            else
            {
                m_IconPoint =mTran.Find("icon");
            }
            m_Num = mTran.Find("num").GetComponent<AorText>();
            m_DebrisTran = mTran.Find("debris");
        }
        private void RefreshUI()
        {
            if (m_Type == TeamZiYuanItemEnum.ZiYuan)
            {
                m_Icon.LoadImage(m_Item.baseData.alphaIcon);
            }
            else
            {
                // The template is cloned only once; later refreshes reuse the same m_IconItem and
                // update only its data and click handler.
                if (m_IconItem == null)
                {
                    TeamReportWinOrFailContent.View.GetItemPrefabe(obj =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null || gameObject == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj = UIUtils.AddChild(obj);
                        obj.transform.SetParent(m_IconPoint, false);
                        obj.gameObject.SetActive(true);
                        m_IconItem = obj.GetComponent<ItemPrefBase>();
                        m_IconItem.SetData(Item.baseData.quality, m_Type == TeamZiYuanItemEnum.ZiYuan ?
                            Item.baseData.alphaIcon : Item.baseData.icon);
                        // The handler reads Item at click time, so it opens whichever item is
                        // assigned then.
                        m_IconItem.SetClick(go => { ItemInfoModel.Inst.OpenPanel(Item, transform.position); });
                    });
                }
                else
                {
                    m_IconItem.SetData(Item.baseData.quality, Item.baseData.alphaIcon);
                    m_IconItem.SetClick(go => { ItemInfoModel.Inst.OpenPanel(Item, transform.position); });
                }
                // A roleId of 0 hides the debris node, and any other value shows it.
                m_DebrisTran.gameObject.SetActive(Item.baseData.roleId!=0);
            }
            m_Num.text = GameUtils.NumToFormatString(m_Item.count);
        }
        #endregion
    }
}
