/*
 * Holds the state of one timed queue entry (building upgrade, recruiting, healing, research and so
 * on) and keeps its device-local completion push in step with it. The constructor derives the
 * remaining time from the server clock. The speed-up methods change NeedTime and then re-send the
 * push, so the push time always follows StartTime + NeedTime. OriginNeedTime lazily works out the
 * full base duration from the model that matches QueueType, which gives Speed a floor for how much
 * time it removes.
 */
using UnityEngine;
using System;
namespace GameLib
{
	//[为具体的消息队列项分区域定义一些数据]
	//[一个具体的消息队列项分区域的数据(因为不同的消息队列项可能会有不同的逻辑要求或者逻辑要求比较类似,[部分属性项的意义不一定相同])]
	public class MSGQueueItemData
	{
		public MSGQueueType QueueType;
		public long SID;
		public int StartTime;
		public int NeedTime;
		private int leftTime;
		public int SpendTime;
        public string DisplayTitle;    
        public int FormationID;                   
        public string DisplayDescription;
        public MSGQueueSubState SubState;
		public object Arg;
        public Action TimeOverDo;

		public int LeftTime 
		{
			get { return leftTime; }
			// The value is kept within 0..NeedTime, so NeedTime must be set before LeftTime is
			// assigned.
			set { leftTime = Mathf.Clamp(value,0,NeedTime); }
		}

		public MSGQueueItemData(){}
		public MSGQueueItemData(MSGQueueType _QueueType, long _SID, int _StartTime, int _NeedTime)
		{
			QueueType = _QueueType;
			SID = _SID;
			StartTime = _StartTime;
			NeedTime = _NeedTime;
			// Remaining time is the end moment minus the current second. For example, StartTime
			// 100, NeedTime 60 and a clock of 130 give 30; a clock of 200 gives -40, which the
			// setter clamps to 0.
			LeftTime = _StartTime + _NeedTime - HonorCore.Time.TimeKit.GetSecondTime();
		}
		public int TimeRate = 1;    //加速时的时间速度比
        public int BuildingQueuePosIndex;
        public bool FinishIsNeedMove = true;

		/// <summary>
		/// -1 marks the value as not yet computed; any negative value makes the getter compute it
		/// again.
		/// </summary>
		int mOriginNeedTime = -1;
		public int OriginNeedTime
		{
			get
			{
				// The value is computed once per instance and then cached, so later changes to
				// NeedTime do not affect it unless the setter is given a negative value.
				if(mOriginNeedTime < 0)
				{
					switch(QueueType)
					{
						case MSGQueueType.Technology:
							int curTechnologyLv = TechnologyModel.Instance.GetLevel(SID);
							mOriginNeedTime = TechnologyModel.Instance.GetUpgradeNeedTime(SID,curTechnologyLv);
							break;
						case MSGQueueType.Barrack:
							mOriginNeedTime = (int)BarracksModel.Inst.Data.CalcCostTimeWithNum((int)SID);
							break;
						case MSGQueueType.Invalides:
							mOriginNeedTime = (int)InvalidesModel.Inst.Data.CalcCostTimeWithNum((int)SID);
							break;
						case MSGQueueType.DefensiveWall:
							mOriginNeedTime = CityDefenceModel.Instance.GetUpgradeNeedTime(SID,1);
							break;
						case MSGQueueType.BuildingUpgrade:
                            mOriginNeedTime = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(SID).BuildingItemData.GetUpgradeTimeAfterBuff();
							break;
					}
				}
				// Queue types not in the switch, or lookups that return a negative value, fall
				// back to the current NeedTime.
				if(mOriginNeedTime < 0)
				{
					mOriginNeedTime = NeedTime;
				}
				return mOriginNeedTime;
			}
			set
			{
				mOriginNeedTime = value;
			}
		}

		public void SpeedTo(int _AfterSpeedTime)
		{
			// Sets an absolute duration rather than subtracting one, then reschedules the push for
			// the new end time.
			NeedTime = _AfterSpeedTime;
			SDKPushTips();
		}

