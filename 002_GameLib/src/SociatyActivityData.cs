/*
 * Holds the guild dark soul army activity: the boss's map tile, level, end time and weekly flags,
 * all read from the info payload. When the end time is still ahead, a timer is added to the
 * message queue. When that timer runs out, the server is notified and the boss is marked as
 * escaped. A kill event marks it as dead. Both paths, and every day change, dispatch a
 * state-change event, which this class then forwards as a general guild activity event. The red
 * point depends on the guild level, the member's position and a locally stored flag.
 */
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorCore.Enent;
using HonorFore.App;
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Net;

namespace GameLib
{
    /// <summary>
    /// Base for guild activities, carrying the guild level needed to take part.
    /// </summary>
    public class SociatyActivityData:ActivityDataBase
    {
        public int SociatyLvLimit;
        public SociatyActivityData()
        {
        }
    }

    public class ActivitySociatyData_DarkSoul:SociatyActivityData
    {
        /// <summary>
        /// While Ended or OnGoing, the shown level is the next one: one above the stored level
        /// after a kill, one below after an escape. It is clamped to 1..config count-1, so stored
        /// level 3 with a kill shows 4.
        /// </summary>
        public int DarkSoulArmyLv
        {
            get
            {
                int ans =darkSoulArmyLv;
                if (State==ActivityState.Ended ||State==ActivityState.OnGoing)
                {
                    if (IsKilledLast)
                        ans =darkSoulArmyLv+ 1;
                    else
                        ans =darkSoulArmyLv- 1;
                }
                return Mathf.Clamp(ans, 1,ConfigManager.Instance.GetConfigCount<DarkSoulMonsterConfig>()-1);
            }
        }

        private int darkSoulArmyLv = 1;
        public MapTileMonsterBossData MapTileBossData;
        public long DarkSoulArmyEndTime;
        public bool IsOpenedActivityCurWeek;
        public bool IsKilledLast;
        
