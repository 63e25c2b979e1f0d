/*
 * Shows a team's member list in a scrolling window opened with a map army entry as its first start
 * argument. On start it finds the march for that team and switches to the captain's army data if
 * the entry belongs to another player. It shows the team at once if the march already holds team
 * data; otherwise it requests that data and caches it on the march. Each visible row is filled
 * from the teammate list in reverse order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorCore.Net;
using HonorCore.Enent;
using HonorFore.App;

namespace GameLib
{
    public class TeamInfoWindow : AorWindowBase
    {
        private AorText m_Title;
        private MyScrollList m_ScrollList;
        private MapArmyData m_Data;
        private MapMarchData m_MarchData;
        private TeamInfoItem m_Item;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Title = transform.Find("root/title/value").GetComponent<AorText>();
            m_ScrollList = transform.Find("root/content/ScrollList").GetComponent<MyScrollList>();
            transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_Data = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.TeamInfoWindow)[0] as MapArmyData;
            m_MarchData = LineManager.Inst.GetMapMarchDataByTeamUID(m_Data.TeamUID);
            // When the opened entry is not the captain's own army, m_Data is swapped for the
            // captain's data.
            if (m_Data.userUid != m_MarchData.mCaptainData.userUid)
            {
                m_Data = m_MarchData.mCaptainData; 
            }
            if (m_MarchData.TeamData != null) 
            {
                RefreshUI();
            }
            else
            {
                // The reply is stored on the march data, so a later opening of this window for the
                // same march skips the request.
                TeamMangement.Instance.SendFindTeamInfo(m_Data.TeamUID, delegate(TeamInfo info)
                {
                    m_MarchData.TeamData = info;
                    RefreshUI();
                });
            }
        }

        private void RefreshUI()
        {
            m_Title.text = Lang.get("Team_01", m_MarchData.TeamData.GetMateInfoByUID(m_MarchData.mCaptainData.userUid).TeamateData.Name);
            // The row count equals the number of teammates, and RefreshItem fills each row the
            // list asks for.
            m_ScrollList.StartUpdataDragInfo(m_MarchData.TeamData.AllTeammate.Count, RefreshItem, "TSUprefabs/TeamInfoWindow/TeamInfoItem", 0, null, null, true);
        }

        private void RefreshItem(Transform tran,int index)
        {
            m_Item = tran.GetComponent<TeamInfoItem>();
            m_Item.m_Index = index;
            // Rows run from the end of the teammate list: with 3 teammates, row 0 shows element 2
            // and row 2 shows element 0.
            m_Item.Data = m_MarchData.TeamData.AllTeammate[m_MarchData.TeamData.AllTeammate.Count - 1 - index];
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TeamInfoWindow);
        }
    }
}