		public void Speed(int _SpeedTime,int _spendPercent)
		{
			// Each speed-up removes at least a percentage of the base duration. For example,
			// OriginNeedTime 600 at 10% gives 60, so a _SpeedTime of 30 still removes 60, while 90
			// removes 90. The integer division truncates.
			int consumeTime = OriginNeedTime * _spendPercent / 100;
			int speedTime = _SpeedTime >= consumeTime ? _SpeedTime : consumeTime;
			NeedTime -= speedTime;
			SDKPushTips();
		}

        public MSGQueueItemData mLinkedUpgradeItemdata;

        public bool HasDispatchVipGet = false;
		void SDKPushTips()
		{
			// Each case sends a push due at StartTime + NeedTime, keyed by SID cast to int.
			// PixieHouse and any unlisted type send nothing.
			switch(QueueType)
			{
                case MSGQueueType.BuildingUpgrade:
                    {
                        BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(SID);
                        PushType type = PushType.PUSH_BUILD_COMPLETE;
                        string pushTips = "";
                        // Before the last level, the message names the level being reached (LV +
                        // 1); otherwise a variant without a level is used.
                        if (itemData.LV + 1 < itemData.GetMaxLV())
                        {
                            pushTips = Lang.get("MSGQueue_SDKPUSHTip1_1", itemData.GetName(), itemData.LV + 1);
                        }
                        else
                        {
                            pushTips = Lang.get("MSGQueue_SDKPUSHTip1_2", itemData.GetName());
                        }
                        LocalPushModel.Inst.SendLocalPush(type, pushTips, (StartTime + NeedTime), (int)SID);
                    }
					break;
				case MSGQueueType.PixieHouse:
					break;
				case MSGQueueType.Barrack:
					{
						PushType type = PushType.PUSH_SOLDER_RECRUIT_FINISH;
						string pushTips = Lang.get("MSGQueue_SDKPUSHTip3");
                        LocalPushModel.Inst.SendLocalPush(type, pushTips, (StartTime + NeedTime), (int)SID);
					}
					break;
				case MSGQueueType.Invalides:
					{
						PushType type = PushType.PUSH_SOLDER_CURE_FINISH;
						string pushTips = Lang.get("MSGQueue_SDKPUSHTip4");
                        LocalPushModel.Inst.SendLocalPush(type, pushTips, (StartTime + NeedTime), (int)SID);
					}
					break;
				case MSGQueueType.TradeDockAwardBox:
					{
						PushType type = PushType.PUSH_TRADEDUCK_AWARDBOX_CANGET;
						string pushTips = Lang.get("MSGQueue_SDKPUSHTip5");
                        LocalPushModel.Inst.SendLocalPush(type, pushTips, (StartTime + NeedTime), (int)SID);
					}
					break;
                case MSGQueueType.Technology:
                    {
                        PushType type = PushType.PUSH_KEJI_COMPLETE;
                        int curLevel = TechnologyModel.Instance.GetLevel(SID);
                        int maxLevel = TechnologyModel.Instance.GetMaxLevel(SID);
                        string pushTips = "";
                        // Uses the same next-level versus final-level split as the building case,
                        // but with the technology's current and maximum levels.
                        if (curLevel + 1 < maxLevel)
                        {
                            pushTips = Lang.get("MSGQueue_SDKPUSHTip6_1", TechnologyModel.Instance.GetConfig(SID).name, TechnologyModel.Instance.GetLevel(SID) + 1);
                        }
                        else
                        {
                            pushTips = Lang.get("MSGQueue_SDKPUSHTip6_2", TechnologyModel.Instance.GetConfig(SID).name);
                        }
                        LocalPushModel.Inst.SendLocalPush(type, pushTips, (StartTime + NeedTime), (int)SID);
                    }
                    break;
			}
		}
	}
}
