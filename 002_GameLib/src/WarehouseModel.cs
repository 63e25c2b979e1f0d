/*
 * A lazily created singleton that answers warehouse limit and overflow questions for a resource
 * type. It reads the warehouse building's data from BuildingManager on every call. Overflow is the
 * total coin count minus the count held under the type's safe variant, compared against the
 * current storage limit.
 */
using HonorFore.App;

namespace GameLib
{
    public class WarehouseModel : ModelBase
    {
        private static WarehouseModel instance;
        public static WarehouseModel Inst
        {
            get
            {
                if (instance == null) instance = new WarehouseModel();
                return instance;
            }
        }

        /// <summary>
        /// Fetched afresh on each access. The as cast gives null when the matched model is not
        /// WarehouseData, and the member calls below then throw.
        /// </summary>
        public WarehouseData Data
        {
            get
            {
                return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WareHouse) as WarehouseData;
            }
        }

        public long GetNowLvProtectedLimit(ResType type)
        {
            return Data.GetProtectedLimit(type, -1, true);
        }

        public long GetNowLvOverflowLimit(ResType type)
        {
            return Data.GetOverFlow(type, -1, true);
        }

        public long GetNowLvStorageLimit(ResType type)
        {
            return Data.GetStorageLimit(type, -1, true);
        }

        public long OverflowCount(ResType type)
        {
            long allResNum = PlayerModel.Inst.GetCoinCount(type);
            ResType newType = GameUtils.GetSafeResType(type);
            long safeResNum = PlayerModel.Inst.GetCoinCount(newType);

            // Example: 12000 total, 2000 safe and a 10000 limit give 0, which IsOverflow already
            // counts as overflow.
            long num = allResNum - safeResNum;
            return num - GetNowLvStorageLimit(type);
        }

        public bool IsOverflow(ResType type)
        {
            return OverflowCount(type) >= 0;
        }

        public void OpenPanel()
        {
            // At level 0 it shows the localized not-active message for 0.5 instead of opening the
            // window.
            if(Data.LV == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"), 0.5f, 0f);
                return;
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WarehouseWindow);
        }

        public bool IsNeedOverflowCheck(ResType type)
        {
            return Data.IsNeedOverflowCheck(type);
        }
    }
}
