using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Graphics;

namespace GameLib
{
    /// <summary>
    /// The logged-in player: identity, level and vip, the coin and resource counts, stamina
    /// (pve/pvp), flourish, shield, official rank and a few switches. The connection data (Ip,
    /// Port, UserName) is static, so it outlives a logout.
    /// </summary>
    public class PlayerModel : ModelBase
    {
        private static PlayerModel inst;

        public static PlayerModel Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = new PlayerModel();
                }
                return inst;
            }
        }

        public static string Ip;
        public static int Port;
        public static string UserName;

        #region 基础信息
        public string Uid;
        public string Nickname;
        public int Lv;
        public long Exp;
        public int VipLv;
        public long VipExp;
        public int IconId;
        public int Country;
        /// <summary>
        /// Level before the last level-up; the vip level-up window shows it.
        /// </summary>
        public int cacheLv;
        public bool VipLvUpdate;
        public int createTime;
        public long guideStep;
        public bool guideWaitFix;
        public bool IsShowHero;
        public bool IsShowVIP;
        public bool InitFinish;
        public bool IsInReconnect;
        public int cacheMaxFight;
        public int continuouDay;
        public bool isGetContinuouDay;
        public bool isCanShowVIPAddWindow;
        public int ChangeNickNameCount;
        public int LastChangeNickNameStamp;
        public int TownDonateCount;
        private int m_nConsumeVIPIngot;
        private int m_nTecentCoin;
        private List<int> m_notOpenGM = new List<int>();
        private Dictionary<ResType, long> m_coinDic = new Dictionary<ResType, long>();
        #endregion

        #region 体力与繁荣度
        public int PvePoint;
        public int PveLastRTime;
        public int PvpPoint;
        public int PvpLastRTime;
        public int FlourishPiont;
        public int FlourishLastRTime;
        #endregion

        #region 官职
        public long OfficialLv;
        /// <summary>
        /// The highest rank whose first salary was taken.
        /// </summary>
        public long GetSalaryMaxOffice;
        public bool IfGetSalary;
        public int GetOfficiaRank;
        #endregion

        /// <summary>
        /// Reads the "role" entry of get_user: [uid, nickname, lv, exp, vip lv, vip exp, icon id,
        /// country, show hero (1/0), show vip (1/0), resources], where resources is a list of
        /// [award type name, count] (e.g. ["money", 500]).
        /// </summary>
        public void InitUserInfo(ErlArray array)
        {
            Uid = array.Value[0].GetValueString();
            Nickname = array.Value[1].GetValueString();
            Lv = StringUtils.Str2Int(array.Value[2].GetValueString());
            cacheLv = Lv;
            Exp = StringUtils.Str2Long(array.Value[3].GetValueString());
            VipLv = StringUtils.Str2Int(array.Value[4].GetValueString());
            MSGQuequeManager.Inst.VipCanFreeSpeedTime = VIPModel.Inst.GetCurrentBaseConfig().FreeSpeedTime;
            VipExp = StringUtils.Str2Long(array.Value[5].GetValueString());
            IconId = StringUtils.Str2Int(array.Value[6].GetValueString());
            Country = StringUtils.Str2Int(array.Value[7].GetValueString());
            IsShowHero = array.Value[8].GetValueString() == "1";
            IsShowVIP = array.Value[9].GetValueString() == "1";
            ErlArray resArray = array.Value[10] as ErlArray;
            for (int i = 0; resArray != null && i < resArray.Value.Length; i++)
            {
                ErlArray res = resArray.Value[i] as ErlArray;
                SyncCoinCount((ResType)GameUtils.GetResourceSid(res.Value[0].GetValueString()), StringUtils.Str2Long(res.Value[1].GetValueString()));
            }
            InitFinish = true;
        }

        /// <summary>
        /// [changes used, time of the last change].
        /// </summary>
        public void InitNickNameInfo(ErlArray array)
        {
            ChangeNickNameCount = StringUtils.Str2Int(array.Value[0].GetValueString());
            LastChangeNickNameStamp = StringUtils.Str2Int(array.Value[1].GetValueString());
        }

        /// <summary>
        /// [rank, salary taken today (1/0), highest rank paid, rank place].
        /// </summary>
        public void InitUserOfficial(ErlArray array)
        {
            OfficialLv = StringUtils.Str2Long(array.Value[0].GetValueString());
            IfGetSalary = array.Value[1].GetValueString() == "1";
            GetSalaryMaxOffice = StringUtils.Str2Long(array.Value[2].GetValueString());
            GetOfficiaRank = StringUtils.Str2Int(array.Value[3].GetValueString());
        }

        public void UpdateOfficalLv(int lv)
        {
            OfficialLv = lv;
        }

        /// <summary>
        /// The daily salary was taken.
        /// </summary>
        public void GetSalary()
        {
            IfGetSalary = true;
        }

        public void PraseTownDonateForServer(int count)
        {
            TownDonateCount = count;
        }

        public int GetTownMaxDonateCount()
        {
            return GetUserConfigByLevel(Lv).MapTownDonateCount;
        }

        /// <summary>
        /// The switched-off functions (Def.GMType numbers) pushed by the server.
        /// </summary>
        public void InitGMType(ErlArray array)
        {
            m_notOpenGM.Clear();
            for (int i = 0; array != null && i < array.Value.Length; i++)
            {
                m_notOpenGM.Add(StringUtils.Str2Int(array.Value[i].GetValueString()));
            }
        }

        public bool IsOpenGM(Def.GMType type)
        {
            return !m_notOpenGM.Contains((int)type);
        }

        public void SetGraphicsQuality(EGraphicsQuality quality)
        {
            GraphicsManager manager = AppMain.Instance.GetManager<GraphicsManager>();
            if (manager != null)
            {
                manager.GraphicsQuality = (int)quality;
            }
        }

        public int GetTecentCoin()
        {
            return m_nTecentCoin;
        }

        public int GetHasConsumeVIPIngot()
        {
            return m_nConsumeVIPIngot;
        }

        /// <summary>
        /// A recharge push: [awards, ingots counted for vip]. The awards are added to the player.
        /// </summary>
        public void ParsePushRecharge(ErlArray array)
        {
            List<AwardData> awards = ParseAward(array.Value[0] as ErlArray);
            m_nConsumeVIPIngot += StringUtils.Str2Int(array.Value[1].GetValueString());
            if (awards.Count > 0)
            {
                GetAwardManager.Instance.ShowGetAwardWindow(awards, AwardCloseType.AutoClose);
            }
        }

        public OtherPlayerInfoData GetPlayerInfoData()
        {
            OtherPlayerInfoData data = new OtherPlayerInfoData();
            data.uid = Uid;
            data.Nickname = Nickname;
            data.iconid = IconId;
            data.Lv = Lv;
            data.VipLv = VipLv;
            data.fightPower = cacheMaxFight.ToString();
            if (SociatySystemModel.Inst.HasSociaty())
            {
                data.armyGroupUid = SociatySystemModel.Inst.MySociatyData.Uid;
                data.armyGroupName = SociatySystemModel.Inst.MySociatyData.Name;
                data.armyGroupLogogramName = SociatySystemModel.Inst.MySociatyData.NameSX;
            }
            return data;
        }

        #region 等级
        public UserConfig GetUserConfigByLevel(int lv)
        {
            return ConfigManager.Instance.GetConfigFromDic<UserConfig>(lv);
        }

        public int MaxLv
        {
            get { return ConfigManager.Instance.GetConfigCount<UserConfig>(); }
        }

        /// <summary>
        /// Finds the first level above lv whose config the comparison ranks above lv's config
        /// (compare returns a positive number).
        /// </summary>
        public bool GetNextUserLvConfigProperty(int lv, Comparison<UserConfig> compare, out UserConfig next)
        {
            UserConfig cur = GetUserConfigByLevel(lv);
            for (int i = lv + 1; i <= MaxLv; i++)
            {
                next = GetUserConfigByLevel(i);
                if (next != null && compare(cur, next) > 0)
                {
                    return true;
                }
            }
            next = null;
            return false;
        }

        /// <summary>
        /// Exp gained within the current level.
        /// </summary>
        public long GetCurrentLVBeyond
        {
            get { return Exp; }
        }

        /// <summary>
        /// Exp the current level needs in all.
        /// </summary>
        public long GetCurrentLVSegment
        {
            get { return GetUserConfigByLevel(Lv).Exp; }
        }

        /// <summary>
        /// Progress within the level from 0 to 1.
        /// </summary>
        public float GetCurrenBeyondExp
        {
            get
            {
                long segment = GetCurrentLVSegment;
                return segment <= 0 ? 1f : Math.Min(1f, (float)GetCurrentLVBeyond / segment);
            }
        }

        public int GetHeroLvLimit()
        {
            return GetUserConfigByLevel(Lv).LevelLimit;
        }

        public int BattleRoleNum()
        {
            return GetUserConfigByLevel(Lv).battleRoleNumber;
        }

        public int PveRecoveryInterval
        {
            get { return GetUserConfigByLevel(Lv).PveRecoveryInterval; }
        }

        public int PvPRecoveryInterval
        {
            get { return GetUserConfigByLevel(Lv).PvpRecoveryInterval; }
        }

        public int GetMaxPvePoint()
        {
            return GetUserConfigByLevel(Lv).MaxPvePoint;
        }

        public int GetMaxPvpPoint()
        {
            return GetUserConfigByLevel(Lv).MaxPvpPoint;
        }

        /// <summary>
        /// "recommended / ours": the formation's power against what the target recommends, red
        /// when it falls short.
        /// </summary>
        public string GetStrengthCompare(int recommend, FormationData formation)
        {
            int fighting = formation == null ? 0 : formation.GetFighting();
            string text = fighting + "/" + recommend;
            return fighting >= recommend ? text : ColorTools.HandlerTextAddColor(ColorTools.red, text);
        }
        #endregion

        #region 货币与资源
        public long GetCoinCount(ResType type)
        {
            switch (type)
            {
                case ResType.Res_Pve:
                    return PvePoint;
                case ResType.Res_Pvp:
                    return PvpPoint;
                case ResType.Res_Flourish:
                    return FlourishPiont;
                case ResType.Res_Exp:
                    return Exp;
                case ResType.Res_VipExp:
                    return VipExp;
            }
            long count;
            return m_coinDic.TryGetValue(type, out count) ? count : 0;
        }

        /// <summary>
        /// Stamina caps come from the player's level, flourish from the flourish table and the
        /// other resources from the level's resource cap.
        /// </summary>
        public long GetCoinMaxCount(ResType type)
        {
            switch (type)
            {
                case ResType.Res_Pve:
                    return GetMaxPvePoint();
                case ResType.Res_Pvp:
                    return GetMaxPvpPoint();
                case ResType.Res_Flourish:
                    FlourishConfig config = ConfigManager.Instance.GetConfigFromDic<FlourishConfig>(1);
                    return config == null ? 0 : config.initValue;
            }
            return GetUserConfigByLevel(Lv).ResCountLimit;
        }

        public bool CheckCoinOverflow(ResType type, int add)
        {
            return GetCoinCount(type) + add > GetCoinMaxCount(type);
        }

        /// <summary>
        /// With isTips a shortage shows a floating tip (the premium currency offers recharge).
        /// </summary>
        public bool CheckCoinEnough(ResType type, long count, bool isTips = true, string noticeAdd = "")
        {
            if (GetCoinCount(type) >= count)
            {
                return true;
            }
            if (isTips)
            {
                if (type == ResType.Res_Rmb)
                {
                    GameUtils.ShowNoEnoughRmb();
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(GameUtils.GetResChineseNameByType(type) + Lang.get("BagManager_1") + noticeAdd);
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites a count with the server's total and announces the change.
        /// </summary>
        public void SyncCoinCount(ResType type, long count)
        {
            SetCoinCount(type, count, true);
        }

        public void AddCoinResource(ResType type, long count, bool isEvent = true)
        {
            SetCoinCount(type, GetCoinCount(type) + count, isEvent);
        }

        public void UseCoinResource(ResType type, long count)
        {
            SetCoinCount(type, Math.Max(0, GetCoinCount(type) - count), true);
        }

        /// <summary>
        /// Takes every resource in the list (costs the server confirmed).
        /// </summary>
        public void UseCoinResource(List<AwardData> costs)
        {
            for (int i = 0; costs != null && i < costs.Count; i++)
            {
                if (GameUtils.IdInEnum<ResType>((int)costs[i].sid))
                {
                    UseCoinResource((ResType)costs[i].sid, costs[i].num);
                }
            }
        }

        public void RemoveItemByAwardList(List<AwardData> costs)
        {
            for (int i = 0; costs != null && i < costs.Count; i++)
            {
                if (GameUtils.IdInEnum<ResType>((int)costs[i].sid))
                {
                    UseCoinResource((ResType)costs[i].sid, costs[i].num);
                }
                else
                {
                    BagManager.Inst.RemoveItemData(costs[i].sid, costs[i].num);
                }
            }
        }

        private void SetCoinCount(ResType type, long count, bool isEvent)
        {
            long offset = count - GetCoinCount(type);
            switch (type)
            {
                case ResType.Res_Pve:
                    PvePoint = (int)count;
                    break;
                case ResType.Res_Pvp:
                    PvpPoint = (int)count;
                    break;
                case ResType.Res_Flourish:
                    FlourishPiont = (int)count;
                    break;
                case ResType.Res_Exp:
                    Exp = count;
                    break;
                case ResType.Res_VipExp:
                    VipExp = count;
                    break;
                default:
                    m_coinDic[type] = count;
                    break;
            }
            if (isEvent)
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, type, (int)offset);
            }
        }

        /// <summary>
        /// type 1 reads a preview list ([type, sid, count] for props, [type, count, ...] for
        /// resources) without touching the player; any other type reads gained awards and adds
        /// them to the player and the bags.
        /// </summary>
        public List<AwardData> ParseAward(ErlArray array, int type = 2)
        {
            if (array == null)
            {
                return new List<AwardData>();
            }
            if (type != 1)
            {
                return BagManager.ParseErlToAwardDataList(array);
            }
            List<AwardData> list = new List<AwardData>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                ErlArray entry = array.Value[i] as ErlArray;
                if (entry == null || entry.Value.Length < 2)
                {
                    continue;
                }
                AwardData data = new AwardData();
                data.type = entry.Value[0].GetValueString();
                if (entry.Value.Length > 2 && GameUtils.GetTypeWithAwardType(data.type) != ObjectType.Resource)
                {
                    data.sid = StringUtils.Str2Long(entry.Value[1].GetValueString());
                    data.num = StringUtils.Str2Int(entry.Value[2].GetValueString());
                }
                else
                {
                    data.sid = GameUtils.GetResourceSid(data.type);
                    data.num = StringUtils.Str2Int(entry.Value[1].GetValueString());
                }
                list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// The server's resource totals ([award type name, count] each). A count that differs
        /// from ours is logged, and taken when needSync.
        /// </summary>
        public void CheckUserResForService(ErlArray array, bool needSync)
        {
            for (int i = 0; array != null && i < array.Value.Length; i++)
            {
                ErlArray entry = array.Value[i] as ErlArray;
                ResType type = (ResType)GameUtils.GetResourceSid(entry.Value[0].GetValueString());
                long count = StringUtils.Str2Long(entry.Value[1].GetValueString());
                if (GetCoinCount(type) != count)
                {
                    Log.Warning("resource " + type + " differs: " + GetCoinCount(type) + " / " + count);
                    if (needSync)
                    {
                        SyncCoinCount(type, count);
                    }
                }
            }
        }
        #endregion

        #region 繁荣度
        /// <summary>
        /// Current flourish and the time it last recovered.
        /// </summary>
        public void InitFlourish(int point, int lastRTime)
        {
            FlourishPiont = point;
            FlourishLastRTime = lastRTime;
        }

        /// <summary>
        /// Adds the flourish recovered since the last recovery, one point a recovery interval, up
        /// to the cap.
        /// </summary>
        public void UpdateFlourishPoint()
        {
            long max = GetCoinMaxCount(ResType.Res_Flourish);
            int interval = GetUserConfigByLevel(Lv).FlourishRecoveryInterval;
            if (FlourishPiont >= max || interval <= 0)
            {
                return;
            }
            int now = TimeKit.GetSecondTime();
            int add = (now - FlourishLastRTime) / interval;
            if (add > 0)
            {
                FlourishLastRTime += add * interval;
                SyncCoinCount(ResType.Res_Flourish, Math.Min(max, FlourishPiont + add));
            }
        }

        /// <summary>
        /// While flourish is below its cap it keeps recovering: checked once a second.
        /// </summary>
        public void ReStartDefenceWallEffectTimer()
        {
            TimerManager.RemoveTimer(OnFlourishTimer);
            TimerManager.AddTimer(1f, OnFlourishTimer);
        }

        private void OnFlourishTimer()
        {
            UpdateFlourishPoint();
            if (FlourishPiont >= GetCoinMaxCount(ResType.Res_Flourish))
            {
                TimerManager.RemoveTimer(OnFlourishTimer);
            }
        }
        #endregion

        #region 保护罩
        /// <summary>
        /// [shield on (1/0), end time in seconds]; an active shield goes into the Protect queue.
        /// </summary>
        public void InitProtectState(ErlArray array)
        {
            if (array == null || array.Value.Length < 2 || array.Value[0].GetValueString() != "1")
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(StringUtils.Str2Long(Uid), MSGQueueType.Protect);
                return;
            }
            int now = TimeKit.GetSecondTime();
            SetProtectQueue(now, StringUtils.Str2Int(array.Value[1].GetValueString()) - now);
        }

        public bool CheckIsProtectedState()
        {
            return MSGQuequeManager.Inst.GetMSGQueue(StringUtils.Str2Long(Uid), MSGQueueType.Protect) != null;
        }

        /// <summary>
        /// Attacking ends the shield.
        /// </summary>
        public void QuiteProtectedState()
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(StringUtils.Str2Long(Uid), MSGQueueType.Protect);
        }

        /// <summary>
        /// A shield item adds its seconds to the running shield, or starts one.
        /// </summary>
        public void UpdateProtectedStateMsgQueue(int addTime)
        {
            int now = TimeKit.GetSecondTime();
            MSGQueueItemData cur = MSGQuequeManager.Inst.GetMSGQueue(StringUtils.Str2Long(Uid), MSGQueueType.Protect);
            int left = cur == null ? 0 : MSGQuequeManager.Inst.GetMsgQueueDataLeftTime(MSGQueueType.Protect, cur.SID);
            SetProtectQueue(now, Math.Max(0, left) + addTime);
        }

        private void SetProtectQueue(int now, int remain)
        {
            long sid = StringUtils.Str2Long(Uid);
            if (remain <= 0)
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(sid, MSGQueueType.Protect);
                return;
            }
            MSGQueueItemData data = new MSGQueueItemData(MSGQueueType.Protect, sid, now, remain);
            if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Protect, sid, data))
            {
                MSGQuequeManager.Inst.AddToMSGQueue(data);
            }
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            TimerManager.RemoveTimer(OnFlourishTimer);
            inst = new PlayerModel();
        }
    }
}
