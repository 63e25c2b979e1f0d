/*
 * Shows the first-recharge reward window: the next unclaimed reward if one exists, otherwise the
 * last one. The window lists the reward's items, the name of any role among them, and a button
 * that matches the claim state. OnStart binds child widgets and global events, then loads the item
 * prefab asynchronously and draws only once it arrives. Recharge success, claim results and
 * another view's close event redraw or close the window, and OnDestroy removes those handlers.
 * Item slots are kept in a list and reused across redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.Game;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class FirstRechargeView : AorWindowBase
    {
        AorButton m_btnClose;
        AorWindowBase m_kAorWindow;

        Text m_txtRoleName;
        AorImage m_imgRole;
        List<ItemPref> m_kItemList = new List<ItemPref>();
        GameObject m_objItemPref;
        GameObject m_objGrid;
        AorButton m_btnRecharge;
        AorButton m_btnGetAward;
        AorButton m_btnHasGetAwrd;
       
        /// <summary>
        /// The reward currently shown. The claim button sends its id.
        /// </summary>
        RechargeAwardConfig m_nCurAward;

        protected override void OnStart()
        {
            base.OnStart();
            m_kAorWindow = gameObject.GetComponent<AorWindowBase>();
            m_txtRoleName = UIUtils.GetChild<Text>(gameObject, "Role/Name/Txt_Name", true);
            m_imgRole = UIUtils.GetChild<AorImage>(gameObject, "Role", true);
            m_imgRole.LoadImage("TextureTest/NPC/bg_firstRecharge_RGB", "bg_firstRecharge_RGB", null, "TextureTest/NPC/bg_firstRecharge_Mat");
            m_objGrid = UIUtils.GetChild(gameObject, "Item/Grid", true);
            m_btnRecharge = UIUtils.GetChild<AorButton>(gameObject, "Item/Btn_Recharge", true);
            m_btnRecharge.onClick.AddListener(OnBtnRechargeClick);
            m_btnGetAward = UIUtils.GetChild<AorButton>(gameObject, "Item/Btn_GetAward", true);
            m_btnGetAward.onClick.AddListener(OnBtnGetAwardClick);
            m_btnHasGetAwrd = UIUtils.GetChild<AorButton>(gameObject, "Item/Btn_HasGetAward", true);
            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "closeBtn", true);
            UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
            Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, OnReceiveUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.Recharge_GetAward, OnReceiveUpdate);
            // Closing the DropSourceView also closes this window.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);

            AorLoadObj("CommRes/Common/Items/BagItem", (obj) =>
            {
                // The load completes later, so the window may already be destroyed. Unity's ==
                // makes a destroyed component compare equal to null.
                if (this == null || null == obj)
                {
                    return;
                }

                m_objItemPref = obj as GameObject;
                // The first draw waits for the prefab because UpdateData instantiates slots from
                // it.
                UpdateView();
            }, ELoadType.Default);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, OnReceiveUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_GetAward, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
        }

        void OnReceiveUpdate(params object[] args)
        {
            UpdateView();
        }

        void OnReceieveCloseView(params object[] args)
        {
            CloseView();
        }

        void UpdateView()
        {
            // RechargeModel decides which reward to show, and both branches then draw it the same
            // way.
            if (RechargeModel.Instance.CheckHasRechargeAwardNotGet())
            {
                m_nCurAward = RechargeModel.Instance.GetNextRechargeAward();
                UpdateData(m_nCurAward);
                return;
            }
            m_nCurAward = RechargeModel.Instance.GetLastRechargeAward();
            UpdateData(m_nCurAward);
        }

        void UpdateData(RechargeAwardConfig config)
        {
            // Each award row is read as [item id, count] strings; for example, {"1001","5"} gives
            // id 1001 and count 5. roleCount counts the slots filled so far, not roles.
            string[][] awardConfigList = config.award;
            int roleCount = 0;
            for (int i = 0; i < awardConfigList.Length; i++)
            {
                int id = StringUtils.Str2Int(awardConfigList[i][0]);
                int count = StringUtils.Str2Int(awardConfigList[i][1]);
                // An id that resolves to a RoleConfig sets the name label, so if several rows do,
                // the last one wins. That slot also gets a click that opens the role's info panel.
                RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(id);
                if (roleConfig != null)
                {
                    m_txtRoleName.text = roleConfig.name;
                }
                // Rows that produce no ItemData are skipped and take no slot.
                ItemData itemData = ItemData.GetNewItemData(id, null, count);
                if (itemData != null)
                {
                    // Slots are reused across refreshes, and one is added only when needed. Slots
                    // beyond this config's item count are hidden.
                    if (m_kItemList.Count <= roleCount)
                    {
                        GameObject obj = UIUtils.AddChild(m_objItemPref, m_objGrid.transform);
                        ItemPref pref = obj.GetComponent<ItemPref>();
                        m_kItemList.Add(pref);
                    }
                    m_kItemList[roleCount].gameObject.SetActive(true);
                    if (roleConfig != null)
                    {
                        m_kItemList[roleCount].SetData(itemData, false, false);
                        // The lambda would otherwise capture roleCount, which keeps growing, so
                        // its current value is copied here. Without the copy, every click would
                        // index with the count reached after the loop.
                        int roleIndex = roleCount;
                        m_kItemList[roleCount].SetClick((obj) =>
                        {
                            ItemInfoModel.Inst.OpenPanel(roleConfig, m_kItemList[roleIndex].gameObject.transform.position);
                        }, true);
                    }
                    else
                    {
                        m_kItemList[roleCount].SetData(itemData, true, false);
                    }
                    m_kItemList[roleCount].ShowName(false);
                    m_kItemList[roleCount].SetCount(count.ToString());
                    roleCount++;
                }
            }
            for (int j = roleCount; j < m_kItemList.Count; j++)
            {
                m_kItemList[j].gameObject.SetActive(false);
            }
            // The reward whose id equals GetAwardSid shows only the grayed claimed button.
            // Otherwise the claim button shows when the model says the reward can be claimed, and
            // the recharge button shows when it cannot. Exactly one of the three buttons ends up
            // visible.
            if (config.id == RechargeModel.Instance.GetAwardSid)
            {
                m_btnHasGetAwrd.gameObject.SetActive(true);
                m_btnHasGetAwrd.SetGrayWithInteractable(true);
                m_btnGetAward.gameObject.SetActive(false);
                m_btnRecharge.gameObject.SetActive(false);
            }
            else
            {
                m_btnHasGetAwrd.gameObject.SetActive(false);

                if (RechargeModel.Instance.CheckHasRechargeAwardEnableGet((int)config.id))
                {
                    m_btnGetAward.gameObject.SetActive(true);
                    m_btnRecharge.gameObject.SetActive(false);
                }
                else
                {
                    m_btnGetAward.gameObject.SetActive(false);
                    m_btnRecharge.gameObject.SetActive(true);
                }
            }
        }

        void OnBtnGetAwardClick()
        {
            // UpdateView runs as the callback and redraws with whichever reward the model then
            // reports.
            RechargeModel.Instance.SendGetRechargeAward((int)m_nCurAward.id, UpdateView);
        }
        /// <summary>
        /// 点击充值按钮
        /// </summary>
        void OnBtnRechargeClick()
        {
            FunctionGuide.Instance.GuideRecharge(false);
        }
        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstRechargeView, null);
        }
    }
}
