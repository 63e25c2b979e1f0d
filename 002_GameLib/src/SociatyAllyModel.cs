using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{
    /// <summary>
    /// 军团盟约: the allied guild of the player's guild, the guilds of the alliance, the alliance
    /// invites received, the last guild search, and the cooldown after an alliance ends.
    /// </summary>
    public class SociatyAllyModel : ModelBase
    {
        public enum EAllyState
        {
            /// <summary>No ally; an alliance can be sought.</summary>
            None,
            /// <summary>Allied with AllyData.</summary>
            Have,
            /// <summary>An alliance ended lately; a new one waits for the cooldown.</summary>
            Time,
            /// <summary>An alliance ended; members see no cooldown.</summary>
            No,
        }

        private static SociatyAllyModel instance;

        public static SociatyAllyModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SociatyAllyModel();
                }
                return instance;
            }
        }

        public EAllyState AllyState = EAllyState.None;
        public SociatyAllyData AllyData;
        public List<SociatyInviteData> AllyInviteList = new List<SociatyInviteData>();
        public List<AllySociatyMemberData> AllySociatyMemberList = new List<AllySociatyMemberData>();
        public List<SociatySearchData> SearchDataList = new List<SociatySearchData>();

        private int mAllyEndTime;

        /// <summary>
        /// Set to the second the alliance ended; read as the seconds of cooldown left (GlobalConfig
        /// 63 long), 0 or less once it is over.
        /// </summary>
        public int AllyTimeCountDown
        {
            get
            {
                int cooldown = StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(63).value);
                return cooldown - (TimeKit.GetSecondTime() - mAllyEndTime);
            }
            set
            {
                mAllyEndTime = value;
            }
        }

        /// <summary>
        /// The alliance data: [0] the allied guild (empty for none), [1] the second the last
        /// alliance ended (0 for never), [2] the invites (read by the callers), [3] the uids of the
        /// guilds in the alliance.
        /// </summary>
        public void InitAllyData(ErlArray data)
        {
            AllyData = null;
            AllySociatyMemberList.Clear();
            if (data == null || data.Value.Length == 0)
            {
                AllyState = EAllyState.None;
                return;
            }
            ErlArray info = data.Value[0] as ErlArray;
            if (info != null && info.Value.Length > 0)
            {
                AllyData = ParseAllyData(info);
                AllyState = EAllyState.Have;
            }
            else
            {
                mAllyEndTime = data.Value.Length > 1 ? StringUtils.Str2Int(data.Value[1].GetValueString()) : 0;
                AllyState = mAllyEndTime > 0 && AllyTimeCountDown > 0 ? EAllyState.Time : EAllyState.None;
            }
            ErlArray members = data.Value.Length > 3 ? data.Value[3] as ErlArray : null;
            if (members != null)
            {
                for (int i = 0; i < members.Value.Length; i++)
                {
                    ChangeAllyMember(members.Value[i].GetValueString(), true);
                }
            }
        }

        /// <summary>
        /// Replaces the invites: each [uid, name, level, power, advance level, time].
        /// </summary>
        public void InitInviteList(ErlArray data)
        {
            AllyInviteList.Clear();
            for (int i = 0; i < data.Value.Length; i++)
            {
                ErlArray array = data.Value[i] as ErlArray;
                if (array == null || array.Value.Length < 4)
                {
                    continue;
                }
                SociatyInviteData invite = new SociatyInviteData();
                invite.Uid = array.Value[0].GetValueString();
                invite.SociatyName = array.Value[1].GetValueString();
                invite.SociatyLevel = StringUtils.Str2Int(array.Value[2].GetValueString());
                invite.SociatyPower = StringUtils.Str2Int(array.Value[3].GetValueString());
                if (array.Value.Length > 4)
                {
                    invite.SociatyAdvanceLv = StringUtils.Str2Int(array.Value[4].GetValueString());
                }
                if (array.Value.Length > 5)
                {
                    invite.Time = StringUtils.Str2Long(array.Value[5].GetValueString());
                }
                AllyInviteList.Add(invite);
            }
        }

        /// <summary>
        /// Adds (isAdd) or removes a guild of the alliance.
        /// </summary>
        public void ChangeAllyMember(string uid, bool isAdd)
        {
            int index = AllySociatyMemberList.FindIndex(m => m.Uid == uid);
            if (isAdd && index < 0)
            {
                AllySociatyMemberList.Add(new AllySociatyMemberData(uid));
            }
            else if (!isAdd && index >= 0)
            {
                AllySociatyMemberList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Whether the guild is the ally or one of the alliance's guilds.
        /// </summary>
        public bool IsMember(string sociatyUid)
        {
            if (string.IsNullOrEmpty(sociatyUid))
            {
                return false;
            }
            if (AllyState == EAllyState.Have && AllyData != null && AllyData.Uid == sociatyUid)
            {
                return true;
            }
            return AllySociatyMemberList.Exists(m => m.Uid == sociatyUid);
        }

        /// <summary>
        /// [uid, name, advance level, level, flag, rank, president, members, member limit, cities,
        /// power].
        /// </summary>
        private SociatyAllyData ParseAllyData(ErlArray info)
        {
            SociatyAllyData ally = new SociatyAllyData();
            int i = 0;
            ally.Uid = info.Value[i++].GetValueString();
            ally.Name = info.Value[i++].GetValueString();
            ally.advanceLv = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.level = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.Icon = new IconInfo(StringUtils.Str2Long(info.Value[i++].GetValueString()));
            ally.Rank = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.PresidentName = info.Value[i++].GetValueString();
            ally.memberCount = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.memberMaxCount = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.CityNumber = StringUtils.Str2Int(info.Value[i++].GetValueString());
            ally.PowerNum = StringUtils.Str2Int(info.Value[i++].GetValueString());
            return ally;
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = null;
        }
    }
}
