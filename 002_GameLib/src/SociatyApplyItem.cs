/*
 * Shows one pending application to join the player's society and lets the viewer accept, refuse,
 * inspect the applicant or jump to the applicant's coordinates. OnAwake does no lookups; InitView
 * finds the children, fills the labels and binds every button. Accept and refuse both call
 * SociatySystemNet.CheckApply, with 1 for accept and 0 for refuse. Each then updates
 * SociatySystemModel.Inst.MySociatyData and asks the owning SociatySystemView to refresh. Because
 * all widgets are resolved in InitView, InitView must run before any button can work.
 */
using System;
using BattleSystem;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using TimeKit = HonorCore.Time.TimeKit;

namespace GameLib
{
  public class SociatyApplyItem : MonoSwitch
  {
    private Text m_name;
    private Text m_level;
    private Text m_location;
    private Text m_lastLoginTime;
    private AorButton m_BtnAgree;
    private AorButton m_BtnRefuse;
    private AorButton m_BtnInformation;
    private AorButton mJump;
    /// <summary>
    /// The click handlers read this field when the click happens rather than capturing a copy, so
    /// calling InitView again makes the existing handlers act on the new data.
    /// </summary>
    public SociatyMemberData CurrentData;
    private SociatySystemView m_SociatyInfoWindow;
    private Transform m_Transform;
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
      m_lastLoginTime = m_Transform.Find("lastLoginTime").GetComponent<Text>();
      m_BtnAgree = m_Transform.Find("BtnAgree").GetComponent<AorButton>();
      m_BtnRefuse = m_Transform.Find("BtnRefuse").GetComponent<AorButton>();
      mJump = m_Transform.Find("PosBtn").GetComponent<AorButton>();
      m_BtnInformation = m_Transform.Find("BtnInformation").GetComponent<AorButton>();
      // Listeners are cleared before they are added, so a row that is initialised more than once
      // still fires each handler only once.
      m_BtnInformation.onClick.RemoveAllListeners();
      m_BtnInformation.onClick.AddListener(OnBtnInformation);
      // The jump link is the location label's text, read at click time. The label holds the "x,y"
      // string built below.
      UIUtils.JustAddOneButtonEvent(mJump, () => OnJumpClick(m_location.text));

      m_name.text = CurrentData.name;
      m_level.text = Lang.get("Common_Level_4", CurrentData.Level);
      Vector2 loc = CurrentData.Coord;
      // The int casts truncate the coordinates, so (12.7, 40.2) is shown as "12,40".
      m_location.text = (int)loc.x + "," + (int)loc.y;
      m_lastLoginTime.text = CurrentData.GetLastLoginTime();
      m_BtnAgree.onClick.RemoveAllListeners();
      m_BtnAgree.onClick.AddListener(() =>
      {
        SociatySystemModel.Inst.MySociatyData.RemoveApplyData(CurrentData);
        // When the member list has reached MaxMemberCount, a tip is shown and no accept request is
        // sent.
        if (SociatySystemModel.Inst.MySociatyData.MemberList.Count >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
        {
          PopViewManager.Instance.ShowFloatView(Lang.get("SociatyApplyItem_1"), 0.5f);
          return;
        }
        GameNetBase.getNet<SociatySystemNet>().CheckApply(CurrentData.Uid, 1, (ErlArray erlArray) =>
        {
          // An empty reply shows the SociatyApplyItem_2 tip and redraws the panels without
          // fetching members again. A non-empty reply fetches the member list first, then syncs
          // memberCount from it and redraws.
          if (erlArray.Value.Length.Equals(0))
          {
            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyApplyItem_2"), 0.5f);
            m_SociatyInfoWindow.RefreshView(false);
            m_SociatyInfoWindow.InitApplyPanel();
          }
          else
          {
            GameNetBase.getNet<SociatySystemNet>().GetMember(() =>
            {
              SociatySystemModel.Inst.MySociatyData.memberCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
              // Looks up the applicant's Uid in the recommended invitation list and removes only
              // the first entry that matches.
              if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList
                .Exists((v) => v.Uid.Equals(CurrentData.Uid)))
              {
                var item = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList
                  .Find(v => v.Uid.Equals(CurrentData.Uid));
                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(item);
              }
              m_SociatyInfoWindow.RefreshView(false);
              m_SociatyInfoWindow.InitApplyPanel();
            });
          }
        });
      });

      m_BtnRefuse.onClick.RemoveAllListeners();
      m_BtnRefuse.onClick.AddListener(() =>
      {
        // The refuse callback ignores the reply's contents. It drops the application locally,
        // refreshes the window and destroys this row's GameObject.
        GameNetBase.getNet<SociatySystemNet>().CheckApply(CurrentData.Uid, 0, (ErlArray erlArray) =>
        {
          SociatySystemModel.Inst.MySociatyData.RemoveApplyData(CurrentData);
          m_SociatyInfoWindow.RefreshView(false);
          UnityEngine.Object.Destroy(gameObject);
        });
      });
    }

    void OnJumpClick(string link)
    {
      ChatModel.Instance.OnClickSpecFuntion(link);
      ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
    }

    void OnBtnInformation()
    {
      // Uid is stored as a string and converted to a long for the profile lookup.
      var id = StringUtils.Str2Long(CurrentData.Uid);
      CommonModel.Inst.SendFindUserDataAndShowView(id);
    }
  }
}
