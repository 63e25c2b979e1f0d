/*
 * Shows the player's flourish points, recovery speed and attribute bonuses, read from
 * FlourishModel, and lets the player buy an instant refill. OnStart binds widgets by hierarchy
 * path, hooks the buttons, subscribes UpdateView to the Flourish_Update global event and draws
 * once; OnDestroy removes that subscription. UpdateView recolors the current value by how full it
 * is and fills a pooled list of attribute rows, resizing their panel to fit. The add button opens
 * either a priced confirmation popup, which checks currency before sending the purchase, or a
 * popup saying the maximum is reached.
 */
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class FlourishWindow : AorWindowBase
    {
        /// <summary>
        /// Wraps one attribute row, a cloned Text object that is either shown with new text or
        /// hidden, so rows can be reused across refreshes.
        /// </summary>
        private class SpecAttrItem
        {
            GameObject m_objItem;
            Text m_txtDesc_1;
            public SpecAttrItem(GameObject obj)
            {
                m_objItem = obj;
                m_txtDesc_1 = m_objItem.GetComponent<Text>();
            }

            public void UpdateData(string desc)
            {
                m_objItem.SetActive(true);
                m_txtDesc_1.text = desc;
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }


        }

        #region UI变量
        Text m_txtCurValue;
        Text m_txtRecoverSpeed;
        Text m_txtFlourishDesc;
        AorButton m_btnAddFlourish;
        RectTransform m_rectAllAttr;
        Transform m_gridAttrRoot;
        GameObject m_objAttrTemp;
        Text m_txtAttr_Sum;
        Text m_txtAttr_SumDesc;
        Text m_txtAttr_Cur;
        AorButton m_btnSumAttr;
        AorButton m_btnHelp;
        RectTransform m_rectTip;
        #endregion

        AorWindowBase m_kWindow;
        FlourishModel m_kModel;
        /// <summary>
        /// Row pool grown by UpdateView; rows are never destroyed, only hidden when fewer
        /// attributes are listed.
        /// </summary>
        List<SpecAttrItem> m_kAttrs = new List<SpecAttrItem>();
        protected override void OnStart()
        {
            base.OnStart();
            m_kWindow = gameObject.GetComponent<AorWindowBase>();
            m_kModel = FlourishModel.Instance;

            AorButton btnClose = UIUtils.GetChild<AorButton>(gameObject, "Mask");
            btnClose.onClick.AddListener(CloseView);
            m_btnHelp = UIUtils.GetChild<AorButton>(gameObject, "Info/Panel/Btn_Help");
            m_btnHelp.onClick.AddListener(OnBtnHelpClick);
            m_btnSumAttr = UIUtils.GetChild<AorButton>(gameObject, "All");
            m_btnSumAttr.onClick.AddListener(OnBtnAllAttrClick);
            m_btnAddFlourish = UIUtils.GetChild<AorButton>(gameObject, "Info/Panel/CurValue/Btn_Add");
            m_btnAddFlourish.onClick.AddListener(OnBtnAddFlourishClick);
            m_txtCurValue = UIUtils.GetChild<Text>(gameObject, "Info/Panel/CurValue/Txt_Value/Txt_Value");
            m_txtRecoverSpeed = UIUtils.GetChild<Text>(gameObject, "Info/Panel/CurValue/Txt_Recover/Txt_Recover");
            m_txtFlourishDesc = UIUtils.GetChild<Text>(gameObject, "Info/Panel/Tip/Title");
            m_rectAllAttr = UIUtils.GetChild(gameObject, "All/Bg").GetComponent<RectTransform>();
            m_gridAttrRoot = transform.Find("All/Bg/Sum/Attr");
            m_objAttrTemp = UIUtils.GetChild(m_gridAttrRoot.gameObject, "Desc");
            m_rectTip = UIUtils.GetChild(gameObject, "Info/Panel/Tip").GetComponent<RectTransform>();
            // Registered here and removed in OnDestroy, so a destroyed window is not left
            // subscribed to the global event.
            AppMain.Instance.GlobalEvent.AddEvent(eName.Flourish_Update, UpdateView);

            m_txtAttr_Sum = UIUtils.GetChild<Text>(gameObject, "Info/Panel/AttrDesc/Sum");
            m_txtAttr_SumDesc = UIUtils.GetChild<Text>(gameObject, "Info/Panel/AttrDesc/Sum_Desc");
            m_txtAttr_Cur = UIUtils.GetChild<Text>(gameObject, "Info/Panel/AttrDesc/CurAttr");

            m_txtFlourishDesc.text = Lang.getLang("FlourishDesc");

            // Initial draw; later redraws come from the Flourish_Update event.
            UpdateView();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Flourish_Update, UpdateView);
        }

        void OnBtnHelpClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            // The help button shows the All overlay; clicking that overlay (OnBtnAllAttrClick)
            // hides it again.
            m_btnSumAttr.gameObject.SetActive(true);
        }

        void OnBtnAllAttrClick()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            m_btnSumAttr.gameObject.SetActive(false);
        }

        void UpdateView(params object[] args)
        {
            int curPoint = m_kModel.FlourishPoint;
            int maxPoint = m_kModel.MaxFlourishPoint;
            // Thresholds are fractions of the maximum. With max 100, 60 points fails the 75 check
            // but passes 50 and gets the second color tag, while 20 points falls through to the
            // last one. At 75% or more the number is left uncolored.
            if (curPoint >= maxPoint * 0.75f)
            {
                m_txtCurValue.text = string.Format("{0}/{1}", curPoint, maxPoint);
            }
            else if (curPoint >= maxPoint * 0.5f)
            {
                m_txtCurValue.text = string.Format("<color=#e0d772>{0}</color>/{1}", curPoint, maxPoint);
            }
            else if (curPoint >= maxPoint * 0.25f)
            {
                m_txtCurValue.text = string.Format("<color=#c97b2f>{0}</color>/{1}", curPoint, maxPoint);
            }
            else
            {
                m_txtCurValue.text = string.Format("<color=#e66666>{0}</color>/{1}", curPoint, maxPoint);
            }
            m_txtRecoverSpeed.text = m_kModel.GetRecoverSpeedDesc();

            var sumAttrDesc = FlourishModel.Instance.GetSumAttrDesc();
            m_txtAttr_Sum.text = sumAttrDesc.Key;
            m_txtAttr_SumDesc.text = sumAttrDesc.Value;
            m_txtAttr_Cur.text = m_kModel.GetCurAttrDesc() + "\n" + m_kModel.GetMaxAttrDesc();
            List<string> attrs = m_kModel.GetAttrDesc();
            for (int i = 0; i < attrs.Count; i++)
            {
                // Rows are created only when the pool is smaller than the list; existing rows are
                // updated in place.
                if (m_kAttrs.Count <= i)
                {
                    GameObject go = UIUtils.AddChild(m_objAttrTemp, m_gridAttrRoot);
                    SpecAttrItem item = new SpecAttrItem(go);
                    m_kAttrs.Add(item);
                }
                m_kAttrs[i].UpdateData(attrs[i]);
            }

            // Rows beyond the current list stay in the pool but are hidden.
            for (int i = attrs.Count; i < m_kAttrs.Count; i++)
            {
                m_kAttrs[i].Hide();
            }
            // Panel height is 20 plus 32 per row, e.g. 3 rows give 116; the width is kept.
            m_rectAllAttr.sizeDelta = new Vector2(m_rectAllAttr.sizeDelta.x, 20 + attrs.Count * 32);
        }

        void OnBtnAddFlourishClick()
        {
            int curPoint = m_kModel.FlourishPoint;
            int maxPoint = m_kModel.MaxFlourishPoint;
            // A refill is offered only below the maximum; the tip text gets the cost and the
            // missing points, e.g. 30 at 70 of 100.
            if (curPoint < maxPoint)
            {
                int cost = m_kModel.GetRecoverImmediateCost();
                string str = Lang.@get("Flourish_RecoverImmediateTip", cost, maxPoint- curPoint);
                PopViewManager.Instance.ShowPopView(str, "", "", "",
                    delegate (object[] arg)
                    {
                        // Currency is checked when the player confirms, not when the popup opens;
                        // the purchase request is sent only if enough is held.
                        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost))
                        {
                            m_kModel.SendBuyFlourish();

                        }
                    }, null, ResType.Res_Rmb, cost, 0);
                return;
            }
            PopViewManager.Instance.ShowPopView(Lang.@get("Flourish_ReachMax"), "", "", "", 0);
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FlourishWindow);
        }
    }
}
