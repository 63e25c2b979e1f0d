/*
 * Draws one candidate member row for the add-member widget and sends clicks on its set button to
 * that widget, which owns the selection and decides whether the tick changes.
 */
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyAddTeamMemberItem : MonoSwitch
    {
        AorImage m_position;
        AorText m_name;
        AorText m_level;
        AorText m_lastLoginTime;
        AorButton mSetBtn;
        GameObject mSelect;
        SociatyAddMemberWidget mAddMemberWidget;
        SociatyMemberData mCurData;
        bool isSelect;
        public override void OnAwake()
        {
            base.OnAwake();
            m_position = UIUtils.GetChild<AorImage>(transform, "position");
            m_name = UIUtils.GetChild<AorText>(transform, "name");
            m_level = UIUtils.GetChild<AorText>(transform, "level");
            m_lastLoginTime = UIUtils.GetChild<AorText>(transform, "lastLoginTime");
            mSetBtn = UIUtils.GetChild<AorButton>(transform, "SetBtn");
            mSelect = UIUtils.GetChild(transform, "SetBtn/position").gameObject;
            mSetBtn.onClick.AddListener(SetBtnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();

        }

        /// <summary>
        /// Rows are filled by the scroll list's row callback and may be reused, so each call resets
        /// every field and reads the tick from the widget. The position sprite name is the member's
        /// Position as a string.
        /// </summary>
        public void InitData(SociatyMemberData data,SociatyAddMemberWidget addMemberWidget)
        {
            mCurData = data;
            mAddMemberWidget = addMemberWidget;
            m_position.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB",data.Position.ToString());
            m_name.text = data.name;
            m_level.text = Lang.get("Common_Level_4", data.Level);
            m_lastLoginTime.text = data.GetLastLoginTime();
            // The tick comes from the widget's selection and not from this row, so the row matches
            // the selection after scrolling or a refresh.
            isSelect = mAddMemberWidget.isSelect(data);
            mSelect.SetActive(isSelect);
        }
        void SetBtnClick()
        {
            // The local flag and the tick mark change only when EditorMember runs this callback,
            // so a capacity refusal leaves the row as it was.
            CallBack onEdited = () => {
                isSelect = !isSelect;
                mSelect.SetActive(isSelect);
            };
            mAddMemberWidget.EditorMember(mCurData,onEdited);
        }
    }
}
