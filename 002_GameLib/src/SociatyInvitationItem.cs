/*
 * One row in JoinSociatyWindow's invitation list; it shows the inviting sociaty and offers agree
 * and refuse. InitView finds its children, fills them from the SociatyData and rebinds both
 * buttons. Agree re-fetches the sociaty to confirm it still has room, then accepts the invite and
 * records the membership in SociatySystemModel. It loads member and city data before closing the
 * join window. Refuse declines the invite and redraws the window's list.
 */
using HonorFore.App;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyInvitationItem : MonoSwitch
    {
        Text m_name;
        Text m_level;
        Text m_content;
        Text m_memberCount;
        AorImage mStage;
        AorImage m_image;
        AorButton m_BtnAgree;
        AorButton m_BtnRefuse;

        public SociatyData CurrentData;

        JoinSociatyWindow m_JoinSociatyWindow;
        Transform m_Transform;

        public override void OnAwake()
        {
            base.OnAwake();

        }

        /// <summary>
        /// Child lookups happen here rather than in OnAwake, so InitView must run before any field
        /// is used.
        /// </summary>
        public void InitView(SociatyData data, JoinSociatyWindow joinSociatyWindow)
        {
            CurrentData = data;
            m_JoinSociatyWindow = joinSociatyWindow;
            m_Transform = transform;
            m_name = m_Transform.Find("name").GetComponent<Text>();
            m_level = m_Transform.Find("level").GetComponent<Text>();
            mStage = m_Transform.Find("Stage").GetComponent<AorImage>();
            m_BtnAgree = m_Transform.Find("BtnAgree").GetComponent<AorButton>();
            m_BtnRefuse = m_Transform.Find("BtnRefuse").GetComponent<AorButton>();
            m_image = m_Transform.Find("image").GetComponent<AorImage>();
            m_memberCount = m_Transform.Find("memberCount").GetComponent<Text>();
            // Shown as current over maximum, e.g. 12/30.
            m_memberCount.text = CurrentData.memberCount + "/" + CurrentData.MaxMemberCount;

            m_name.text = CurrentData.Name;

            var sociatyCountryName = SociatyData.GetCountryIconPath(CurrentData.Country);

            // The stage icon name is icon_Stage followed by the stage number, so stage 2 gives
            // icon_Stage2.
            mStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_Stage" + CurrentData.CurSociatyStage);
            m_level.text = Lang.get("Common_Level_4", CurrentData.Level);

            

            // Listeners are cleared first, so calling InitView again on the same row replaces the
            // handlers instead of adding to them.
            m_BtnAgree.onClick.RemoveAllListeners();
            m_BtnAgree.onClick.AddListener(() =>
            {

                // Capacity is checked against freshly fetched data rather than the row's
                // CurrentData; the join stops once memberCount has reached MaxMemberCount.
                GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(CurrentData.Uid, erlArray =>
                {
                    var otherData = new SociatyData(true);
                    otherData.ParseOtherData(erlArray);
                    if (otherData.memberCount >= otherData.MaxMemberCount)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInvitationItem_2"), 0.5f, 0);
                        return;
                    }
                    // 公会邀请 -- 加入公会
                    GameNetBase.getNet<SociatySystemNet>().CheckInvite(CurrentData.Uid, 1, msg =>
                    {
                        // The new Uid is stored before the follow-up member and city requests are
                        // sent.
                        SociatySystemModel.Inst.MySociatyData.Uid = CurrentData.Uid;
                        SociatySystemModel.Inst.MySociatyData.InitMySociatyTown(true);

                        var i = 0;
                        var j = 0;
                        var inviteArray = msg as ErlArray;
                        // The reply is a list of pairs, and both numbers of each pair are passed
                        // to AddFightingCityData.
                        for (int t = 0; t < inviteArray.Value.Length; t++)
                        {
                            var item = inviteArray.Value[t] as ErlArray;
                            i = StringUtils.Str2Int(item.Value[0].GetValueString());
                            j = StringUtils.Str2Int(item.Value[1].GetValueString());
                            SociatySystemModel.Inst.MySociatyData.AddFightingCityData(i, j);
                        }

                        // Members and then cities are loaded in sequence. Only after both replies
                        // does the row update the award state, close the join window and clear
                        // stored invitations. Ally data is requested last, and its reply is not
                        // used.
                        GameNetBase.getNet<SociatySystemNet>().GetMember(
                            () =>
                            {
                                GameNetBase.getNet<SociatySystemNet>().GetCity(
                                    () =>
                                    {
                                        JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);
                                        m_JoinSociatyWindow.OnClickCloseBtn();
                                        SociatySystemModel.Inst.SociatyButton();
                                        SociatySystemModel.Inst.ClearInvitationData();
                                        GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData(() =>
                                        {
                                        });
                                    });
                            });
                    });
                });
            });
            m_BtnRefuse.onClick.RemoveAllListeners();
            m_BtnRefuse.onClick.AddListener(() =>
            {
                // 公会邀请 -- 删除邀请
                GameNetBase.getNet<SociatySystemNet>().CheckInvite(CurrentData.Uid, 0, msg =>
                {
                    // The invitation is removed from the model first, then the join window's list
                    // is redrawn.
                    SociatySystemModel.Inst.RemoveInvitationData(CurrentData);
                    m_JoinSociatyWindow.RefreshListPanel();
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_22"), 0.5f, 0);
                });
            });
        }
    }
}
