/*
 * Fills one member row with the member's position icon, name, level and last-login text. A click
 * on its set button passes that member to the SociatySetTeamerWidget given in InitData. The icon
 * is picked from the guild atlas by the name of the member's Position value.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using UnityEngine.Events;

namespace GameLib
{
    public class SociatyTeamMemberItem : MonoSwitch
    {
        private AorImage m_position;
        private AorText m_name;
        private AorText m_level;
        private AorText m_lastLoginTime;
        private AorButton mSetBtn;
        private SociatySetTeamerWidget mSetTeamerWidget;
        private SociatyMemberData mCurData;

        public override void OnAwake()
        {
            base.OnAwake();
            m_position = UIUtils.GetChild<AorImage>(transform, "position", true);
            m_name = UIUtils.GetChild<AorText>(transform, "name", true);
            m_level = UIUtils.GetChild<AorText>(transform, "level", true);
            m_lastLoginTime = UIUtils.GetChild<AorText>(transform, "lastLoginTime", true);
            mSetBtn = UIUtils.GetChild<AorButton>(transform, "SetBtn", true);
            mSetBtn.onClick.AddListener(SetBtnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Must run before the button can be clicked, since the click handler uses both stored
        /// values.
        /// </summary>
        public void InitData(SociatyMemberData data, SociatySetTeamerWidget setTeamerWidget)
        {
            mCurData = data;
            mSetTeamerWidget = setTeamerWidget;
            m_position.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", data.Position.ToString());
            m_name.text = data.name;
            m_level.text = Lang.get("Common_Level_4", data.Level);
            m_lastLoginTime.text = data.GetLastLoginTime();
        }

        private void SetBtnClick()
        {
            mSetTeamerWidget.SetTeamerName(mCurData);
        }
    }
}
