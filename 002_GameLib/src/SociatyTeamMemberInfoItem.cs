/*
 * Renders one member row inside the team member widget and lets the president or the team's leader
 * remove that member from the team. InitData stores the member and the widget, and the widget's
 * team data decides whether the remove button shows. A successful kick updates the cached team and
 * member records and asks the widget to refresh.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyTeamMemberInfoItem :MonoSwitch
    {
        /// <summary>
        /// 成员展示参数
        /// </summary>
        AorImage m_position;
        AorText m_name;
        AorText m_level;
        AorText m_lastLoginTime;
        AorButton mSetBtn;
        bool isSelect = false;

        SociatyTeamMemberInfoWidget mAddMemberWidget;

        SociatyMemberData mCurData;

        public override void OnAwake()
        {
            base.OnAwake();
            m_position = UIUtils.GetChild<AorImage>(transform, "position");
            m_name = UIUtils.GetChild<AorText>(transform, "name");
            m_level= UIUtils.GetChild<AorText>(transform, "level");
            m_lastLoginTime = UIUtils.GetChild<AorText>(transform, "lastLoginTime");
            mSetBtn = UIUtils.GetChild<AorButton>(transform, "SetBtn");
            mSetBtn.onClick.AddListener(SetBtnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public void InitData(SociatyMemberData data, SociatyTeamMemberInfoWidget addMemberWidget)
        {
            mCurData = data;
            mAddMemberWidget = addMemberWidget;
            // The position icon is looked up in the guild atlas, using the enum name of the
            // member's position as the sprite name.
            m_position.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", data.Position.ToString());
            m_name.text = data.name;
            m_level.text = Lang.get("Common_Level_4", data.Level);
            m_lastLoginTime.text = data.GetLastLoginTime();
            // The button shows only when the viewer is president or this team's leader, and only
            // on rows that are not the leader, so the leader's own row never offers removal.
            if (SociatySystemModel.Inst.MySelf.Position== SociatyPositionType.President|| SociatySystemModel.Inst.MySelf.Uid == addMemberWidget.mTeamData.TeamerUID)
            {
                if (data.Uid != addMemberWidget.mTeamData.TeamerUID)
                {
                    mSetBtn.gameObject.SetActive(true);
                }
                else
                {
                    mSetBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                mSetBtn.gameObject.SetActive(false);
            }
        }

        private void SetBtnClick()
        {
            // On success the team is updated only if it is still in the cache, and in that case
            // the member's TeamID is reset to 0. The widget refresh runs either way.
            GameNetBase.getNet<SociatySystemNet>().SociatyKickMember(mCurData.TeamID.ToString(), mCurData.Uid, new CallBack(() => {
                if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(mCurData.TeamID))
                {
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mCurData.TeamID].RemoveMember(mCurData.Uid);
                    SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mCurData.Uid).TeamID = 0;
                }
                mAddMemberWidget.UpdateTeamData();
            }));
        }
    }
}
