/*
 * Singleton model for the drill-ground building that looks up the building's live data on each
 * access and derives recruit capacity, an upgrade promotion line and an open-panel guard from it.
 * Nothing is cached, so every property follows the building's current state. Each property assumes
 * the lookup returns a DrillGroundData, because a failed as-cast gives null and the next member
 * access would throw.
 */
using System.Collections.Generic;

namespace GameLib
{
	/// <summary>
	/// 兵营升级model
	/// </summary>
	internal class DrillGroundModel : ModelBase
	{
		static DrillGroundModel _instance;
		public static DrillGroundModel Inst
		{
			get { if (_instance == null) { _instance = new DrillGroundModel(); } return _instance; }
		}

		public DrillGroundData Data
		{
			get
			{
				return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DrillGround) as DrillGroundData;
			}
		}

		public DrillGroundConfig NowLvConfig { get { return Data.GetConfigByLv(-1); } }

		public bool IsBeyondStorageLimit
		{
			get
			{
				// Zero or negative room counts as over the limit; for example, a max of 500 with
				// 520 soldiers gives -20, so this is true.
				return GetCurrentCanRecruitCount <= 0;
			}
		}

		public int GetCurrentCanRecruitCount
		{
			get
			{
				// For example, 500 max storage minus 480 soldiers leaves 20 recruitable.
				return Data.CurrentSolderMaxStorage - Data.TotalSoldierCount;
			}
		}

		public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
		{
			List<KeyValuePair<string, string>> changes = new List<KeyValuePair<string, string>>();
			DrillGroundData data = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DrillGround) as DrillGroundData;
			// With the offset, the limit at curLv+1 minus the limit at curLv is shown, such as
			// 1200 - 1000 giving "+200"; otherwise the plain limit at curLv is shown, fetched with
			// false.
			changes.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_BarrackDisplay_1"), isShowOffset ? string.Format("+{0}", data.GetSoldierStorageLimit(curLv + 1, true) - data.GetSoldierStorageLimit(curLv, true)) : data.GetSoldierStorageLimit(curLv, false).ToString()));
			return changes;
		}

		public void OpenPanel()
		{
			// At level 0 the "Common_UnActive" text floats for 0.5 seconds and no window opens.
			if (Data.LV == 0)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"), 0.5f);
				return;
			}
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.DrillGroundWindow);
		}
	}
}
