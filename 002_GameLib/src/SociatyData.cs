/*
 * Holds the client-side state of one guild: identity, experience and level, members, join
 * applications, event logs, technologies, occupied and contested cities, teams and join limits.
 * Most of it is filled from Erlang-term arrays sent by the server. The parse methods
 * (ParseBaseData, ParseOtherData, InitCityData, ParseSociatyTeamData, UpdateSociatyLog) write
 * fields by fixed array positions. Derived properties then compute level, caps and counts from
 * game config tables read through ConfigManager. Several methods write to
 * SociatySystemModel.Inst.MySociatyData, the player's own guild, rather than to this instance.
 * Static helpers build flag images and log text for the UI, changes other systems depend on are
 * announced through global events, and Quit resets the instance to a guild-less state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using HonorCore;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorCore.Config;
using HonorCore.Net;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{

	public class SociatyData
	{
        #region 基本属性
		/// <summary>
		/// 公会唯一标识
		/// </summary>
		public string Uid = "0";
		/// <summary>
		/// 公会名字(原有)
		/// </summary>
		public string Name;
		/// <summary>
		/// 公会名字(新扩展)
		/// </summary>
		public string NameSX;
        /// <summary>
        ///  图标资源
        /// </summary>
		public IconInfo IconInfoData = new IconInfo(0);
        /// <summary>
        /// 国籍
        /// </summary>
		public int Country=0;
        /// <summary>
		/// 公告
		/// </summary>
		public string privateNotice = "";
        /// <summary>
        /// 简介
        /// </summary>
        public string publicNotice = "";
		/// <summary>
		/// 公会经验
		/// </summary>
		private int m_Exp;
		/// <summary>
		/// 公会等级
		/// </summary>
		private int m_level;
		/// <summary>
		/// 公会影响力排名
		/// </summary>
		public int Rank;
		/// <summary>
		/// 会长uid
		/// </summary>
		public string masterUid;
		/// <summary>
		/// 会长名称
		/// </summary>
		public string masterName;
		/// <summary>
		///  公会人数
		/// </summary>
		private int _memberCount;
        /// <summary>
        /// 影响力颜色Id
        /// </summary>
        public long m_InfluenceColorId = -1;
        /// <summary>
        /// 公会科技等级
        /// </summary>
        private int m_techNumber;
        /// <summary>
        /// 公会城池数量
        /// </summary>
        private int mCityCount = 0;
        /// <summary>
        /// 公会阶段
        /// </summary>
        private int mCurSociatyStage = -1;
        /// <summary>
        /// 当前阶段配置
        /// </summary>
        private SociatySystemStageConfig mSystemStageConfig;
        /// <summary>
        /// 阶段列表
        /// </summary>
        public List<int> openTeamIDList = new List<int>();
        /// <summary>
        /// 最高阶段数量
        /// </summary>
		public int Sociaty_MaxStage = 5;
		/// <summary>
		/// 公会成员列表
		/// </summary>
		private List<SociatyMemberData> mMemberList = new List<SociatyMemberData>();
		/// <summary>
		/// 公会申请列表
		/// </summary>
		private List<SociatyMemberData> m_ApplyList = new List<SociatyMemberData>();
        /// <summary>
        /// 推荐加入的成员列表
        /// </summary>
        public List<SociatyMemberData> RecomendInvitationList = new List<SociatyMemberData>();
        /// <summary>
        /// 公会事件列表
        /// </summary>
        private Dictionary<SociatyLogType,List<string>> m_strLogList = new Dictionary<SociatyLogType, List<string>>();
        /// <summary>
		/// 公会领地科技
		/// </summary>
		public List<SociatyTecData> SociatyTecDataList = new List<SociatyTecData>();
        /// <summary>
		/// 占领城池数据列表
		/// </summary>
		public List<SociatyCityData> m_OccupatedCitySidList = new List<SociatyCityData>();
		/// <summary>
		/// 交战城池数据列表
		/// </summary>
		public List<SociatyCityData> m_BelligerencyCitySidList = new List<SociatyCityData>();
		/// <summary>
		/// 公会团队数据
		/// </summary>
		public Dictionary<long,SociatyTeamData> m_SociatyTeamDataDic = new Dictionary<long, SociatyTeamData>();
		/// <summary>
		/// 剩余的放弃城池次数
		/// </summary>
		public int RemainGiveUpCityCount = 1;
		/// <summary>
		/// 已贡献次数
		/// </summary>
		public int contributionTimes;
        /// <summary>
		/// 每日贡献奖励领取状态key-领取  value-是否领取过
		///         1-每日前5次开始贡献可全额领取1：1：2武器及盔皮碎片或资源                    武器  盔皮
		///         2-每日7-14次贡献可全额领取2：1：2武器及盔皮碎片或资源                      武器  盔皮
		///         3-每日15-20次贡献可全额领取4：1：2武器及盔皮碎片或资源                      武器  盔皮
		///         4-每日20次以后，本日贡献值达到总贡献上限时一次性领取下属贡献值40%资源        资源
		/// </summary>
		public Dictionary<int, int> ContributionTimesDic = new Dictionary<int, int>();
		/// <summary>
		/// 阶段怪物坐标
		/// </summary>
		public Vector2 monsterCoord;
		/// <summary>
		/// 阶段怪物id
		/// </summary>
		public long monsterID;
		/// <summary>
		/// 降阶时间
		/// </summary>
		public long downStageTime;
		/// <summary>
		/// 出征次数
		/// </summary>
		public int mSendFightCount;
		/// <summary>
		/// 是否正在发送降阶请求
		/// </summary>
		private bool isSendDown;
		/// <summary>
		/// 获取贡献奖励次数
		/// </summary>
		public int GetContributionLvAwardCount;
		/// <summary>
		/// 公会状态  0-未停用   1-停用   2-解散已建团队状态   3-解散并废弃团队状态
		/// </summary>
		public int State;
		/// <summary>
		/// 是否是主动退出公会
		/// </summary>
		private bool PositiveQuit;
		/// <summary>
		/// 退出公会的时间
		/// </summary>
		public long QuitTime;
		#endregion

		/// <summary>
		/// Cache for MaxLevel. The value -1 means the SociatySystemConfig count has not been read
		/// yet. The first MaxLevel read stores the count, and later reads reuse it without checking
		/// the config table again.
		/// </summary>
		private int maxLevel = -1;

		/// <summary>
		/// With isInit true, the constructor builds the tech list, fills PermissionsTypeIndex and
		/// registers the down-stage timer. With isInit false none of these happen, so
		/// SociatyTecDataList and PermissionsTypeIndex stay empty until InitTecData is called or
		/// the dictionary is filled elsewhere.
		/// </summary>
		public SociatyData(bool isInit = true)
		{
			if (isInit)
			{
				// The tech list must exist before any tech parse, because InitTecData(ErlArray)
				// and UpdateTecData only update entries that are already in the list.
				InitTecData();
				// Maps each of the 19 single-bit permission flags to a 1-based index. For example,
				// i = 2 gives flag 1 << 2 = 4, which is stored with index 3.
				// GetPermissionsListByPosition walks the same 19 bits.
				for (int i = 0; i < 19; i++)
				{
					PermissionsTypeIndex[(SociatyPermissionsType)(1 << i)] = i + 1;
				}

				// The timer callback watches downStageTime, which ParseBaseData sets from the
				// server. Once the current Unix time reaches it, one down-stage request is sent
				// for this guild's Uid.
				TimerManager.AddTimer(1, () => {
					if (downStageTime > 0)
					{
						//发送Net通知
						long nowTime = TimeKit.GetNowUnixTime();
						// downStageTime is cleared before sending, so later ticks skip the
						// request. isSendDown also blocks a second send until the net callback
						// runs. If ParseBaseData writes a new non-zero time while a request is
						// pending, the timer waits for the flag to clear.
						if (nowTime >= downStageTime)
						{
							if (isSendDown) return;
							downStageTime = 0;
							isSendDown = true;
							GameNetBase.getNet<SociatySystemNet>().SociatyDownStage(Uid, () => {
								// Clearing the flag only in the reply callback means that a
								// request that never answers keeps further down-stage requests
								// from being sent by this timer.
								isSendDown = false;
							});
						}
					}
				});
			}
		}

		/// <summary>
		/// 成员数量
		/// </summary>
		public int memberCount
		{
			// When members are loaded, the list count wins and is written back into _memberCount.
			// For example, with 12 members in MemberList and a stored server count of 15, the
			// getter returns 12. With an empty list, the count last set by a parse is returned.
			get
			{
				//内存中有成员数据时以其数量为准
				int currentCount = MemberList.Count;
				if (currentCount > 0)
					_memberCount = currentCount;
				return _memberCount;
			}
			set
			{
				// The setter only stores the value. The next get still replaces it whenever
				// MemberList is non-empty.
				_memberCount = value;
			}
		}

        /// <summary>
        /// 影响力取色
        /// </summary>
        public Color m_InfluenceColor
        {
            get
            {
                // -1 is the default id and means no influence color is assigned, so white is
                // returned without a config lookup.
                if (m_InfluenceColorId == -1) return Color.white;
                // For any other id a SociatyInfluenceColorConfig entry is read and its ShowColor
                // is returned directly, with no null check on the lookup.
                SociatyInfluenceColorConfig mSociatyInfluenceColorConfig = ConfigManager.Instance.GetConfigFromDic < SociatyInfluenceColorConfig>(m_InfluenceColorId);
                return mSociatyInfluenceColorConfig.ShowColor;
            }
        }

		#region  公会科技数据
        /// <summary>
		/// 公会科技等级
		/// </summary>
		public int TechNumber
		{
			get { return m_techNumber; }
			set { m_techNumber = value; }
		}
		#endregion

		#region 占领城池数据  interface

		/// <summary>
		/// 公会城池数量
		/// </summary>
		public int cityCount
		{
			get
			{
                // For the player's own guild, the count comes from the live occupied-city list, so
                // a city added through AddCityData shows up at once. For any other guild, it is
                // the number last stored by ParseOtherData.
                if (SociatySystemModel.Inst.HasSociaty() && Uid.Equals(SociatySystemModel.Inst.GetMySociatyUid()))
                {//自己的公会数量达到后台阶段数据改变时可以立即反映
                    return m_OccupatedCitySidList.Count;
                }
                return mCityCount;
			}
			// Storing here does not change what the own-guild branch of the getter returns.
			set { mCityCount = value; }
		}

		public int CurSociatyStage
		{
			get { return mCurSociatyStage; }
			set
			{
				// Setting the stage also loads its SociatySystemStageConfig and rebuilds
				// openTeamIDList from that config's openLockTeamID array. GetSociatyTeamNumber and
				// GetAdvanceLvTypeIcon read this cached config, so the stage must be set first.
				mCurSociatyStage = value;
				mSystemStageConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemStageConfig>(mCurSociatyStage);
				// The list is cleared before the config check, so a stage id with no config leaves
				// openTeamIDList empty instead of keeping the previous stage's team ids.
				openTeamIDList.Clear();
				if (mSystemStageConfig != null)
				{
					for (int i = 0; i < mSystemStageConfig.openLockTeamID.Length; i++)
					{
						int id = mSystemStageConfig.openLockTeamID[i];
						openTeamIDList.Add(id);
					}
				}
			}
		}
		public SociatySystemConfig config
		{
			get
			{
				// The level number itself is used as the config sid, so the SociatySystemConfig
				// table is keyed by guild level. MaxCityCount, MaxMemberCount, MaxEliteCount and
				// MaxVicPresidentCout all read through this lookup.
				return ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(Level);
			}
		}
		public SociatySystemStageConfig GetSociatySystemStageConfig(int sid)
		{
			return ConfigManager.Instance.GetConfigFromDic<SociatySystemStageConfig>(sid);
		}
		#endregion

		#region 公会成员数据  interface
		/// <summary>
		/// 成员数据
		/// </summary>
		public List<SociatyMemberData> MemberList
		{
			// The setter swaps in the caller's list object as it is. memberCount, the position
			// counters and the member lookups all read whatever list is assigned here.
			set { mMemberList = value; }
			get { return mMemberList; }
		}
		#endregion

		#region 公会事件数据  interface
		/// <summary>
		/// 公会事件列表
		/// </summary>
		public Dictionary<SociatyLogType, List<string>> LogInfoDic
		{
			get
			{
				// Returns the stored dictionary itself, so clearing it, as Quit does, also empties
				// what earlier callers hold.
				return m_strLogList;
			}
		}
		#endregion

		#region 公会冷却时间 interface

		/// <summary>
		/// 成员列表刷新时间
		/// </summary>
		public long JoinCDTime
		{
			get
			{
				// The value is a fixed 24 hours in seconds (60 × 60 × 24 = 86400) and does not
				// depend on any guild state.
				return 60 * 60 * 24;
			}
		}
		#endregion

		#region 是否是开服三天内
		public bool OpenServerThreeDay
		{
			get
			{
				// Compares the elapsed time since CommonModel.Inst.ServerStartTime with 259200
				// seconds, which is 3 × 86400. The boundary counts as inside, so exactly three
				// days after start still returns true.
				long nowTime = TimeKit.GetNowUnixTime();
				long k = nowTime - CommonModel.Inst.ServerStartTime;
				return k <= 259200;
			}
		}
		#endregion

		#region 公会等级与成员上限
		/// <summary>
		/// 副会长职位的最大编号
		/// </summary>
		private const int VicePresidentMaxPosition = 7;

		/// <summary>
		/// 可占领城池上限
		/// </summary>
		public int MaxCityCount
		{
			get
			{
				// The base cap from the current level's config is passed through the
				// attribute-bonus model for Sociaty_Occupy_CityNum, and the result is truncated to
				// int.
				return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(config.MaxCityCount, AddAttrType.Sociaty_Occupy_CityNum);
			}
		}

		/// <summary>
		/// 公会等级 根据经验计算
		/// </summary>
		public int Level
		{
			get
			{
				// Level has two sources. While m_Exp is 0, the value stored in m_level is used
				// (set by ParseOtherData, Quit or the setter), defaulting to 1. Otherwise the
				// level is computed from experience against the config thresholds.
				int lv = 1;
				if (m_Exp.Equals(0))
				{
					if (m_level.Equals(0))
					{
						m_level = lv;
					}
					return m_level;
				}
				// The configs are walked in the sid order returned by GetConfigSidDic, and the
				// level goes up once for each threshold the experience has reached. For example,
				// with thresholds 100, 300 and 600 and m_Exp = 350, the level goes 1 → 2 → 3 and
				// stops at 600, so it returns 3. With m_Exp = 50 it stops at once and returns 1.
				long[] sidArr = ConfigManager.Instance.GetConfigSidDic<SociatySystemConfig>();
				for (int i = 0; i < sidArr.Length; i++)
				{
					SociatySystemConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(sidArr[i]);
					if (m_Exp < levelConfig.exp)
					{
						break;
					}
					lv++;
				}
				// Caps the result at the number of config rows. When experience reaches every
				// threshold, lv would be one above the row count and is brought back down to it.
				if (lv >= sidArr.Length)
				{
					lv = sidArr.Length;
				}
				return lv;
			}
			set
			{
				// Only m_level is stored. The value shows through the getter only while m_Exp is
				// 0, because any non-zero experience makes the getter compute the level from
				// config.
				m_level = value;
			}
		}

		/// <summary>
		/// 公会经验
		/// </summary>
		public int Exp
		{
			get { return m_Exp; }
			set
			{
				// Raw experience is stored first, so that IsMaxLevel, through Level, sees the new
				// value. At max level the experience is then clamped to the exp of the config with
				// sid (count − 1). ParseBaseData writes m_Exp directly and skips this clamp.
				m_Exp = value;
				if (IsMaxLevel)
				{
					int count = ConfigManager.Instance.GetConfigCount<SociatySystemConfig>();
					m_Exp = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(count - 1).exp;
				}
			}
		}

		/// <summary>
		/// 当前等级已获得的经验
		/// </summary>
		public int CurrentLvExp
		{
			get
			{
				// Experience within the current level is the total minus the previous level's
				// threshold. For example, at level 3 with the level-2 config exp of 300 and m_Exp
				// of 350, this returns 50. At level 1 the whole total is returned.
				int lv = Level;
				if (lv.Equals(1))
				{
					return m_Exp;
				}
				SociatySystemConfig lastConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv - 1);
				// At max level the getter also writes the previous threshold back into m_Exp.
				// Reading this property therefore changes Exp and can lower the value that Level
				// computes afterwards.
				if (IsMaxLevel)
				{
					m_Exp = lastConfig.exp;
					return m_Exp;
				}
				return m_Exp - lastConfig.exp;
			}
		}

		/// <summary>
		/// 升到下一级所需经验
		/// </summary>
		public int NextExp
		{
			get
			{
				// Returns the size of the current level's band. At level 1 that is config 1's exp.
				// Otherwise it is config(lv).exp − config(lv − 1).exp, for example 600 − 300 = 300
				// at level 3. At max level the previous threshold is returned instead, which
				// matches CurrentLvExp there, so a progress bar reads full.
				int lv = Level;
				if (lv.Equals(1))
				{
					return ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv).exp;
				}
				SociatySystemConfig lastConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv - 1);
				if (IsMaxLevel)
				{
					return lastConfig.exp;
				}
				SociatySystemConfig currConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv);
				return currConfig.exp - lastConfig.exp;
			}
		}

		/// <summary>
		/// 是否已达最高等级
		/// </summary>
		public bool IsMaxLevel
		{
			// Compares the computed Level with the config row count that MaxLevel caches.
			get { return Level >= MaxLevel; }
		}

		/// <summary>
		/// 公会最高等级
		/// </summary>
		public int MaxLevel
		{
			get
			{
				if (maxLevel == -1)
				{
					maxLevel = ConfigManager.Instance.GetConfigCount<SociatySystemConfig>();
				}
				return maxLevel;
			}
		}

		/// <summary>
		/// 成员数量上限
		/// </summary>
		public int MaxMemberCount
		{
			get
			{
				// The member cap is the current level's maxMember passed through the
				// Sociaty_Member_Num attribute bonus and truncated. IsFullOfMember and both
				// position caps derive from this value.
				return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(config.maxMember, AddAttrType.Sociaty_Member_Num);
			}
		}

		/// <summary>
		/// 成员是否已满
		/// </summary>
		public bool IsFullOfMember
		{
			// Uses the loaded member list, not memberCount, so it returns false while no members
			// are loaded, because the list count is 0.
			get { return MemberList.Count >= MaxMemberCount; }
		}

		/// <summary>
		/// 副会长数量
		/// </summary>
		public int VicPresidentCout
		{
			get
			{
				// A member counts as a vice president when the numeric value of its position lies
				// in 1..VicePresidentMaxPosition (7). VicPresidentList and VicPresidentTypeList
				// use the same range test.
				int count = 0;
				for (int i = 0; i < MemberList.Count; i++)
				{
					int position = (int)MemberList[i].Position;
					if (position > 0 && position <= VicePresidentMaxPosition)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// 精英数量
		/// </summary>
		public int EliteCount
		{
			get
			{
				// Counts only members whose position is exactly Elite. MaxEliteCount gives the cap
				// to compare against.
				int count = 0;
				for (int i = 0; i < MemberList.Count; i++)
				{
					if (MemberList[i].Position == SociatyPositionType.Elite)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// 副会长列表
		/// </summary>
		public List<SociatyMemberData> VicPresidentList()
		{
			// Returns a new list of the vice-president member objects, in MemberList order.
			// Changing the returned list does not change the members.
			List<SociatyMemberData> list = new List<SociatyMemberData>();
			for (int i = 0; i < MemberList.Count; i++)
			{
				int position = (int)MemberList[i].Position;
				if (position > 0 && position <= VicePresidentMaxPosition)
				{
					list.Add(MemberList[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// 已有副会长的职位列表
		/// </summary>
		public List<SociatyPositionType> VicPresidentTypeList()
		{
			// Returns the distinct vice-president positions already taken, for example to see
			// which of the seven slots are still free.
			List<SociatyPositionType> list = new List<SociatyPositionType>();
			for (int i = 0; i < MemberList.Count; i++)
			{
				int position = (int)MemberList[i].Position;
				if (position > 0 && position <= VicePresidentMaxPosition)
				{
					list.Add(MemberList[i].Position);
				}
			}
			return list;
		}

		/// <summary>
		/// 精英数量上限
		/// </summary>
		public int MaxEliteCount
		{
			get
			{
				// Integer division of the member cap by the level's EliteCoefficient. For example,
				// a cap of 50 with coefficient 10 allows 5 elites, and a cap of 49 allows 4.
				return MaxMemberCount / config.EliteCoefficient;
			}
		}

		/// <summary>
		/// 副会长数量上限
		/// </summary>
		public int MaxVicPresidentCout
		{
			get
			{
				// One vice president is always allowed, plus one for each full maxFuHuiZhang
				// members of capacity, capped at seven slots. For example, a cap of 50 with
				// maxFuHuiZhang 20 gives 1 + 2 = 3.
				int count = 1 + MaxMemberCount / config.maxFuHuiZhang;
				if (count > VicePresidentMaxPosition)
				{
					count = VicePresidentMaxPosition;
				}
				return count;
			}
		}

		/// <summary>
		/// 会长数据
		/// </summary>
		public SociatyMemberData President
		{
			get
			{
				// Returns the first member whose position is President, or null when members are
				// not loaded or none holds that position.
				for (int i = 0; i < MemberList.Count; i++)
				{
					if (MemberList[i].Position == SociatyPositionType.President)
					{
						return MemberList[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 会长三天未登录时显示召唤
		/// </summary>
		public bool ShowCall
		{
			get
			{
				SociatyMemberData president = President;
				// A missing president, or a LastLoginTime of 0, is treated as unknown and hides
				// the call button instead of counting from the Unix epoch.
				if (president == null || president.LastLoginTime.Equals(0L))
				{
					return false;
				}
				long offlineTime = TimeKit.GetNowUnixTime() - president.LastLoginTime;
				// 259200 seconds is three days (3 × 86400), and the boundary counts, so exactly
				// three days offline shows the call.
				return offlineTime >= 259200;
			}
		}
		#endregion

		#region 解析数据
		/// <summary>
		/// 公会基础数据
		/// </summary>
		/// <param name="erlArray"></param>
		public void ParseBaseData(ErlArray erlArray)
		{
			int index = 0;
			// The base-data array is read by fixed positions: 0–2 name and master, 3 experience, 4
			// icon, 5 country, 6 member count, 7 stage, 8–9 notices, 10 rank, 12 state, 13
			// contribution times, 14 award count, 15 position permissions, 16 tech entries, 17
			// tech level, 18 monster, 19 down-stage time, 20 sorties and 21 extended name. A
			// shorter array throws an index error partway through, leaving earlier fields already
			// updated.
			Name = erlArray.Value[0].GetValueString();
			masterUid = erlArray.Value[1].GetValueString();
			masterName = erlArray.Value[2].GetValueString();
			// Written straight to the backing field, so the max-level clamp in the Exp setter does
			// not run, and Level is computed from this raw value.
			m_Exp = int.Parse(erlArray.Value[3].GetValueString());
			IconInfoData = new IconInfo(StringUtils.Str2Long(erlArray.Value[4].GetValueString()));
			Country = int.Parse(erlArray.Value[5].GetValueString());
			memberCount = int.Parse(erlArray.Value[6].GetValueString());
			// Goes through the CurSociatyStage setter, so the stage config and openTeamIDList are
			// refreshed as part of parsing.
			CurSociatyStage = StringUtils.ToInt(erlArray.Value[7].GetValueString());
			privateNotice = erlArray.Value[8].GetValueString();
			publicNotice = erlArray.Value[9].GetValueString();
            Rank = int.Parse(erlArray.Value[10].GetValueString());
            index++;
			State = int.Parse(erlArray.Value[12].GetValueString());
            contributionTimes = int.Parse(erlArray.Value[13].GetValueString());
            // The contribution count is also copied into the shared model, so the model and this
            // object both hold the value from this parse.
            SociatySystemModel.Inst.CurDonateNum=contributionTimes;
            GetContributionLvAwardCount = StringUtils.Str2Int(erlArray.Value[14].GetValueString());
            ErlArray positionPermissionsArray = erlArray.Value[15] as ErlArray;
            // Position names are rebuilt from scratch on each parse, in the order of the server
            // entries. Each entry is [position type, custom name, permission bits].
            SociatySystemModel.Inst.PositionNameList.Clear();
            for (int i = 0; i < positionPermissionsArray.Value.Length;i++)
            {
                ErlArray everyData = positionPermissionsArray.Value[i] as ErlArray;
                var type = (SociatyPositionType)StringUtils.ToInt(everyData.Value[0].GetValueString());
                string name = everyData.Value[1].GetValueString();
                int permission = StringUtils.ToInt(everyData.Value[2].GetValueString());
                // A localized default name, keyed by the entry's index, is added first. It is
                // replaced just below when the server supplies a non-empty custom name. The name
                // list is indexed by entry order, while the permission dictionary is keyed by
                // position type.
                SociatySystemModel.Inst.PositionNameList.Add(Lang.@get("SociatySystemModel_" + i));
                // The dictionary is assigned, not cleared. Positions missing from this array keep
                // the permission bits they had from an earlier parse.
                SociatySystemModel.Inst.SociatyPermissionsDic[type] = permission;

                if (!string.IsNullOrEmpty(name)) SociatySystemModel.Inst.PositionNameList[i] = name;
            }
			ErlArray teamInfo = erlArray.Value[16] as ErlArray;
			// The tech entries reset every tech level and team and then apply the server values.
			// This also dispatches the SocialTech attribute recalculation event.
			InitTecData(teamInfo);
			TechNumber = StringUtils.ToInt(erlArray.Value[17].GetValueString());
			ErlArray monsterData = erlArray.Value[18] as ErlArray;
			// Element 18 is a pair: the stage monster's map coordinate string, converted to a
			// Vector2 by MapUtils.StrToUV, and the monster id.
			monsterCoord = MapUtils.StrToUV(monsterData.Value[0].GetValueString());
			monsterID = StringUtils.ToLong(monsterData.Value[1].GetValueString());
			// A non-zero value arms the constructor's timer, which sends the down-stage request
			// once this Unix time is reached.
			downStageTime = StringUtils.ToLong(erlArray.Value[19].GetValueString());
			mSendFightCount = StringUtils.ToInt(erlArray.Value[20].GetValueString());
			NameSX = erlArray.Value[21].GetValueString();
		}

		/// <summary>
		/// 是否有权限状态
		/// </summary>
		/// <param name="positionType">职位</param>
		/// <param name="permissionsType">权限类型</param>
		/// <returns></returns>
		public bool StatusCheck(SociatyPositionType positionType, SociatyPermissionsType permissionsType)
		{
			// A position with no entry in the permissions dictionary has no permissions.
			if (SociatySystemModel.Inst.SociatyPermissionsDic.ContainsKey(positionType))
			{
				// Each position's permissions are one bit mask. The check needs every bit of the
				// asked type to be set. For example, with a mask of 11 (binary 1011), type 2 gives
				// 11 & 2 = 2 and returns true, and type 4 gives 11 & 4 = 0 and returns false.
				uint permissions = (uint)SociatySystemModel.Inst.SociatyPermissionsDic[positionType];
				uint p = (uint) permissionsType;
				//checkout bin value is 1 or 0
				return (permissions & p) == p;
			}
			return false;
		}

		/// <summary>
		/// 获取某职位拥有的权限列表
		/// </summary>
		/// <returns></returns>
		public List<SociatyPermissionsType> GetPermissionsListByPosition(SociatyPositionType mPositionType)
		{
			// Tests each single-bit flag from 1 << 0 to 1 << 18 with StatusCheck and returns the
			// granted ones in ascending bit order. With a mask of 5 it returns the flags 1 and 4.
			List<SociatyPermissionsType> tempList = new List<SociatyPermissionsType>();
			for (int i = 0; i < 19; i++)
			{
				bool state = StatusCheck(mPositionType, (SociatyPermissionsType) (1 << i));
				if (state)
				{
					tempList.Add((SociatyPermissionsType)(1 << i));
				}
			}
			return tempList;
		}

		/// <summary>
		/// 公会其他数据
		/// </summary>
		/// <param name="erlArray"></param>
        public void ParseOtherData(ErlArray erlArray)
		{
			// Other-guild data is read in order: name, extended name, master uid and name, level,
			// icon, country, member count, city count, public notice, rank, stage and a join-limit
			// sub-array. Experience is not part of this layout.
			int index = 0;
			Name = erlArray.Value[index++].GetValueString();
			NameSX = erlArray.Value[index++].GetValueString();
			masterUid = erlArray.Value[index++].GetValueString();
			masterName = erlArray.Value[index++].GetValueString();
			// Goes through the Level setter, which only stores m_level. The parsed level therefore
			// shows only while m_Exp is still 0, as it is for a fresh instance.
			Level = int.Parse(erlArray.Value[index++].GetValueString());
			IconInfoData = new IconInfo(StringUtils.Str2Long(erlArray.Value[index++].GetValueString()));
            Country = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
			memberCount = int.Parse(erlArray.Value[index++].GetValueString());
			// Stored in mCityCount. If this object is the player's own guild, the cityCount getter
			// returns the occupied-list count instead.
			cityCount = int.Parse(erlArray.Value[index++].GetValueString());
			publicNotice = erlArray.Value[index++].GetValueString();
			Rank = int.Parse(erlArray.Value[index++].GetValueString());
            CurSociatyStage = StringUtils.ToInt(erlArray.Value[index++].GetValueString());
			ErlArray limitArray = erlArray.Value[index++] as ErlArray;
			// The last element is the three-value limit array described at InitSociatyLimit.
			InitSociatyLimit(limitArray);
		}

		/// <summary>
		/// 更新公会事件数据
		/// </summary>
		/// <param name="type">公会事件类型</param>
		/// <param name="array">公会事件内容数组</param>
		public void UpdateSociatyLog(SociatyLogType type, ErlArray array)
		{
			// A list is created for a new log type so the Clear and Add calls below always have a
			// target. The list object is kept between updates, so callers holding it from
			// GetSociatyLogByType see the new contents.
			if (!m_strLogList.ContainsKey(type))
			{
				m_strLogList[type] = new List<string>();
			}
			m_strLogList[type].Clear();
			// Each entry replaces the old log text for this type. Entries that ParseLog turns into
			// an empty string, such as unknown type codes or a donation whose town level has no
			// config, are dropped.
			for (int i = 0; i < array.Value.Length; i++)
			{
				string logTxt = ParseLog(array.Value[i] as ErlArray);
				if (!string.IsNullOrEmpty(logTxt))
				{
					m_strLogList[type].Add(logTxt);
				}
			}
		}

		/// <summary>
		/// 获取公会事件列表
		/// </summary>
		public List<string> GetSociatyLogByType(SociatyLogType type)
		{
			// Asking for a type that was never loaded stores and returns an empty list. That same
			// list is later refilled by UpdateSociatyLog.
			if (!m_strLogList.ContainsKey(type))
			{
				m_strLogList[type] = new List<string>();
			}
			return m_strLogList[type];
		}

		/// <summary>
		/// 解析事件日志
		/// </summary>
		/// <param name="erlArray"></param>
		/// <returns></returns>
		public static string ParseLog(ErlArray erlArray)
		{
			// Each log entry starts with a numeric type code, followed by type-specific fields.
			// The result is the localized text, then "$", then a time field, which the caller
			// splits. An unrecognised code returns the empty string.
			string log = string.Empty;
			// After the type code is read, index is 1. Only the 403 and 404 branches read on from
			// it; the other branches use fixed positions.
			int index = 0;
			int type = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());

			if (type.Equals(101)) //申请加入公会
			{
				// Join request: element 1 is put into the text and element 2 is the time.
				log = Lang.@get("SociatyData_2", erlArray.Value[1].GetValueString()) + "$" + erlArray.Value[2].GetValueString();
			}
			else if (type.Equals(102)) //接受成员加入
			{
				// Accepted member: element 1 and the position name from element 2 go into the text
				// with the member name from element 3, and element 4 is the time.
				int position = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
				string memberName = erlArray.Value[3].GetValueString();
				string positionStr = SociatySystemModel.Inst.GetPositionName((SociatyPositionType)position);
				log = Lang.@get("SociatyData_3", erlArray.Value[1].GetValueString(), positionStr, memberName) + "$" + erlArray.Value[4].GetValueString();
			}
			else if (type.Equals(103)) //退出公会
			{
				log = Lang.@get("SociatyData_4", erlArray.Value[1].GetValueString()) + "$" + erlArray.Value[2].GetValueString();
			}
			else if (type.Equals(104)) //权限升级
			{
                string name = erlArray.Value[1].GetValueString();
                SociatyPositionType oldPositionType = (SociatyPositionType)StringUtils.Str2Int( erlArray.Value[2].GetValueString());
                SociatyPositionType newPositionType = (SociatyPositionType)StringUtils.Str2Int( erlArray.Value[3].GetValueString());
                string oldPostionName = SociatySystemModel.Inst.GetPositionName(oldPositionType);
                string newPosionName = SociatySystemModel.Inst.GetPositionName(newPositionType);

                // Position change: demotion to Normal uses the text naming the old position. Any
                // other new position is named by looking up element 3 again through the long
                // overload of GetPositionName.
                if (newPositionType==SociatyPositionType.Normal)
                {
                    log = Lang.@get("SociatyData_22", name, oldPostionName) + "$" + erlArray.Value[4].GetValueString();
                }
                else
                {
				    log = Lang.@get("SociatyData_5", name, SociatySystemModel.Inst.GetPositionName(StringUtils.Str2Long(erlArray.Value[3].GetValueString()))) + "$" + erlArray.Value[4].GetValueString();
                }
			}
			else if (type.Equals(105)) //权限降级
			{
				string name  = erlArray.Value[1].GetValueString();
				// Element 2 is resolved to a position name, and element 3 is shown inside the
				// text. The time after "$" comes from element 4.
				string position = SociatySystemModel.Inst.GetPositionName(StringUtils.Str2Long(erlArray.Value[2].GetValueString()));
				string time = erlArray.Value[3].GetValueString();
				log = Lang.@get("SociatyData_6", name,position,time) + "$" + erlArray.Value[4].GetValueString();
			}
            else if (type.Equals(201))//占领城镇
            {
                string name = erlArray.Value[1].GetValueString();
                int townSID = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                // Town capture uses elements 1–3 and 5; element 4 is not read. The town name comes
                // from MapTownModel by town sid.
                int occupyPlaceSid = StringUtils.Str2Int(erlArray.Value[5].GetValueString());
                string time = erlArray.Value[6].GetValueString();

                string townName = MapTownModel.Instance.GetTownName(townSID);
                string tips = Lang.@get("SociatyData_7", name, townName, townLv, occupyPlaceSid);
                log = tips + "$" + time;
            }
            else if (type.Equals(301))//捐赠资源
            {
                string name = erlArray.Value[1].GetValueString();
                int townSid = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                // A donation needs the town-level config. If it is missing, the entry returns an
                // empty string and UpdateSociatyLog drops it.
                MapTownLvConfig townLvConfig = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(townLv);
                if (townLvConfig == null) return "";
                int donateSid = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                // DonateSids, DonateResType and DonateResNum are parallel arrays: the donated
                // sid's position in the first picks the resource type and amount from the other
                // two.
                var donateIndex = new List<int>(townLvConfig.DonateSids).IndexOf(donateSid);
                long resType = townLvConfig.DonateResType[donateIndex];
                int value = townLvConfig.DonateResNum[donateIndex];
                string resName = Lang.@get("Resource_name" + resType);
                string time = erlArray.Value[5].GetValueString();
                 string townName = MapTownModel.Instance.GetTownName(townSid);
                string tips = Lang.@get("SociatyData_8", name, townName, townLv, resName, value);

                log = tips + "$" + time;
            }
            else if (type.Equals(401))//组队占领
            {
                // Element 1 is a flag that picks between two texts for the same town data:
                // SociatyData_9 when true and SociatyData_10 when false.
                bool dominate = StringUtils.Str2Bool(erlArray.Value[1].GetValueString());
                string name = erlArray.Value[2].GetValueString();
                int townSid = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                string time = erlArray.Value[5].GetValueString();
                string townName = MapTownModel.Instance.GetTownName(townSid);
                string townType = MapTownModel.Instance.GetTownTypeName(townSid);
                string tips = "";
                if (dominate)
                {
                    tips = Lang.@get("SociatyData_9", name, townType, townName, townLv);
                }
                else
                {
                    tips = Lang.@get("SociatyData_10", name, townType, townName, townLv);
                }

                log = tips + "$" + time;
            }
            else if (type.Equals(402))//个人驻兵
            {
                bool onGuard = StringUtils.Str2Bool(erlArray.Value[1].GetValueString());//true加入 false 离开
                string name = erlArray.Value[2].GetValueString();
                int townSid = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                // Element 5 is negated, so true on the wire gives isVice = false. When joining,
                // the text suffix is SociatyData_13 for isVice false and SociatyData_15 for isVice
                // true. Leaving always uses SociatyData_14.
                bool isVice = !StringUtils.Str2Bool(erlArray.Value[5].GetValueString());//isMaster
                string time = erlArray.Value[6].GetValueString();

                string townName = MapTownModel.Instance.GetTownName(townSid);
                int _townType = MapTownModel.Instance.GetTownType(townSid);
                string townType = MapTownModel.Instance.GetTownTypeName(townSid);
                string tips = "";

                tips = Lang.@get("SociatyData_12", townType,townName,townLv);
                if (onGuard)
                {
                    if (!isVice)
                    {
                        tips += Lang.@get("SociatyData_13");
                    }
                    else
                    {
                        tips += Lang.@get("SociatyData_15");
                    }
                }
                else
                {
                     tips += Lang.@get("SociatyData_14");
                }
                log = tips + "$" + time;
            }
            else if (type.Equals(403))//团队占领
            {
                // Team capture reads elements 1–5 in order through index: town sid, town level,
                // team leader name, position id and time. The text is built by concatenation
                // around two localized parts.
                int townSid = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
                string legatusName = erlArray.Value[index++].GetValueString();
                string officeName = SociatySystemModel.Inst.GetPositionName(StringUtils.Str2Long(erlArray.Value[index++].GetValueString()));
                string time = erlArray.Value[index++].GetValueString();
                string townName = MapTownModel.Instance.GetTownName(townSid);
                int _townType = MapTownModel.Instance.GetTownType(townSid);
                string townType = MapTownModel.Instance.GetTownTypeName(townSid);

                string tips=officeName+legatusName+Lang.@get("SociatyData_23")+townType+townName +"Lv."+ townLv  +Lang.@get("SociatyData_24");
                log = tips + "$" + time;
            }
            else if (type.Equals(404))//团队驻兵
            {
                // Team garrison has the same five-field layout as team capture, but it formats one
                // localized template instead of concatenating.
                int townSid = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
                int townLv = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
                string legatusName = erlArray.Value[index++].GetValueString();
                string officeName = SociatySystemModel.Inst.GetPositionName(StringUtils.Str2Long(erlArray.Value[index++].GetValueString()));
                string time = erlArray.Value[index++].GetValueString();
                string townName = MapTownModel.Instance.GetTownName(townSid);
                int _townType = MapTownModel.Instance.GetTownType(townSid);
                string townType = MapTownModel.Instance.GetTownTypeName(townSid);

                string tips = Lang.@get("SociatyData_25", officeName, legatusName, townType, townName, townLv);
                log = tips + "$" + time;             
            }
            else if (type.Equals(501))//权限删除
            {
                string name = erlArray.Value[1].GetValueString();
                string postion = SociatySystemModel.Inst.GetPositionName((SociatyPositionType)StringUtils.Str2Int(erlArray.Value[2].GetValueString()));
                int onePermission=StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                string time = erlArray.Value[4].GetValueString();
                string tips = "";
                // Permission removal: a zero in element 3 selects the SociatyData_17 text and any
                // other value selects SociatyData_16.
                if (onePermission == 0)
                {
                    tips = Lang.@get("SociatyData_17", postion, name);
                }else
                {
                    tips = Lang.@get("SociatyData_16", postion, name);
                }
                log = tips + "$" + time;
            }
            else if (type.Equals(502))//权限设置
            {
                string name = erlArray.Value[1].GetValueString();
                string postion = SociatySystemModel.Inst.GetPositionName((SociatyPositionType)StringUtils.Str2Int(erlArray.Value[2].GetValueString()));
                int onePermission = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                int firstCombination = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                int secondCombination = StringUtils.Str2Int(erlArray.Value[5].GetValueString());
                string time = erlArray.Value[6].GetValueString();
                string tips = "";
                // The checks run in order: zero onePermission, then both combinations positive,
                // then only the first, then only the second. The remaining case reuses the zero
                // text. For example, first = 2 and second = 0 picks SociatyData_20 with 2.
                if (onePermission == 0)
                {
                    tips = Lang.@get("SociatyData_18", postion, name);
                }
                else if (firstCombination > 0 && secondCombination > 0)
                {
                    tips = Lang.@get("SociatyData_19", postion, name, firstCombination, secondCombination);
                }
                else if (firstCombination > 0)
                {
                    tips = Lang.@get("SociatyData_20", postion, name, firstCombination);
                }
                else if (secondCombination > 0)
                {
                    tips = Lang.@get("SociatyData_21", postion, name, secondCombination);
                }
                else
                {
                    tips = Lang.@get("SociatyData_18", postion, name);
                }
                log = tips + "$" + time;
            }
            else if (type.Equals(503))//阅兵
            {
                string postion = SociatySystemModel.Inst.GetPositionName((SociatyPositionType)StringUtils.Str2Int(erlArray.Value[1].GetValueString()));
                string day = erlArray.Value[2].GetValueString();
                string month = erlArray.Value[3].GetValueString();
                // Parade: elements 2 and 3 are inserted as they are, while element 4 is wrapped by
                // the Common_Level_4 language entry before formatting.
                string year = Lang.@get("Common_Level_4", erlArray.Value[4].GetValueString());
                string time = erlArray.Value[5].GetValueString();
                string tips = "";
                tips = Lang.@get("SociatyData_26", postion, day, month, year);
                log = tips + "$" + time;
            }
            else if (type.Equals(504))//科技升级
            {
                string name = "";
                string actor = erlArray.Value[2].GetValueString();
                long sid = StringUtils.ToLong(erlArray.Value[3].GetValueString());
                // The tech name is read from the player's own guild tech list, not from any
                // instance data, so the sid must be present there. Element 5 goes into the text,
                // and element 6 is the time after "$".
                string stname = SociatySystemModel.Inst.MySociatyData.GetTecData(sid).config.name;
                string level = Lang.@get("Common_Level_4", erlArray.Value[4].GetValueString());
                string stlevel = stname + level;
                string time = erlArray.Value[5].GetValueString();
                string logTime = erlArray.Value[6].GetValueString();
                string tips = "";
                tips = Lang.@get("SociatyData_27", name, actor, stlevel, time);
                log = tips + "$" + logTime;
            }
            else if (type.Equals(505))//后台提升阶段完成日志
            {
                int sid = StringUtils.ToInt(erlArray.Value[1].GetValueString());
                int stage = StringUtils.ToInt(erlArray.Value[2].GetValueString());
                string timestap = erlArray.Value[3].GetValueString();
                // Stage raise finished: the stage number picks a "SociatyStage" language key, and
                // element 1 picks which "SociatyBeginStageTips" key wraps it.
                string stageStr = Lang.@get("SociatyStage" + stage);
                string tips = Lang.@get("SociatyBeginStageTips" + sid, stageStr);

                log = tips + "$" + timestap;
            }
            //后台提升阶段开始前的通知
            else if (type.Equals(506))
            {
                long sid = StringUtils.ToLong(erlArray.Value[1].GetValueString());
                int stage = StringUtils.ToInt(erlArray.Value[2].GetValueString());
                string pos = erlArray.Value[3].GetValueString();
                string timestap = erlArray.Value[4].GetValueString();

                // The monster position string is converted to map coordinates and shown as "x,y".
                // The monster's name is read from MapMonsterConfig by element 1.
                Vector2 uv = MapUtils.StrToUV(pos);
                string xy = "" + uv.x + "," + uv.y;
                MapMonsterConfig monsterCfg = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(sid);
                string tips = Lang.@get("SociatyUpStageTips3", monsterCfg.name, Lang.@get("SociatyStage" + stage), xy);

                log = tips + "$" + timestap;
            }
            // 后台提升阶段完成需要提示
            else if (type.Equals(507))
            {
                int sid = StringUtils.ToInt(erlArray.Value[1].GetValueString());
                string tips = Lang.@get("SociatyUpStageTips4", Lang.@get("SociatyStage" + sid));

                ErlArray uidArr = erlArray.Value[2] as ErlArray;
                string uidtips = "";
                // Element 2 holds uids, which are joined with commas. The trailing comma is then
                // cut, so two uids give "a,b," and then "a,b". An empty array adds no suffix.
                if (uidArr.Value.Length > 0)
                {
                    string uidList = "";
                    for (int i = 0; i < uidArr.Value.Length; i++)
                    {
                        uidList +=  uidArr.Value[i].GetValueString() + ",";
                    }
                    uidList = uidList.Substring(0, uidList.Length - 1);
                    uidtips = "," + Lang.@get("SociatyUpStageTips5", uidList);
                }
                tips += uidtips;

                string timestap = erlArray.Value[3].GetValueString();
                log = tips + "$" + timestap;
            }
            // 后台提升阶段失败需要提示
            else if (type.Equals(508))
            {
                int sid = StringUtils.ToInt(erlArray.Value[1].GetValueString());
                long time = StringUtils.ToLong(erlArray.Value[2].GetValueString());
                long timestap = StringUtils.ToLong(erlArray.Value[3].GetValueString());
                // The shown duration is element 2 minus element 3, in seconds, formatted as hours,
                // minutes and seconds. For example, 7200 − 3600 = 3600 gives one hour. Element 3
                // is also the time after "$".
                long ptime = time - timestap;
                string tips = Lang.@get("SociatyUpStageTips7", Lang.@get("SociatyStage" + sid), TimeUtils.ConvertSecondSTo_h_m_s(ptime));

                string timestr = erlArray.Value[3].GetValueString();
                log = tips + "$" + timestr;
            }
            //皇帝占领城镇
            else if (type.Equals(510))
            {
                string name = erlArray.Value[1].GetValueString();
                int occType = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
                Vector2 pos = MapUtils.StrToUV(erlArray.Value[3].GetValueString());
                long mapSid = StringUtils.Str2Long(erlArray.Value[4].GetValueString());
                MiniMapTownData cityData = MapTownModel.Instance.GetTownData(mapSid);
                Vector2 copyPos = MapUtils.StrToUV(erlArray.Value[5].GetValueString());
                int cityLv = StringUtils.Str2Int(erlArray.Value[6].GetValueString());
                // A negative level on the wire is shown as its absolute value, so −4 is displayed
                // as 4. Entry 511 does the same.
                if (cityLv < 0)
                    cityLv = -cityLv;
                long time = StringUtils.Str2Long(erlArray.Value[7].GetValueString());
                string tips = Lang.@get("SociatyData_28", name, occType, pos.x, pos.y, cityData.config.name, cityData.Lv, copyPos.x, copyPos.y, cityLv);
                log = tips + "$" + time;
            }
            else if (type.Equals(511))
            {
                long uid = StringUtils.Str2Long(erlArray.Value[2].GetValueString());
                int occType = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
                int cityLv = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
                if (cityLv < 0)
                    cityLv = -cityLv;
                long time = StringUtils.Str2Long(erlArray.Value[5].GetValueString());
                MiniMapTownData cityData = MapTownModel.Instance.GetTownData(uid);
                string tips = ""; 
                // Element 1 is a player-info array or some other term. When the `as` cast yields
                // null, the text without a player (SociatyData_30) is used, with the town's
                // configured UV coordinates. Otherwise the name, mark and position are read from
                // the array.
                ErlArray playerInfo = erlArray.Value[1] as ErlArray;
                if (playerInfo==null)
                {
                    tips = Lang.@get("SociatyData_30", cityData.config.name, occType, cityData.config.UVCoord[0], cityData.config.UVCoord[1], cityLv);
                }
                else
                {
                    string name = playerInfo.Value[0].GetValueString();
                    int mark = StringUtils.Str2Int(playerInfo.Value[1].GetValueString());
                    Vector2 copyPos = MapUtils.StrToUV(playerInfo.Value[2].GetValueString());
                    tips = Lang.@get("SociatyData_29", name,mark, copyPos.x, copyPos.y, cityData.config.name, occType, cityData.config.UVCoord[0], cityData.config.UVCoord[1], cityLv);
                }
                log = tips + "$" + time;
            }
            //512$玩家名字$时间截
            else if (type.Equals(512))
            {
                string playerName = erlArray.Value[1].GetValueString();
                string time = erlArray.Value[2].GetValueString();

                string tips = Lang.@get("SociatyData_31", playerName);
                log = tips + "$" + time;
            }
            return log;

		}

		public static string CombinateLog(String grayText, String greenText, String pinkText)
		{
			string tempStr = "";
			// Builds three colored segments and joins them. Each channel is a byte value divided
			// by 255 to fit Unity's 0–1 range, so 0xdb becomes 219 / 255 ≈ 0.859.
			tempStr = ColorTools.HandlerTextAddColor(new Color((float)0xdb / (float)0xff, (float)0xdb / (float)0xff, (float)0xdb / (float)0xff), grayText) //灰色名字
				+ ColorTools.HandlerTextAddColor(new Color((float)0x7f / (float)0xff, (float)0xb0 / (float)0xff, (float)0x5e / (float)0xff), greenText)
					+ ColorTools.HandlerTextAddColor(new Color((float)0xff / (float)0xff, (float)0xdb / (float)0xff, (float)0xdb / (float)0xff), pinkText);
			return tempStr;
		}
		#endregion

		#region 成员数据相关
		/// <summary>
		/// 通过uid查找成员数据
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public SociatyMemberData GetMemberByUid(string uid)
		{
			SociatyMemberData data = null;
			// Returns the first member whose Uid equals the given uid, or null when no member
			// matches.
			if (MemberList.Exists(v => v.Uid.Equals(uid)))
			{
				data = MemberList.Find(v => v.Uid.Equals(uid));
			}
			return data;
		}

		/// <summary>
		/// 通过uid在公会数据中设置某个成员TeamID
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="teamID"></param>
		public void SetMemberByTeamIDByUid(string uid, long teamID)
		{
			// Every member with a matching uid is updated, not just the first.
			for (int i = 0; i < MemberList.Count; i++)
			{
				if (MemberList[i].Uid == uid)
				{
					MemberList[i].TeamID = teamID;
				}
			}
		}

		/// <summary>
		/// 通过uid在公会数据中设置某个成员name
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="name"></param>
		public void SetMemberNameByUid(string uid, string name)
		{
			// Every member with a matching uid is renamed, not just the first.
			for (int i = 0; i < MemberList.Count; i++)
			{
				if (MemberList[i].Uid == uid)
				{
					MemberList[i].name = name;
				}
			}
		}
		#endregion

		#region 成功创建公会
		/// <summary>
		/// 成功创建公会
		/// </summary>
		/// <param name="uid">公会uid</param>
		public void CreatSuccessfully(string name, string nameSX, string uid, IconInfo iconInfo)
		{
			// Marks this instance as a newly created guild led by the current player, using
			// PlayerModel for the master uid and name. Level and experience are not touched here.
			Name = name;
			NameSX = nameSX;
			Uid = uid;
			IconInfoData = iconInfo;
			masterUid = PlayerModel.Inst.Uid;
			masterName = PlayerModel.UserName;
			SociatySystemModel.Inst.m_bShowRedPoint = false;
			// The promotion to President is skipped when the model has no MySelf entry yet.
			if (SociatySystemModel.Inst.MySelf != null)
			{
				SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.President;
			}

			// The join-award task is moved to finished but not claimed, before the join event is
			// sent, so listeners already see the updated award state.
			JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);

			AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyJoinSuccessfully, PlayerModel.Inst.Uid);//某个uid的人成功加入公会
		}
		#endregion

		#region 退出公会
		/// <summary>
		/// 退出公会
		/// </summary>
		/// <param name="positive">是否是主动退出公会</param>
		public void Quit(bool positive)
		{
			// Resets this instance to the guild-less defaults. Uid goes back to "0", experience to
			// 0 and m_level to 1, so Level reads 1. SociatySystemModel.Inst.MySelf must exist
			// because its position is reset to Normal.
			PositiveQuit = positive;
			Uid = "0";
			QuitTime = TimeKit.GetNowUnixTime();
			SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.Normal;
			MemberList.Clear();
			// _memberCount is zeroed directly because the list was just cleared. The memberCount
			// getter would otherwise keep returning the last count stored from the server.
			_memberCount = 0;
			// ClearApplyData also dispatches the untreated-apply UI event.
			ClearApplyData();
			RecomendInvitationList.Clear();
			LogInfoDic.Clear();
			privateNotice = "";
			publicNotice = "";
			Name = "";
			m_Exp = 0;
            m_level = 1;
			Rank = 0;
			Country = 0;
			IconInfoData = new IconInfo(0);
			masterUid = "";
			masterName = "";
			State = 0;

			m_OccupatedCitySidList.Clear();
			m_BelligerencyCitySidList.Clear();
			m_SociatyTeamDataDic.Clear();

			// Tech objects are kept and their level and team are set to 0, so references held
			// elsewhere stay valid but show no bonuses.
			InitTecData();
			// The quit event is sent after the data reset, so listeners already read empty guild
			// state. Friend formations and give-up timers are cleared next.
			AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyQuitSuccessfully);//退出公会接受通知
			FormationManager.Instance.RemoveAllFriendTeam();
			ClearAbandonCity();
			//更新刷新地图可占领可放弃城镇、主控建筑
			Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyDefenceCityUpdate);
			//重新计算个人城镇设施
			Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update,RedPointType.Union_MainView);
		}
		#endregion

		#region 各种静态方法
		/// <summary>
		/// 设置国家icon
		/// 动态资源
		/// </summary>
		/// <param name="iconRoot"></param>
		/// <param name="country"></param>
		public static void SetCountry(Transform iconRoot, int country)
		{
			// Expects child objects named "icon" and "Text" under iconRoot. The image is loaded by
			// CountryModel, and the label comes from the country config's name.
			AorImage icon = iconRoot.Find("icon").GetComponent<AorImage>();
			AorText Text = iconRoot.Find("Text").GetComponent<AorText>();
			CountryConfig conf = GetCountryData(country);
            CountryModel.Inst.LoadCountry(icon, country);
			Text.text = conf.name;
		}
		/// <summary>
		/// 获取国家icon
		/// </summary>
		/// <param name="countryNum"></param>
		/// <returns></returns>
		public static string GetCountryIconPath(int countryNum)
		{
			return "";
		}
		private static CountryConfig GetCountryData(int countryNum)
		{
			return CountryModel.Inst.GetCountryByID(countryNum);
		}
		/// <summary>
		/// 设置公会旗
		/// </summary>
		/// <param name="iconRoot">挂在这个map对象上</param>
		/// <param name="iconInfo">设置的公会旗数据</param>
		/// <param name="is2d">是否显示2d附件</param>
		public static void SetFlag(Transform iconRoot, IconInfo iconInfo, bool is2d = true,bool isSetNativeSize = true)
		{
			// A null icon, as IsNull reports it, hides the whole flag root and returns. Any other
			// icon re-activates the root before the layers are set up.
			if (iconInfo.IsNull())
			{
                iconRoot.gameObject.SetActive(false);//可能没有公会数据
				return;
			}
            iconRoot.gameObject.SetActive(true);

			// With is2d false, the root is made visible and nothing else is loaded or changed.
			if (is2d)
			{
				AorRawImage di = UIUtils.GetChild<AorRawImage>(iconRoot, "di", true);//杆子
				AorRawImage bg = UIUtils.GetChild<AorRawImage>(iconRoot, "bianwen", true);//背景
				AorRawImage logo = UIUtils.GetChild<AorRawImage>(iconRoot, "shouwen", true);//图标
				AorRawImage frame = UIUtils.GetChild<AorRawImage>(iconRoot, "frame", true);//外边框

				
				#region 设置默认值
				// Background and emblem start black so that no stale tint shows. The real colors
				// are set only in the load callbacks below, after each texture arrives.
				bg.color = Color.black;
				logo.color = Color.black;
				#endregion

				// The frame and the background share the Bg config path, with a "b" suffix for the
				// frame and an "h" suffix for the tinted background.
				frame?.LoadImage(GetIconPath(FlagType.Bg, iconInfo, false) + "b", img =>
				{
                    if (isSetNativeSize)
                    {
                        img.SetNativeSize();
                    }
                    // Each callback clears the material. It resizes the image only when
                    // isSetNativeSize is true, and LoadAndSetFlagWithImage passes false to keep
                    // the prefab's layout.
                    img.material = null;
				});

				di?.LoadImage(GetIconPath(FlagType.Pole, iconInfo, false), img => 
				{
                    if (isSetNativeSize)
                    {
                        img.SetNativeSize();
                    }
                    img.material = null;
					di.color = Color.white;
				});

				bg?.LoadImage(GetIconPath(FlagType.Bg, iconInfo, false) + "h", img =>
				{
                    if (isSetNativeSize)
                    {
                        img.SetNativeSize();
                    }
                    img.material = null;
					// The background takes the icon's color with RgbToColor(true), and the emblem
					// takes RgbToColor(false), so each layer is tinted separately.
					bg.color = iconInfo.RgbToColor(true);
				});

				logo?.LoadImage(GetIconPath(FlagType.Logo, iconInfo, false), img =>
				{
                    if (isSetNativeSize)
                    {
                        img.SetNativeSize();
                    }
                    img.material = null;
					logo.color = iconInfo.RgbToColor(false);
				});
			}
		}

		//设置公会旗前需要先加载公会旗预制体，异步加载不能立刻获取，故先加载再设置
		public static void LoadAndSetFlagWithImage(Transform parent, IconInfo icon, bool ishow = true, float scale = 1.0f, CallBack callback = null, int inChildIndex = 0, string _loadPath = SociatyData.FlagWithImagePath)
		{
			// inChildIndex is the child slot the flag occupies. If the parent has exactly that
			// many children, the flag prefab has not been created yet and is loaded
			// asynchronously. One more child means it already exists and is reused. Any other
			// count is logged as a wrong argument.
			if (parent.childCount == inChildIndex)
			{
				// When the flag should be hidden and no instance exists yet, nothing is loaded and
				// the callback is not invoked.
				if (!ishow)
				{
					return;
				}
				ResourceTool.CreatObj(_loadPath, go =>
				{
					// The parent can be destroyed while the prefab loads. Unity's overloaded ==
					// reports a destroyed Transform as null, so the new object is destroyed
					// instead of being attached.
					if (parent == null)//可能当手机同时加载 被销毁后 再加载导致错误
					{
						Object.Destroy(go);
						return;
					}
					// An earlier overlapping call may already have filled the slot by the time
					// this load returns, so the extra copy is destroyed.
					if (parent.childCount > inChildIndex)//可能之前加载没有成功
					{
						Object.Destroy(go);
						return;
					}
					go.transform.SetParent(parent);
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one * scale;
					// The new flag is always shown with native sizing off, because the prefab's
					// scale is set just above from the scale argument.
					SetFlag(go.transform, icon, true, false);
					if (callback != null)
					{
						callback.Invoke();
					}
								
				}, ELoadType.Default, true, null);
			}
			else
			{
				// Reuse only refreshes images when the flag is shown, so hiding does not start
				// texture loads. Visibility, scale and the callback are still updated either way.
				if (parent.childCount == (inChildIndex + 1))//设置名字或者其他的时候不需要重新设置image
				{
					Transform trans = parent.GetChild(inChildIndex);

					if (ishow)
					{
						SetFlag(trans, icon, true, false);//reuse
					}
					trans.gameObject.SetActive(ishow);
					trans.transform.localScale = Vector3.one * scale;
					if (callback != null)
					{
						callback.Invoke();
					}
				}
				 else
				{
					Log.Warning("生成公会旗调用参数(inChildIndex)错误:" + inChildIndex + "/" + parent.childCount);
				}
			}
		}


		/// <summary>
		/// 获取图标路径
		/// </summary>
		/// <param name="type"></param>
		/// <param name="iconInfo"></param>
		/// <returns></returns>
		public static string GetIconPath(FlagType type, IconInfo iconInfo, bool is3dPath = false)
		{
            // The parameter is overwritten on entry, so the 2D path fields are the ones returned
            // here.
            is3dPath = false;
			long id = 0;
			string path = "";
			// The pole uses the fixed polePath constant. The background and emblem come from two
			// different config tables, keyed by the icon's bg and logo ids. Any other flag type
			// returns "".
			if (type == FlagType.Pole)
			{
				path = SociatyData.polePath;
			}
			else if (type == FlagType.Bg)
			{
				id = iconInfo.bg;
				SociatySystemIconFigureConfig bgConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemIconFigureConfig>(id);
				path = is3dPath ? bgConfig.path3D : bgConfig.path2D;
			}
			else if (type == FlagType.Logo)
			{
				id = iconInfo.logo;
				SociatySystemIconConfig logoConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemIconConfig>(id);
				path = is3dPath ? logoConfig.path3D : logoConfig.path2D;
			}
			return path;
		}
		public const string FlagWithImagePath = "TSUprefabs/SociatySystemView/SociatyFlagWithImage";
		public const string MapFlagWithImagePath = "TSUprefabs/SociatySystemView/MapShowSociatyFlagWithImage";
        public const string polePath = "Texture/Sociaty/Flag/icon_flagpole";
		#endregion

		#region 申请数据
		/// <summary>
		/// 获取申请列表
		/// </summary>
		public List<SociatyMemberData> GetApplyList()
		{
			return m_ApplyList;
		}

		/// <summary>
		/// 从公会申请数据列表中移除数据
		/// </summary>
		/// <param name="dataList"></param>
		public void RemoveApplyList(List<SociatyMemberData> dataList)
		{
			// Each item is removed with List.Remove, which drops only the first equal entry. One
			// untreated-apply event is sent after the whole batch.
			for (int i = 0; i < dataList.Count; i++)
			{
				m_ApplyList.Remove(dataList[i]);
			}
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);
		}

		/// <summary>
		/// 从公会申请数据列表中移除某个数据
		/// </summary>
		/// <param name="data"></param>
		public void RemoveApplyData(SociatyMemberData data)
		{
			// Wraps the single item in a list so that removal goes through the batch path and
			// sends the same event.
			List<SociatyMemberData> list = new List<SociatyMemberData>();
			list.Add(data);
			RemoveApplyList(list);
		}

		/// <summary>
		/// 增加公会申请
		/// </summary>
		/// <param name="dataList"></param>
		public void AddApplyList(List<SociatyMemberData> dataList)
		{
			// Items are appended as given, without checking for duplicates, and one
			// untreated-apply event follows.
			m_ApplyList.AddRange(dataList);
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);//公会未处理申请
		}

		/// <summary>
		/// 增加公会申请
		/// </summary>
		/// <param name="data"></param>
		public void AddApplyData(SociatyMemberData data)
		{
			List<SociatyMemberData> list = new List<SociatyMemberData>();
			list.Add(data);
			AddApplyList(list);
		}

		/// <summary>
		/// 清除申请列表数据
		/// </summary>
		public void ClearApplyData()
		{
			// Always sends the untreated-apply event, even when the list was already empty.
			m_ApplyList.Clear();
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);
		}
		#endregion

		/// <summary>
		/// 初始化科技数据
		/// </summary>
		/// <param name="array"></param>
		public void InitTecData(ErlArray array)
		{
			ErlArray erlArray = null;
			// Resets every tech to level 0 and team 0 before applying the server entries. Techs
			// missing from the array therefore end up at level 0 rather than keeping old values.
			InitTecData();//重置
			for (int i = 0; i < array.Value.Length; i++)
			{
				erlArray = array.Value[i] as ErlArray;
				long sid = StringUtils.Str2Long(erlArray.Value[0].GetValueString());
				int lv = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
				int teamID = 0;
				// An entry is [sid, level] or [sid, level, teamID]. The two-element form leaves
				// teamID at 0.
				if (erlArray.Value.Length > 2)
				{
					teamID = StringUtils.ToInt(erlArray.Value[2].GetValueString());//老协议可能少一位，这里暂时做一下兼容
				}
				// Updates go to SociatySystemModel.Inst.MySociatyData, not to this instance. The
				// two coincide only when this object is the player's own guild.
				SociatySystemModel.Inst.MySociatyData.UpdateTecData(sid, lv, teamID);
			}
			//重新计算科技属性
			Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
		}

		/// <summary>
		/// 初始化科技数据
		/// </summary>
		public void InitTecData()
		{
			// The first call creates one level-0 entry per SociatySystemTecConfig sid. Later calls
			// keep those objects and only zero their level and team, so the list never grows past
			// the config count.
			if (SociatyTecDataList.Count == 0)
			{
				long[] sidArr = ConfigManager.Instance.GetConfigSidDic<SociatySystemTecConfig>();
				for (int i = 0; i < sidArr.Length; i++)
				{
					SociatySystemTecConfig sociatyTecConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemTecConfig>(sidArr[i]);
					SociatyTecData data = new SociatyTecData(sociatyTecConfig, 0);
					SociatyTecDataList.Add(data);
				}
			}
			else
			{
				for (int i = 0; i < SociatyTecDataList.Count; i++)
				{
					SociatyTecDataList[i].teamID = 0;
					SociatyTecDataList[i].Lv = 0;
				}
			}
		}

		/// <summary>
		/// 根据科技SID更新科技数据
		/// </summary>
		/// <param name="sid"></param>
		public void UpdateTecData(long sid, int lv, int teamID)
		{
			// The tech is found by config id. An unknown sid is ignored without error.
			SociatyTecData data = SociatyTecDataList.Find(v => v.config.id == sid);
			if (data != null)
			{
				data.teamID = teamID;
				data.Lv = lv;
			}
		}

        /// <summary>
        /// 根据TeamID更新setValue
        /// </summary>
        /// <param name="teamID"></param>
        /// <param name="setValue"></param>
        public void UpdateTecDataTeamID(int teamID, int setValue)
        {
            // Only the first tech bound to teamID is rebound to setValue. Any others with the same
            // team are left as they are.
            SociatyTecData data = SociatyTecDataList.Find(v => v.teamID == teamID);
            if (data != null)
            {
                data.teamID = setValue;
            }
        }

		/// <summary>
		/// 根据科技SID获取科技数据
		/// </summary>
		public SociatyTecData GetTecData(long sid)
		{
			return SociatyTecDataList.Find(v => v.config.id == sid);
		}

		#region 占领城池数据  interface
		/// <summary>
		/// 初始化己方城池数据
		/// </summary>
		/// <param name="array"></param>
		public void InitCityData(ErlArray array)
		{
			// The occupied list is rebuilt from MapTownModel's towns for this guild's Uid, and
			// each city's state arrives later by an async request. Both sub-arrays of the input
			// then add contested cities as [sid, fight start time] pairs.
			m_OccupatedCitySidList.Clear();
			InitMySociatyTown(false);

			// Element 0 is read with integer sids and element 1 with long sids. Both go through
			// AddFightingCityData, which marks a city as defence when it is in the player's
			// occupied list.
			ErlArray listArray = array.Value[0] as ErlArray;
			for (int i = 0; i < listArray.Value.Length; i++)
			{
				ErlArray erlArray = listArray.Value[i] as ErlArray;
				int sid = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
				int posM= StringUtils.Str2Int(erlArray.Value[1].GetValueString()); 
                AddFightingCityData(sid,posM);
			}

            ErlArray erlArrayOutPost = array.Value[1] as ErlArray;
            for (int i = 0; i < erlArrayOutPost.Value.Length; i++)
            {
                ErlArray erlArray = erlArrayOutPost.Value[i] as ErlArray;
                long sid = StringUtils.Str2Long(erlArray.Value[0].GetValueString());
                int posM = StringUtils.Str2Int(erlArray.Value[1].GetValueString()); 
                AddFightingCityData(sid, posM);
            }
		}


		/// <summary>
		/// 初始化拥有占领城池数据
		/// </summary>
		public void InitMySociatyTown(bool needCheckFighting = false)
		{
            // Does nothing when the player has no guild, so InitCityData leaves the occupied list
            // empty in that case.
            if (!SociatySystemModel.Inst.HasSociaty()) return;
			List<MiniMapTownData> dataList = MapTownModel.Instance.GetOccupyTownsForSociatyUid(Uid);
			for (int i = 0; i < dataList.Count; i++)
			{
				MiniMapTownData miniMapTownData = dataList[i];
				m_OccupatedCitySidList.Add(new SociatyCityData(miniMapTownData.SID));
			}
			// State, start time and end time are filled in when the reply arrives. Until then, the
			// cities just added keep whatever defaults SociatyCityData gives them.
			GameNetBase.getNet<MapTownNet>().GetMapTownsState(dataList, (erlArr) =>
			{
				// Each reply entry is [sid, [state, start, end]]. It updates only the first
				// occupied city with that SID, and sids not in the list are skipped.
				ErlArray erlArray = erlArr as ErlArray;
				for (int i = 0; i < erlArray.Value.Length; i++)
				{
					ErlArray data = erlArray.Value[i] as ErlArray;
					long sid = StringUtils.Str2Long(data.Value[0].GetValueString());
					ErlArray arr = data.Value[1] as ErlArray;
					for (int j = 0; j < m_OccupatedCitySidList.Count; j++)
					{
						if (m_OccupatedCitySidList[j].SID == sid)
						{
							m_OccupatedCitySidList[j].state = (MapCityState)StringUtils.Str2Int(arr.Value[0].GetValueString());
							m_OccupatedCitySidList[j].stateStartTime = StringUtils.Str2Int(arr.Value[1].GetValueString());
							m_OccupatedCitySidList[j].stateEndTime = StringUtils.Str2Int(arr.Value[2].GetValueString());
							break;
						}
					}
				}
			});
		}

		/// <summary>
		/// 初始化拥有城池的储藏数据
		/// </summary>
		/// <param name="sid"></param>
		public void InitMySociatyTownStorge(string sid,CallBack call)
		{
			// The reply holds [citySid, [[goodsSid, amount]...]] entries. Each amount is stored
			// under the goods type named by its TownStorageGoodsConfig, so two goods of the same
			// type overwrite each other. The callback runs once after all entries are applied.
			GameNetBase.getNet<SociatySystemNet>().GetOccupyCityInfo(sid, (arr) => {
				for (int i = 0; i < arr.Value.Length; i++)
				{
					ErlArray erlArray = arr.Value[i] as ErlArray;
					var citySid = StringUtils.ToLong(erlArray.Value[0].GetValueString());
					for (int j = 0; j < m_OccupatedCitySidList.Count; j++)
					{
						if (m_OccupatedCitySidList[j].SID == citySid)
						{
							var storageArray = erlArray.Value[1] as ErlArray;
							// A city with an empty storage array keeps its previous storage
							// values.
							if (storageArray.Value.Length == 0)
								break;
							for (int k = 0; k < storageArray.Value.Length; k++)
							{
								var storageEntry = storageArray.Value[k] as ErlArray;
								TownStorageGoodsConfig townStorageGoodsConfig = ConfigManager.Instance.GetConfigFromDic<TownStorageGoodsConfig>(StringUtils.Str2Int(storageEntry.Value[0].GetValueString()));
								int num = StringUtils.Str2Int(storageEntry.Value[1].GetValueString());
								m_OccupatedCitySidList[j].mStorageData.CurStorageResNumDic[townStorageGoodsConfig.StorageGoodsType] = num;
							}
							break;
						}
					}
				}
				if (call != null)
					call();
			});
		}

		/// <summary>
		/// 增加一个己方占领城池数据
		/// </summary>
		public void AddCityData(SociatyCityData data)
		{
			if (m_OccupatedCitySidList == null)
			{
				m_OccupatedCitySidList = new List<SociatyCityData>();
			}
			// Gaining a city ends any battle for it, so its entry is removed from the contested
			// list before the city is added. Adding the same city twice gives two entries.
			RemoveFightingCityData(data.SID);
			m_OccupatedCitySidList.Add(data);			
		}

		/// <summary>
		/// 删除一个己方占领城池数据
		/// </summary>
		public void RemoveCityData(long sid)
		{
			if (m_OccupatedCitySidList==null)
			{
				return;
			}

			if (m_OccupatedCitySidList.Count <= 0)
			{
				return;
			}
			// Losing a city also clears its contested entry. The empty callback means nothing else
			// happens per removed item.
			RemoveFightingCityData(sid);
			RemoveDataForSociatyCityDataList(m_OccupatedCitySidList, sid, () =>
			{
			});
		}

		/// <summary>
		/// 增加一组交战城池数据
		/// </summary>
		public void AddFightingCityData(long sid,int fightTime)
		{
			if (m_BelligerencyCitySidList == null)
			{
				m_BelligerencyCitySidList = new List<SociatyCityData>();
			}
			SociatyCityData tempData = new SociatyCityData(sid);
			// FightType 0 marks a defence, where the player's own guild holds the city, and 1
			// marks an attack. The check reads the model's own-guild list, not this instance's.
			if (SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists(v => v.config.id.Equals(sid)))
			{
				tempData.FightType = 0;
			}
			else
			{
				tempData.FightType = 1;
			}
			tempData.state = MapCityState.Fighting;
			tempData.stateStartTime = fightTime;
			// An entry is appended even when the sid is already contested. The model is told to
			// refresh its fighting-city data after each add.
			m_BelligerencyCitySidList.Add(tempData);
			SociatySystemModel.Inst.UpdateFightingCityData();
		}
		/// <summary>
		/// 删除一组交战城池数据
		/// </summary>
		public void RemoveFightingCityData(long sid)
		{
			if (m_BelligerencyCitySidList == null)
			{
				return;
			}
			if (m_BelligerencyCitySidList.Count <= 0)
			{
				return;
			}
			RemoveDataForSociatyCityDataList(m_BelligerencyCitySidList, sid, null);
			SociatySystemModel.Inst.UpdateFightingCityData();
		}
		/// <summary>
		/// 删除公会城池数据列表中的某项
		/// </summary>
		/// <param name="list"></param>
		private void RemoveDataForSociatyCityDataList(List<SociatyCityData> list, long sid, CallBack _callback = null)
		{
			// The list is walked backwards, so RemoveAt does not shift unvisited items. Every
			// entry with a matching config id is removed, and the callback runs once per removal.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (list[i].config.id == sid)
				{
					list.RemoveAt(i);
					if (_callback != null)
						_callback();
				}
			}
		}

		/// <summary>
		/// 获取公会城池列表
		/// </summary>
		/// <param name="type"> 0是显示交战的城市 1是过滤交战的城市</param>
		public List<SociatyCityData> GetCityListByFightType(int type)
		{
			List<SociatyCityData> tempData = new List<SociatyCityData>();
			// An entry is kept when its FightType equals the requested type, or when a map
			// building of that city is reported fighting. For example, an attack entry, FightType
			// 1, is also included in the type 0 list while its building is fighting.
			for (int i = m_BelligerencyCitySidList.Count, j = 0; j < i; j++)
			{
				if (m_BelligerencyCitySidList[j].FightType.Equals(type))
				{
					tempData.Add(m_BelligerencyCitySidList[j]);
				}
				else if (MapBuildingModel.Instance.CheckMapBuildingIsFightingByCitySid(m_BelligerencyCitySidList[j].SID))
				{
					tempData.Add(m_BelligerencyCitySidList[j]);
				}
			}
			// For type 0, occupied cities whose map building is fighting are added as well, unless
			// the same object is already in the result.
			if (type == 0)
			{
				//找出战争城区中非进攻的队伍
				for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
				{
					if (!tempData.Contains(m_OccupatedCitySidList[j]) && MapBuildingModel.Instance.CheckMapBuildingIsFightingByCitySid(m_OccupatedCitySidList[j].SID))
					{
						tempData.Add(m_OccupatedCitySidList[j]);
					}
				}
			}
			return tempData;
		}
        /// <summary>
        /// 交战城池
        /// </summary>
        /// <returns></returns>
        public List<SociatyCityData> GetBelligerencyCity()
        {
            return m_BelligerencyCitySidList;
        }
		/// <summary>
		/// 获取自己城池列表
		/// </summary>
		public List<SociatyCityData> GetCityListByType(int type)
		{
			List<SociatyCityData> tempData = new List<SociatyCityData>();
			for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
			{
				// Cities whose mapShowType equals the argument are collected. A type of 0 also
				// adds every city through the second check.
				if (m_OccupatedCitySidList[j].config.mapShowType.Equals(type))
				{
					tempData.Add(m_OccupatedCitySidList[j]);
				}
				if (type.Equals(0))
				{
					tempData.Add(m_OccupatedCitySidList[j]);
				}
			}
			return tempData;
		}

		/// <summary>
		/// 公会的城池有是否有达到升级标准的城池
		/// </summary>
		public bool CheckOccupyCityIsCanUpLevel()
		{
			bool result = false;
			for (int i = 0; i < m_OccupatedCitySidList.Count; i++)
			{
				if (m_OccupatedCitySidList[i].IsCanUpgrade_Resource())
				{
					result = true;
					break;
				}
			}
			return result;
		}


		/// <summary>
		/// 根据城池类型 获取拥有的城池数量
		/// </summary>
		public int GetCityNumberByType(int type, bool isCheckGiveUpCity = false)
		{
			int cityNum = 0;
			for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
			{
				// With isCheckGiveUpCity true, cities whose mini data is in the give-up countdown
				// are left out of the count.
				if (isCheckGiveUpCity)
				{
					if (!m_OccupatedCitySidList[j].GetMiniData().InGiveUpTimer)
					{
						if (m_OccupatedCitySidList[j].config.mapShowType.Equals(type))
						{
							cityNum++;
						}
					}
				}
				else
				{
					if (m_OccupatedCitySidList[j].config.mapShowType.Equals(type))
					{
						cityNum++;
					}
				}
			}
			return cityNum;
		}

		public List<string> GetCityerUIDListByType(int type)
		{
			List<string> list = new List<string>();
			for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
			{
				// Returns the uids of city lords, as strings, for cities of the given show type. A
				// lord uid of 0 means no lord and is skipped.
				if (m_OccupatedCitySidList[j].config.mapShowType.Equals(type) && m_OccupatedCitySidList[j].GetMiniData().CityerUID != 0)
				{
					list.Add((m_OccupatedCitySidList[j].GetMiniData().CityerUID).ToString());
				}
				if (type.Equals(0) && m_OccupatedCitySidList[j].GetMiniData().CityerUID != 0)
				{
					list.Add((m_OccupatedCitySidList[j].GetMiniData().CityerUID).ToString());
				}
			}
			return list;
		}

		/// <summary>
		/// 获取等级最高的城市
		/// </summary>
		public SociatyCityData GetCityWhichIsHighestLevel()
		{
			SociatyCityData city = null;
			for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
			{
				// Keeps the highest level. Ties go to the smaller TownScopeType, and on a full tie
				// the earlier city wins. Returns null when the list is empty.
				if (city == null)
				{
					city = m_OccupatedCitySidList[j];
				}
				else if (m_OccupatedCitySidList[j].Lv > city.Lv)
				{
					city = m_OccupatedCitySidList[j];
				}
				else if (m_OccupatedCitySidList[j].Lv == city.Lv && m_OccupatedCitySidList[j].TownScopeType < city.TownScopeType)
				{
					city = m_OccupatedCitySidList[j];
				}
			}
			return city;
		}

		#endregion

		#region 与城池主导权相关
		/// <summary>
		/// 放弃城池
		/// </summary>
		/// <param name="citySid">城池sid</param>
		/// <param name="startTime">开始的时间</param>
		/// <param name="office">放弃的官职类型</param>
		public void AbandonCity(long citySid, int startTime, int office)
		{
			// Builds a give-up countdown for the city. The duration is the level config's
			// GiveUpCityTime, and the time left starts at the full duration.
			MSGQueueItemData msgitem = new MSGQueueItemData();
			msgitem.QueueType = MSGQueueType.GivingUpCity;
			msgitem.SID = citySid;
			msgitem.StartTime = startTime;
			msgitem.NeedTime = config.GiveUpCityTime;
			msgitem.LeftTime = msgitem.NeedTime;
			msgitem.Arg = office;
			// When the countdown ends, the give-up request is sent only if the player still has a
			// guild at that moment, with the sid narrowed to int.
			msgitem.TimeOverDo = () =>
			{
				if (SociatySystemModel.Inst.HasSociaty())
				{
					GameNetBase.getNet<SociatySystemNet>().AbandonTownAssist((int)citySid, SociatySystemModel.Inst.GetMySociatyUid());
				}
			};

			// If a give-up for this city, type and office is already queued, its data is replaced.
			// Otherwise a new queue entry is added, so one city holds a single give-up timer per
			// office.
			if (MSGQuequeManager.Inst.IsInMSGQueue(citySid, MSGQueueType.GivingUpCity, office))
			{
				MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.GivingUpCity, citySid, msgitem);
			}
			else
			{
				MSGQuequeManager.Inst.AddToMSGQueue(msgitem);
			}

		}

		/// <summary>
		///  清除全部放弃城池的信息
		/// </summary>
		public void ClearAbandonCity()
		{
			// Removes every give-up countdown, whichever city it belongs to. Quit calls this.
			MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.GivingUpCity);
		}

		/// <summary>
		/// 取消城池的放弃状态
		/// </summary>
		/// <param name="townSid"></param>
		public void CancelAbandonCity( long townSid)
		{
			// Removes the city's give-up countdown and shows a short floating message.
			MSGQuequeManager.Inst.RemoveFromMSGQueue(townSid, MSGQueueType.GivingUpCity);
			PopViewManager.Instance.ShowFloatView(Lang.@get("SociatyCityItem_7"), 0.5f);
		}
		#endregion

		#region 是否是城主
		public bool IsCityer(string uid)
		{
			for (int i = 0; i < m_OccupatedCitySidList.Count; i++)
			{
				// The uid string is parsed to long and compared with each occupied city's lord
				// uid.
				if (m_OccupatedCitySidList[i].GetMiniData().CityerUID == StringUtils.ToLong(uid))
				{
					return true;
				}
			}
			return false;
		}
		public void CancleCityer(string uid)
		{
			for (int i = 0; i < m_OccupatedCitySidList.Count; i++)
			{
				// Clears the uid from every city it holds, not just the first.
				if (m_OccupatedCitySidList[i].GetMiniData().CityerUID == StringUtils.ToLong(uid))
				{
					m_OccupatedCitySidList[i].GetMiniData().CityerUID = 0;
				}
			}
		}
		public void ChangeCityer(long CitySid, long cityerUID, string cityName)
		{
			for (int i = 0; i < m_OccupatedCitySidList.Count; i++)
			{
				if (m_OccupatedCitySidList[i].SID == CitySid)
				{
					// Sets the lord uid and the cityer name on each occupied city with the given
					// SID.
					m_OccupatedCitySidList[i].GetMiniData().CityerUID = cityerUID;
					m_OccupatedCitySidList[i].GetMiniData().cityer = cityName;
				}
			}
		}
		#endregion

		#region 公会申请 加入 退出 条件
		/// <summary>
		/// 是否ed加入权限
		/// </summary>
		private bool m_bHasApproveLimit;
		/// <summary>
		/// 是否开启加入权限
		/// </summary>
		private bool m_bHasApplyLimit;
		/// <summary>
		/// 加入所需领主等级
		/// </summary>
		private int m_nNeedLordLevel;
		/// <summary>
		/// 加入所需领主府等级
		/// </summary>
		private int m_nNeedLordMansionLevel;

		/// <summary>
		/// 初始公会限制条件相关的
		/// </summary>
		/// <param name="erlArray"></param>
		public void InitSociatyLimit(ErlArray erlArray)
		{
			int index = 0;
			// The limit array is [apply-limit flag, lord mansion level, lord level], read in that
			// order.
			m_bHasApplyLimit = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());
			m_nNeedLordMansionLevel = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
			m_nNeedLordLevel = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
		}
		/// <summary>
		/// 是否ed加入权限
		/// </summary>
		public bool HasApproveLimit
		{
			get { return m_bHasApproveLimit; }
		}
		/// <summary>
		/// 是否开户加入权限
		/// </summary>
		public bool HasApplyLimit
		{
			get { return m_bHasApplyLimit; }
		}
		/// <summary>
		/// 公会战斗加入限制
		/// </summary>
		public int NeedLordLevel
		{
			get { return m_nNeedLordLevel; }
		}

		public string GetJoinLimitDesc()
		{
			string str = "";
			// The lord-level condition text is shown only when the apply limit is on and the
			// required level is above 0. Every other case shows the no-condition text.
			if (HasApplyLimit)
			{
				if (NeedLordLevel > 0)
				{
					str = (string.Format("{0}{1}", Lang.@get("Sociaty_Condition_4"), Lang.@get("Sociaty_Condition_3", NeedLordLevel)));
				}
				else
				{
					str = (Lang.@get("Sociaty_Condition_1"));
				}
			}
			else
			{
				str = (Lang.@get("Sociaty_Condition_1"));
			}
			return str;
		}
		#endregion

		#region 公会建筑业务数据
		/// <summary>
		/// 适用于教学打点 返回可建造公会建筑的最低等级
		/// </summary>
		private int unlockSocBuildingLv = -1;

		//获取公会建筑可以解锁的最小等级
		public SociatyBuildingUnlockConfig GetSocBuildingUnlockCConfigByLv(int Lv)
		{
			// The level is clamped to MaxLevel so that a server level above the table still finds
			// the last config.
			return ConfigManager.Instance.GetConfigFromDic<SociatyBuildingUnlockConfig>(Mathf.Min(Lv, MaxLevel));//Mathf.Min是为了防止服务器公会等级溢出
		}
		/// <summary>
		/// 获取公会建筑可以建造的公会最低等级
		/// </summary>
		public int GetUnlockSocBuildingLv
		{
			get
			{
				// Computed once and cached. The scan goes through the configs in sid order and
				// returns the id of the first one that unlocks at least one building with a
				// positive count.
				if (unlockSocBuildingLv == -1)
				{
					// Setting 0 before the scan means that, when no config qualifies, 0 is cached.
					// The scan is not repeated, and every level then passes
					// HasCanBuildSocBuilding.
					unlockSocBuildingLv = 0;
					long[] unlockSocitBuildingIDs = ConfigManager.Instance.GetConfigSidDic<SociatyBuildingUnlockConfig>();
					foreach (var unlockSocitBuildingConfigID in unlockSocitBuildingIDs)
					{//循环每一个公会建筑解锁等级配置
						SociatyBuildingUnlockConfig config = ConfigManager.Instance.GetConfigFromDic<SociatyBuildingUnlockConfig>(unlockSocitBuildingConfigID);
						long[][] unlockSocitBuildingData = config.unlockBuilding;
						if (unlockSocitBuildingData != null && unlockSocitBuildingData.Length > 0)
						{//一旦公会等级达到该等级，就可以建造公会建筑
							for (int i = 0; i < unlockSocitBuildingData.Length; i++)
							{
								if (unlockSocitBuildingData[i].Length >= 2 && unlockSocitBuildingData[i][1] > 0)
								{
									unlockSocBuildingLv = (int)config.id;
									return unlockSocBuildingLv;
								}
							}
						}
					}
				}
				return unlockSocBuildingLv;
			}
		}
		/// <summary>
		/// 是否已经达到了可以建造地图建筑的公会等级
		/// </summary>
		public bool HasCanBuildSocBuilding()
		{
			return Level >= GetUnlockSocBuildingLv;
		}

		/// <summary>
		/// 公会建筑升级影响地图建筑可建数量字典
		/// </summary>
		private Dictionary<int, Dictionary<long, int>> CanBuildSocityBuildingDic = new Dictionary<int, Dictionary<long, int>>();

		/// <summary>
		/// 获取某等级下可以建造的地图建筑字典 MapBuildingType - Num
		/// </summary>
		public Dictionary<long, int> GetCanBuildDicByLv(int lv)
		{
			// Each level's dictionary is built once and cached under the requested level, even
			// when the clamp makes several levels share one config.
			if (!CanBuildSocityBuildingDic.ContainsKey(lv))
			{
				CanBuildSocityBuildingDic[lv] = new Dictionary<long, int>();
				SociatyBuildingUnlockConfig config = GetSocBuildingUnlockCConfigByLv(lv);
				long[][] arr = config.unlockBuilding;
				if (arr != null)
				{
					// Each entry is [building sid, count]. A later entry with the same sid
					// overwrites an earlier one.
					for (int i = 0; i < arr.Length; i++)
					{//可能为null
						long idx = arr[i][0];
						int value = (int)arr[i][1];
						CanBuildSocityBuildingDic[lv][idx] = value;
					}
				}
			}
			return CanBuildSocityBuildingDic[lv];
		}

		/// <summary>
		/// 地图建筑的最低公会等级缓存
		/// </summary>
		private Dictionary<long,int> SocityBuildingUnlockDic = null;

		/// <summary>
		/// 获取当前公会等级下的可建地图建筑
		/// </summary>
		public Dictionary<long, int> GetCurrLvCanBuildDic  
		{
			get
			{
				// Recomputed from the current Level on each read, so the result follows experience
				// changes through the per-level cache.
				return GetCanBuildDicByLv(Level);
			}
		}

		/// <summary>
		/// 根据地图建筑sid 查询当前公会等级下的地图建筑可拥有数量
		/// </summary>
		public int GetCurrLvCanBuildNumBySid(long sid)
		{
			var dic = GetCurrLvCanBuildDic;
			if (dic.ContainsKey(sid))
				return dic[sid];
			return 0;
		}

		/// <summary>
		/// 根据地图建筑sid 查询可建造该建筑的最低公会等级 没有则返回-1
		/// </summary>
		public int GetUnlockLvCanBuildBySid(long sid)
		{
			// The reverse index is built once: for each building sid, the id of the first config
			// in sid order that lists it. Sids never listed return -1.
			if (SocityBuildingUnlockDic == null)
			{
				SocityBuildingUnlockDic = new Dictionary<long, int>();
				long[] unlockConfigIDs = ConfigManager.Instance.GetConfigSidDic<SociatyBuildingUnlockConfig>();
				foreach (var unlockConfigID in unlockConfigIDs)
				{
					SociatyBuildingUnlockConfig unlockConfig = ConfigManager.Instance.GetConfigFromDic<SociatyBuildingUnlockConfig>(unlockConfigID);
					long[][] unlockData = unlockConfig.unlockBuilding;
					if (unlockData == null)
						continue;
					for (int i = 0; i < unlockData.Length; i++)
					{
						long buildingSid = unlockData[i][0];
						if (!SocityBuildingUnlockDic.ContainsKey(buildingSid))
						{
							SocityBuildingUnlockDic[buildingSid] = (int)unlockConfig.id;
						}
					}
				}
			}
			if (!SocityBuildingUnlockDic.ContainsKey(sid))
				return -1;
			return SocityBuildingUnlockDic[sid];
		}

		/// <summary>
		/// 获取升到下一级可以改变可建造的地图建筑的等级集合
		/// </summary>
		public KeyValuePair<int, int> GetNextCanBuildNumChangeOnLv(long bsid)
		{
			int ReferenceValue1 = GetCurrLvCanBuildNumBySid(bsid);
			Dictionary<long, int> dic = null;
			// Scans the levels above the current one up to MaxLevel and returns the first level
			// whose count for the building exceeds the current count, with that count. For
			// example, with a current count of 1 and level 5 allowing 2, it returns (5, 2). With
			// no increase it returns (0, 0).
			for (int i = Level + 1; i <= MaxLevel; i++)
			{
				dic = GetCanBuildDicByLv(i);
				if (dic.ContainsKey(bsid) && ReferenceValue1 < dic[bsid])
				{
					return new KeyValuePair<int, int>(i, dic[bsid]);
				}
			}
			return new KeyValuePair<int, int>(0, 0);
		}

		/// <summary>
		/// 公会等级大于0一定有对应的公会建筑开放
		/// </summary>
		/// <returns></returns>
		public bool IsOpenMapSociatyBuilding()
		{
			// Only the max-level dictionary is checked, so this reports whether any level unlocks
			// buildings at all, not whether the current level does.
			Dictionary<long, int> dic = GetCanBuildDicByLv(MaxLevel);
			return dic.Count > 0;
		}

		/// <summary>
		/// 拿到最高等级可以盖的建筑
		/// </summary>
		/// <returns></returns>
		public List<MapBuildingConfig> GetOpenBuildingList()
		{
			List<MapBuildingConfig> buildings = new List<MapBuildingConfig>();
			Dictionary<long, int> dic = GetCanBuildDicByLv(MaxLevel);
			// The keys come from the max-level dictionary, in that dictionary's enumeration order.
			// A config is looked up for each key.
			List<long> keyList = new List<long>(dic.Keys);
			for (int i = 0; i < keyList.Count; i++)
			{
				buildings.Add(ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(keyList[i]));
			}
			return buildings;
		}

		#endregion

		#region 团队
		/// <summary>
		/// 属性列表
		/// </summary>
		public Dictionary<SociatyPermissionsType, int> PermissionsTypeIndex = new Dictionary<SociatyPermissionsType, int>();

		/// <summary>
		/// 公会团队开启数量
		/// </summary>
		public int GetSociatyTeamNumber
		{
			get
			{
				// Reads the stage config that CurSociatyStage cached. There is no null check, so
				// the stage must have been set to an id that has a config.
				return mSystemStageConfig.legionNumber;
			}
		}


		/// <summary>
		/// 获取当前阶段icon
		/// </summary>
		public string GetAdvanceLvTypeIcon()
		{
			return mSystemStageConfig.IconPath;
		}
		/// <summary>
		/// 解析团队数据
		/// </summary>
		/// <param name="arr"></param>
		public void ParseSociatyTeamData(ErlArray arr)
		{
			// The team map is rebuilt from [teamId, name, leader uid, member uids] entries.
			// Dictionary.Add throws on a repeated team id.
			m_SociatyTeamDataDic.Clear();
			for (int i = 0; i < arr.Value.Length; i++)
			{
				ErlArray data = arr.Value[i] as ErlArray;
				long teamId = StringUtils.ToLong(data.Value[0].GetValueString());
				string teamName = data.Value[1].GetValueString();
				string teamUid = data.Value[2].GetValueString();
				ErlArray memberUidList = data.Value[3] as ErlArray;

				SociatyTeamData teamData = new SociatyTeamData(teamId, teamName, teamUid, memberUidList);
				m_SociatyTeamDataDic.Add(teamId, teamData);
			}

			//检查公会成员列表中的成员是否在团队数据中,如果不在 则在公会数据中设置TeamID为0
			//因为有可能该成员离线状态时公会会长解散了团队
			for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.MemberList.Count;i++)
			{
				bool b = false;
				foreach (var item in m_SociatyTeamDataDic.Keys)
				{
					if (m_SociatyTeamDataDic[item].MemberDatas.Contains(SociatySystemModel.Inst.MySociatyData.MemberList[i].Uid))
					{
						b = true;
						break;
					}
				}
				if (b == false)
				{
					SociatySystemModel.Inst.MySociatyData.SetMemberByTeamIDByUid(SociatySystemModel.Inst.MySociatyData.MemberList[i].Uid, 0);
				}
			}
		}
		/// <summary>
		/// 是否是团长
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public bool IsLegatus(string uid)
		{
			bool b = false;
			// Returns true if any team has this uid as its leader.
			foreach (var item in m_SociatyTeamDataDic.Values)
			{
				if (item.TeamerUID == uid)
				{
					b = true;
					break;
				}
			}
			return b;
		}
		/// <summary>
		/// 查指定Uid是否加入团队
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public bool isJoinTeam(string uid)
		{
			bool b = false;
			// Returns true if any team lists the uid among its members.
			foreach (var item in m_SociatyTeamDataDic.Values)
			{
				if (item.MemberDatas.Contains(uid))
				{
					b = true;
					break;
				}
			}
			return b;
		}
		/// <summary>
		/// 获取uid的成员所在团队名字 如果无 则返回
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public string GetLegionName(string uid)
		{
			// Returns the name of the first team that lists the uid, or "" when none does.
			foreach (var item in m_SociatyTeamDataDic.Values)
			{
				if (item.MemberDatas.Contains(uid))
				{
					return item.TeamName;
				}
			}
			return "";
		}
		#endregion
	}
}
