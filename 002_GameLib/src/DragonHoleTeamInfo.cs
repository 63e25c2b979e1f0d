/*
 * Models a team formed for one floor of the dragon hole and fills it from server arrays in three
 * ways. The constructor reads only the team UID, type, state and floor. SimpleErlArray reads a
 * short member list and adds only unseen members. ComplexErlArray rebuilds the member table from
 * full teammate records and finds the captain's name. Both member parsers register the team with
 * TeamMangement when the local player's UID is among the members, and every create, participate
 * and join check first asks MagicDragonHoleModel whether battle is allowed on this team's floor.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
	public class DragonHoleTeamInfo : TeamInfo
	{
		/// <summary>
		/// Floor number; it is the key for the baseConfig lookup and the filter used by
		/// GetDragonHoleTeamInfoByFloor.
		/// </summary>
		public int floor;
		public string CaptainName;

		/// <summary>
		/// Looked up from the config dictionary by floor on every read; nothing is cached here.
		/// </summary>
		public MapDragonHoleConfig baseConfig
		{
			get
			{
				return ConfigManager.Instance.GetConfigFromDic<MapDragonHoleConfig>(floor, null);
			}
		}

		public DragonHoleTeamInfo(ErlArray erlArr)
		{
			// A null or empty array leaves every field at its default.
			if (erlArr == null || erlArr.Value.Length < 1)
			{
				return;
			}
			// Elements are positional: [0] team UID, [1] team type, [2] state as an int cast to
			// TeamState, [3] floor.
			int num = 0;
			this.m_TeamUID = erlArr.Value[num++].GetValueString();
			this.m_TeamType = StringUtils.Str2Int(erlArr.Value[num++].GetValueString());
			this.m_State = (TeamState)StringUtils.Str2Int(erlArr.Value[num++].GetValueString());
			this.floor = StringUtils.Str2Int(erlArr.Value[num++].GetValueString());
		}

		public void SimpleErlArray(ErlArray erlArr)
		{
			if (erlArr == null || erlArr.Value.Length < 1)
			{
				return;
			}
			// Layout: [0] team UID, [1] captain name, [2] floor, [3] member array whose entries
			// are [uid, gid, id].
			int index = 0;
			this.m_TeamUID = erlArr.Value[index++].GetValueString();
			this.CaptainName = erlArr.Value[index++].GetValueString();
			this.floor = StringUtils.ToInt(erlArr.Value[index++].GetValueString());
			ErlArray memberArray = erlArr.Value[index++] as ErlArray;
			// The table is not cleared, so repeated calls keep old members and only add UIDs not
			// yet present.
			if (this.m_TeammateInfo == null)
			{
				this.m_TeammateInfo = new Dictionary<string, TeammateInfo>();
			}
			// State and type are fixed here (gathering, type 5) whatever the server array holds.
			this.State = TeamState.JiJieZhong;
			this.m_TeamType = 5;
			bool hasMyself = false;
			for (int i = 0; i < memberArray.Value.Length; i++)
			{
				ErlArray memberData = memberArray.Value[i] as ErlArray;
				string memberUid = memberData.Value[0].GetValueString();
				string memberGid = memberData.Value[1].GetValueString();
				int id = StringUtils.Str2Int(memberData.Value[2].GetValueString());
				if (!this.m_TeammateInfo.ContainsKey(memberUid))
				{
					TeammateInfo teammateInfo = new TeammateInfo(memberUid, id);
					teammateInfo.SetGid(memberGid);
					this.m_TeammateInfo.Add(memberUid, teammateInfo);
				}
				if (memberUid == PlayerModel.Inst.Uid)
				{
					hasMyself = true;
				}
			}
			// The team is registered as the player's own only when the local UID appeared in the
			// member list.
			if (hasMyself)
			{
				TeamMangement.Instance.AddMyTeam(this);
			}
		}

		public void ComplexErlArray(ErlArray erlArr)
		{
			if (erlArr == null || erlArr.Value.Length < 1)
			{
				return;
			}
			int index = 0;
			// State and type are set before parsing, so they are fixed even if later reads stop
			// early.
			this.State = TeamState.JiJieZhong;
			this.m_TeamType = 5;
			// Layout: [0] team UID, [1] captain UID, [2] floor, [3] skipped, [4] auto-start flag,
			// [5] member records.
			this.m_TeamUID = erlArr.Value[index++].GetValueString();
			this.m_CaptainUID = erlArr.Value[index++].GetValueString();
			this.floor = StringUtils.ToInt(erlArr.Value[index++].GetValueString());
			index++;
			// The flag is true only when element 4 is the string "0"; any other value gives false.
			this.m_IsAutoStart = (erlArr.Value[index++].GetValueString() == "0");
			ErlArray memberArray = erlArr.Value[index++] as ErlArray;
			if (this.m_TeammateInfo == null)
			{
				this.m_TeammateInfo = new Dictionary<string, TeammateInfo>();
			}
			else
			{
				// Unlike SimpleErlArray, the table is emptied so it mirrors the latest member list
				// exactly.
				this.m_TeammateInfo.Clear();
			}
			// A null or empty member list leaves the table empty and skips registration.
			if (memberArray != null && memberArray.Value.Length != 0)
			{
				bool hasMyself = false;
				for (int i = 0; i < memberArray.Value.Length; i++)
				{
					TeammateInfo teammateInfo = new TeammateInfo();
					teammateInfo.InitTeammateUserInfo(memberArray.Value[i] as ErlArray);
					teammateInfo.SetIsCaptain(this.m_CaptainUID);
					// Dictionary.Add throws if two records share a UID.
					this.m_TeammateInfo.Add(teammateInfo.TeamateData.Uid, teammateInfo);
					// CaptainName keeps its previous value when no record matches the captain UID.
					if (this.m_CaptainUID == teammateInfo.TeamateData.Uid)
					{
						this.CaptainName = teammateInfo.TeamateData.Name;
					}
					if (teammateInfo.TeamateData.Uid == PlayerModel.Inst.Uid)
					{
						hasMyself = true;
					}
				}
				if (hasMyself)
				{
					TeamMangement.Instance.AddMyTeam(this);
				}
			}
		}

		public DragonHoleTeamInfo()
		{
		}

		public DragonHoleTeamInfo(MapTileData data) : base(data)
		{
		}

        public override void CreatTeam(FormationData data, CallBack<string> call)
        {
            // Only a team still being created may be sent; the battle check runs next, then the
            // formation check, whose callback sends the request with the formation id and floor
            // and passes the result to call.
            if (this.State != TeamState.ChuangJianZhong)
            {
                return;
            }
            if (!MagicDragonHoleModel.Inst.CheckEnableGoToBattle(true, this.floor))
            {
                return;
            }
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, delegate
            {
                GameNetBase.getNet<TeamNet>().CreateTeamInDragonHole(data.id.ToString(), this.floor, call);
            }, null);
        }

        public override bool IsMeetCreatCondition(bool isTips)
		{
			// The floor check always runs with tips on and short-circuits, so the base check runs
			// only when battle is allowed.
			return MagicDragonHoleModel.Inst.CheckEnableGoToBattle(true, this.floor) && base.IsMeetCreatCondition(isTips);
		}

		public override bool IsMeetParticipateCondition(bool isTips)
		{
			return MagicDragonHoleModel.Inst.CheckEnableGoToBattle(true, this.floor) && base.IsMeetParticipateCondition(isTips);
		}

		/// <summary>
		/// A null or empty array gives an empty list; each element goes through
		/// TeamInfo.GetTeamInfoByErlArray, and the "as" cast adds null for any result that is not a
		/// DragonHoleTeamInfo.
		/// </summary>
		public static List<DragonHoleTeamInfo> GetTeamInfoListByErlArray(ErlArray erl, TeamTypeEnum _type)
		{
			List<DragonHoleTeamInfo> list = new List<DragonHoleTeamInfo>();
			if (erl != null && erl.Value.Length != 0)
			{
				for (int i = 0; i < erl.Value.Length; i++)
				{
					DragonHoleTeamInfo item = TeamInfo.GetTeamInfoByErlArray(_type, erl.Value[i] as ErlArray, true) as DragonHoleTeamInfo;
					list.Add(item);
				}
			}
			return list;
		}

		public int ToMagicDragonHoleTime
		{
			get
			{
				// Travel time from the player's city position to the team's target tile at the
				// team's speed.
				return MapModel.Instance.GetMoveToPiontCostTime((float)this.Speed, MapModel.Instance.myCityMapPos, new UnityEngine.Vector2((float)this.Target.u, (float)this.Target.v));
			}
		}

		public override string TeamName
		{
			get
			{
				// The localized "Team_01" text is formatted with the captain's name.
				return Lang.get("Team_01", new object[]
				{
					this.CaptainName
				});
			}
		}

		/// <summary>
		/// Checks run in order and the first failing branch decides the tip; a closed team switch
		/// returns false without a tip here, and a failing sample condition sets no text because
		/// that check shows its own. Example: a team at 5 of 5 members gives "Team_34".
		/// </summary>
		public override bool IsMeetJoinCondition(bool isTips)
		{
			if (!MagicDragonHoleModel.Inst.CheckEnableGoToBattle(isTips, this.floor))
			{
				return false;
			}
			string text = "";
			bool result = true;
			if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Team_Switch, true))
			{
				return false;
			}
			if (!WarHallModel.Inst.IsOpenAssembly)
			{
				result = false;
				text = Lang.get("Team_70", new object[0]);
			}
			else if (this.State != TeamState.JiJieZhong)
			{
				result = false;
				text = Lang.get("Team_31", new object[0]);
			}
			else if (this.IsMyTeam)
			{
				result = false;
				text = Lang.get("Team_32", new object[0]);
			}
			else if (!this.TeamSampleConfig.IsMeetJoinCondition(isTips))
			{
				result = false;
			}
			else if (PlayerModel.Inst.Lv < this.PlayerLvLimit)
			{
				result = false;
				text = Lang.get("Team_33", new object[0]);
			}
			else if (this.CurrentTeammateNum >= this.MaxPlayerNum)
			{
				result = false;
				text = Lang.get("Team_34", new object[0]);
			}
			// A tip is shown only when a text was chosen and isTips is set.
			if (text != "" & isTips)
			{
				PopViewManager.Instance.ShowFloatView(text, 0.5f, 0f, false);
			}
			return result;
		}

		public override TeamSample TeamSampleConfig
		{
			get
			{
				// Loaded once from MagicDragonHoleModel's team sample id and then reused.
				if (this.m_TeamSample == null)
				{
					this.m_TeamSample = TeamSample.GetTeamSample(MagicDragonHoleModel.Inst.TeamSampleId);
				}
				return this.m_TeamSample;
			}
		}

		public override int MarchTime
		{
			get
			{
				// These teams report no march time.
				return 0;
			}
		}

		/// <summary>
		/// Keeps teams on the given floor whose member count differs from the maximum, then sorts
		/// the player's own teams first; OrderBy is stable, so the rest keep input order. A null
		/// input gives an empty list.
		/// </summary>
		public static List<DragonHoleTeamInfo> GetDragonHoleTeamInfoByFloor(int _floor, List<DragonHoleTeamInfo> _infoList)
		{
			List<DragonHoleTeamInfo> list = new List<DragonHoleTeamInfo>();
			if (_infoList == null)
			{
				return list;
			}
			for (int i = 0; i < _infoList.Count; i++)
			{
				DragonHoleTeamInfo dragonHoleTeamInfo = _infoList[i];
				if (dragonHoleTeamInfo.floor == _floor && dragonHoleTeamInfo.CurrentTeammateNum != dragonHoleTeamInfo.MaxPlayerNum)
				{
					list.Add(dragonHoleTeamInfo);
				}
			}
			list = (from o in list
			orderby o.IsMyTeam descending
			select o).ToList<DragonHoleTeamInfo>();
			return list;
		}
	}
}
