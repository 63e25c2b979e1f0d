using System.Collections.Generic;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Heroes dispatched to buildings: one hero a dispatchable building kind, kept by the server
    /// as [building type, hero uid] ("0" for none). The hero and the building point at each
    /// other (RoleData.LinkBuildingItemData, BuildingItemData.LinkRole).
    /// </summary>
    public class BuildingDispatchModel : ModelBase
    {
        private static BuildingDispatchModel _instance;
        public static BuildingDispatchModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BuildingDispatchModel();
                }
                return _instance;
            }
        }

        private Dictionary<BuildingType, string> m_RoleUids = new Dictionary<BuildingType, string>();

        /// <summary>
        /// Dispatches a hero to the building kind, or calls it back with uid "0".
        /// </summary>
        public void BuildingDispatchRole(BuildingType type, string roleUid, CallBack callBack)
        {
            GameNetBase.getNet<BuildingNet>().DispatchOrCancleBuildingRole((int)type, roleUid, () =>
            {
                UpdateBuildingDispatchData(type, roleUid);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void UpdateBuildingDispatchData(BuildingType type, string roleUid)
        {
            m_RoleUids[type] = roleUid;
            foreach (BuildingSID sid in BuildingManager.Inst.GetTypeBuildingSIDS((int)type))
            {
                Link(BuildingManager.Inst.GetMatchBuildingModel(sid), roleUid);
            }
        }

        /// <summary>
        /// Links the kind's hero to a building again, after its data was made anew.
        /// </summary>
        public void InitBuildingDispatchData(BuildingSID sid)
        {
            BuildingItemData building = BuildingManager.Inst.GetMatchBuildingModel(sid);
            string roleUid;
            if (building != null && m_RoleUids.TryGetValue(building.BuildingType, out roleUid))
            {
                Link(building, roleUid);
            }
        }

        private static void Link(BuildingItemData building, string roleUid)
        {
            if (building == null)
            {
                return;
            }
            if (building.LinkRole != null)
            {
                building.LinkRole.LinkBuildingItemData = null;
                building.LinkRole = null;
            }
            RoleData role = roleUid == "0" ? null : BagManager.Inst.GetRoleDataByUid(roleUid);
            if (role != null)
            {
                building.LinkRole = role;
                role.LinkBuildingItemData = building;
            }
        }

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
