/*
 * Fills a floating panel for a marching army from a MapArmyData. For most armies SetPanel sets the
 * start and target coordinates and their jump buttons right away. It then asks for the owner's
 * user data asynchronously and fills the name, legion line and look button when that data arrives.
 * Finally it starts OnTimerForArmyLine, which reschedules itself every second through TimerManager
 * and copies the remaining and total time of the army's message queue entry into the text and the
 * slider. When the panel is no longer active in the hierarchy, the next tick removes the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// 战场行军浮动信息显示面板
    /// </summary>
    public class MapMarchFloatingInfoPanel : MonoSwitch
    {
        AorButton _btnLook;                                //查看对方按扭
        Text _nameSelf;                                    //行军玩家
        AorText _groupName;                                       //行军军团
        Text _remainMarchTime;                                    //行军时间显示
        Slider _marchTimeSlider;                                  //行军时间
        AorButton _btnStartPos;                            //起始位置
        AorButton _btnTargetPos;                           //目标位置
        AorText _startPos;                                        //起始位置
        AorText _targetPos;                                       //目标位置

        MapArmyData _armyData;                                    //行军数据

        public override void OnAwake()
        {
            base.OnAwake();
            _btnLook = transform.Find("BtnLook").GetComponent<AorButton>();
            _nameSelf = transform.Find("Txt_name_self").GetComponent<Text>();
            _groupName = transform.Find("Txt_groupName").GetComponent<AorText>();
            _marchTimeSlider = transform.Find("TimeProgress").GetComponent<Slider>();
            _remainMarchTime = _marchTimeSlider.transform.Find("Txt_time").GetComponent<Text>();
            _btnStartPos = transform.Find("StartPosBtn").GetComponent<AorButton>();
            _btnTargetPos = transform.Find("TargetPosBtn").GetComponent<AorButton>();
            _startPos = _btnStartPos.transform.Find("Text").GetComponent<AorText>();
            _targetPos = _btnTargetPos.transform.Find("Text").GetComponent<AorText>();
        }

        public void SetPanel(MapArmyData data)
        {
            _armyData = data;

            //克城车
            if (data.armyType == ArmyType.Sociaty_ChongChe)
            {
                // The army data is stored before this return, but the panel is hidden and the
                // refresh timer is never started for this army type.
                this.gameObject.SetActive(false);
                return;
            }

            // 行军军队的主人
            CommonModel.Inst.SendFindUserData(StringUtils.Str2Long(data.userUid), (userData) =>
            {
                _nameSelf.gameObject.SetActive(true);
                _nameSelf.text = userData.Name;

                // 查看对方
                _btnLook.onClick.RemoveAllListeners();
                _btnLook.onClick.AddListener(() =>
                {
                    CommonModel.Inst.SendFindUserDataAndShowView(userData);
                });

                // 行军军队的主人的军团(不显示军团ID)
                if (string.IsNullOrEmpty(userData.UnionName))
                {
                    // With no legion, the localized empty word is placed into the same format, so
                    // the line never shows a blank legion name.
                    string notNo = Lang.get("Common_Null");
                    _groupName.text = Lang.get("MarchInfoPanel_2", notNo);
                }
                else
                    _groupName.text = Lang.get("MarchInfoPanel_2", userData.UnionName);
            });

            // 行军军队起始目标位置
            _startPos.text = Lang.get("Common_PositionShow", data.startPos.x, data.startPos.y);
            _targetPos.text = Lang.get("Common_PositionShow", data.endPos.x, data.endPos.y);
            _btnStartPos.onClick.RemoveAllListeners();
            _btnStartPos.onClick.AddListener(() =>
            {
                // Coordinates are cast to int, which truncates any fractional part before the map
                // jumps there.
                FunctionGuide.Instance.GuideMapView_Pos((int)data.startPos.x, (int)data.startPos.y, null, MapJumpType.JustShowSelect);
            });
            _btnTargetPos.onClick.RemoveAllListeners();
            _btnTargetPos.onClick.AddListener(() =>
            {
                FunctionGuide.Instance.GuideMapView_Pos((int)data.endPos.x, (int)data.endPos.y, null, MapJumpType.JustShowSelect);
            });
            OnTimerForArmyLine();   // 设置行军时间
        }

        // 设置队伍行军时间
        void OnTimerForArmyLine()
        {
            // "null == this" uses Unity's destroyed-object check, so a tick that fires after the
            // panel is destroyed does nothing.
            if (_armyData == null || null == this)
            {
                return;
            }

            // 如果面板被关闭，则不用刷新行军时间
            if (!gameObject.activeInHierarchy)
            {
                // Removing the callback ends the refresh loop, and it starts again only when
                // SetPanel calls this method.
                TimerManager.RemoveTimer(OnTimerForArmyLine);
                return;
            }

            // 继续添加定时器刷新行军时间
            TimerManager.AddTimer(1.0f, OnTimerForArmyLine);

            // The entry is looked up by army sid and queue type; if there is none, the fields keep
            // their old values, but the next tick is already scheduled, so polling goes on.
            MSGQueueItemData queueItem = MSGQuequeManager.Inst.GetMSGQueue(_armyData.armySid, _armyData.QueueType);
            if (queueItem == null)
            {
                return;
            }

            _remainMarchTime.text = TimeUtils.ConvertSecondSTo_h_m_s(queueItem.LeftTime);
            // The slider's maximum is the total time and its value is the time left, so the bar
            // shrinks; for example, 120 total and 30 left gives a quarter-full bar.
            _marchTimeSlider.maxValue = queueItem.NeedTime;
            _marchTimeSlider.value = queueItem.LeftTime;
        }
    }
}
