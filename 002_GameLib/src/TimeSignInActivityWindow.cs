/*
 * Shows the timed sign-in activity under the fixed script name "active_sign_in". OnAwake caches
 * the UI nodes. OnStart wires the close button and requests the activity's details from the
 * network, with ShowPanel as the completion callback. ShowPanel reads the short info and the first
 * sign-in data entry, fills the description and countdown, and builds the list. It then starts
 * OnTimer, which refreshes the countdown periodically. Each list row gets a TimeSignInActivityItem
 * component that receives the row data, the activity sid and the row index.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
namespace GameLib
{
	class TimeSignInActivityWindow : AorWindowBase
	{
        AorButton m_CloseBtn;//关闭按钮   
        Text m_DescTxt;//活动描述       
        Text m_CountDownTxt;//倒计时
        AorImage m_StateImg;//状态

        Transform m_Panel;//面板

        MyScrollList m_MyScrollList;

        Transform m_Transform;

        TimeSignInActivityData m_ActivityData;

        ActivityShortInfo m_ActivityShortInfo;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            m_CloseBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
            m_DescTxt = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
            m_CountDownTxt = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
            m_StateImg = m_Transform.Find("Window#/Panel/InfoRoot/State").GetComponent<AorImage>();
            m_Panel = m_Transform.Find("Window#/Panel/panel");
            m_MyScrollList = m_Transform.Find("Window#/Panel/panel/ScrollList").GetComponent<MyScrollList>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_CloseBtn.onClick.AddListener(CloseView);
            // ShowPanel runs only after the details arrive, so every field it reads is filled by
            // this request.
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_sign_in", ShowPanel, "");
           
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TimeSignInActivityWindow);
        }

        /// <summary>
        /// 显示面板
        /// </summary>
        private void ShowPanel()
        {
            m_ActivityShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_sign_in");
            // Only the first data entry of this type is used, so at least one entry must exist
            // once the request completes.
            m_ActivityData = ActivityModel.Inst.GetActivityListByType<TimeSignInActivityData>("active_sign_in")[0];
            m_CountDownTxt.text = m_ActivityShortInfo.LeftTimeCountDownContent;
            
            m_DescTxt.text = m_ActivityData.desc;
            RefreshView();
            OnTimer();
        }

        private void OnTimer()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // timer firing after the window is gone returns here.
            if (this == null || gameObject == null)
            {
                return;
            }
            m_CountDownTxt.text = m_ActivityShortInfo.LeftTimeCountDownContent;
            // The earlier OnTimer registration is removed before a new one is added with interval
            // 60 and the repeat flag set.
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(60, OnTimer, true);
        }

        public void RefreshView()
        {
            // The row count is taken from the recharge data list at this moment; RefreshItem
            // indexes that same list.
            m_MyScrollList.StartUpdataDragInfo(m_ActivityData.TimeSignInActivityRechargeDatas.Count, RefreshItem, "TSUprefabs/TimeSignInActivityWindow/TimeSignInActivityItem");
        }

        public void RefreshItem(Transform itemTrans, int index)
        {
            // Rows come from the named prefab and may lack the item component the first time; it
            // is added once and reused when the row is refreshed again.
            if (itemTrans.gameObject.GetComponent<TimeSignInActivityItem>() == null)
            {
                itemTrans.gameObject.AddComponent<TimeSignInActivityItem>().RefreshItem(m_ActivityData.TimeSignInActivityRechargeDatas[index], m_ActivityShortInfo.sid, index);
            }
            else
            {
                itemTrans.GetComponent<TimeSignInActivityItem>().RefreshItem(m_ActivityData.TimeSignInActivityRechargeDatas[index], m_ActivityShortInfo.sid, index);
            }
          
        }
	}
}
