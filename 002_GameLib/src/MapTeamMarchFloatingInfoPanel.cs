/*
 * Shows a floating panel for a marching team: the captain's name, start and end coordinates, and a
 * slider with the remaining march time that updates on a timer. Setting Data resolves the team's
 * march record and switches to the captain's army data when needed. The UI is then filled at once
 * if team info is already cached, or after a server request returns. OnAwake must run before Data
 * is set, because RefreshUI uses the UI references it finds. OnDestroy removes the timer so the
 * callback stops with the panel.
 */
namespace GameLib
{
    using UnityEngine.UI;
    using UnityEngine;
    using UnityEngine.Events;
    using HonorCore.Misc;
    using HonorCore.Time;
    using HonorFore.App;

    /// <summary>
    /// 队伍行军信息面板
    /// </summary>
    public class MapTeamMarchFloatingInfoPanel : MonoSwitch
    {

        public MapArmyData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                // The march record is looked up by the incoming army's TeamUID. If that army is
                // not the captain's, the captain's data replaces it, so the name, coordinates and
                // timer always describe the captain.
                m_Data = value;
                m_MarchData = LineManager.Inst.GetMapMarchDataByTeamUID(m_Data.TeamUID);
                if (m_Data.userUid != m_MarchData.mCaptainData.userUid)
                {
                    m_Data = m_MarchData.mCaptainData;
                }
                if (m_MarchData.TeamData != null)
                {
                    RefreshUI();
                    return;
                }
                // Without cached team info, the reply is stored on the march record, so a later
                // Data set for the same team refreshes without a new request.
                TeamMangement.Instance.SendFindTeamInfo(m_Data.TeamUID, delegate (TeamInfo info) 
                {
                    m_MarchData.TeamData=info;
                    RefreshUI();
                });
               

            }
        }
        private AorText m_Name;

        private AorButton m_LookBtn;
        private AorText m_StartPosition;
        private AorText m_EndPostion;

        private Slider m_TimeSlider;
        private AorText m_TimaLabel;


        private AorButton m_StartPosBtn;
        private AorButton m_EndPosBtn;


        MapArmyData m_Data;
        MapMarchData m_MarchData;
        UserData m_CaptainUserData;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Name = this.transform.Find("root/NamePanel/Txt_name_self").GetComponent<AorText>();
            m_LookBtn = this.transform.Find("root/NamePanel/BtnLook").GetComponent<AorButton>();
            m_StartPosition = this.transform.Find("root/StartPanel/pos").GetComponent<AorText>();
            m_EndPostion = this.transform.Find("root/EndPanel/pos").GetComponent<AorText>();
            m_TimeSlider = this.transform.Find("root/TimePanel/Slider").GetComponent<Slider>();
            m_TimaLabel = this.transform.Find("root/TimePanel/Slider/TimeValue").GetComponent<AorText>();
            m_StartPosBtn = this.transform.Find("root/StartPanel").GetComponent<AorButton>();
            m_EndPosBtn = this.transform.Find("root/EndPanel").GetComponent<AorButton>();
            m_LookBtn.onClick.AddListener(LookBtnEvent);
            m_StartPosBtn.onClick.AddListener(OnClickStartBtn);
            m_EndPosBtn.onClick.AddListener(OnClickEndBtn);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimerForArmyLine);
        }

        void RefreshUI()
        {
            // The name comes from the team's member entry for m_Data.userUid, which is the captain
            // after the swap in the Data setter.
            m_Name.text = Lang.get("Team_01", m_MarchData.TeamData.GetMateInfoByUID(m_Data.userUid).TeamateData.Name);
            
            m_StartPosition.text = m_Data.startPos.x+","+m_Data.startPos.y;
            m_EndPostion.text = m_Data.endPos.x + "," + m_Data.endPos.y;

            // Runs the tick once so the labels are filled at once rather than after the first
            // timer interval.
            OnTimerForArmyLine();
            StartTimer();
        }

        void StartTimer()
        {
            // Removing before adding keeps a single registration when Data is set more than once.
            TimerManager.RemoveTimer(OnTimerForArmyLine);
            TimerManager.AddTimer(1f, OnTimerForArmyLine);
        }
        
        void OnTimerForArmyLine()
        {
            //如果行军数据为空，或自身的行军窗口已经不存在了，则不做处理
            if (Data == null || this.gameObject == null)
            {
                return;
            }
            // The queue entry is keyed by the army id and queue type. When none exists, the labels
            // keep their last values.
            MSGQueueItemData mSGQueue = MSGQuequeManager.Inst.GetMSGQueue(Data.armySid, Data.QueueType);
            if (mSGQueue == null)
            {
                return;
            }
            
            m_TimaLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(mSGQueue.LeftTime);
            // The slider shows time left against the full march time: NeedTime 600 and LeftTime
            // 150 leave the bar a quarter full.
            m_TimeSlider.maxValue = mSGQueue.NeedTime;
            m_TimeSlider.value = mSGQueue.LeftTime; 
             
        }



        void LookBtnEvent()
        {
            // After the first click, the fetched user data is cached, so later clicks open the
            // view without fetching again.
            if (m_CaptainUserData!=null)
            {
                CommonModel.Inst.SendFindUserDataAndShowView(m_CaptainUserData);
                return;
            }
            CommonModel.Inst.SendFindUserData(StringUtils.Str2Long(m_Data.userUid), delegate (UserData userData) 
            {
                m_CaptainUserData = userData;
                CommonModel.Inst.SendFindUserDataAndShowView(m_CaptainUserData);
            });
        }



        void OnClickStartBtn()
        {
            // Coordinates are floats and are truncated to ints for the map jump, which only
            // selects the point.
            MapViewController.JumpMapPoint((int)m_Data.startPos.x, (int)m_Data.startPos.y, MapJumpType.JustShowSelect);
        }

        void OnClickEndBtn()
        {
            MapViewController.JumpMapPoint((int)m_Data.endPos.x, (int)m_Data.endPos.y, MapJumpType.JustShowSelect);
        }

    }
}
