/*
 * Fills one row of the recommended-invitation list for the player's alliance and handles its
 * invite and map-position buttons. InitView must run before either button is used, because it
 * caches the components, the member data and the owning SociatySystemView. InviteBtn checks local
 * membership first, then the candidate's current alliance from the server, then the alliance's
 * free slots, and only then sends the invite. When the candidate is already a member, already in
 * an alliance, or successfully invited, the entry is removed from RecomendInvitationList and the
 * owner rebuilds its invitation panel.
 */
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SociatyRecommendInvitationItem : HonorFore.App.MonoSwitch
    {
        Text m_name;
        Text m_level;
        Text m_location;
        Text m_lastLoginTime;
        AorButton m_BtnInvite;
        public SociatyMemberData CurrentData;
        SociatySystemView m_SociatyInfoWindow;
        Transform m_Transform;
        AorButton m_PosBtn;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public void InitView(SociatyMemberData data, SociatySystemView window)
        {
            CurrentData = data;
            m_Transform = transform;
            m_SociatyInfoWindow = window;
            m_name = m_Transform.Find("name").GetComponent<Text>();
            m_level = m_Transform.Find("level").GetComponent<Text>();
            m_location = m_Transform.Find("PosBtn/Text").GetComponent<Text>();
            m_PosBtn = m_Transform.Find("PosBtn").GetComponent<AorButton>();
            m_lastLoginTime = m_Transform.Find("lastLoginTime").GetComponent<Text>();
            m_BtnInvite = m_Transform.Find("BtnInvite").GetComponent<AorButton>();

            m_name.text = CurrentData.name;
            m_level.text = "Lv." + CurrentData.Level.ToString();
            Vector2 coord = CurrentData.Coord;
            // The handler reads the label text when clicked, so it passes the coordinate string
            // written just below.
            UIUtils.JustAddOneButtonEvent(m_PosBtn, () =>
            {
                OnJumpClick(m_location.text);
            });
            // Coordinates are cast to int, which drops the fraction: (123.7, 45.2) shows as
            // "123,45".
            m_location.text = ((int)coord.x).ToString() + "," + ((int)coord.y).ToString();
            m_lastLoginTime.text = CurrentData.GetLastLoginTime();

            UIUtils.JustAddOneButtonEvent(m_BtnInvite, InviteBtn);
        }

        void InviteBtn()
        {
            //已经是本队成员了
            if (SociatySystemModel.Inst.MySociatyData.MemberList.Exists((SociatyMemberData v) =>
            {
                return v.Uid.Equals(CurrentData.Uid);
            }))
            {
                PopViewManager.Instance.ShowFloatView(CurrentData.name + Lang.get("SociatyRecommendInvitationItem_1"),
                    0.5f, 0, false);
                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(CurrentData);
                m_SociatyInfoWindow.InitInvitationPanel();
                return;
            }

            // The string uid is converted to a long for the player lookup.
            CommonModel.Inst.SendFindUserData(StringUtils.Str2Long(CurrentData.Uid), new CallBack<UserData>(
                userData =>
                {
                    //该玩家有别的联盟邀请了
					if(!string.IsNullOrEmpty(userData.UnionName))
                    {
                        // A non-empty UnionName ends the invite and drops the candidate from the
                        // list, the same way the membership check above does.
                        PopViewManager.Instance.ShowFloatView(CurrentData.name + Lang.get("SociatyRecommendInvitationItem_2"),
                            0.5f, 0, false);
                        SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(CurrentData);
                        m_SociatyInfoWindow.InitInvitationPanel();
                        return;
                    }

                    // A full alliance only shows a tip. The candidate stays in the list, so the
                    // invite can be tried again.
                    if (SociatySystemModel.Inst.MySociatyData.memberCount >=
                        SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
                    {
                        PopViewManager.Instance.ShowFloatView(
                            Lang.get("SociatyInfoWindow_14"),
                            0.5f, 0, false);
                        return;
                    }

                    // The entry is removed and the panel rebuilt only after the server answers the
                    // invite.
                    GameNetBase.getNet<SociatySystemNet>().Invite(CurrentData.Uid, new CallBack<ErlArray>(
                        erlArray =>
                        {
                            SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(CurrentData);
                            m_SociatyInfoWindow.InitInvitationPanel();
                        }));
            
                } ));
        }

        /// <summary>
        /// Passes the coordinate text to the chat model's link handler, then closes the whole
        /// alliance system view.
        /// </summary>
        void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
        }
    }
}
