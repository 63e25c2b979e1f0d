/*
 * Lists the reward tiers of the single top-up activity. OnStart wires the close button, requests
 * the activity from the server and subscribes to RechargeSucceed, so each recharge triggers
 * another request. The server reply runs ShowPanel, which rebuilds the scroll list from the
 * model's cached activity. OnDestroy unsubscribes, so no refresh reaches a closed window.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The single top-up activity: one RechargeOneActivityItem row per reward tier. The data is
    /// fetched again when the window opens and after each recharge.
    /// </summary>
    public class OneRechargeActivityWindow : AorWindowBase
    {
        private const string ITEM_PATH = "CommRes/Common/Items/RechargeOneActivityItem";

        private MyScrollList m_MyScrollList;
        private ActivityOneRecharge m_activity;

        protected override void OnStart()
        {
            base.OnStart();
            m_MyScrollList = transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
            UIUtils.JustAddOneButtonEvent(transform.Find("Window#/closeBtn").GetComponent<AorButton>(), CloseView);
            RefreshPanel();
            Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel);
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.OneRechargeActivityWindow);
        }

        /// <summary>
        /// The params argument only gives the method the signature the global event expects; args
        /// is ignored.
        /// </summary>
        private void RefreshPanel(params object[] args)
        {
            // ShowPanel runs when the server replies, so the list always reflects the latest
            // activity data.
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(Def.ActivityScriptName_active_one_cash, ShowPanel);
        }

        private void ShowPanel()
        {
            List<ActivityOneRecharge> list = ActivityModel.Inst.GetActivityListByType<ActivityOneRecharge>(Def.ActivityScriptName_active_one_cash);
            // With no activity of this script name, the list keeps whatever rows it had.
            if (list.Count == 0)
            {
                return;
            }
            // Only the first activity of this type is shown.
            m_activity = list[0];
            // The scroll list asks for each visible row by index; the index selects the tier from
            // ActivityRechargeDataList.
            m_MyScrollList.StartUpdataDragInfo(m_activity.ActivityRechargeDataList.Count, (Transform item, int index) =>
            {
                RechargeOneActivityItem row = item.GetComponent<RechargeOneActivityItem>();
                if (row == null)
                {
                    // A row prefab without the component gets one here, so InitView is always
                    // reachable.
                    row = item.gameObject.AddComponent<RechargeOneActivityItem>();
                }
                row.InitView(m_activity, m_activity.ActivityRechargeDataList[index], this);
            }, ITEM_PATH);
        }
    }
}
