/*
 * Shows one slot in a town's team icon list: an army's head image, name and fight value, or
 * placeholder text when Init receives null. Clicking the head only acts for the player's own army.
 * A patrolling army first fetches fresh patrol results from the server and stores them on the
 * town's patrol data. Any other army opens the visit and recall view directly. Init must run
 * before a click, since HeadOnClick reads the city data and formation state it stores.
 */
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine.Events;
using HonorCore.Misc;
using UnityEngine.UI;
using HonorCore.Time;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 队伍图标列表的Item
    /// </summary>
    class MapTownTeamItem : HonorFore.App.MonoSwitch
    {
        Transform mTran;
        AorRawImage mHead;
        AorImage mIcon;//用于头像观察对象图标显示
        AorText mNameText;
        AorText mMailitartText;
        AorText mPatrolTimeText;

        MapArmyData mUserData;//当前Item显示的玩家数据
        
        
         AorButton mSelectFormationBtn;
        MapTileTownData cityData;

        FormationState mItemFormationState;

        public override void OnAwake()
        {
            mTran =  this.transform;

            mHead = UIUtils.GetChild<AorRawImage>(mTran, "head");
            mIcon = UIUtils.GetChild<AorImage>(mHead.transform, "icon");

            mNameText = UIUtils.GetChild<AorText>(mTran, "info/name");
            mMailitartText = UIUtils.GetChild<AorText>(mTran, "info/mailitary");

            // The clickable button sits on the head object itself, so enabling or disabling it
            // also controls whether the head responds.
            mSelectFormationBtn = mHead.GetComponent <AorButton>();
        }

        protected override void OnStart()
        {
            InitBtnEvent();
        }

        void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mSelectFormationBtn, HeadOnClick);
        }


        void HeadOnClick()
        {
            // Clicks on other players' armies fall through without any action.
            if (mUserData.userUid == PlayerModel.Inst.Uid)//如果是自己的部队
            {
                MapPatrolData patrolData = cityData.mPatrolData;
                // The formation list is gathered from the item's formation state before any
                // request, and the same list is passed to the view in both branches.
                List<int> formationList =  cityData.GetCityArmyByFormationState(mItemFormationState);
                if (FormationData.CheckFormationState(mUserData.armySid, FormationState.Patrol))//如果这支军队正在巡逻
                {

                    GameNetBase.getNet<MapNet>().MapExploreCheck(cityData.InfoSid, mUserData.armySid,mUserData.userUid, 1, delegate (
                        List<MapPatrolEventData> eventList, 
                        List<MapArmyData> playerList, 
                        List<AwardData> costList, 
                        List<AwardData> awardList)
                    {
                        // The reply's events, player armies and awards overwrite the town's patrol
                        // data. The model's shown city and army are set next, and an update event
                        // is sent before the view opens, so it reads current data.
                        patrolData.eventList = eventList;
                        patrolData.playerArmyList = playerList;
                        patrolData.nowGetAwardList = awardList;

                        MapCityDefenceInfoModel.Inst.showData = cityData;
                        MapCityDefenceInfoModel.Inst.nowShowMapArmyData = mUserData;
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownView);
                        MapCityDefenceInfoModel.Inst.ShowVisitRecallView(formationList, mUserData.armySid);

                    });
                   
                }
                else
                {
                    MapCityDefenceInfoModel.Inst.ShowVisitRecallView(formationList, mUserData.armySid);
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="data">玩家数据</param>
        /// <param name="_cityData">城市数据</param>
        public void Init(MapArmyData data,MapTileTownData _cityData, FormationState _state)
        {
            cityData = _cityData;
            mItemFormationState = _state;
            if (data != null)
            {
                mUserData = data;
                RefreshItem();
            }
            else
            {
                SetNull();
            }
        }
        /// <summary>
        /// 刷新Item
        /// </summary>
        void RefreshItem()
        {
            // The head object is activated only once its image has finished loading.
            mHead.LoadImage(mUserData.GetIcon, delegate (AorRawImage image) {
                mHead.gameObject.SetActive(true);
            });
            mNameText.text = mUserData.userName;
            mMailitartText.text = mUserData.fightValue;
            mSelectFormationBtn.enabled = true;
        }

        /// <summary>
        /// 定时器回调
        /// </summary>
        void OnTimer()
        {
            // total is the full patrol length and remain is the time elapsed since start. For
            // example, start 1000, end 1600 and now 1300 give 600 and 300, so 300 seconds are
            // shown. Once elapsed reaches total, finished text is shown and the callback removes
            // itself.
            long total = mUserData.endTime - mUserData.startTime;
            long remain = TimeKit.GetNowUnixTime() - mUserData.startTime;

            if (remain < total)
            {
                string left = TimeUtils.ConvertSecondSTo_h_m_s(remain);
                mPatrolTimeText.text = left;
            }
            else
            {
                mPatrolTimeText.text = Lang.get("MapTownTeamWindow_Desc_2");
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        /// <summary>
        /// 移除定时器
        /// </summary>
        void OnDestroy()
        {
            TimerManager.RemoveTimer(OnTimer);
        }

        /// <summary>
        /// 设置为空的显示状态
        /// </summary>
        void SetNull()
        {
            mUserData = null;

            // Disabling the button keeps HeadOnClick from running while mUserData is null.
            mSelectFormationBtn.enabled = false;

            mHead.texture =null;
            mHead.Alpha = 1f;
            mHead.color = Color.white;
            mIcon.gameObject.SetActive(false);
            mNameText.text = Lang.get("QuickFormationQueuezEmpty");
            mMailitartText.text = Lang.get("QuickFormationQueuezEmpty");
            
            // Any timer from a previous army shown in this slot is cleared along with its data.
            TimerManager.RemoveTimer(OnTimer);
        }
    }
}