        public DarkSoulMonsterConfig DarkSoulConfig;
        /// <summary>
        /// Handlers are subscribed at construction, so each instance stays registered until Dispose
        /// runs.
        /// </summary>
        public ActivitySociatyData_DarkSoul()
        {
            IsKilledLast = false;
            MapTileBossData = new MapTileMonsterBossData();
            Main.Inst.GlobalEvent.AddEvent(eName.DarkSoulAttack_StateChange, OnStateChange);
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnCrossDay);
            AppMain.Instance.GlobalEvent.AddEvent(eName.KilledDarkSoulArmy, DarkSoulArmyKilled);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, DarkSoulArmyRunAway);
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            int index = 0;
            // Six values are read in order straight from the top-level array: army id, level, end
            // time, packed map position, and the opened-this-week and killed-last flags.
            long monsterArmyId = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            int darkSoulArmyLv = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            DarkSoulArmyEndTime = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            Vector2 mapPos = MapUtils.IntToUV(StringUtils.Str2Int(erlArray.Value[index++].GetValueString()));
            IsOpenedActivityCurWeek = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());
            IsKilledLast = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());

            // An army id of 0 leaves the boss tile data untouched.
            if(monsterArmyId!=0)
            {
                MapTileBossData.spriteId = 105;
                MapTileBossData.InfoUid= monsterArmyId;
                MapTileBossData.InfoSid = (int)GameUtils.GetMonsterSidForUid(MapTileBossData.InfoUid);
                MapTileBossData.u = Mathf.RoundToInt(mapPos.x);
                MapTileBossData.v = Mathf.RoundToInt(mapPos.y);
            }

            // The field must be set before DarkSoulArmyLv is read on the next line, because that
            // property derives from it.
            this.darkSoulArmyLv = darkSoulArmyLv;
            DarkSoulConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<DarkSoulMonsterConfig>(DarkSoulArmyLv);
            // The queue entry reads DarkSoulConfig, so the config has to be loaded first.
            if (DarkSoulArmyEndTime > TimeKit.GetSecondTime())
            {
                AddMsgQueueData(DarkSoulArmyEndTime);
            }
            SociatyLvLimit =StringUtils.Str2Int(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(114).value);
        }

        void DarkSoulArmyRunAway(params object[] args)
        {
            // Only queue timers of the dark soul type are handled; all others are ignored.
            MSGQueueType type = (MSGQueueType)args[0];
            if (type == MSGQueueType.DarkSoulArmy)
            {
                // The local flags change, and the boss tile is cleared, only after the server
                // acknowledges the escape. The tile is cleared only when a map view exists.
                GameNetBase.getNet<ActivityNet>().NotifyDarkSoulArmyRunAway(SociatySystemModel.Inst.MySociatyData.Uid, () => { 
                    IsKilledLast = false;
                    this.IsOpenedActivityCurWeek = true;
                    var mapView = MapModel.Instance.GetMapViewCotroller()?.mapView;
                    if (mapView != null)
                        MapModel.Instance.ClearDataForPos(mapView, MapTileBossData.u,MapTileBossData.v);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.DarkSoulAttack_StateChange, ActivityState.BossRunAway);
                });
            }

        }


        void DarkSoulArmyKilled(params object[] args)
        {
            this.IsOpenedActivityCurWeek = true;
            IsKilledLast = true;
            // An end time of 0 marks that no boss is still waiting.
            DarkSoulArmyEndTime = 0;
            Main.Inst.GlobalEvent.DispatchEvent(eName.DarkSoulAttack_StateChange, ActivityState.BossDead);
        }

        void OnStateChange(params object[] args)
        {
            // Forwards every dark soul state change as a general guild activity event.
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyActivty);
        }

        void OnCrossDay(params object[] args)
        {
            // Raised with no arguments, so that OnStateChange passes the day change on to guild
            // activity listeners.
            Main.Inst.GlobalEvent.DispatchEvent(eName.DarkSoulAttack_StateChange);
        }

        /// <summary>
        /// Builds the timer from the end time and the config duration. An end time of 1000 with a
        /// current time of 700 and a duration of 600 gives LeftTime 300, StartTime 400 and NeedTime
        /// 600.
        /// </summary>
        public void AddMsgQueueData(long endTime)
        {
            MSGQueueItemData ErlQueueItem = new MSGQueueItemData
            {
                SID = MapTileBossData.InfoUid,
                QueueType = MSGQueueType.DarkSoulArmy,
                LeftTime = (int)(endTime - TimeKit.GetSecondTime()),
                StartTime = (int)(endTime - DarkSoulConfig.DuringTime),
                NeedTime = DarkSoulConfig.DuringTime
            };
            MSGQuequeManager.Inst.AddToMSGQueue(ErlQueueItem);
        }

        public override bool IsShowRedPoint()
        {
            // No red point while the guild is below the level read from the global config.
            if (SociatySystemModel.Inst.MySociatyData.Level < SociatyLvLimit)
                return false;
            ActivityState state = State;
            if (state == ActivityState.OnGoing || state == ActivityState.AttackingBoss)
            {
                // OnGoing counts only for members whose position value is 7 or less; AttackingBoss
                // counts for anyone. Either case is suppressed once the local operated flag is
                // set.
                return (State == ActivityState.OnGoing && (int)SociatySystemModel.Inst.MySelf.Position <= 7 || State == ActivityState.AttackingBoss)
                    && !PlayerPrefsManager.Instance.Get_IsOperateDarkSoulActivity(); ;
            }
            return false;
        }

        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eName.DarkSoulAttack_StateChange, OnStateChange);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnCrossDay);
            Main.Inst.GlobalEvent.RemoveEvent(eName.KilledDarkSoulArmy, DarkSoulArmyKilled);
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, DarkSoulArmyRunAway);
        }
    }
}
