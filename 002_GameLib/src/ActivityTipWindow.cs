/*
 * Shows a pop-up with one activity's name, time range and tip text. OnStart caches the text
 * fields, wires the close button and takes an ActivityShortInfo from the window's first start
 * argument. GetInfo then fetches the activity's details from the network before ShowInfo fills the
 * fields. ShowInfo reads the detail record by sid from ActivityModel, which the fetch is expected
 * to have filled in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using GameLib;

namespace GameLib
{
    class ActivityTipWindow : AorWindowBase
    {
        /// <summary>
        /// The AorWindowBase component on this same transform; it is used only to reach StartArgs.
        /// </summary>
        private AorWindowBase m_AorWindowBase;
        private AorText m_activityName;
        private AorText m_activityTime;
        private AorText m_activityDesc;
        Transform m_Transform;


        private AorButton m_btnClose;

        private ActivityShortInfo m_info;

        private ActivityDataBase m_dataBase;

        protected override void OnStart()
        {
            base.OnStart();
            m_Transform = transform;

            m_activityName = m_Transform.Find("ActivityName").GetComponent<AorText>();
            m_activityTime = m_Transform.Find("ScrollList/Panel/time").GetComponent<AorText>();
            m_activityDesc = m_Transform.Find("ScrollList/Panel/des").GetComponent<AorText>();

            m_btnClose = m_Transform.Find("closeBtn").GetComponent<AorButton>();
          
            UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

            m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
            // StartArgs[0] must be an ActivityShortInfo; with any other value the "as" cast gives
            // null, and GetInfo fails on its first read of m_info.
            m_info = m_AorWindowBase.StartArgs[0] as ActivityShortInfo;

            GetInfo();
        }

        private void GetInfo()
        {
            string scriptName = m_info.scriptName;
            // m_dataBase is set only inside ShowInfo, so on the first start it is null and the
            // network fetch runs.
            if (m_dataBase == null)
            {
                ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(scriptName,  () =>
                    {
                       ShowInfo();
                    }, m_info.sid.ToString());
            }
            else
            {
                ShowInfo();
            }

        }

        private void ShowInfo()
        {
            m_dataBase = ActivityModel.Inst.GetActivityBySid(m_info.sid);
            m_activityName.text = m_dataBase.activityName;
            string startTime = TimeUtils.GetTimeDescExtra(m_info.startTime);
            startTime = startTime.Replace("-", "/");
            // The end time is startTime plus durationTime, so both ends of the range are built
            // from m_info rather than from the fetched record.
            string endTime =TimeUtils.GetTimeDescExtra(m_info.startTime + m_info.durationTime);
            endTime = endTime.Replace("-", "/");
            m_activityTime.text = startTime + " - " + endTime;
            // The tip stores line breaks as a literal backslash followed by n; they are turned
            // into real newlines here.
            m_activityDesc.text = m_info.tip.Replace("\\n", "\n");
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityTipWindow);
        }
    }
}
