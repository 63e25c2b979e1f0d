/*
 * Role data variant holding a role's stage, star, level and soldier counts, with its role config
 * looked up by sid when constructed. InitOtherRoleData fills these values from another player's
 * server array.
 */
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{
	public class RoleSimpleData : RoleData
	{
		private int m_stage;
		private int m_star;
		private int m_CurrentSoldierCount;
		private int m_maxSoldierCount;
		public RoleConfig  baseConfig;

		public int Stage {
			get {
				return m_stage;
			}
		}
		
		public int Star {
			get {
				return m_star;
			}
		}

		public int Lv {
			get {
				return m_Lv;
			}
		}

		public int CurrentSoldierCount {
			get {
				return m_CurrentSoldierCount;
			}
			set {
				m_CurrentSoldierCount = value;
			}
		}
		
		public int MaxSoldierCount {
			get {
				return  m_maxSoldierCount;
			}
		}
		
		/// <summary>
		/// Stays 1 until InitOtherRoleData sets it.
		/// </summary>
		private int m_Lv = 1;

		public RoleSimpleData (long sid, string uid = null, int count = 1,int fighting = -1) : base(sid,uid,count,-1)
		{
			baseConfig = this.NewBasdData (sid) as RoleConfig;
		}
		
		public override ItemConfig NewBasdData (long sid)
		{
			return ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
		}

		public void InitOtherRoleData(ErlArray arr)
		{
			// Reads stage, level, current soldiers, max soldiers and star from indices 2–6;
			// indices 0 and 1 are not read here.
			m_stage = StringUtils.Str2Int(arr.Value[2].GetValueString());
			m_Lv = StringUtils.Str2Int(arr.Value[3].GetValueString());
			CurrentSoldierCount = StringUtils.Str2Int(arr.Value[4].GetValueString());
			m_maxSoldierCount = StringUtils.Str2Int(arr.Value[5].GetValueString());
			m_star = StringUtils.Str2Int(arr.Value[6].GetValueString());
		}

	}
}
