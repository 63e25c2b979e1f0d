/*
 * Window where the player picks one sort option and any number of filter options, with a
 * select-all toggle, for one UISortType. StartArgs supplies the type, the sort titles, the
 * select-all label, the filter labels and a result callback. Saved choices are loaded from
 * UISortModel, and rows are cloned from template children. SortItem and SelectItem rows report
 * clicks back through UpdateSortItem and UpdateSelectItem. On close the state is written to
 * UISortModel, read back and handed to the callback.
 */
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class UISortView : AorWindowBase
    {
        private AorButton m_btnClose;
        private RichGrid m_kRichGrid;

        // sort
        private GameObject m_objTitle_1;
        private GameObject m_objTitle_2;
        private GameObject m_objSortItemTemp;
        /// <summary>
        /// Sort row wrappers, one per title, addressed by index.
        /// </summary>
        private List<SortItem> m_kSortItemList = new List<SortItem>();

        // select
        private GameObject m_objSelectAllItem;
        private AorButton m_btnSelectAll;
        private GameObject m_objSelectAllMask;

        private UnityEngine.UI.Text m_txtSelectAllDesc;

        UnityEngine.UI.LayoutElement m_layoutSelectBg;

        private GameObject m_objSelectItemTemp;
        private GameObject m_objSelectItemParent;
        private List<SelectItem> m_kSelectItemList = new List<SelectItem>();

        /// <summary>
        /// Set in OnStart before any rows are built, because each row copies it in its constructor.
        /// </summary>
        UISortType m_nType;

        // sort
        int m_nSortIndex = 0;

        // select
        bool m_bSelectAll = false;
        /// <summary>
        /// Indices of checked filter rows. UpdateSelectItem keeps it free of duplicates.
        /// </summary>
        List<int> m_nSelectIndex = new List<int>();

        // call back set sort data
        CallBack<UISortData> m_nCallBack = null;

        /// <summary>
        /// Radio-style row. A click sends its index to the parent, which then updates the mask on
        /// every sort row.
        /// </summary>
        class SortItem
        {
            private GameObject m_objItem;
            private UISortView m_parent;
            private AorButton m_btnSelect;
            public GameObject m_objSelectMask;
            private UnityEngine.UI.Text m_txtDesc;
            private int m_nIndex;
            private UISortType m_type;

            public SortItem(GameObject obj, UISortView parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_btnSelect = UIUtils.GetChild<AorButton>(m_objItem, "Item/Btn", true);
                m_btnSelect.onClick.AddListener(OnBtnSelectClick);
                m_objSelectMask = UIUtils.GetChild(m_btnSelect.gameObject, "Checkmark", true);

                m_txtDesc = UIUtils.GetChild<UnityEngine.UI.Text>(m_objItem, "Item/Label", true);

                m_type = parent.m_nType;
            }

            /// <summary>
            /// Stores the index, sets the label and shows the check mark if this row is the chosen
            /// one.
            /// </summary>
            public void Init(int index, string desc, bool bSelect, bool isShow)
            {
                m_nIndex = index;

                if (isShow)
                {
                    m_objItem.SetActive(true);
                }
                else
                {
                    m_objItem.SetActive(false);
                }
               
                m_objItem.SetActive(true);

                m_txtDesc.text = desc;
             

                m_objSelectMask.SetActive(bSelect);
            }

            public void UpdateMask(int showIndex)
            {
                // Only the row whose index matches shows its mask, so one mask is visible at a
                // time.
                m_objSelectMask.SetActive(m_nIndex == showIndex);
            }

            private void OnBtnSelectClick()
            {
                m_parent.UpdateSortItem(m_nIndex);
            }
        }

        /// <summary>
        /// Checkbox-style row. It tracks its own checked state in m_bShow and reports each toggle
        /// to the parent.
        /// </summary>
        class SelectItem
        {
            private GameObject m_objItem;
            private UISortView m_parent;
            private AorButton m_btnSelect;
            public GameObject m_objSelectMask;
            private UnityEngine.UI.Text m_txtDesc;
            private int m_nIndex;
            private bool m_bShow;
            private UISortType m_type;

            public SelectItem(GameObject obj, UISortView parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_btnSelect = UIUtils.GetChild<AorButton>(m_objItem, "Btn", true);
                m_btnSelect.onClick.AddListener(OnBtnSelectClick);
                m_objSelectMask = UIUtils.GetChild(m_btnSelect.gameObject, "Checkmark", true);

                m_txtDesc = UIUtils.GetChild<UnityEngine.UI.Text>(m_objItem, "Label", true);

                m_type = parent.m_nType;
            }

            public void Init(int index, string desc, bool bSelect, bool isShow)
            {
                m_nIndex = index;
                // Seeds the local state from the initial selection so the first click flips it
                // correctly.
                m_bShow = bSelect;

                if (isShow)
                {
                    m_objItem.SetActive(true);
                }
                else
                {
                    m_objItem.SetActive(false);
                }

                m_txtDesc.text = desc;

                m_objSelectMask.SetActive(bSelect);
            }

            public void SetGary(bool bSet)
            {
                // ResetAllSelectItem passes the select-all flag here.
                m_btnSelect.SetGrayWithInteractable(bSet);
            }

            public void UpdateMask(bool bShow)
            {
                m_bShow = bShow;

                m_objSelectMask.SetActive(m_bShow);
            }

            private void OnBtnSelectClick()
            {
                // The row flips its own state and mask first, then the parent adds or removes the
                // index.
                m_bShow = !m_bShow;

                m_objSelectMask.SetActive(m_bShow);

                m_parent.UpdateSelectItem(m_nIndex, m_bShow);
            }
        }

        /// <summary>
        /// Saved state for m_nType. It is read again in CloseView after the update and passed to
        /// the callback.
        /// </summary>
        UISortData data;

        protected override void OnStart()
        {
            base.OnStart();

            GameObject mGameObject = this.gameObject;

            m_btnClose = UIUtils.GetChild<AorButton>(mGameObject, "closeBtn", true);
            m_btnClose.onClick.AddListener(CloseView);

            m_kRichGrid = UIUtils.GetChild<RichGrid>(mGameObject, "Info/Sv/Panel/Grid", true);
            // After each relayout the scroll content is resized to the grid height.
            m_kRichGrid.onReposition = UpdateScrollContent;

            m_objTitle_1 = UIUtils.GetChild(m_kRichGrid.gameObject, "Title1", true);
            m_objTitle_2 = UIUtils.GetChild(m_kRichGrid.gameObject, "Title2", true);

            m_objSortItemTemp = UIUtils.GetChild(m_kRichGrid.gameObject, "SortItem", true);
            m_objSelectAllItem = UIUtils.GetChild(m_kRichGrid.gameObject, "SelectItem", true);
            m_btnSelectAll = UIUtils.GetChild<AorButton>(m_objSelectAllItem, "Btn", true);
            m_btnSelectAll.onClick.AddListener(OnBtnSelectAllClick);
            m_objSelectAllMask = UIUtils.GetChild(m_objSelectAllItem, "Btn/Checkmark", true);

            m_txtSelectAllDesc = UIUtils.GetChild<UnityEngine.UI.Text>(m_objSelectAllItem, "Label", true);

            m_layoutSelectBg = UIUtils.GetChild(m_kRichGrid.gameObject, "SelectInfo", true).GetComponent<LayoutElement>();
            m_objSelectItemTemp = UIUtils.GetChild(m_layoutSelectBg.gameObject, "Info/Item", true);
            m_objSelectItemParent = UIUtils.GetChild(m_layoutSelectBg.gameObject, "Info", true);

            // Expected order: type, sort titles, select-all label, filter labels, callback.
            // objs[0] is cast directly, so a wrong type throws. The lists use "as", so a wrong
            // type gives null and the loops below would throw.
            object[] objs = this.StartArgs;

            m_nType = (UISortType)objs[0];
            List<string> sortTitleList = objs[1] as List<string>;
            string selectAllDesc = ((string)objs[2]);
            List<string> selectItemList = objs[3] as List<string>;
            m_nCallBack = objs[4] as CallBack<UISortData>;

            data = UISortModel.Instance.GetUISortData(m_nType);

            m_nSortIndex = data.m_nSortIndex;
            m_bSelectAll = data.m_bSelctAll;
            // Copies the saved indices into this window's own list, so edits stay local until
            // CloseView saves them.
            m_nSelectIndex.AddRange(data.m_nSelectIndex);

            for (int i = 0; i < sortTitleList.Count; i++)
            {
                bool isShow = true;
                // A row is created only when none exists yet for index i. Sibling index i+1 keeps
                // one slot in front of the sort rows.
                if (m_kSortItemList.Count <= i)
                {
                    GameObject gb = UIUtils.AddChild(m_objSortItemTemp, m_kRichGrid.transform);
                    gb.transform.SetSiblingIndex(i + 1);
                    SortItem item = new SortItem(gb, this);
                    m_kSortItemList.Add(item);
                }
                m_kSortItemList[i].Init(i, sortTitleList[i], m_nSortIndex == i, isShow);
            }

            m_txtSelectAllDesc.text = selectAllDesc;
            m_objSelectAllMask.SetActive(m_bSelectAll);

            for (int i = 0; i < selectItemList.Count; i++)
            {
                
                bool isShow = true;
                if (m_kSelectItemList.Count <= i)
                {
                    GameObject gb = UIUtils.AddChild(m_objSelectItemTemp, m_objSelectItemParent.transform);
                    SelectItem item = new SelectItem(gb, this);
                    m_kSelectItemList.Add(item);

                    // With exactly 16 filter labels, rows 4 and 5 are hidden. They are still
                    // created and keep their indices.
                    if (selectItemList.Count == 16)
                    {
                        if (i == 4 || i == 5)
                        {
                            isShow = false;
                            
                        }
                        
                    }

                }
                m_kSelectItemList[i].Init(i, selectItemList[i], m_nSelectIndex.Contains(i), isShow);
            }

            // Reserves 52 units for every pair of filter rows, rounding up, plus 18. For example,
            // 5 labels give (6/2)*52 + 18 = 174.
            m_layoutSelectBg.minHeight = 18 + (selectItemList.Count + 1) / 2 * 52;

            // When select-all was saved, every index is added and the rows are reset to match.
            if (m_bSelectAll)
            {
                for (int i = 0; i < selectItemList.Count; i++)
                {
                    if (!m_nSelectIndex.Contains(i))
                    {
                        m_nSelectIndex.Add(i);
                    }
                }

                ResetAllSelectItem(m_bSelectAll);
            }

            m_kRichGrid.repositionNow = true;
        }

        private void UpdateScrollContent()
        {
            // This local variable hides Component.transform. It is the grid's parent, whose height
            // is set to the grid's total height while its width is kept.
            RectTransform transform = m_kRichGrid.transform.parent.GetComponent<RectTransform>();
            transform.sizeDelta = new Vector2(transform.sizeDelta.x, m_kRichGrid.GetSumHeight());
        }

        // 刷新全选状态
        private void OnBtnSelectAllClick()
        {
            // Flips the select-all flag and its check mark, then applies it to every row.
            m_bSelectAll = !m_bSelectAll;

            m_objSelectAllMask.SetActive(m_bSelectAll);

            ResetAllSelectItem(m_bSelectAll);
        }

        private void UpdateSortItem(int index)
        {
            m_nSortIndex = index;

            for (int i = 0; i < m_kSortItemList.Count; i++)
            {
                m_kSortItemList[i].UpdateMask(m_nSortIndex);
            }
        }

        private void UpdateSelectItem(int index, bool bSelect)
        {
            // The Contains checks make adding twice or removing an absent index do nothing.
            if(bSelect)
            {
                if (!m_nSelectIndex.Contains(index))
                {
                    m_nSelectIndex.Add(index);
                    
                }
            }
            else
            {
                if (m_nSelectIndex.Contains(index))
                {
                    m_nSelectIndex.Remove(index);
                }
            }
        }

        /// <summary>
        /// Clears the list and then re-adds every row's index. Every row's mask is set on whatever
        /// the flag is, and only the gray state follows bSelectAll.
        /// </summary>
        private void ResetAllSelectItem(bool bSelectAll)
        {
            
            m_nSelectIndex.Clear();

            for (int i = 0; i < m_kSelectItemList.Count; i++)
            {

                m_kSelectItemList[i].SetGary(bSelectAll);

                m_kSelectItemList[i].UpdateMask(true);

                m_nSelectIndex.Add(i);
            }
        }

        private void CloseView()
        {
            // The state must be saved before re-reading, so the callback gets the updated data.
            UISortModel.Instance.UpdateSortData(m_nType, m_nSortIndex, m_bSelectAll, m_nSelectIndex);

            if(m_nCallBack != null)
            {
                data = UISortModel.Instance.GetUISortData(m_nType);
                m_nCallBack.Invoke(data);
            }

            Close();
        }

    }
}
