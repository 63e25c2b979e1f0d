/*
 * Fills a cost confirmation popup from the PopViewInfo passed as the window's first start
 * argument. OnStart looks up the child widgets by fixed paths, then InitData checks that the info
 * is of the Cost type before InitView builds one grid row per required item, showing the held
 * count against the needed count. The confirm button's listener reads a flag computed during that
 * loop, so at click time it either runs the OK handler or shows an error. Both the close and
 * confirm buttons end in CloseView.
 */
using System;
using HonorCore;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    internal class PopCostViewController : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Taken from StartArgs[0] with an as-cast, so an argument of another type leaves it null.
        /// </summary>
        PopViewInfo m_curShowInfo;

        Text m_txtTitle;

        Text m_txtSure;
        AorButton m_btnSure;

        Text m_txtTips;

        AorButton m_btnClose;

        GridLayoutGroup m_Grid;

        /// <summary>
        /// Template row that InitView clones under m_Grid once for each needed item.
        /// </summary>
        GameObject m_itemPrefab;

        HonorFore.GUI.AorUI.layout.AorWindowBase m_kAorWindow;

        protected override void OnStart()
        {
            base.OnStart();

            m_btnSure = this.transform.Find("Confirm/Op/Btn_Sure").GetComponent<AorButton>();
            m_txtSure = this.transform.Find("Confirm/Op/Btn_Sure/Text").GetComponent<Text>();

            m_btnClose = this.transform.Find("Confirm/btn_close").GetComponent<AorButton>();

            m_Grid = this.transform.Find("Confirm/Grid").GetComponent<GridLayoutGroup>();
            m_txtTips = this.transform.Find("Confirm/tips").GetComponent<Text>();

            m_txtTitle = this.transform.Find("Confirm/Lbl_Title").GetComponent<Text>();

            m_itemPrefab = this.transform.Find("Confirm/Item").gameObject;

            m_kAorWindow = this.GetComponent<HonorFore.GUI.AorUI.layout.AorWindowBase>();
            // The lookups above must run before InitData, because InitView writes into these
            // widgets.
            m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;

            InitData();
        }

        void InitData()
        {
            // Only Cost popups are filled; any other type logs a warning and leaves the widgets as
            // they are in the prefab.
            if (m_curShowInfo.m_Type != PopView_Type.Cost)
            {
                Log.Warning("类型不匹配");
                return;
            }

            InitView(m_curShowInfo);
        }

        public void InitView(PopViewInfo info)
        {
            // With no item list the method returns before the title, buttons and listeners are
            // set.
            if (null == info.NeedItemList)
            {
                return;
            }

            // The confirm button's lambda captures this flag. It starts true and turns false at
            // the first row whose held count is below its need.
            bool _canClickOKBtn = true;

            // Clearing first stops rows from an earlier call stacking up with the new ones.
            UIUtils.ClearChildren(m_Grid.transform);

            for (int i = 0; i < info.NeedItemList.Count; i++)
            {
                ItemData itemData = ItemData.GetNewItemData(info.NeedItemList[i].sid);

                GameObject itemGo = UIUtils.AddChild(m_itemPrefab, m_Grid.transform);
                itemGo.transform.localScale = Vector3.one * 0.7f;

                ItemPref pref = itemGo.transform.Find("ItemPref").GetComponent<ItemPref>();
                pref.SetData(itemData);
                Text countText = itemGo.transform.Find("Lbl_Content_3").GetComponent<Text>();
                int hasCount = 0;
                // Ids that fall in the ResType enum are read as currencies from PlayerModel. Any
                // other id is looked up in the bag, and an item missing from the bag counts as
                // zero.
                bool isCoin = GameUtils.IdInEnum<ResType>((int)info.NeedItemList[i].sid);
                if (isCoin)
                {
                    ResType resType = (ResType)((int)info.NeedItemList[i].sid);
                    hasCount = (int)PlayerModel.Inst.GetCoinCount(resType);
                }
                else
                {
                    ItemData curItemData = BagManager.Inst.GetItemDataBySid(info.NeedItemList[i].sid);
                    if (curItemData != null)
                    {
                        hasCount = curItemData.count;
                    }
                }

                // For example, 3 held of 5 needed shows "x 3/5".
                countText.text = "x " + hasCount + "/" + info.NeedItemList[i].NeedCount;

                // True when the held count is below the need, e.g. 3 < 5. That clears the OK flag
                // and shows this row's add button.
                bool isEnough = hasCount < info.NeedItemList[i].NeedCount;
                if (_canClickOKBtn & isEnough) _canClickOKBtn = false;

                AorButton btnAdd = itemGo.transform.Find("Btn_Add").GetComponent<AorButton>();
                btnAdd.onClick.RemoveAllListeners();
                btnAdd.onClick.AddListener(() =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("PopCostViewController_1"));
                });
                btnAdd.gameObject.SetActive(false);
                btnAdd.gameObject.SetActive(isEnough);
            }


            // A null or empty title falls back to the localized common title.
            if (info.m_strTitle == null || info.m_strTitle.Equals(string.Empty))
            {
                m_txtTitle.text = Lang.get("Common_Title");
            }
            else
            {
                m_txtTitle.text = info.m_strTitle;
            }

            m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);

            m_btnSure.gameObject.SetActive(true);
            m_btnSure.transform.localPosition = Vector3.zero;

            m_txtTips.text = info.m_strBottomTip;

            m_btnClose.onClick.RemoveAllListeners();
            m_btnClose.onClick.AddListener(() =>
            {
                this.CloseView();
            });
            m_btnSure.onClick.RemoveAllListeners();
            // The handler closes the window in both branches, so a shortfall shows the float
            // message and still dismisses the popup.
            m_btnSure.onClick.AddListener(() =>
            {
                if (_canClickOKBtn)
                {
                    if (null != info.m_okHandler)
                    {
                        info.m_okHandler(info.m_opArgs);
                    }
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"));
                }
                this.CloseView();
            });

            m_txtSure.text = info.m_strSureText;
        }

        /// <summary>
        /// Looks the window up again if the cached reference is null before closing it.
        /// </summary>
        void CloseView()
        {
            if (null == m_kAorWindow)
            {
                m_kAorWindow = this.transform.GetComponent<HonorFore.GUI.AorUI.layout.AorWindowBase>();
            }
            m_kAorWindow.Close();
        }
    }
}
