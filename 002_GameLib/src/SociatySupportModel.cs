/*
 * Keeps the guild-help state behind the main view in three sets. These are the help requests this
 * player has raised, this player's own queued entries that the server lists as helpable, and other
 * members' entries this player can help, the last two keyed by server SID. InitServerData rebuilds
 * all three from a full server snapshot. ParseListenAskNewSupportData and
 * ParseListenSupportDataChange apply pushed updates, and OnOneKeySpeed empties the other-members
 * set and sends its SIDs to the server. The parse, quit and one-key paths follow changes to the
 * other-members set with RefreshMainviewOnekey, which lights the one-key red dot either at once at
 * a count threshold or after an interval timer. The model is a lazily built singleton that reads
 * config and subscribes to join/quit events in its constructor, and Dispose undoes both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Time;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// 公会：请求和帮助请求当主界面上，包括红点，请求信息的数据管理
    /// </summary>
    public class SociatySupportModel
    {
        /// <summary>
        /// Built on first access to Inst and set back to null by Dispose, so the next access builds
        /// a fresh instance that re-reads config and subscribes again.
        /// </summary>
        private static SociatySupportModel mInst = null;
        /// <summary>
        /// 键：SID，值：公会帮助数据
        /// </summary>
        public Dictionary<int, SociatySupportMyselfItemData> MySelfSupportDatas = new Dictionary<int, SociatySupportMyselfItemData>();
        /// <summary>
        /// 自己请求的帮助（Id同自己在排队的数据是对应的）
        /// </summary>
        public List<SociatySupportOtherItemData> MySelfHasAskedSupportDatas = new List<SociatySupportOtherItemData>();
        /// <summary>
        /// 键：SID，值：公会帮助数据
        /// </summary>
        public Dictionary<int, SociatySupportOtherItemData> OtherSupportDatas = new Dictionary<int, SociatySupportOtherItemData>();
        /// <summary>
        /// 一次可帮助的最大次数
        /// </summary>
        private int totalCanSupportCount = 0;
        /// <summary>
        /// 一次公会帮助加速的时间1（为单次公会协作的一半）
        /// </summary>
        public int PerSupportSpeedTime_1 = 0;
        /// <summary>
        /// 一次公会帮助加速的时间2
        /// </summary>
        public int PerSupportSpeedTime_2 = 0;
        /// <summary>
        /// 是否有可帮助的界面
        /// </summary>
        public bool mHasOtherSociatySpeed = false;
        /// <summary>
        /// Request count from config 58. When OtherSupportDatas reaches this size, the red dot is
        /// shown at once instead of waiting for the interval timer.
        /// </summary>
        private int mNeedHintOtherHelpCout;
        /// <summary>
        /// Guards TimerManager.AddTimer so the hint timer is registered at most once until it is
        /// removed again.
        /// </summary>
        private bool mHasAddIntervalTimer = false;
        /// <summary>
        /// Delay from config 59 that is passed to TimerManager.AddTimer for the hint timer.
        /// </summary>
        private int mNeedHintIntervalTime = 0;
        /// <summary>
        /// Latched once the count threshold is reached. While it is set, a count that falls back
        /// below the threshold does not start the timer again. It is cleared only when the count
        /// hits zero or the player has no guild.
        /// </summary>
        private bool mHasReachCountOneKeyHelp = false;
        private bool mNeedShowMainViewRedOneKey = false;
        public static SociatySupportModel Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new SociatySupportModel();
                }
                return mInst;
            }
        }
        /// <summary>
        /// 一次可帮助的最大次数
        /// </summary>
        public int TotalCanSupportCount
        {
            // Recomputed on every read from the config base with the Sociaty_HelpNum attribute
            // applied, then truncated to int. The help-count checks compare against it with ==.
            get { return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(totalCanSupportCount, AddAttrType.Sociaty_HelpNum); }
        }

        public bool HasOtherSociatySpeed
        {
            get
            {
                return mHasOtherSociatySpeed;
            }

            set
            {
                // The old value is kept so the change event fires only on a real transition, and
                // setting the same value twice dispatches nothing.
                var v = mHasOtherSociatySpeed;
                mHasOtherSociatySpeed = value;

                if (v != value)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.HasOtherSociatySupportChange);
                }
            }
        }

        public bool NeedShowMainViewRedOneKey
        {
            get
            {
                return mNeedShowMainViewRedOneKey;
            }

            set
            {
                mNeedShowMainViewRedOneKey = value;
                // The event fires only when the flag is set to true. Clearing it is silent, so
                // listeners see the false value only when they next read it.
                if (mNeedShowMainViewRedOneKey)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.HasMainViewRedHelpChange);
                }
            }
        }

        private SociatySupportModel()
        {
            // Int32.Parse throws FormatException if config 50 is not an integer string.
            totalCanSupportCount = System.Int32.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(50).value);
            string spTime = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(51).value;
            // Config 51 is split on '+'. For example, "300+600" gives 300 and 600, and a value
            // without '+' throws IndexOutOfRangeException at spTimeArr[1].
            string[] spTimeArr = spTime.Split('+');
            PerSupportSpeedTime_1 = StringUtils.ToInt(spTimeArr[0]);
            PerSupportSpeedTime_2 = StringUtils.ToInt(spTimeArr[1]);
            // These subscriptions stay for the instance's lifetime and are removed in Dispose.
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, JoinSociatySuccess);
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyQuitSuccessfully, QuitSociatySuccess);

            mNeedHintOtherHelpCout = StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(58).value);
            mNeedHintIntervalTime = StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(59).value);
        }

        /// <summary>
        /// Decides the one-key red dot from the guild state and from OtherSupportDatas.Count. With
        /// no guild or no requests, it removes the timer and clears every flag. Take a threshold of
        /// 5: with 3 requests, the timer is added once and the dot waits for it. Reaching 5 or more
        /// shows the dot now, latches mHasReachCountOneKeyHelp and removes the timer. Falling back
        /// to 2 then does nothing until the count reaches 0.
        /// </summary>
        private void RefreshMainviewOnekey()
        {
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                TimerManager.RemoveTimer(NeedHintTimer);
                mHasAddIntervalTimer = false;
                NeedShowMainViewRedOneKey = false;
                mHasReachCountOneKeyHelp = false;
                return;
            }
            var supportCount = OtherSupportDatas.Count;
            if (supportCount <= 0)
            {
                TimerManager.RemoveTimer(NeedHintTimer);
                mHasAddIntervalTimer = false;
                NeedShowMainViewRedOneKey = false;
                mHasReachCountOneKeyHelp = false;
                return;
            }
            else if (supportCount > 0 && supportCount < mNeedHintOtherHelpCout)
            {
                if (!mHasReachCountOneKeyHelp)
                {
                    if (!mHasAddIntervalTimer)
                    {
                        TimerManager.AddTimer(mNeedHintIntervalTime, NeedHintTimer);
                        mHasAddIntervalTimer = true;
                    }
                }
            }
            else if (supportCount >= mNeedHintOtherHelpCout)
            {
                NeedShowMainViewRedOneKey = true;
                mHasReachCountOneKeyHelp = true;
                TimerManager.RemoveTimer(NeedHintTimer);
                mHasAddIntervalTimer = false;
            }
        }

        /// <summary>
        /// Timer callback that re-checks the count when it fires, so requests cleared during the
        /// wait do not light the dot.
        /// </summary>
        private void NeedHintTimer()
        {
            if (OtherSupportDatas.Count > 0)
            {
                NeedShowMainViewRedOneKey = true;
            }
        }

        private void JoinSociatySuccess(params object[] _Args)
        {
            // Asks the server for help info after joining a guild. The callback is empty, so
            // nothing in this method reacts to the reply.
            GameNetBase.getNet<SociatySystemNet>().GetSociatyHelpInfo(() => { });
        }

        private void QuitSociatySuccess(params object[] _Args)
        {
            // Clears every set before the refresh. With no guild or zero requests,
            // RefreshMainviewOnekey then removes the timer and clears the red dot.
            MySelfHasAskedSupportDatas.Clear();
            MySelfSupportDatas.Clear();
            OtherSupportDatas.Clear();
            RefreshMainviewOnekey();
            HasOtherSociatySpeed = false;
        }

        /// <summary>
        /// 初始化服务器端数据（接收）
        /// </summary>
        public void InitServerData(ErlArray _Datas)
        {
            // Clears first so the snapshot replaces rather than merges the previous state. The
            // adds below pass false, so no per-entry events are dispatched during the rebuild.
            MySelfHasAskedSupportDatas.Clear();
            MySelfSupportDatas.Clear();
            OtherSupportDatas.Clear();
            // Slot 0 holds the player's raised requests, each as [sid, queueType, functionSid].
            var ownersHope = _Datas.Value[0] as ErlArray;
            for (int i = 0; i < ownersHope.Value.Length; i++)
            {
                ErlArray oneSupport = ownersHope.Value[i] as ErlArray;
                int sid = StringUtils.Str2Int(oneSupport.Value[0].GetValueString());
                int queueType = StringUtils.Str2Int(oneSupport.Value[1].GetValueString());
                int function_sid = StringUtils.Str2Int(oneSupport.Value[2].GetValueString());
                //只有科技和建筑会返回这字段，所以要判断
                if (queueType == 1 || queueType == 32201)
                {
                    // The function SID is kept only for queue types 1 and 32201, and every other
                    // type is stored with -1. MySelfHasAskedSupport must therefore be called with
                    // -1 for those other types to find a match.
                    AddMySelfHasAskedSupportData(sid, queueType, function_sid, false);
                }
                else
                {
                    AddMySelfHasAskedSupportData(sid, queueType, -1, false);
                }

            }
            // Slot 1 holds helpable entries, each with eight fields: sid, asker uid, asker name,
            // queue type, function SID, level or number, help count and icon style.
            var hisHelper = _Datas.Value[1] as ErlArray;
            for (int i = 0; i < hisHelper.Value.Length; i++)
            {
                ErlArray oneSupport = hisHelper.Value[i] as ErlArray;
                int sid = StringUtils.Str2Int(oneSupport.Value[0].GetValueString());
                string uid = oneSupport.Value[1].GetValueString();
                string otherName = oneSupport.Value[2].GetValueString();
                int queueType = StringUtils.Str2Int(oneSupport.Value[3].GetValueString());
                int functionSID = StringUtils.Str2Int(oneSupport.Value[4].GetValueString());
                int curLvOrNum = StringUtils.Str2Int(oneSupport.Value[5].GetValueString());
                int hasHelpCount = StringUtils.Str2Int(oneSupport.Value[6].GetValueString());
                long styleIdx = StringUtils.Str2Long(oneSupport.Value[7].GetValueString());
                SociatySupportMyselfItemData myItemData;
                // An entry asked by this player goes into MySelfSupportDatas, where the icon style
                // is not stored. Any other asker's entry goes into OtherSupportDatas.
                if (PlayerModel.Inst.Uid == uid)
                {
                    //自己在排队，自己可以协助
                    myItemData = new SociatySupportMyselfItemData();
                    myItemData.SID = sid;
                    myItemData.AskerUID = uid;
                    myItemData.AskerName = otherName;
                    myItemData.QueueType = queueType;
                    myItemData.FunctionSID = functionSID;
                    myItemData.CurLvOrNum = curLvOrNum;
                    myItemData.HasHelpCount = hasHelpCount;
                    AddMySelfSupportData(myItemData, false);
                }
                else
                {
                    SociatySupportOtherItemData itemData = new SociatySupportOtherItemData();
                    itemData.SID = sid;
                    itemData.AskerUID = uid;
                    itemData.AskerName = otherName;
                    itemData.QueueType = queueType;
                    itemData.FunctionSID = functionSID;
                    itemData.CurLvOrNum = curLvOrNum;
                    itemData.HasHelpCount = hasHelpCount;
                    itemData.IconStyle = styleIdx;
                    AddOtherSupportData(itemData, false);
                }

            }
            // AddOtherSupportData with false does not touch HasOtherSociatySpeed, so the flag is
            // raised here once for the whole snapshot.
            if (OtherSupportDatas.Count > 0)
            {
                HasOtherSociatySpeed = true;
            }
            RefreshMainviewOnekey();
        }
        /// <summary>
        /// 这个队列是否已经求请求过帮助了
        /// </summary>
        /// <param name="_QueueType"></param>
        /// <param name="_FunctionSID"></param>
        /// <returns></returns>
        public bool MySelfHasAskedSupport(int _QueueType, int _FunctionSID)
        {
            // Linear scan that returns true on the first entry matching both the queue type and
            // the function SID.
            for (int i = 0; i < MySelfHasAskedSupportDatas.Count; i++)
            {
                if (MySelfHasAskedSupportDatas[i].QueueType == _QueueType && MySelfHasAskedSupportDatas[i].FunctionSID == _FunctionSID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 添加自己方求援助数据
        /// </summary>
        /// <param name="_SID"></param>
        /// <param name="_QueueType"></param>
        /// <param name="_FunctionSID">当且仅当为科技/建筑时，有值，其他情况下，无值</param>
        public void AddMySelfHasAskedSupportData(int _SID, int _QueueType, int _FunctionSID, bool _IsDispEvent = true)
        {
            // Only three fields are filled, and no duplicate check is made, so the same pair can
            // be added more than once.
            SociatySupportOtherItemData newData = new SociatySupportOtherItemData();
            newData.SID = _SID;
            newData.QueueType = _QueueType;
            newData.FunctionSID = _FunctionSID;
            MySelfHasAskedSupportDatas.Add(newData);
            if (_IsDispEvent)
            {
                // Listeners receive the queue type and the function SID as event arguments.
                Main.Inst.GlobalEvent.DispatchEvent(eName.SelfAskSoiciayHelpDataChange, _QueueType, _FunctionSID);
            }
        }
        /// <summary>
        /// 删除自己方求援助数据
        /// </summary>
        /// <param name="_QueueType"></param>
        /// <param name="_FunctionSID"></param>
        public void RemoveMySelfHasAskedSupportData(int _QueueType, int _FunctionSID)
        {
            // Walks backwards so that RemoveAt does not skip the element shifted into slot i,
            // which removes every duplicate of the pair. The event below fires even if nothing
            // matched.
            for (int i = MySelfHasAskedSupportDatas.Count - 1; i >= 0; i--)
            {
                if (MySelfHasAskedSupportDatas[i].QueueType == _QueueType && MySelfHasAskedSupportDatas[i].FunctionSID == _FunctionSID)
                {
                    MySelfHasAskedSupportDatas.RemoveAt(i);
                }
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.SelfAskSoiciayHelpDataChange, _QueueType, _FunctionSID);
        }

        /// <summary>
        /// 添加自己的帮助数据
        /// </summary>
        public void AddMySelfSupportData(SociatySupportMyselfItemData _Data, bool _DispatchEvent = true)
        {
            // Marked clicked on add, so the player's own entries never count as unread.
            MySelfSupportDatas.Add(_Data.SID, _Data);
            _Data.HasClicked = true;
            if (_DispatchEvent)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
            }
        }

        /// <summary>
        /// 添加其他成员的数据
        /// </summary>
        public void AddOtherSupportData(SociatySupportOtherItemData _Data, bool _DispatchEvent = true)
        {
            // The event and HasOtherSociatySpeed are set only when dispatching. The red-dot
            // refresh is left to callers.
            OtherSupportDatas.Add(_Data.SID, _Data);
            if (_DispatchEvent)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
                HasOtherSociatySpeed = true;
            }
        }
        /// <summary>
        /// 当公会协助界面显示的时候，设置所有的数据为已读
        /// </summary>
        public void SetAllOtherDataClicked()
        {
            // Only flips the read flags. No event is dispatched, so views update on their next
            // refresh.
            foreach (SociatySupportOtherItemData data in OtherSupportDatas.Values)
            {
                data.HasClicked = true;
            }
        }

        #region 监听协助请求列表数据更新
        /// <summary>
        /// 解析监听请求新加入列表协助数据(如果加入队列的数据是自己的，应统一放到自己的协助数据中)
        /// </summary>
        public void ParseListenAskNewSupportData(ErlArray _Data)
        {
            // Uses the default dispatching adds, so each entry raises SociatySupportDataChanged on
            // its own. The red dot is refreshed only for other members' entries.
            for (int i = 0; i < _Data.Value.Length; i++)
            {
                ErlArray oneData = _Data.Value[i] as ErlArray;
                int sid = StringUtils.Str2Int(oneData.Value[0].GetValueString());
                string askerUID = oneData.Value[1].GetValueString();
                string askerName = oneData.Value[2].GetValueString();
                int queueType = StringUtils.Str2Int(oneData.Value[3].GetValueString());
                int functionSID = StringUtils.Str2Int(oneData.Value[4].GetValueString());
                int curLvOrNum = StringUtils.Str2Int(oneData.Value[5].GetValueString());
                int hasHelpCout = StringUtils.Str2Int(oneData.Value[6].GetValueString());
                long styleIdx = StringUtils.Str2Long(oneData.Value[7].GetValueString());
                if (PlayerModel.Inst.Uid == askerUID)
                {
                    SociatySupportMyselfItemData myItemData = new SociatySupportMyselfItemData();
                    myItemData.SID = sid;
                    myItemData.AskerUID = askerUID;
                    myItemData.AskerName = askerName;
                    myItemData.QueueType = queueType;
                    myItemData.FunctionSID = functionSID;
                    myItemData.CurLvOrNum = curLvOrNum;
                    myItemData.HasHelpCount = hasHelpCout;
                    AddMySelfSupportData(myItemData);
                }
                else
                {
                    SociatySupportOtherItemData itemData = new SociatySupportOtherItemData();
                    itemData.SID = sid;
                    itemData.AskerUID = askerUID;
                    itemData.AskerName = askerName;
                    itemData.QueueType = queueType;
                    itemData.FunctionSID = functionSID;
                    itemData.CurLvOrNum = curLvOrNum;
                    itemData.HasHelpCount = hasHelpCout;
                    itemData.IconStyle = styleIdx;
                    AddOtherSupportData(itemData);
                    RefreshMainviewOnekey();
                }

            }
        }

        /// <summary>
        /// 解析监听求助数据有变化
        /// </summary>
        public void ParseListenSupportDataChange(ErlArray _Data)
        {
            // Slot 0 is the update type, and slot 1 is the list of affected SIDs. Type 1 counts
            // one help, with the helper's uid and name in slots 2 and 3. Type 2 removes the
            // entries. Any other type only raises the UI event below.
            int updateType = StringUtils.Str2Int(_Data.Value[0].GetValueString());
            var allSpeedSIDData = _Data.Value[1] as ErlArray;
            // This list is shared and consumed in order. The own-data pass removes the SIDs it
            // handled, so the other-members pass only sees what remains. For example, with [7, 9]
            // where 7 is the player's own entry, UpdataOtherSupportDatas only sees 9.
            List<int> allSpeedSIDs = new List<int>();
            for (int i = 0; i < allSpeedSIDData.Value.Length; i++)
            {
                allSpeedSIDs.Add(StringUtils.Str2Int(allSpeedSIDData.Value[i].GetValueString()));
            }
            switch (updateType)
            {
                case 1:
                    string helperUID = _Data.Value[2].GetValueString();
                    string helperName = _Data.Value[3].GetValueString();
                    UpdateMySelfSupportDatas(allSpeedSIDs, helperName);
                    UpdataOtherSupportDatas(allSpeedSIDs,helperUID);
                    RefreshMainviewOnekey();
                    break;
                case 2:
                    RemoveMySelfSupportData(allSpeedSIDs);
                    RemoveOtherSupportData(allSpeedSIDs);
                    RefreshMainviewOnekey();
                    break;
                default:
                    break;
            }
            // Dispatched for every update type, including unknown ones.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
        }

        /// <summary>
        /// Also strips every matched SID from the caller's list, so RemoveOtherSupportData skips
        /// it.
        /// </summary>
        private void RemoveMySelfSupportData(List<int> _AllSpeedSIDs)
        {
            for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
            {
                if (MySelfSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
                {
                    MySelfSupportDatas.Remove(_AllSpeedSIDs[i]);
                    _AllSpeedSIDs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Unlike the own-data pass, it leaves the passed list unchanged.
        /// </summary>
        public void RemoveOtherSupportData(List<int> _AllSpeedSIDs)
        {
            for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
            {
                if (OtherSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
                {
                    OtherSupportDatas.Remove(_AllSpeedSIDs[i]);
                }
            }
            if(OtherSupportDatas.Count <= 0)
            {
                HasOtherSociatySpeed = false;
            }
        }

        /// <summary>
        /// 更新自己帮助的数据
        /// </summary>
        /// <param name="_AllSpeedSIDs">所有参与加速的SID</param>
        /// <param name="_HelperName">协助者名字</param>
        private void UpdateMySelfSupportDatas(List<int> _AllSpeedSIDs, string _HelperName)
        {
            // Walks backwards because matched SIDs are removed from the list in place.
            for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
            {
                if (MySelfSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
                {
                    // The count is raised before the tip and the limit check, so the help that
                    // reaches the limit shows Tip5. For example, with a limit of 10, going from 9
                    // to 10 shows Tip5 and drops the entry.
                    MySelfSupportDatas[_AllSpeedSIDs[i]].HasHelpCount++;
                    //提示玩家有人帮助请求加速
                    ShowGetMyselfHelpTip(_HelperName, MySelfSupportDatas[_AllSpeedSIDs[i]]);
                    // Applies the help locally to the matching queue timer.
                    MyselfGetSociatyHelpUpdateQueueData(MySelfSupportDatas[_AllSpeedSIDs[i]].QueueType,
                        MySelfSupportDatas[_AllSpeedSIDs[i]].FunctionSID);
                    if (MySelfSupportDatas[_AllSpeedSIDs[i]].HasHelpCount == TotalCanSupportCount)
                    {
                        MySelfSupportDatas.Remove(_AllSpeedSIDs[i]);
                    }
                    // The SID is taken off the list whether or not the entry was dropped, so the
                    // other-members pass never sees own SIDs.
                    _AllSpeedSIDs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Queue type 1 looks up one building-upgrade queue by function SID. Any other type is cast
        /// to MSGQueueType, and only the first queue of that type is sped up.
        /// </summary>
        private void MyselfGetSociatyHelpUpdateQueueData(int _QueueType,int _FunctionSID)
        {
            if (_QueueType == 1)
            {
                MSGQueueItemData buildData = MSGQuequeManager.Inst.GetMSGQueue(_FunctionSID, MSGQueueType.BuildingUpgrade);
                if (buildData != null)
                {
                    // After Speed, the elapsed and remaining times are recomputed from the current
                    // second. For example, StartTime 1000, now 1300 and NeedTime 900 give
                    // SpendTime 300 and LeftTime 600.
                    buildData.Speed(PerSupportSpeedTime_1, PerSupportSpeedTime_2);
                    int secondTime = TimeKit.GetSecondTime();
                    buildData.SpendTime = secondTime - buildData.StartTime;
                    buildData.LeftTime = buildData.NeedTime - buildData.SpendTime;
                    // Once the remaining time is within the free VIP speed-up window, the queue is
                    // flagged and an event is sent with its queue type, SID and Arg.
                    if (buildData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        buildData.HasDispatchVipGet = true;
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, 
                            buildData.QueueType, buildData.SID, buildData.Arg);
                    }
                    if (buildData.NeedTime < 0)
                    {
                        buildData.NeedTime = 0;
                    }
                }
            }
            else
            {
                // The same steps as the building branch, applied to the first queue in the list.
                List<MSGQueueItemData> dataList = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType)_QueueType);
                if (dataList.Count > 0)
                {
                    dataList[0].Speed(PerSupportSpeedTime_1, PerSupportSpeedTime_2);
                    int secondTime = TimeKit.GetSecondTime();
                    dataList[0].SpendTime = secondTime - dataList[0].StartTime;
                    dataList[0].LeftTime = dataList[0].NeedTime - dataList[0].SpendTime;
                    if (dataList[0].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        dataList[0].HasDispatchVipGet = true;
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime,
                            dataList[0].QueueType, dataList[0].SID, dataList[0].Arg);
                    }
                    if (dataList[0].NeedTime < 0)
                    {
                        dataList[0].NeedTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Counts one help on each matching entry. The entry is dropped if this player was the
        /// helper or the count reached the limit. The list is not modified here.
        /// </summary>
        private void UpdataOtherSupportDatas(List<int> _AllSpeedSIDs,string _HelperUID)
        {
            for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
            {
                if (OtherSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
                {
                    OtherSupportDatas[_AllSpeedSIDs[i]].HasHelpCount++;
                    if (_HelperUID == PlayerModel.Inst.Uid ||
                        OtherSupportDatas[_AllSpeedSIDs[i]].HasHelpCount == TotalCanSupportCount)
                    {
                        OtherSupportDatas.Remove(_AllSpeedSIDs[i]);
                    }
                }
            }
            // The flag clears only once no other-member entry is left.
            if (OtherSupportDatas.Count <= 0)
            {
                HasOtherSociatySpeed = false;
            }
        }

        /// <summary>
        /// Shows Tip5 when the count equals the limit and Tip4 otherwise. Both are passed 0.5f as
        /// the float view's second argument.
        /// </summary>
        private void ShowGetHelpTip(string _AskerName, SociatySupportOtherItemData _ItemData)
        {
            string titleDesc = _ItemData.GetTitleDesc();
            if (_ItemData.HasHelpCount == TotalCanSupportCount)
            {
                PopViewManager.Instance.ShowFloatView(
                    Lang.get("SociatySupport_Tip5", _AskerName, titleDesc),
                    0.5f);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip4",_AskerName, titleDesc), 0.5f);
            }
        }
        /// <summary>
        /// Called with the helper's name in _AskerName, so the tip names who helped.
        /// </summary>
        private void ShowGetMyselfHelpTip(string _AskerName, SociatySupportMyselfItemData _ItemData)
        {
            string titleDesc = _ItemData.GetTitleDesc();
            if (_ItemData.HasHelpCount == TotalCanSupportCount)
            {
                PopViewManager.Instance.ShowFloatView(
                    Lang.get("SociatySupport_Tip5", _AskerName, titleDesc),
                    0.5f);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip4", _AskerName, titleDesc), 0.5f);
            }
        }
        #endregion

        /// <summary>
        /// 一键加速所有队列数据(发送)
        /// </summary>
        public void OnOneKeySpeed()
        {
            // With nothing to help, only a tip is shown and no request is sent.
            if (OtherSupportDatas.Count == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip6"), 0.5f);
                return;
            }
            StringBuilder sb = new StringBuilder();
            // Snapshot taken before the clear below, because the SIDs are still needed for the
            // request string.
            List<SociatySupportOtherItemData> otherSupportDatas = new List<SociatySupportOtherItemData>(OtherSupportDatas.Values);
            for (int i = 0; i < otherSupportDatas.Count; i++)
            {
                sb.Append(otherSupportDatas[i].SID.ToString());
                sb.Append(",");
            }
            // Drops the trailing comma, which is safe because the list is non-empty here. For
            // example, SIDs 4 and 8 give "4,8".
            sb.Remove(sb.Length - 1, 1);
            // Local state is cleared before the request is sent. The reply callback only triggers
            // a red-point update and does not restore anything.
            OtherSupportDatas.Clear();
            RefreshMainviewOnekey();
            if (OtherSupportDatas.Count <= 0)
            {
                HasOtherSociatySpeed = false;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip2"), 0.5f);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
            GameNetBase.getNet<SociatySystemNet>().SetOherSociatyHelp(sb.ToString(), () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update,RedPointType.BuildingBubble_Sociaty);
            });
        }

        /// <summary>
        /// Clears the data, unsubscribes, stops the hint timer and nulls the singleton, so the next
        /// Inst access builds a new model.
        /// </summary>
        public void Dispose()
        {
            MySelfHasAskedSupportDatas.Clear();
            MySelfSupportDatas.Clear();
            OtherSupportDatas.Clear();
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, JoinSociatySuccess);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyQuitSuccessfully, QuitSociatySuccess);
            TimerManager.RemoveTimer(NeedHintTimer);
            mHasAddIntervalTimer = false;
            mInst = null;
        }
    }
}
