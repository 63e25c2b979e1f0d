/*
 * Keeps every timed queue in one list: building upgrades and dismantles, temporary build slots,
 * city defence, technology, barracks, healing and any entries other code adds. Server arrays are
 * parsed into MSGQueueItemData records and added through AddToMSGQueue, which skips entries
 * already present, computes the remaining time, schedules a local push and raises QueueChange and
 * QueueAdd. A repeating timer registered in Init recomputes each entry's time left against the
 * clock. It raises a one-time VIP free-speed event, then a timer-over event, and either removes or
 * freezes the entry. Removal cancels the push, clears the guild-help record and raises QueueChange
 * and QueueDel; lookups and idle-slot counts read the same list.
 */
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using System;
using System.Collections.Generic;
namespace GameLib
{
    /// <summary>
    /// Process-wide singleton reached through Inst; Init must be called once so the timer starts
    /// driving countdowns.
    /// </summary>
    public class MSGQuequeManager
    {
        /// <summary>
        /// One list for every queue type, in insertion order; an entry is identified by SID plus
        /// QueueType, and Arg is also compared when it is set.
        /// </summary>
        private List<MSGQueueItemData> mMSGQueueS = new List<MSGQueueItemData>();
        private static MSGQuequeManager mInst;
        /// <summary>
        /// Created lazily on first access; Dispose clears mInst, so the next access builds an empty
        /// manager that needs Init again.
        /// </summary>
        public static MSGQuequeManager Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new MSGQuequeManager();
                }
                return mInst;
            }
        }
        /// <summary>
        /// Threshold in seconds compared with each entry's LeftTime in OnTimer; while it stays at
        /// its default of 0, the VIP event fires only once an entry reaches zero.
        /// </summary>
        private int mVipCanFreeSpeedTime;
        public int VipCanFreeSpeedTime
        {
            get { return mVipCanFreeSpeedTime; }
            set { mVipCanFreeSpeedTime = value; }
        }

        /// <summary>
        /// Registers OnTimer as a repeating timer at a 1.0 interval; Dispose removes the same
        /// delegate.
        /// </summary>
        public void Init()
        {
            TimerManager.AddTimer(1.0f, OnTimer, false, true);
        }

        /// <summary>
        /// Each element of the outer array is one [typeCode, entries] pair, handed to
        /// ParseQueueData.
        /// </summary>
        public void ReadMSGQueueInfo(ErlArray _BuildingData)
        {
            for (int i = 0; i < _BuildingData.Value.Length; i++)
            {
                ParseQueueData(_BuildingData.Value[i] as ErlArray);
            }
        }

        private void ParseQueueData(ErlArray _Data)
        {
            // Element 0 carries the queue type as an integer string and element 1 the array of
            // entries for that type.
            MSGQueueType _type = (MSGQueueType)int.Parse(_Data.Value[0].GetValueString());
            ErlArray _SubData = _Data.Value[1] as ErlArray;
            switch (_type)
            {
                case MSGQueueType.BuildingUpgrade:
                    ParseUpgradeQueue(_SubData);
                    break;
                case MSGQueueType.DefensiveWall:
                    ParseCityDefenceQueue(_SubData);
                    break;
                // These three types share one record layout; the title comes from a language key
                // built from the enum name, so Barrack looks up "MSGQueue_Barrack". Types not
                // listed here are ignored.
                case MSGQueueType.Technology:
                case MSGQueueType.Barrack:
                case MSGQueueType.Invalides:
                    string _display = Lang.get("MSGQueue_" + _type.ToString());
                    HandleFunctionUpgradeQueue(_type, _SubData, _display);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each entry is [SID, start, need, buildingAreaSID, slotIndex, mode]; LeftTime is left
        /// unset because AddToMSGQueue computes it.
        /// </summary>
        private void ParseUpgradeQueue(ErlArray _ErlData)
        {
            for (int i = 0; i < _ErlData.Value.Length; i++)
            {
                ErlArray dataArr = _ErlData.Value[i] as ErlArray;
                MSGQueueItemData itemData = new MSGQueueItemData();
                itemData.SID = long.Parse(dataArr.Value[0].GetValueString());
                itemData.StartTime = int.Parse(dataArr.Value[1].GetValueString());
                itemData.NeedTime = int.Parse(dataArr.Value[2].GetValueString());
                long buildingAreaSid = long.Parse(dataArr.Value[3].GetValueString());
                itemData.BuildingQueuePosIndex = int.Parse(dataArr.Value[4].GetValueString());
                // A mode of 0 marks an upgrade; any other value records the entry as a dismantle.
                bool _isUpgrade = int.Parse(dataArr.Value[5].GetValueString()) == 0;
                if (_isUpgrade)
                {
                    itemData.QueueType = MSGQueueType.BuildingUpgrade;
                }
                else
                {
                    itemData.QueueType = MSGQueueType.BuildingDismantle;
                }
                // When the target area has no building yet, its placeholder building takes the
                // queued SID and is flagged fake before GetMatchBuildingModel is called with that
                // SID below.
                BuildingAreaItemData buildArea = BuildingManager.Inst.GetMatchBuildingAreaModel(buildingAreaSid);
                if (buildArea.IsEmptyArea())
                {
                    buildArea.BuildingItemData.SID = itemData.SID;
                    buildArea.BuildingItemData.IsFake = true;
                }
                BuildingItemData buildModel = BuildingManager.Inst.GetMatchBuildingModel(itemData.SID);
                // For example a building at level 3 gives a title made of its name followed by
                // "LV3:".
                itemData.DisplayTitle = buildModel.GetName() + "LV" + (buildModel.LV) + ":";
                AddToMSGQueue(itemData);
            }
        }
        public void ParseCityDefenceQueue(ErlArray _ErlData)
        {
            for (int i = 0; i < _ErlData.Value.Length; i++)
            {
                ErlArray dataArr = _ErlData.Value[i] as ErlArray;
                ReadCityDefenceQueue(dataArr);
            }
        }

        /// <summary>
        /// Field order differs from the other queues: [SID, level, need, start, lastTime], with
        /// start at index 3 rather than 1.
        /// </summary>
        public void ReadCityDefenceQueue(ErlArray erlQueueData)
        {
            MSGQueueItemData itemData = new MSGQueueItemData();
            itemData.QueueType = MSGQueueType.DefensiveWall;
            itemData.SID = long.Parse(erlQueueData.Value[0].GetValueString());
            int lvl = int.Parse(erlQueueData.Value[1].GetValueString());
            itemData.NeedTime = int.Parse(erlQueueData.Value[2].GetValueString());
            itemData.LeftTime = itemData.NeedTime;
            itemData.StartTime = int.Parse(erlQueueData.Value[3].GetValueString());
            int lastTime = int.Parse(erlQueueData.Value[4].GetValueString());
            // Level and lastTime travel in Arg, so they reach every event raised for this entry
            // and the Arg checks used by IsInMSGQueue.
            itemData.Arg = new object[] { lvl, lastTime };
            AddToMSGQueue(itemData);
        }

        /// <summary>
        /// Reads [SID, start, need] for Technology, Barrack or Invalides entries; the LeftTime set
        /// here is overwritten by AddToMSGQueue.
        /// </summary>
        private void HandleFunctionUpgradeQueue(MSGQueueType _type, ErlArray _ErlData, string _displayTitle = "")
        {
            for (int i = 0; i < _ErlData.Value.Length; i++)
            {
                ErlArray dataArr = _ErlData.Value[i] as ErlArray;
                MSGQueueItemData itemData = new MSGQueueItemData();
                itemData.QueueType = _type;
                itemData.SID = long.Parse(dataArr.Value[0].GetValueString());
                itemData.StartTime = int.Parse(dataArr.Value[1].GetValueString());
                itemData.NeedTime = int.Parse(dataArr.Value[2].GetValueString());
                itemData.DisplayTitle = _displayTitle;
                itemData.LeftTime = itemData.NeedTime;
                // Barrack entries stay in the list when their time runs out; OnTimer then sets
                // NeedTime to -1 instead of removing them.
                if (MSGQueueType.Barrack == _type)
                {
                    itemData.FinishIsNeedMove = false;
                }
                AddToMSGQueue(itemData);
            }
        }

        /// <summary>
        /// Upgrade entries must already be in the list, because the matching against them uses a
        /// snapshot taken before the loop.
        /// </summary>
        public void ParseTempQueue(ErlArray _Data)
        {
            List<MSGQueueItemData> upgradeList = GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);
            int tempIndex = 0;
            for (int i = 0; i < _Data.Value.Length; i++)
            {
                ErlArray dataArr = _Data.Value[i] as ErlArray;
                int startTime = int.Parse(dataArr.Value[1].GetValueString());
                int finishTime = int.Parse(dataArr.Value[2].GetValueString());
                // Duration comes from two absolute times, e.g. start 1000 and finish 1600 give
                // needTime 600.
                int needTime = finishTime - startTime;
                // As in OnReceiveAddTempQueueNotice, the SID is the queue slot index, so
                // AddToMSGQueue keeps the entries of different slots apart.
                MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.BuildingTempQueue, int.Parse(dataArr.Value[0].GetValueString()), startTime, needTime);
                itemData.BuildingQueuePosIndex = int.Parse(dataArr.Value[0].GetValueString());
                // Links the temporary slot to the upgrade occupying the same slot index; if
                // several match, the last one in list order wins.
                for (int j = 0; j < upgradeList.Count; j++)
                {
                    if (upgradeList[j].BuildingQueuePosIndex == itemData.BuildingQueuePosIndex)
                    {
                        itemData.mLinkedUpgradeItemdata = upgradeList[j];
                    }
                }
                tempIndex++;
                AddToMSGQueue(itemData);
            }
            // The red point flag is true only when the message carried no temporary slots at all.
            BuildingManager.Inst.NeedShowCityQueueTempQueueRedPoint = tempIndex <= 0;
        }

        /// <summary>
        /// Handles one [slotIndex, start, finish] entry rather than an array of them, and does not
        /// link it to an upgrade entry.
        /// </summary>
        public void OnReceiveAddTempQueueNotice(ErlArray _Data)
        {
            int buildingQueuePosIndex = int.Parse(_Data.Value[0].GetValueString());
            int startTime = int.Parse(_Data.Value[1].GetValueString());
            int finishTime = int.Parse(_Data.Value[2].GetValueString());
            int needTime = finishTime - startTime;
            MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.BuildingTempQueue, buildingQueuePosIndex, startTime, needTime);
            itemData.BuildingQueuePosIndex = buildingQueuePosIndex;
            Inst.AddToMSGQueue(itemData);
            // A slot now exists, so the temporary-queue red point is switched off.
            BuildingManager.Inst.NeedShowCityQueueTempQueueRedPoint = false;
        }

        /// <summary>
        /// Per tick: entries with a negative NeedTime are skipped, because that marks an entry that
        /// already finished but stays in the list.
        /// </summary>
        private void OnTimer()
        {
            int now = TimeKit.GetSecondTime();
            // Walks backwards so that removing entry i during the pass does not skip the entry
            // after it.
            for (int i = mMSGQueueS.Count - 1; i >= 0; i--)
            {
                if (mMSGQueueS[i].NeedTime >= 0)
                {
                    if (mMSGQueueS[i].StartTime == -1)
                    {
                        Log.Warning("StartTime==-1:" + mMSGQueueS[i].QueueType + "-" + mMSGQueueS[i].SID);
                    }
                    // LeftTime here is NeedTime minus elapsed seconds, without the speed ratio
                    // AddToMSGQueue applies, so later ticks use the plain elapsed time.
                    mMSGQueueS[i].SpendTime = now - mMSGQueueS[i].StartTime;
                    mMSGQueueS[i].LeftTime = mMSGQueueS[i].NeedTime - mMSGQueueS[i].SpendTime;
                    // HasDispatchVipGet makes this event fire once per entry, e.g. with a
                    // 300-second threshold it fires on the first tick where LeftTime is 300 or
                    // less.
                    if (!mMSGQueueS[i].HasDispatchVipGet && mMSGQueueS[i].LeftTime <= this.mVipCanFreeSpeedTime)
                    {
                        mMSGQueueS[i].HasDispatchVipGet = true;
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime,
                            mMSGQueueS[i].QueueType, mMSGQueueS[i].SID, mMSGQueueS[i].Arg);
                    }
                    if (mMSGQueueS[i].LeftTime <= 0)
                    {
                        AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueTimerOver,
                            mMSGQueueS[i].QueueType, mMSGQueueS[i].SID, mMSGQueueS[i].Arg);
                        // The callback is read before removal so it still runs after the entry has
                        // left the list; removal is flagged as timer-driven.
                        Action mCallBack = mMSGQueueS[i].TimeOverDo;
                        if (mMSGQueueS[i].FinishIsNeedMove)
                        {
                            this.RemoveFromMSGQueue(mMSGQueueS[i], true);
                        }
                        else
                        {
                            mMSGQueueS[i].NeedTime = -1;
                        }
                        if (mCallBack != null)
                        {
                            mCallBack();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when any BuildingUpgrade entry holds the given slot index; dismantle entries are
        /// not checked.
        /// </summary>
        private bool IsHasQueuePosUpgradeQueue(int _QueuePos)
        {
            List<MSGQueueItemData> _UpgradeList = GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);
            for (int i = 0; i < _UpgradeList.Count; i++)
            {
                if (_UpgradeList[i].BuildingQueuePosIndex == _QueuePos)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts at 1.0 and only recruiting and healing pass it through the attribute model; every
        /// other type keeps 1.0.
        /// </summary>
        private float GetTimeAdditionRatio(MSGQueueType _Type)
        {
            float _ratio = 1.0f;
            switch (_Type)
            {
                case MSGQueueType.Barrack://招兵加速
                    _ratio = (float)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(_ratio, AddAttrType.SociatyArmy_Solder_RecruitSpeed);
                    break;
                case MSGQueueType.Invalides://治疗加速
                    _ratio = (float)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(_ratio, AddAttrType.SociatyArmy_Solder_TreatSpeed);
                    break;
                case MSGQueueType.BuildingUpgrade:
                case MSGQueueType.Technology:
                case MSGQueueType.Formation:
                case MSGQueueType.DefensiveWall:
                case MSGQueueType.Shop:
                default:
                    break;
            }
            // AddToMSGQueue multiplies elapsed time by this, e.g. NeedTime 100, 40 seconds elapsed
            // and ratio 1.5 give LeftTime 100 - 60 = 40.
            return _ratio;
        }

        /// <summary>
        /// Returns the live list itself, so callers that add or remove items change the manager's
        /// state directly.
        /// </summary>
        public List<MSGQueueItemData> GetMSGQueueS()
        {
            return mMSGQueueS;
        }

        /// <summary>
        /// Returns the first match in insertion order, or null.
        /// </summary>
        public MSGQueueItemData GetMSGQueue(long _SID, MSGQueueType _Type)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].SID == _SID && mMSGQueueS[i].QueueType == _Type)
                {
                    return mMSGQueueS[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Same as above, but any type contained in the given list matches.
        /// </summary>
        public MSGQueueItemData GetMSGQueue(long _SID, List<MSGQueueType> _TypeList)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].SID == _SID && _TypeList.Contains(mMSGQueueS[i].QueueType))
                {
                    return mMSGQueueS[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on type and Arg.Equals(arg) and returns the first hit, or null.
        /// </summary>
        public MSGQueueItemData GetMSGQueue(MSGQueueType _Type, object arg)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].QueueType == _Type && mMSGQueueS[i].Arg.Equals(arg))
                {
                    return mMSGQueueS[i];
                }
            }
            return null;
        }


        /// <summary>
        /// FindAll builds a new list, so callers may change it freely; null items are skipped.
        /// </summary>
        public List<MSGQueueItemData> GetMSGQueueListByType(MSGQueueType _queueType)
        {
            return mMSGQueueS.FindAll(delegate (MSGQueueItemData item)
            {
                return item != null ? item.QueueType == _queueType : false;
            });
        }
        public List<MSGQueueItemData> GetMSGQueueListByType(List<MSGQueueType> _queueType)
        {
            return mMSGQueueS.FindAll(delegate (MSGQueueItemData item)
            {
                return item != null ? _queueType.Contains(item.QueueType) : false;
            });
        }
        /// <summary>
        /// Returns 0 both when no entry exists and when the entry has just run out.
        /// </summary>
        public int GetMsgQueueDataLeftTime(MSGQueueType _type, long sid)
        {
            MSGQueueItemData queueData = GetMSGQueue(sid, _type);
            if (queueData != null)
            {
                return queueData.LeftTime;
            }
            return 0;
        }
        /// <summary>
        /// Does nothing for an entry IsInMSGQueue already reports; otherwise it computes time,
        /// appends, schedules the push, then raises QueueChange followed by QueueAdd.
        /// </summary>
        public void AddToMSGQueue(MSGQueueItemData _ItemData)
        {
            if (this.IsInMSGQueue(_ItemData.SID, _ItemData.QueueType, _ItemData.Arg))
            {
                return;
            }
            int now = TimeKit.GetSecondTime();
            _ItemData.SpendTime = now - _ItemData.StartTime;
            // Elapsed seconds are scaled by the type's speed ratio before being subtracted, and
            // the result is truncated to int.
            _ItemData.LeftTime = (int)(_ItemData.NeedTime - _ItemData.SpendTime * GetTimeAdditionRatio(_ItemData.QueueType));
            mMSGQueueS.Add(_ItemData);
            SDKPushTips(_ItemData);
            AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange,
                _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
            AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueAdd,
                _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
        }

        /// <summary>
        /// Schedules a local notification at the absolute finish time StartTime + NeedTime, keyed
        /// by the SID cast to int; CancleSDKPushTips cancels by the same key. Types without a case
        /// get no push.
        /// </summary>
        private void SDKPushTips(MSGQueueItemData _ItemData)
        {
            MSGQueueType _mType = _ItemData.QueueType;
            PushType _type = PushType.PUSH_ALL_MAX;
            string _content = "";
            switch (_mType)
            {
                case MSGQueueType.Invalides:
                    _type = PushType.PUSH_SOLDER_CURE_FINISH;
                    _content = Lang.get("MSGQueue_SDKPUSHTip4");
                    LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                    break;
                case MSGQueueType.BuildingUpgrade:
                    BuildingItemData buildData = BuildingManager.Inst.GetMatchBuildingModel(_ItemData.SID);
                    _type = PushType.PUSH_BUILD_COMPLETE;
                    // The message names the next level only while it is below the maximum, e.g. LV
                    // 4 of 10 uses Tip1_1 with "5", while LV 9 of 10 falls to Tip1_2.
                    if((buildData.LV+1)< buildData.GetMaxLV())
                    {
                      _content = Lang.get("MSGQueue_SDKPUSHTip1_1", buildData.GetName(), (buildData.LV + 1).ToString());
                    }
                    else
                    {
                     _content = Lang.get("MSGQueue_SDKPUSHTip1_2", buildData.GetName());
                    }
                    LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                    break;
                case MSGQueueType.Barrack:
                    _type = PushType.PUSH_SOLDER_RECRUIT_FINISH;
                    _content = Lang.get("MSGQueue_SDKPUSHTip3");
                    LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);

                    break;
                case MSGQueueType.TradeDockAwardBox:
                    _type = PushType.PUSH_TRADEDUCK_AWARDBOX_CANGET;
                    _content = Lang.get("MSGQueue_SDKPUSHTip5");
                    LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);

                    break;
                case MSGQueueType.Technology:
                    _type = PushType.PUSH_KEJI_COMPLETE;
                    int lvl= TechnologyModel.Instance.GetLevel(_ItemData.SID);
                    int maxLvl = TechnologyModel.Instance.GetMaxLevel(_ItemData.SID);
                    // Same rule as for buildings, using the technology level from TechnologyModel.
                    if (lvl + 1 < maxLvl)
                    {
                        _content = Lang.get("MSGQueue_SDKPUSHTip6_1",TechnologyModel.Instance.GetConfig(_ItemData.SID).name, (TechnologyModel.Instance.GetLevel(_ItemData.SID) + 1).ToString());
                    }
                    else
                    {
                      _content = Lang.get("MSGQueue_SDKPUSHTip6_2",TechnologyModel.Instance.GetConfig(_ItemData.SID).name);
                    }
                     LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                    break;
                case MSGQueueType.Protect:
                   _type = PushType.PUSH_SHILDTENMIN_LEFTEFFECT;
                   _content = Lang.get("MSGQueue_SDKPUSHTip7");
                    // The shield push is scheduled 600 seconds before the protection ends rather
                    // than at its end.
                    LocalPushModel.Inst.SendLocalPush(_type, _content, _ItemData.StartTime + _ItemData.NeedTime-600, (int)_ItemData.SID);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Replaces the first entry of the type whose stored Arg is null or equals arg, recomputes
        /// its times, stores arg on the new record and raises QueueChange only; returns false when
        /// nothing matched.
        /// </summary>
        public bool UpdateMSGQueueData(MSGQueueType _Type, object arg, MSGQueueItemData _ItemData)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                MSGQueueItemData itemData = mMSGQueueS[i];
                if (itemData.QueueType == _Type)
                {
                    // A stored Arg of null counts as a match for any arg passed in.
                    if (itemData.Arg == null || itemData.Arg != null && itemData.Arg.Equals(arg))
                    {
                        mMSGQueueS[i] = _ItemData;
                        int now = TimeKit.GetSecondTime();
                        mMSGQueueS[i].SpendTime = now - mMSGQueueS[i].StartTime;
                        mMSGQueueS[i].LeftTime = (int)(mMSGQueueS[i].NeedTime - mMSGQueueS[i].SpendTime * GetTimeAdditionRatio(mMSGQueueS[i].QueueType));
                        mMSGQueueS[i].Arg = arg;
                        AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange,
                            _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same replacement keyed by type and SID; the new record keeps its own Arg. The push
        /// scheduled on add is not touched here.
        /// </summary>
        public bool UpdateMSGQueueData(MSGQueueType _Type, long sid, MSGQueueItemData _ItemData)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                MSGQueueItemData itemData = mMSGQueueS[i];
                if (itemData.QueueType == _Type && itemData.SID == sid)
                {
                    mMSGQueueS[i] = _ItemData;
                    int now = TimeKit.GetSecondTime();
                    mMSGQueueS[i].SpendTime = now - mMSGQueueS[i].StartTime;
                    mMSGQueueS[i].LeftTime = (int)(mMSGQueueS[i].NeedTime - mMSGQueueS[i].SpendTime * GetTimeAdditionRatio(mMSGQueueS[i].QueueType));
                    AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange,
                        _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Removes the entries matching SID and type through the full removal path below.
        /// </summary>
        public void RemoveFromMSGQueue(long _SID, MSGQueueType _Type)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].SID == _SID && mMSGQueueS[i].QueueType == _Type)
                {
                    this.RemoveFromMSGQueue(mMSGQueueS[i]);
                }
            }
        }

        /// <summary>
        /// arg is the receiver of Equals, so it has to be non-null; entries whose Arg is null never
        /// match.
        /// </summary>
        public void RemoveFromMSGQueue(MSGQueueType _Type, object arg)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (arg.Equals(mMSGQueueS[i].Arg) && mMSGQueueS[i].QueueType == _Type)
                {
                    this.RemoveFromMSGQueue(mMSGQueueS[i]);
                }
            }
        }

        /// <summary>
        /// The flag is true only for removals from OnTimer and is forwarded with both events so
        /// listeners can tell expiry from cancellation; events are raised even if the item was not
        /// in the list.
        /// </summary>
        public void RemoveFromMSGQueue(MSGQueueItemData _Data, bool _IsTimerRemove = false)
        {
            mMSGQueueS.Remove(_Data);
            // Casts both the type and the SID to int for the guild-support model.
            RemoveMySelfHasAskedSociatyHelp(_Data.QueueType, _Data.SID);
            CancleSDKPushTips(_Data);
            AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange,
                        _Data.QueueType, _Data.SID, _Data.Arg, _IsTimerRemove);
            AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueDel,
                _Data.QueueType, _Data.SID, _Data.Arg, _IsTimerRemove);
        }

        private void RemoveMySelfHasAskedSociatyHelp(MSGQueueType _queueType, long _FunctionSID)
        {
            SociatySupportModel.Inst.RemoveMySelfHasAskedSupportData((int)_queueType, (int)_FunctionSID);
        }
        /// <summary>
        /// Cancels by the int-cast SID for the same six types SDKPushTips schedules; other types
        /// have nothing to cancel.
        /// </summary>
        private void CancleSDKPushTips(MSGQueueItemData _ItemData)
        {
            MSGQueueType _mType = _ItemData.QueueType;
            switch (_mType)
            {
                case MSGQueueType.BuildingUpgrade:
                case MSGQueueType.Technology:
                case MSGQueueType.Barrack:
                case MSGQueueType.Invalides:
                case MSGQueueType.Protect:
                case MSGQueueType.TradeDockAwardBox:
                    LocalPushModel.Inst.CleanLocalPush((int)_ItemData.SID);
                    break;
                default:
                    break;
            }
        }
        public void RemoveAllDataFromMSGQueueType(MSGQueueType _Type)
        {
            // Iterates backwards so that removing index i leaves the indexes still to visit
            // unchanged.
            for (int i = mMSGQueueS.Count - 1; i >= 0; i--)
            {
                if (mMSGQueueS[i].QueueType == _Type)
                {
                    this.RemoveFromMSGQueue(mMSGQueueS[i]);
                }
            }
        }

        /// <summary>
        /// An entry counts as present when SID and type match and either its Arg is null or it
        /// equals arg.
        /// </summary>
        public bool IsInMSGQueue(long _SID, MSGQueueType _Type, object arg = null)
        {
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].SID == _SID && mMSGQueueS[i].QueueType == _Type)
                {
                    // For example a stored Arg of null matches any query, while a stored Arg of 5
                    // queried with null does not, because 5.Equals(null) is false.
                    if (mMSGQueueS[i].Arg == null || mMSGQueueS[i].Arg != null && mMSGQueueS[i].Arg.Equals(arg))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        public void OnDestroy()
        {
        }
        /// <summary>
        /// 请使用【Inst.】
        /// </summary>
        public void CancleQueue(MSGQueueType _queueType, long _FunctionSID, long _BuildingAreaSID = -1, CallBack _CallBack = null)
        {
            // The entry is removed only inside the reply callback, so it stays in the list, and
            // keeps ticking, until the server answers.
            GameNetBase.getNet<BuildingNet>().CancleQueue((int)_queueType, _FunctionSID, delegate (object _ReturnAward)
            {
                ErlArray erlArr = _ReturnAward as ErlArray;
                // Any awards returned for the cancelled queue are shown before the entry is
                // removed and the caller's callback runs.
                List<AwardData> _awardList = PlayerModel.Inst.ParseAward(erlArr, 2);
                if (_awardList != null && _awardList.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(_awardList);
                }
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_FunctionSID, _queueType);
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }
        /// <summary>
        /// Clears entries without raising removal events or cancelling pushes, stops the timer and
        /// drops the singleton.
        /// </summary>
        public void Dispose()
        {
            mMSGQueueS.Clear();
            TimerManager.RemoveTimer(OnTimer);
            mInst = null;
        }

        /// <summary>
        /// Counts upgrade and dismantle entries together, since both occupy a building queue slot.
        /// </summary>
        public int GetUpgradeBuildingNum()
        {
            int _Num = 0;
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].QueueType == MSGQueueType.BuildingUpgrade
                    ||
                    mMSGQueueS[i].QueueType == MSGQueueType.BuildingDismantle)
                {
                    _Num++;
                }
            }
            return _Num;
        }

        public List<MSGQueueItemData> GetUpgradeBuildingList()
        {
            List<MSGQueueItemData> list = new List<MSGQueueItemData>();
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i].QueueType == MSGQueueType.BuildingUpgrade
                    ||
                    mMSGQueueS[i].QueueType == MSGQueueType.BuildingDismantle)
                {
                    list.Add(mMSGQueueS[i]);
                }
            }
            return list;
        }
        /// <summary>
        /// Same selection as GetUpgradeBuildingList plus trade dock award boxes, skipping null
        /// items.
        /// </summary>
        public List<MSGQueueItemData> GetUpgradeBuildingListOrAwardBox()
        {
            List<MSGQueueItemData> list = new List<MSGQueueItemData>();
            for (int i = 0; i < mMSGQueueS.Count; i++)
            {
                if (mMSGQueueS[i] != null)
                {
                    if (mMSGQueueS[i].QueueType == MSGQueueType.BuildingUpgrade
                        ||
                        mMSGQueueS[i].QueueType == MSGQueueType.BuildingDismantle
                        ||
                        mMSGQueueS[i].QueueType == MSGQueueType.TradeDockAwardBox
                        )
                    {
                        list.Add(mMSGQueueS[i]);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 获取空闲队列总数，主要显示在上部的任务列表
        /// </summary>
        public int GetIdleQueueCountBy(MSGQueueShowType _Type)
        {
            // Any show type other than the three handled here returns 0.
            int idleCount = 0;
            switch (_Type)
            {
                case MSGQueueShowType.InternalAffairs:
                    idleCount = GetTechnologyIdleQueueCount();
                    // Building slots add to the count only while some building can still level up.
                    if (!BuildingManager.Inst.IsAllBuildingReachMaxLevel())
                    {
                        idleCount += GetBuildingUpgradeIdleQueueCount();
                    }
                    break;
                case MSGQueueShowType.Others:
                    idleCount = GetOtherIdleQueueCount();
                    break;
                case MSGQueueShowType.Formation:
                    idleCount = GetFormationIdleQueueCount();
                    break;
            }
            return idleCount;
        }
        /// <summary>
        /// Yields at most 1: the building with SID 32201 must be unlocked and no technology entry
        /// may be running.
        /// </summary>
        private int GetTechnologyIdleQueueCount()
        {
            List<MSGQueueItemData> _techList = GetMSGQueueListByType(MSGQueueType.Technology);
            BuildingItemData _tTecBuild = BuildingManager.Inst.GetMatchBuildingModel(32201L);
            if (_tTecBuild.IsUnLock() && _techList.Count == 0)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Allowed slots minus running upgrades and dismantles, e.g. 2 allowed with one of each
        /// gives 0; it goes negative if the list holds more than allowed.
        /// </summary>
        public int GetBuildingUpgradeIdleQueueCount()
        {
            MSGQuequeManager Inst = MSGQuequeManager.Inst;
            List<MSGQueueType> list = new List<MSGQueueType> { MSGQueueType.BuildingUpgrade, MSGQueueType.BuildingDismantle };
            List<MSGQueueItemData> upgradeIngList = Inst.GetMSGQueueListByType(list);
            int allowUpgradeNum = BuildingManager.Inst.GetBuildingUpgradeQueueCount();
            return allowUpgradeNum - upgradeIngList.Count;
        }
        private int GetOtherIdleQueueCount()
        {
            int _num = 0;
            List<MSGQueueType> _showTypes = GetOthersShowType();
            for (int i = 0; i < _showTypes.Count; i++)
            {
                List<MSGQueueItemData> _list = Inst.GetMSGQueueListByType(_showTypes[i]);
                // Uses the queue type's integer value as the SID of its building; each of the
                // three types adds one when that building is unlocked and has no entry.
                BuildingItemData _build = BuildingManager.Inst.GetMatchBuildingModel((long)(int)_showTypes[i]);
                if (_build.IsUnLock() && _list.Count == 0)
                {
                    _num++;
                }
            }
            return _num;
        }
        private List<MSGQueueType> GetOthersShowType()
        {
            List<MSGQueueType> _type = new List<MSGQueueType>();
            _type.Add(MSGQueueType.Barrack);
            _type.Add(MSGQueueType.Invalides);
            _type.Add(MSGQueueType.DefensiveWall);
            return _type;
        }

        /// <summary>
        /// Counts the formations that could still be sent out; locked formations never count.
        /// </summary>
        private int GetFormationIdleQueueCount()
        {
            int queueCount = 0;
            // Copies the dictionary values into a list before iterating them.
            List<FormationData> formationList = new List<FormationData>(FormationManager.Instance.FormationDic.Values);
            for (int i = 0; i < formationList.Count; i++)
            {
                FormationData fmdata = formationList[i];
                if (fmdata.IsLocked())
                {
                    continue; // 编队未开放，方阵时不能点击编队，无法出征
                }
                switch (fmdata.CurrentState)
                {
                    case FormationState.Idle:
                        queueCount++;
                        break;
                    // A marching, returning, stationed, patrolling or collecting formation counts
                    // only while it has no Formation entry under its id; states not listed here
                    // never count.
                    case FormationState.March:
                        {
                            MSGQueueItemData formationItemdata = Inst.GetMSGQueue(fmdata.id, MSGQueueType.Formation);
                            if (formationItemdata == null)
                            {
                                queueCount++;  // 还没有行军队列
                            }
                            else
                            {
                                // 队列仍显示在主城里，不可重复出征
                            }
                            break;
                        }
                    case FormationState.HelpDefense:
                    case FormationState.Mapcity_Defense:
                    case FormationState.Patrol:
                        MSGQueueItemData stationedItemData = Inst.GetMSGQueue(fmdata.id, MSGQueueType.Formation);
                        if (stationedItemData == null)
                        {
                            queueCount++; // 还没有驻防/巡逻队列
                        }
                        else
                        {
                            // 队列仍显示在主城里，不可重复出征
                        }
                        break;
                    case FormationState.March_GoBack:
                        {
                            MSGQueueItemData formationItemdata = Inst.GetMSGQueue(fmdata.id, MSGQueueType.Formation);
                            if (formationItemdata == null)
                            {
                                queueCount++;  // 还没有行军队列
                            }
                            else
                            {
                                // 队列仍显示在主城里，不可重复出征
                            }
                            break;
                        }
                    case FormationState.Collect:
                        {
                            MSGQueueItemData queueData = Inst.GetMSGQueue(fmdata.id, MSGQueueType.Formation);
                            if (queueData == null)
                            {
                                queueCount++;
                            }
                            else
                            {
                                // 采集剩余时间未到队列不显示
                            }
                            break;
                        }
                }
            }
            return queueCount;
        }

    }
}
