/*
 * Keeps the client-side state of the player's Sociaty in a lazily created singleton and derives
 * red-dot flags, donation limits, tech attribute bonuses and city counts from it. At construction
 * SociatySystemModel loads position names and flag colors from config and subscribes to the global
 * day-change event, which resets the daily award flag and the donation count. Most queries first
 * call HasSociaty, which treats a null MySociatyData or a Uid of "0" as having no Sociaty.
 * OnShowRedPoint ORs many Check* predicates together. Mutators dispatch global events so that
 * views can refresh. AwardCityInfo, SociatyTeamData and SociatyTecData are per-city, per-team and
 * per-tech records, and several of their members read back through
 * SociatySystemModel.Inst.MySociatyData, so that data must be set before they are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore;
using BattleSystem;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using GameLib;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Implements IShowRedPoint through OnShowRedPoint. Code normally reaches it through Inst, and
    /// Dispose nulls the singleton so that the next access builds a fresh instance.
    /// </summary>
    public class SociatySystemModel : ModelBase, IShowRedPoint
    {

        /// <summary>
        /// Filled in the constructor with SociatySystemFlagColorCofig entries whose type is 1.
        /// Entries of every other type go to logoColorList, and both lists keep config iteration
        /// order.
        /// </summary>
        public List<Color> bgColorList = new List<UnityEngine.Color>();
        public List<Color> logoColorList = new List<UnityEngine.Color>();

        public Dictionary<SociatyPositionType, long> SociatyPermissionsDic = new Dictionary<SociatyPositionType, long>();
        /// <summary>
        /// Ten localized names loaded from keys "SociatySystemModel_0" through
        /// "SociatySystemModel_9". GetPositionName indexes this list by casting a position to int,
        /// so a position outside 0–9 throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> PositionNameList = new List<string>();

        //	<<-----------------这里是共同属性	
        //<<--------------存放公会推荐列表信息和邀请加入公会通知信息
        public List<SociatyData> SociatyRecommendList = new List<SociatyData>();
        /// <summary>
        /// Pending invitations. It is changed only through the Add, Remove and Clear invitation
        /// methods, and each of those dispatches SociatySystem_Invatation. GetSociatyInvitationList
        /// hands out this same instance, so callers see later changes.
        /// </summary>
        private List<SociatyData> m_SociatyInvitationList = new List<SociatyData>();

        /// <summary>
        /// HasAppliedSociaty tests membership in this list, and Dispose clears it.
        /// </summary>
        public List<string> RecommendUidList = new List<string>();


        /// <summary>
        /// Each construction registers OnAcrossDay on the global event bus, and Dispose unregisters
        /// it, so construction and disposal must stay paired.
        /// </summary>
        public SociatySystemModel()
        {
            for (int i = 0; i < 10; i++)
            {
                PositionNameList.Add(Lang.get("SociatySystemModel_" + i));
            }

            long[] lc = ConfigManager.Instance.GetConfigSidDic<SociatySystemFlagColorCofig>();
            int index = 0;
            int lindex = 0;
            for (int i = 0; i < lc.Length; i++)
            {
                var temp = ConfigManager.Instance.GetConfigFromDic<SociatySystemFlagColorCofig>(lc[i]);
                if (temp.type == 1)
                {
                    bgColorList.Add(temp.configColor);
                }
                else
                {
                    logoColorList.Add(temp.configColor);
                }
            }

            // Without this subscription the daily award flag and donation count would never reset
            // after login.
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
        }

        /// <summary>
        /// Assigning IsCanSociatyAward goes through its setter, so City_Award_State is dispatched.
        /// Zeroing CurDonateNum restores CurrLeftDonateNum to the full MaxDonateCount.
        /// </summary>
        void OnAcrossDay(params object[] obj)
        {
            IsCanSociatyAward = true;
            CurDonateNum = 0;
        }

        private bool m_IsCanSociatyAward;
        
        /// <summary>
        /// The getter is true only when the stored flag is set and at least one AwardCityInfo has
        /// IsCanAward. For example, flag true with cities [false, true] gives true, and flag true
        /// with a null or empty list gives false. The setter stores only the flag and then
        /// dispatches City_Award_State.
        /// </summary>
        public bool IsCanSociatyAward
        {
            get
            {
                bool awardCity = false;
                if (m_AwardCityList != null && m_AwardCityList.Count > 0)
                {
                    foreach (AwardCityInfo city in m_AwardCityList)
                    {
                        if (city.IsCanAward)
                        {
                            awardCity = true;
                            break;
                        }
                    }
                }
                return m_IsCanSociatyAward && awardCity;
            }

            set
            {
                m_IsCanSociatyAward = value;
                Main.Inst.GlobalEvent.DispatchEvent(SociatySystemEventEnum.City_Award_State);
            }
        }
        //------------------------------------------<<共同属性

        //-----------------------这里是个人属性		
        private static SociatySystemModel _inst;
        /// <summary>
        /// Created on first access without any locking. After Dispose sets _inst to null, the next
        /// read constructs a new model, which re-reads config and re-subscribes the day event.
        /// </summary>
        public static SociatySystemModel Inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new SociatySystemModel();
                }
                return _inst;
            }
        }

        //<<--------------公会数据
        public SociatyData MySociatyData;


        /// <summary>
        /// Scans MySociatyData.MemberList linearly for the entry whose Uid equals
        /// PlayerModel.Inst.Uid, and returns null when the player is not listed. MySociatyData must
        /// be set before this is read. Each read rescans the list, so call sites that read it
        /// repeatedly pay for a scan every time.
        /// </summary>
        public SociatyMemberData MySelf
        {
            get
            {
                SociatyMemberData me = null;
                for (int i = 0; i < MySociatyData.MemberList.Count; i++)
                {
                    if (MySociatyData.MemberList[i].Uid.Equals(PlayerModel.Inst.Uid))
                    {
                        me = MySociatyData.MemberList[i];
                        break;
                    }
                }
                return me;
            }
        }


        /// <summary>
        /// While this is set and the Sociaty is full, CheckHasUntreatedApply stops reporting
        /// pending applications. It has no effect when the Sociaty is not full.
        /// </summary>
        public bool HasCheckApply = false;

        /// <summary>
        /// Sids of starred cities. SetTagSociatyCity keeps this in step with AwardCityInfo.IsStar,
        /// and this list must be non-null whenever a matching city is starred or unstarred.
        /// </summary>
        private List<long> m_StarCitySid;

        private List<AwardCityInfo> m_AwardCityList;

        public List<long> StarCitySid { get { return m_StarCitySid; }  set { m_StarCitySid = value; } }
        
        public List<AwardCityInfo> AwardCityList { get { return m_AwardCityList; } set { m_AwardCityList = value; } }
        
        /// <summary>
        /// Does nothing when the award list is null or the sid is not in it. Otherwise it sets the
        /// city's IsStar, adds the sid to StarCitySid without duplicating it (or removes it), and
        /// dispatches City_Star_Change only in this found case.
        /// </summary>
        public void SetTagSociatyCity(long sid, bool isStar)
        {
            if (m_AwardCityList == null)
            {
                return;
            }

            int index = m_AwardCityList.FindIndex(p => p.CitySid == sid);
            if (index != -1)
            {
                m_AwardCityList[index].IsStar = isStar;
                if (isStar)
                {
                    if (!m_StarCitySid.Contains(sid))
                    {
                        m_StarCitySid.Add(sid);
                    }
                }
                else
                {
                    if (m_StarCitySid.Contains(sid))
                    {
                        m_StarCitySid.Remove(sid);
                    }
                }
                Main.Inst.GlobalEvent.DispatchEvent(SociatySystemEventEnum.City_Star_Change);
            }
        }

        /// <summary>
        /// A forced-on red-dot flag. While it is set, OnShowRedPoint and CheckHasInvitation return
        /// true, and so does CheckHasUntreatedApply when the player holds the ApplyJoin permission.
        /// AddInvitationList resets it to false.
        /// </summary>
        public bool m_bShowRedPoint = false;

        /// <summary>
        /// Counts starred award cities and is true at three or more. For example, two starred
        /// cities give false and three give true. A null or empty list gives false.
        /// </summary>
        public bool IsMaxTag
        {
            get
            {
                if (m_AwardCityList == null || m_AwardCityList.Count < 1)
                {
                    return false;
                }
                int tagNum = 0;
                for (int i = 0; i < m_AwardCityList.Count; i++)
                {
                    if (m_AwardCityList[i].IsStar)
                    {
                        tagNum += 1;
                    }
                }
                return tagNum >= 3;
            }
        }
        //>>--------------公会数据

        public bool HasSociaty()
        {
            // A Uid of "0" marks having no Sociaty, which is the same value GetMySociatyUid
            // returns when there is no data.
            return MySociatyData != null && MySociatyData.Uid != "0";
        }

        public String GetMySociatyUid()
        {
            if (MySociatyData != null)
            {
                return MySociatyData.Uid;
            }
            return "0";
        }

        public bool HasAppliedSociaty(string uid)
        {
           return RecommendUidList.Contains(uid);
        }
        /// <summary>
        /// Adds to the Sociaty's Exp with no cap, and requires MySociatyData to be non-null.
        /// AddTecPoint below works the same way on TechNumber.
        /// </summary>
        public void AddExp(int value)
        {
            MySociatyData.Exp += value;
        }
        public void AddTecPoint(int value)
        {
            MySociatyData.TechNumber += value;
        }
        /// <summary>
        /// Does nothing if the player is not found in the member list.
        /// </summary>
        public void AddContribution(int value)
        {
            if (MySelf != null)
            {
                MySelf.Contribution += value;
            }
        }

        #region 公会等级

        /// <summary>
        /// 最大成员数
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int GetMaxMemberCount(int level)
        {
            // Reads the SociatySystemConfig keyed by the Sociaty level, so the level must exist in
            // that config.
            SociatySystemConfig confing = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(level);
            return confing.maxMember;
        }

        #endregion

        #region 科技属性
        /// <summary>
        /// 获取科技属性
        /// </summary>
        public List<KeyValuePair<long, int>> TechAddAttrDic
        {
            // Builds a new list on each read. It first adds an (attr, Lv-1) pair for every tech
            // above level 0 that is not a totem, then adds the totem tech of each team the player
            // belongs to. For example, a non-totem tech at Lv 3 contributes (attr, 2), and a tech
            // at Lv 0 contributes nothing. Without a Sociaty the list is empty.
            get
            {
                List<KeyValuePair<long, int>> list = new List<KeyValuePair<long, int>>();
                if (!HasSociaty())
                {
                    return list;
                }
                for (int i = 0; i < MySociatyData.SociatyTecDataList.Count; i++)
                {
                    int lv = MySociatyData.SociatyTecDataList[i].Lv;
                    if (lv > 0)
                    {
                        // Totem techs are skipped here because they apply only through the
                        // player's team, which the loop below handles.
                        if (MySociatyData.SociatyTecDataList[i].config.isTotem == 1)
                        {
                            continue;
                        }
                        list.Add(new KeyValuePair<long, int>(MySociatyData.SociatyTecDataList[i].config.attr, lv - 1));
                    }
                }
                // MySelf is read for every team member, so the player must be in MemberList here.
                foreach (long key in MySociatyData.m_SociatyTeamDataDic.Keys)
                {
                    var sociatyTeams = MySociatyData.m_SociatyTeamDataDic[key];
                    List<string> teamMembers = sociatyTeams.MemberDatas;
                    for (int i = 0; i < teamMembers.Count; i++)
                    {
                        bool selfInAt = MySelf.Uid == teamMembers[i];
                        if (selfInAt)
                        {
                            var totemID = MySociatyData.m_SociatyTeamDataDic[key].mTotemID;
                            // The team has no totem bound, so scanning the rest of its members
                            // would add nothing.
                            if (totemID <= 0)
                                break;
                            // mTotemID is itself a config id taken from this list, so the lookup
                            // finds a tech as long as the list is unchanged between the two reads.
                            var techData = MySociatyData.SociatyTecDataList.Find(p => p.config.id.Equals(totemID));

                            list.Add(new KeyValuePair<long, int>(techData.config.attr, techData.Lv - 1));
                            break;
                        }
                    }
                }
                return list;

            }
        }
        #endregion

        /// <summary>
        /// 所占有的城池
        /// </summary>
        public List<long> OccupatedCitySidList
        {
            // Builds a fresh list of config ids from m_OccupatedCitySidList on every read, and
            // returns an empty list without a Sociaty. Loops that read it per iteration, such as
            // those in SociatyButton and GetSociatyTownInfluence, rebuild it each time.
            get
            {
                List<long> sidList = new List<long>();
                if (!HasSociaty())
                {
                    return sidList;
                }
                for (int i = 0; i < MySociatyData.m_OccupatedCitySidList.Count; i++)
                {
                    sidList.Add(MySociatyData.m_OccupatedCitySidList[i].config.id);
                }

                return sidList;
            }
        }



        /// <summary>
        /// Apart from the forced flag, invitations count only while the player has no Sociaty.
        /// </summary>
        public bool CheckHasInvitation()
        {
            if (m_bShowRedPoint)
            {
                return true;
            }
            return !HasSociaty() && GetSociatyInvitationList().Count > 0;
        }

        /// <summary>
        /// Returns false when the player lacks the ApplyJoin permission. When the Sociaty is full,
        /// pending applications count only until HasCheckApply is set. When it is not full, they
        /// count for positions ordered before Elite.
        /// </summary>
        public bool CheckHasUntreatedApply()
        {
            bool has = false;
            if (HasSociaty())
            {
                if (MySelf != null && MySociatyData.StatusCheck(MySelf.Position, SociatyPermissionsType.ApplyJoin))
                {
                    if (m_bShowRedPoint)
                    {
                        return true;
                    }
                    if (MySociatyData.IsFullOfMember)//满员
                    {
                        // Positions ordered before Elite in the enum are the ones considered
                        // here.
                        if (!HasCheckApply && MySelf != null && MySelf.Position < SociatyPositionType.Elite)
                        {
                            has = MySociatyData.GetApplyList().Count > 0;
                        }
                    }
                    else
                    {
                        if (MySelf != null && MySelf.Position < SociatyPositionType.Elite)
                        {
                            has = MySociatyData.GetApplyList().Count > 0;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return has;
        }

        public bool CheckHeaderOfflineTime()
        {
            bool has = false;
            return has;
        }

        public override void Dispose()
        {
            base.Dispose();
            SociatyRecommendList.Clear();
            m_SociatyInvitationList.Clear();
            RecommendUidList.Clear();
            _inst = null;

            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
        }

        /// <summary>
        /// Returns false without a Sociaty, before any other check runs.
        /// </summary>
        public bool OnShowRedPoint()
        {
            //点开红点
            if (this.MySociatyData == null || this.MySociatyData.Uid == "0")
            {
                return false;
            }
            if (m_bShowRedPoint)
            {
                return true;
            }

            // The OR chain stops at the first true value, so later checks, including the calls
            // into TaskSystemModel, MapBuildingModel and SociatySupportModel, are not evaluated in
            // that case.
            return CheckHasInvitation() || CheckUnionUpStage() || CheckHasUntreatedApply() || CheckHeaderOfflineTime()
                || TaskSystemModel.Inst.GetFinishButNotAwardCountBy(TaskType.SociatyTask) > 0
                || CheckSociatyNotice_Public() || CheckSociatyNotice_Private() || CheckHasFightingCity() || MapBuildingModel.Instance.CheckHasFightingBuilding() || SociatySupportModel.Inst.HasOtherSociatySpeed
                || CheckSociatyHasNotGetSalary() || CheckHasDefenceCityOrMapBuilding() || CheckHasAttackCityOrMapBuilding() || IsCanSociatyAward || CheckSocaityActivity_RedPoint();
        }


        //显示升级red
        public bool CheckUnionUpStage()
        {
            // Reads the config of the next stage. ouccpyCityNum holds a city type and a required
            // count, and sociatyLv holds a minimum current stage and a minimum Sociaty level. The
            // upgrade dot also needs the SociatyUpStage permission. The result is true if
            // monsterID is above 0, if downStageTime is above 0, or if all of those conditions
            // hold. When there is no next stage config, only monsterID and downStageTime matter.
            bool show = false;
            if (HasSociaty())
            {
                SociatySystemStageConfig nextStaeData = MySociatyData.GetSociatySystemStageConfig(MySociatyData.CurSociatyStage + 1);
                bool needShowRedDot = false;
                if (nextStaeData != null)
                {
                    int occupyCityNum = MySociatyData.GetCityNumberByType(nextStaeData.ouccpyCityNum[0]);
                    //war_city 仅占领时  不用攻击胜利
                    if (occupyCityNum < nextStaeData.ouccpyCityNum[1])
                    {
                        // This runs before show is computed, so with a requirement of three cities
                        // and two held, monsterID becomes 0 and no longer lights the dot.
                        MySociatyData.monsterID = 0;
                    }
                    needShowRedDot = occupyCityNum >= nextStaeData.ouccpyCityNum[1] && MySociatyData.CurSociatyStage >= nextStaeData.sociatyLv[0] && (MySociatyData.Level >= nextStaeData.sociatyLv[1])
                        && MySelf != null && MySociatyData.StatusCheck(MySelf.Position, SociatyPermissionsType.SociatyUpStage);
                }
                show = MySociatyData.monsterID > 0 || (Inst.MySociatyData.downStageTime > 0) || needShowRedDot;
            }
            return show;
        }
        /// <summary>
        /// Each element is passed on as an ErlArray. The as cast turns any element that is not an
        /// ErlArray into null.
        /// </summary>
        public void InitScociatyActivity(ErlArray erlArray)
        {
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                ActivityModel.Inst.AddSociatyActivity(erlArray.Value[i] as ErlArray);
            }
        }
        /// <summary>
        /// Packs (u, v) into one map int with MapUtils.UVToInt and sends it along with the Sociaty
        /// Uid. The DarkSoul activity object is looked up once before the request and captured by
        /// the response lambda. On reply the lambda marks the activity as opened this week, stores
        /// the end time, queues a message and then invokes callBack if it is not null.
        /// </summary>
        public void CallDarkSoulArmy(int u, int v, CallBack callBack)
        {
            ActivitySociatyData_DarkSoul darkSoulActivityData = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
            ActivityNet net = GameNetBase.getNet<ActivityNet>();
            net.CallDarkSoulArmy(MySociatyData.Uid, MapUtils.UVToInt(u, v), (sid, endTime) =>
            {
                darkSoulActivityData.IsOpenedActivityCurWeek = true;
                darkSoulActivityData.DarkSoulArmyEndTime = endTime;
                darkSoulActivityData.AddMsgQueueData(endTime);
                callBack?.Invoke();
            });
        }

        /// <summary>
        /// Checks a fixed list of activity script names and returns true at the first one showing a
        /// red point. Each listed activity must be registered, because the result of the lookup is
        /// dereferenced.
        /// </summary>
        public bool CheckSocaityActivity_RedPoint()
        {
            List<string> activities = new List<string>()
            {
                "active_darkSoulAttack",
            };
            if (HasSociaty())
            {
                for (int i = 0; i < activities.Count; i++)
                {
                    ActivityDataBase d = ActivityModel.Inst.GetActivityByScriptName(activities[i]);
                    if (d.IsShowRedPoint())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #region 邀请加入公会


        public List<SociatyData> GetSociatyInvitationList()
        {
            return m_SociatyInvitationList;
        }

        /// <summary>
        /// List.Remove drops the first equal item and ignores items that are absent. One event is
        /// dispatched per call, however many items were passed.
        /// </summary>
        public void RemoveInvitationList(List<SociatyData> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                m_SociatyInvitationList.Remove(dataList[i]);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_Invatation);
        }

        /// <summary>
        /// Wraps the item in a one-element list so that removal and event dispatch share
        /// RemoveInvitationList.
        /// </summary>
        public void RemoveInvitationData(SociatyData data)
        {
            List<SociatyData> dataList = new List<SociatyData>();
            dataList.Add(data);
            RemoveInvitationList(dataList);
        }
        /// <summary>
        /// Appends without removing duplicates, and clears the forced red-dot flag before
        /// notifying.
        /// </summary>
        public void AddInvitationList(List<SociatyData> dataList)
        {
            m_SociatyInvitationList.AddRange(dataList);
            m_bShowRedPoint = false;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_Invatation);
        }

        /// <summary>
        /// Wraps the item in a one-element list so that it goes through AddInvitationList, which
        /// also clears m_bShowRedPoint.
        /// </summary>
        public void AddInvitationData(SociatyData data)
        {
            List<SociatyData> dataList = new List<SociatyData>();
            dataList.Add(data);
            AddInvitationList(dataList);
        }
        public void ClearInvitationData()
        {
            m_SociatyInvitationList.Clear();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_Invatation);
        }
        #endregion


        #region 公会公告


        /// <summary>
        /// Stores the notice change time from the caller and dispatches SociatyNoticeUpdate. The
        /// private variant below does the same for its own field.
        /// </summary>
        public void SetSociatyNoticeChangeTime_Public(long publicTime)
        {
            m_nSociatyNoticeTime_Public = publicTime;
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyNoticeUpdate);
        }

        public void SetSociatyNoticeChangeTime_Private(long privateTime)
        {
            m_nSociatyNoticeTime_Private = privateTime;
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyNoticeUpdate);
        }
        /// <summary>
        /// Watch times are saved through PlayerPrefsManager keyed by the Sociaty Uid. Without a
        /// Sociaty nothing is saved and no event fires.
        /// </summary>
        public void SetSociatyNoticeWatchTime_Public(long publicTime)
        {
            if (HasSociaty())
            {
                PlayerPrefsManager.Instance.SetSociatyNoticeWatchTime_Public(MySociatyData.Uid, publicTime);
                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyNoticeUpdate);
            }
        }
        public void SetSociatyNoticeWatchTime_Private(long privateTime)
        {
            if (HasSociaty())
            {
                PlayerPrefsManager.Instance.SetSociatyNoticeWatchTime_Private(MySociatyData.Uid, privateTime);
                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyNoticeUpdate);
            }
        }

        private long m_nSociatyNoticeTime_Public = 0;//public type notice changetime
        private long m_nSociatyNoticeTime_Private = 0;//private type notice changetime

        //公共
        public bool CheckSociatyNotice_Public()
        {
            return false;
        }
        //private
        public bool CheckSociatyNotice_Private()
        {
            return false;
        }


        /// <summary>
        /// True when GetContributionLvAwardCount is zero or negative, and false without a Sociaty.
        /// </summary>
        public bool CheckSociatyHasNotGetSalary()
        {
            if (HasSociaty())
            {
                int value = MySociatyData.GetContributionLvAwardCount;
                return value <= 0;
            }
            return false;
        }
        #endregion
        #region 公会据点保卫战


        /// <summary>
        /// 进入公会界面清除城池保卫战红点
        /// </summary>
        public void ClearFightCityDefenceRedPoint()
        {
            // Clears only the cached defence count read by CheckHasDefenceCity.
            // CheckHasFightingCity and CheckHasDefenceCityOrMapBuilding query the live lists and
            // are unaffected.
            if (HasSociaty())
            {
                m_nCity_DefenceNum = 0;
            }
        }

        /// <summary>
        /// Cached counts for fight type 0 (defence) and type 1 (attack). They are refreshed only by
        /// UpdateFightingCityData.
        /// </summary>
        int m_nCity_DefenceNum = 0;
        int m_nCity_AttackNum = 0;

        /// <summary>
        /// Refreshes both cached counts from the live city lists and dispatches
        /// SociatyDefenceCityUpdate. Without a Sociaty the previous counts stay as they were.
        /// </summary>
        public void UpdateFightingCityData()
        {
            if (HasSociaty())
            {
                m_nCity_DefenceNum = MySociatyData.GetCityListByFightType(0).Count;
                m_nCity_AttackNum = MySociatyData.GetCityListByFightType(1).Count;
                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyDefenceCityUpdate);
            }
        }

        /// <summary>
        /// 检查公会据点保卫战
        /// </summary>
        public bool CheckHasFightingCity()
        {
            if (HasSociaty())
            {
                // Counts type 0 and type 1 cities together. For example, one defended city and
                // zero attacked cities give 1, so the result is true.
                int size = MySociatyData.GetCityListByFightType(0).Count + MySociatyData.GetCityListByFightType(1).Count;
                return size > 0;
            }
            return false;
        }
        public bool CheckHasDefenceCityOrMapBuilding()
        {
            if (HasSociaty())
            {
                int defencesize = MySociatyData.GetCityListByFightType(0).Count;

                // A map building under defence is enough even when no city is being defended.
                return defencesize > 0 || MapBuildingModel.Instance.CheckIsDefencing();
            }
            return false;
        }

        public bool CheckHasAttackCityOrMapBuilding()
        {
            if (HasSociaty())
            {
                int attacksize = MySociatyData.GetCityListByFightType(1).Count;

                return attacksize > 0;
            }
            return false;
        }
        /// <summary>
        /// 防御
        /// </summary>
        public bool CheckHasDefenceCity()
        {
            return HasSociaty() && m_nCity_DefenceNum > 0;
        }

        /// <summary>
        /// 攻城
        /// </summary>
        public bool CheckHasAttackCity()
        {
            return HasSociaty() && m_nCity_AttackNum > 0;
        }
        #endregion


        #region 公会界面显示类

        /// <summary>
        /// Does nothing unless the SociatySystem function is open. With a Sociaty it requests
        /// members, then base data (nested so that the second request starts after the first
        /// returns), then loads town storage when any city is occupied, and finally opens
        /// SociatySystemView. Without a Sociaty it opens JoinSociatyWindow. call is passed to
        /// OpenUI in every branch.
        /// </summary>
        public void SociatyButton(CallBack call = null)
        {
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem))
            {
                if (HasSociaty())
                {
                    GameNetBase.getNet<SociatySystemNet>().GetMember(() =>
                    {
                        GameNetBase.getNet<SociatySystemNet>().GetSociatyBase(() =>
                        {
                            if (OccupatedCitySidList.Count > 0)
                            {
                                // Sids are joined with commas. For example, sids 101 and 205
                                // produce "101,205" after the trailing comma is trimmed.
                                string citySids = "";
                                for (int i = 0; i < OccupatedCitySidList.Count; i++)
                                {
                                    citySids += OccupatedCitySidList[i] + ",";
                                }
                                // This branch requires at least one sid, so the string always ends
                                // with a comma that can be cut.
                                citySids = citySids.Substring(0, citySids.Length - 1);
                                MySociatyData.InitMySociatyTownStorge(citySids, () =>
                                {
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySystemView, ELoadType.Async, call);
                                });
                            }
                            else
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySystemView, ELoadType.Async, call);
                            }
                        });
                    });
                }
                else
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyWindow, ELoadType.Async, call);
                }


            }

        }

        #endregion
        #region  尝试 数据类的辅助方法

        /// <summary>
        /// Casts the position to an int index into PositionNameList, so it must lie within 0–9.
        /// </summary>
        public string GetPositionName(long position)
        {
            return PositionNameList[(int)position];
        }

        public string GetPositionName(SociatyPositionType position)
        {
            return PositionNameList[(int)position];
        }

        public string GetContributionLvName(int lvNum)
        {
            // Looks up the contribution level config by number, so that level must exist in
            // config.
            return ConfigManager.Instance.GetConfigFromDic<SociatySystemContributionLvConfig>(lvNum).name;
        }
        #endregion

        #region 获取公会已有代领和放弃的城市
        /// <summary>
        /// Counts GivingUpCity queue entries whose SID is among the occupied cities, with each
        /// entry counted separately. For example, occupied [1, 2] and queued SIDs [2, 3, 2] give 2.
        /// </summary>
        public int GetSelfSociatyAbandoningCityNum()
        {
            if (!HasSociaty())
            {
                return 0;
            }
            int result = 0;
            var citySidList = OccupatedCitySidList;
            var moveMSGList = GameLib.MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.GivingUpCity);

            for (int i = 0; i < moveMSGList.Count; i++)
            {
                if (citySidList.Contains(moveMSGList[i].SID))
                {
                    result++;
                }
            }

            return result;
        }
        /// <summary>
        /// Element 0 is parsed as the donated exp and element 1 as the donated tec. Both
        /// assignments go through setters that clamp to the current level's limits, so
        /// MySociatyData must already be set.
        /// </summary>
        public void PraseCurrDonateLimit(ErlArray _arr)
        {
            this.CurDonateExp = StringUtils.Str2Int(_arr.Value[0].GetValueString());
            this.CurDonateTec = StringUtils.Str2Int(_arr.Value[1].GetValueString());
        }
        #endregion

        #region 捐献公会储备库

        private int currDonateCount;
        public int CurDonateNum
        {
            get { return currDonateCount; }
            set
            {
                currDonateCount = value;
            }
        }

        /// <summary>
        /// Takes DonateCount from the VIP config of the player's VIP level, adjusts it by the
        /// Sociaty_Donate_Times attribute and truncates to int. If that VIP level is missing from
        /// config, it logs an error and returns 0.
        /// </summary>
        public int MaxDonateCount
        {
            get
            {
                if (ConfigManager.Instance.Contains<VipConfig>(PlayerModel.Inst.VipLv))
                {
                    int max = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv).DonateCount;
                    return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(max, AddAttrType.Sociaty_Donate_Times);
                }
                Log.Error("VipLv错误");
                return 0;
            }
        }

        /// <summary>
        /// 剩余的可捐献次数
        /// </summary>
        /// <returns></returns>
        public int CurrLeftDonateNum()
        {
            // Floored at zero. For example, a maximum of 5 with 7 donations made gives 0 rather
            // than -2.
            return Mathf.Max(0, MaxDonateCount - CurDonateNum);
        }

        /// <summary>
        /// Applies the new name only when the uid matches the player's own Sociaty, and ignores
        /// other Sociaties. The NameSX variant below follows the same rule.
        /// </summary>
        public void OnMineSociatyNameChange(string uid, string _newName)
        {
            if (!HasSociaty())
            {
                return;
            }
            if (this.MySociatyData.Uid == uid)
            {
                this.MySociatyData.Name = _newName;
            }
        }

        public void OnMineSociatyNameSXChange(string uid, string _newName)
        {
            if (!HasSociaty())
            {
                return;
            }
            if (this.MySociatyData.Uid == uid)
            {
                this.MySociatyData.NameSX = _newName;
            }
        }

        private int curDonateExp;
        /// <summary>
        /// The setter caps the value at MaxDonateExp for the current Sociaty level, with no lower
        /// bound. For example, a limit of 1000 and an assigned 1500 store 1000.
        /// </summary>
        public int CurDonateExp
        {
            get { return curDonateExp; }
            set
            {
                curDonateExp = value;
                int limitMax = MaxDonateExp(MySociatyData.Level);
                if (curDonateExp > limitMax) { curDonateExp = limitMax; }
            }
        }

        private int curDonateTec;
        /// <summary>
        /// The setter caps the value at MaxDonateTec for the current Sociaty level, in the same way
        /// as CurDonateExp.
        /// </summary>
        public int CurDonateTec
        {
            get { return curDonateTec; }
            set
            {
                curDonateTec = value;
                int limitMax = MaxDonateTec(MySociatyData.Level);
                if (curDonateTec > limitMax) { curDonateTec = limitMax; }
            }
        }

        /// <summary>
        /// Reads the level's SociatySystemConfig, applies the Sociaty_Donate_ExpLimit attribute
        /// bonus to maxDonateExp and truncates the result to int.
        /// </summary>
        public int MaxDonateExp(int level)
        {
            SociatySystemConfig confing = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(level);
            return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(confing.maxDonateExp, AddAttrType.Sociaty_Donate_ExpLimit);
        }

        /// <summary>
        /// Reads the same level config as MaxDonateExp, but scales the result by the
        /// Sociaty_Donate_TecLimit attribute instead.
        /// </summary>
        public int MaxDonateTec(int level)
        {
            SociatySystemConfig confing = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(level);
            return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(confing.maxDonateExp, AddAttrType.Sociaty_Donate_TecLimit);
        }

        #endregion

        #region 所有公会占领城镇的战斗评分
        /// <summary>
        /// Sums the Power of the MapAreaTownConfig of each occupied city, and returns 0 when no
        /// city is occupied or there is no Sociaty.
        /// </summary>
        public int GetSociatyTownInfluence()
        {
            int result = 0;
            for (int i = 0; i < OccupatedCitySidList.Count; i++)
            {
                var sid = OccupatedCitySidList[i];
                MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
                result += config.Power;
            }

            return result;
        }
        #endregion
    }

    #region 公会城池信息
    /// <summary>
    /// Per-city award state. IsCanSociatyAward reads IsCanAward, while IsMaxTag and
    /// SetTagSociatyCity read and write IsStar.
    /// </summary>
    public class AwardCityInfo
    {

        private bool m_IsCanAward = false;
        
        private bool m_IsStar;

        private long m_Sid;

        private SociatyCityData m_CityData;

        public AwardCityInfo(long sid, bool isStar, bool isCanAward)
        {
            m_Sid = sid;
            m_IsStar = isStar;
            m_IsCanAward = isCanAward;
        }

        public bool IsStar { get { return m_IsStar; }  set { m_IsStar = value; } }

        public bool IsCanAward { get { return m_IsCanAward; }  set { m_IsCanAward = value; } }


        public long CitySid { get { return m_Sid; } }


        /// <summary>
        /// Builds a SociatyCityData from the sid on first access and returns the same cached object
        /// afterwards.
        /// </summary>
        public SociatyCityData CityData
        {
            get
            {
                if (m_CityData == null)
                {
                    m_CityData = new SociatyCityData(m_Sid);
                }
                return m_CityData;
            }
        }

    }

    #endregion
    public class SociatyTeamData
    {
        private string teamName;                                                                                //小队名字
        private long teamID;
        /// <summary>
        /// Returns the config id of the first tech whose teamID is nonzero and equal to this team's
        /// id, or 0 when there is none. Excluding teamID 0 keeps techs bound to no team from
        /// matching.
        /// </summary>
        public long mTotemID
        {
            get
            {
                long results = 0;
                SociatyTecData techData = SociatySystemModel.Inst.MySociatyData.SociatyTecDataList.Find(v => v.teamID != 0 && v.teamID == teamID);
                if (techData != null)
                {
                    results = techData.config.id;
                }
                return results;
            }
        }                                 //图腾ID

        private string teamerUID = "";                                                                          //队长的uid
        public List<string> MemberDatas = new List<string>();                                                   //小队成员的uid
        public SociatyTeamData(long teamid)
        {
            teamID = teamid;
        }
        /// <summary>
        /// Records each member uid here and also stamps the team id onto the matching member
        /// through SetMemberByTeamIDByUid, so MySociatyData must exist before teams are built from
        /// server data.
        /// </summary>
        public SociatyTeamData(long teamid, string uid, string name, ErlArray memberUids)
        {
            teamID = teamid;
            teamerUID = uid;
            teamName = name;
            for (int i = 0; i < memberUids.Value.Length; i++)
            {
                string uidStr = memberUids.Value[i].GetValueString(); ;
                MemberDatas.Add(uidStr);
                SociatySystemModel.Inst.MySociatyData.SetMemberByTeamIDByUid(uidStr, teamID);

            }
        }

        /// <summary>
        /// 小队唯一id
        /// </summary>
        public long TeamID
        {
            get { return teamID; }
        }

        public string TeamerUID
        {
            get
            {
                return teamerUID;
            }
            set
            {
                teamerUID = value;
            }
        }
        public string TeamName
        {
            get
            {
                return teamName;
            }
            set
            {
                teamName = value;
            }
        }

        /// <summary>
        /// Returns an empty string when no leader uid is set or when the leader is not found among
        /// the current members.
        /// </summary>
        public string TeamerName
        {
            get
            {
                if (string.IsNullOrEmpty(teamerUID))
                {
                    return "";
                }
                SociatyMemberData SociatyMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(teamerUID);
                if (SociatyMemberData != null)
                {
                    return SociatyMemberData.name;
                }

                return "";
            }
        }

        /// <summary>
        /// Takes teamRoleNumber from the Sociaty config, scales it by the Sociaty_ArmyMember_Num
        /// attribute and truncates to int.
        /// </summary>
        public int MaxMemberCount
        {
            get
            {
                return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(SociatySystemModel.Inst.MySociatyData.config.teamRoleNumber, AddAttrType.Sociaty_ArmyMember_Num);
            }
        }

        public int CurMemberCount
        {
            get
            {
                return MemberDatas.Count;
            }
        }

        /// <summary>
        /// 判断玩家是否在小队内
        /// </summary>
        public bool CheckMemberIsInTeam(string uid)
        {
            return MemberDatas.Contains(uid);
        }

        /// <summary>
        /// Adds the uid only when it is not already present, so repeated calls leave a single
        /// entry.
        /// </summary>
        public void AddMember(SociatyMemberData data)
        {
            if (!MemberDatas.Contains(data.Uid))
            {
                MemberDatas.Add(data.Uid);
            }
        }

        /// <summary>
        /// Removes the uid when it is present, and otherwise does nothing.
        /// </summary>
        public void RemoveMember(string uid)
        {
            if (MemberDatas.Contains(uid))
            {
                MemberDatas.Remove(uid);
            }
        }

        /// <summary>
        /// Resets TeamID to 0 on every member but leaves MemberDatas as it is. GetMemberByUid must
        /// find every uid.
        /// </summary>
        public void DissmissTeam()
        {
            for (int i = 0; i < MemberDatas.Count; i++)
            {
                SociatySystemModel.Inst.MySociatyData.GetMemberByUid(MemberDatas[i]).TeamID = 0;
            }
        }
    }
    /// <summary>
    /// Runtime state of one tech entry: its level, its config and the team it is bound to.
    /// TechAddAttrDic and SociatyTeamData.mTotemID read it.
    /// </summary>
    public class SociatyTecData
    {
        private int m_lastLevel;

        private int m_lv;
        /// <summary>
        /// 等级
        /// </summary>
        public int Lv
        {
            get
            {
                return m_lv;
            }
            set
            {
                m_lv = value;
            }
        }

        //检查科技是否满级
        public bool IsMaxLevel
        {
            get
            {
                return Lv >= config.MaxLevel;
            }
        }
        //升级花费
        public int LevelUpExp
        {
            // Indexes CostResource by the current level, so Lv 2 costs CostResource[2]. At or
            // above MaxLevel it returns 0 without indexing.
            get
            {
                int curLV = m_lv;
                int exp = 0;
                if (IsMaxLevel) { return 0; }
                exp = config.CostResource[curLV];
                return exp;
            }
        }

        public SociatySystemTecConfig config;//科技技能配置档

        private int m_TeamID;

        /// <summary>
        /// Zero means the tech is bound to no team. SociatyTeamData.mTotemID relies on this when it
        /// matches techs to teams.
        /// </summary>
        public int teamID { get { return m_TeamID; } set { m_TeamID = value; } }
        private int m_lastTeamID;

        public SociatyTecData() { }
        public SociatyTecData(SociatySystemTecConfig con, int lv)
        {
            config = con;
            this.m_lv = lv;
        }

        /// <summary>
        /// 获取最后等级条件
        /// </summary>
        public int[] GetCurUpCondition()
        {
            // Returns LevelLimit[Lv] as the condition for the next upgrade, so Lv 1 returns
            // LevelLimit[1]. At max level it returns the last entry instead, which keeps the index
            // within the array.
            return IsMaxLevel ? config.LevelLimit[config.LevelLimit.Length - 1] : config.LevelLimit[Lv];
        }

    }



    #region Model

    /// <summary>
    /// A read-only soldier config record. The fields marked LangAsset hold localized text.
    /// </summary>
    public class SoldierConfig : HonorCore.Config.Config
    {
        [LangAsset]
        public readonly string SoldierName;
        [LangAsset]
        public readonly string SoldierTypeName;
        [LangAsset]
        public readonly string desc;
        public readonly string icon;
        public readonly string ModlePath;
        public readonly int SoldierType;
        public readonly int MaxStar;
        public readonly int SoldierAwakenLv;
        public readonly int[] AwakenSoldierID;
        public readonly int ExchengeSoldierID;
        public readonly int ExchengeCost;
        public readonly int[] UpStarCostMoney;
        public readonly int[][] UpStarCostItem;
        public readonly float AttackSpeed;
        public readonly int AwakenCostMoney;
        public readonly int[] AwakenCostItem;
        public readonly string[][] Attribute;
        public readonly string[] ShowAttributeType;
        public readonly int HeroQualityCondition;
        public readonly int[] sorce;
        public readonly string[][] Features;


        /// <summary>
        /// Appends an underscore and the hero race to the base icon name. For example, icon "a"
        /// with heroRace 2 gives "a_2".
        /// </summary>
        public string GetIcon(RoleConfig cf)
        {
            return icon + "_" + cf.heroRace;
        }
    }
    #endregion
}
