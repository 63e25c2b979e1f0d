/*
 * Singleton model for the barracks that other code reaches through Inst. It gets the building data
 * from BuildingManager and works out the recruiting state from the first barracks entry in
 * MSGQuequeManager. It sends the server requests for harvesting and for instant finishing, and
 * after a successful reply it updates local state and sends UI refresh events. The instance
 * listens for the queue-timer-over event until Dispose removes it.
 */
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using System;
using System.Collections.Generic;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// 兵营模型类
    /// </summary>
    public class BarracksModel : ModelBase
    {
        private static BarracksModel instance;

        /// <summary>
        /// Creates the instance on first access.
        /// </summary>
        public static BarracksModel Inst
        {
            get
            {
                if (instance == null)
                {
                    // The listener is registered only when the singleton is first created. Dispose
                    // removes it and clears the instance, so the next access registers it again.
                    instance = new BarracksModel();
                    AppMain.Instance.GlobalEvent.AddEvent((Enum)MSGQueueState.QueueTimerOver, (EventCallBack)instance.OnQueueTimerOver);
                }
                return instance;
            }
        }

        public void Init()
        {
        }

        /// <summary>
        /// 兵营数据
        /// </summary>
        public BarracksData Data
        {
            get {
                // The as cast gives null if the matched building model is not a BarracksData.
                // Members such as NowLvConfig and OnceRecruitLimit then throw when they use it.
                return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack) as BarracksData;
            }
        }

        /// <summary>
        /// 兵营当前等级配置信息 
        /// </summary>
        public BarracksConfig NowLvConfig
        {
            get
            {
                return Data.GetConfigByLv();
            }
        }

        /// <summary>
        /// 获取兵营队列
        /// </summary>
        public MSGQueueItemData GetQueueBarracks
        {
            get
            {
                // Only the first barracks queue entry is used, and null means nothing is being
                // recruited.
                List<MSGQueueItemData> msgQueueListByType = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Barrack);
                if (msgQueueListByType == null || msgQueueListByType.Count <= 0)
                {
                    return null;
                }
                return msgQueueListByType[0];
            }
        }

        /// <summary>
        /// 是否正在招募
        /// </summary>
        public bool IsRecruit
        {
            get
            {
                return GetQueueBarracks != null;
            }
        }

        /// <summary>
        /// 招募类型
        /// </summary>
        public BarrackRecruitType RecruitType
        {
            get
            {
                // A queue entry with time left means InRecruit, an entry with no time left means
                // WaitHavest, and no entry means Idel. GetQueueBarracks runs a fresh lookup on
                // each call.
                if (GetQueueBarracks != null)
                {
                    if (GetQueueBarracks.LeftTime > 0)
                    {
                        return BarrackRecruitType.InRecruit;
                    }
                    return BarrackRecruitType.WaitHavest;
                }
                return BarrackRecruitType.Idel;
            }
        }

        public int OnceRecruitLimit
        {
            get
            {
                return GetOnceRecruitLimit(BarracksModel.Inst.Data.LV, true);
            }
        }

        public int GetOnceRecruitLimit(int lv, bool isShowAttr)
        {
            // The level goes through GetConfigByLv's clamp, and the attribute-adjusted result is
            // cut down to int.
            int curLvOnceLimit = Data.GetConfigByLv(lv).recruitOnceLimit;
            if (isShowAttr)
            {
                curLvOnceLimit = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(curLvOnceLimit, AddAttrType.Barrack_Summon_Max);
            }
            return curLvOnceLimit;
        }

        /// <summary>
        /// 招募兵数
        /// </summary>
        public int RecruitCount
        {
            get
            {
                if (IsRecruit)
                {
                    // The queue entry's SID is used as the number of soldiers being recruited.
                    return (int)GetQueueBarracks.SID;
                }
                return 0;
            }
        }

        /// <summary>
        /// 收获
        /// </summary>
        public void HarvestBarrack()
        {
            GameNetBase.getNet<BuildingNet>().BarrackRecruitFinishNEW(BarracksModel.Inst.Data.SID, (CallBack<int>)((int num) =>
            {
                // Only a non-negative num counts as success. On success it is added to the drill
                // ground's idle soldiers and the resource and UI refreshes follow.
                if (num >= 0)
                {
                    GameAudioManager.Inst.PlayAudioByID(10031);
                    DrillGroundModel.Inst.Data.IdleSoldierCount += num;
                    PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish3", num), 0.5f);
                    GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM();
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.RefreshSoliderNum);
                    AppMain.Instance.GlobalEvent.DispatchEvent((Enum)eNameUI.Barracks_Update);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.SolderGotoDrillGround, new object[0]);
                }
            }));
            // This removal does not depend on the num the callback receives, so the local barracks
            // queue entry is cleared even when the callback reports failure.
            if (GetQueueBarracks != null)
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(GetQueueBarracks.SID, MSGQueueType.Barrack);
            }
        }

        /// <summary>
        /// 征兵
        /// </summary>
        public void OpenPanel()
        {
            // At level 0 a not-active notice is shown, but the window still opens.
            if (BarracksModel.Inst.Data.LV == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"));
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BarracksWindow, ELoadType.Default);
        }

        /// <summary>
        /// 立即完成征兵
        /// </summary>
        public void SpeedUpRecruitFinish(CallBack<bool> _CallBack = null)
        {
            // Reports false at once when nothing is queued.
            if (RecruitType == BarrackRecruitType.Idel)
            {
                if (_CallBack != null)
                {
                    _CallBack(false);
                }
                return;
            }
            MSGQueueItemData mSGQueue = MSGQuequeManager.Inst.GetMSGQueue(Inst.GetQueueBarracks.SID, Inst.GetQueueBarracks.QueueType);
            if (mSGQueue == null)
            {
                if (_CallBack != null)
                {
                    _CallBack(false);
                }
                Log.Error("没有获取到招募队列");
                return;
            }
            // The diamond price comes from the time left. If the player cannot afford it, nothing
            // is sent and _CallBack is never called.
            int timeAndResChangeRmb = GameUtils.GetTimeAndResChangeRmb(mSGQueue.LeftTime);
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, timeAndResChangeRmb))
            {
                GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32401, 1, (CallBack<int, int>)((int num, int _CostRmb) =>
                {
                    // Takes off the cost the server reports, not the locally computed price.
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRmb);
                    if (_CallBack != null)
                    {
                        _CallBack(true);
                    }
                    if (GetQueueBarracks != null)
                    {
                        // Setting the times to zero moves RecruitType to WaitHavest, so the troops
                        // still need to be harvested.
                        GetQueueBarracks.NeedTime = 0;
                        GetQueueBarracks.LeftTime = 0;
                    }
                    PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish2"), 0.5f);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.RefreshSoliderNum);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.Barracks_Update);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                }));
            }
        }

        private void OnQueueTimerOver(params object[] arr)
        {
            // arr[0] must be an MSGQueueType, and timers for other queue types are ignored.
            MSGQueueType queueType = (MSGQueueType)arr[0];
            if (queueType == MSGQueueType.Barrack)
            {
                // Same finish request as the paid one, but with 0 as the second argument; the
                // reply only triggers UI refreshes.
                GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32401, 0, (CallBack<int,int>)((int num, int _CostRmb) =>
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent((Enum)eNameUI.Barracks_Update);
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Barrack);
                }));
            }
        }

        public override void Dispose()
        {
            // Removes the listener that Inst added and clears the instance, so the next access
            // builds a new one.
            base.Dispose();
            AppMain.Instance.GlobalEvent.RemoveEvent((Enum)MSGQueueState.QueueTimerOver, OnQueueTimerOver);
            instance = null;
        }
    }
}
