/*
 * Fills one row of the alliance picker used when choosing a fight target, showing the bracketed
 * short name, level, member count and stage icon. Its select button passes the row's SociatyData
 * to the SociatySendFight given to InitView and then closes the SociatyFindView. Both references
 * must therefore be set through InitView before the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SociatySelectCityItem : HonorFore.App.MonoSwitch
    {
        #region UI组件

        AorText m_name;
        AorText m_level;
        AorText m_memberCount;
        AorButton m_BtnApply;
        AorImage mStage;
        #endregion

        /// <summary>
        /// 当前数据
        /// </summary>
        public SociatyData CurrentData;
        /// <summary>
        /// 自身transform
        /// </summary>
        Transform m_Transform;

        private SociatySendFight mSendFight;
        private SociatyFindView mFindView;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public void InitView(SociatyData data,SociatySendFight sendFight,SociatyFindView findView)
        {
            CurrentData = data;
            mFindView = findView;
            mSendFight = sendFight;
            m_Transform = transform;
            m_name = m_Transform.Find("name").GetComponent<AorText>();
            m_level = m_Transform.Find("level").GetComponent<AorText>();
            m_memberCount = m_Transform.Find("memberCount").GetComponent<AorText>();
            mStage = m_Transform.Find("Stage").GetComponent<AorImage>();
            m_BtnApply = m_Transform.Find("BtnSelect").GetComponent<AorButton>();

            // Same name format as the join list, e.g. "[ABC]Wolves".
            m_name.text = "[" + CurrentData.NameSX + "]" + CurrentData.Name;
            m_level.text = Lang.get("Common_Level_4", CurrentData.Level);
            m_memberCount.text = CurrentData.memberCount + "/" +
                               CurrentData.MaxMemberCount;
            // Clearing first leaves one select handler even if InitView runs again on this row.
            m_BtnApply.onClick.RemoveAllListeners();
            // Built from the stage number, so stage 2 loads "icon_Stage2".
            mStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB","icon_Stage" + data.CurSociatyStage);
            m_BtnApply.onClick.AddListener(() =>
            {
                mSendFight.InitTargetData(CurrentData);
                mFindView.CloseClick();
            });
        }

        
    }
}
