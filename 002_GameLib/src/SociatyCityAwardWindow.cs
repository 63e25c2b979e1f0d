/*
 * Window listing every city that has rewards, plus one merged total of all their rewards and a
 * claim button. OnAwake wires the close and claim buttons and subscribes to the reward-state and
 * day-change events, which OnDestroy removes; OnStart draws the window once. RefreshUI reads the
 * city list from the model, fills the upper list with SociatyCityAwardItem rows, and sums every
 * city's rewards by sid into m_AwardList for the lower list. A day change fetches city info from
 * the server before redrawing, and claiming sends GetCityAward.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class SociatyCityAwardWindow : AorWindowBase
    {
        private MyScrollList m_ScrollList;
        private MyScrollList m_AwardScrollList;
        private AorButton m_BtnAward;

        private List<AwardCityInfo> m_DataList;
        private List<ItemData> m_AwardList;

        private SociatyCityAwardItem m_TempItem;
        private SociatyCityAward m_ItemAward;

        public override void OnAwake()
        {
            base.OnAwake();
            m_ScrollList = transform.Find("root/content/ScrollList").GetComponent<MyScrollList>();
            m_AwardScrollList = transform.Find("root/allPanel/ScrollList").GetComponent<MyScrollList>();
            transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
            m_BtnAward = transform.Find("root/BtnAward").GetComponent<AorButton>();
            m_BtnAward.onClick.AddListener(AwardBtnClickEvent);
            Main.Inst.GlobalEvent.AddEvent(SociatySystemEventEnum.City_Award_State, OnStateChange);
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefreshUI();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(SociatySystemEventEnum.City_Award_State, OnStateChange);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
        }

        /// <summary>
        /// Redraws only in the fetch callback, so the lists are rebuilt from the refreshed city
        /// info rather than the previous day's data.
        /// </summary>
        private void OnAcrossDay(params object[] obj)
        {
            GameNetBase.getNet<SociatySystemNet>().GetCityInfo(SociatySystemModel.Inst.MySociatyData.Uid, () =>
            {
                RefreshUI();
            });
        }

        private void OnStateChange(params object[] obj)
        {
            RefreshUI();
        }

        private void RefreshUI()
        {
            m_DataList = SociatySystemModel.Inst.AwardCityList;

            // A null city list yields zero rows. The prefab path supplies the row template, which
            // carries SociatyCityAwardItem.
            m_ScrollList.StartUpdataDragInfo(m_DataList == null ? 0 : m_DataList.Count, RefreshDataItem, "TSUprefabs/SociatyCityAwardWindow/SociatyCityAwardItem");

            // Rebuilt from scratch on every refresh, so the totals are never added twice.
            m_AwardList = new List<ItemData>();
            for (int i = 0; m_DataList != null && i < m_DataList.Count; i++)
            {
                MergeAward(m_AwardList, m_DataList[i].CityData.GetAward());
            }
            // The merged panel is the list's parent and is hidden entirely when there are no
            // rewards.
            m_AwardScrollList.transform.parent.gameObject.SetActive(m_AwardList.Count > 0);
            // The claim button is grayed when there is nothing to claim or the model disallows
            // claiming.
            UIUtils.SetButtonGrayWithAllIcon(m_BtnAward, m_AwardList.Count == 0 || !SociatySystemModel.Inst.IsCanSociatyAward);
            m_AwardScrollList.StartUpdataDragInfo(m_AwardList.Count, RefreshAwardUI, null);
        }


        /// <summary>
        /// Sums counts by sid. For example, a target with sid 5 × 2 merged with sid 5 × 3 and sid 7
        /// × 1 gives sid 5 × 5 plus a new sid 7 × 1. New entries are built from sid and count with
        /// ItemData.GetNewItemData rather than adding mate's own item.
        /// </summary>
        private void MergeAward(List<ItemData> target, List<ItemData> mate)
        {
            for (int i = 0; i < mate.Count; i++)
            {
                int index = target.FindIndex(p => { return p.sid == mate[i].sid; });
                if (index != -1)
                {
                    target[index].count += mate[i].count;
                }
                else
                {
                    target.Add(ItemData.GetNewItemData(mate[i].sid, "", mate[i].count));
                }
            }
        }

        /// <summary>
        /// The window owns the data list; each row only receives its element through the Data
        /// setter, which redraws that row.
        /// </summary>
        private void RefreshDataItem(Transform tran, int index)
        {
            m_TempItem = tran.GetComponent<SociatyCityAwardItem>();
            m_TempItem.Data = m_DataList[index];
        }

        private void RefreshAwardUI(Transform tran, int index)
        {
            m_ItemAward = tran.GetComponent<SociatyCityAward>();
            // Merged rewards are always drawn ungrayed, unlike the per-city rows.
            m_ItemAward.Init(m_AwardList[index].baseData.alphaIcon, m_AwardList[index].count, true);
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyCityAwardWindow);
        }

        private void AwardBtnClickEvent()
        {
            // Repeats the condition used to gray the button, so a click does nothing when there is
            // nothing to claim or claiming is not allowed.
            if (m_AwardList.Count == 0 || !SociatySystemModel.Inst.IsCanSociatyAward)
            {
                return;
            }
            // The claim is sent with no callback; redrawing relies on the City_Award_State event
            // handled by OnStateChange.
            GameNetBase.getNet<SociatySystemNet>().GetCityAward(null);
        }
    }
}
