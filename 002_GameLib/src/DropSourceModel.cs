using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The item whose sources the drop source window shows. An item's sources are its
    /// ItemConfig.dropTypes (FUNCTION_ID values) paired with dropLevels (a stage id or 0).
    /// </summary>
    public class DropSourceModel
    {
        private static DropSourceModel _instance;
        public static DropSourceModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DropSourceModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// What is shown: an ItemConfig, ItemData, RoleConfig, RoleData, EquipConfig or EquipData.
        /// </summary>
        public object CacheData;
        /// <summary>
        /// How many of the item the player needs, and its id; the window clears both on close.
        /// </summary>
        public int NeedCount;
        public long ShowItemID;
        /// <summary>
        /// The stage a source jumped to, read by the sweep window.
        /// </summary>
        public long mLevelID;

        public void ShowDropSourceInfo(object data)
        {
            if (data == null)
            {
                return;
            }
            CacheData = data;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.DropSourceWindow.ToString());
        }

        public List<DropSourceData> GetDropSourceList()
        {
            List<DropSourceData> list = new List<DropSourceData>();
            ItemConfig config = CacheData as ItemConfig;
            if (config == null && CacheData is ItemData)
            {
                config = (CacheData as ItemData).baseData as ItemConfig;
            }
            if (config == null || config.dropTypes == null)
            {
                return list;
            }
            for (int i = 0; i < config.dropTypes.Length; i++)
            {
                long id = config.dropLevels != null && i < config.dropLevels.Length ? config.dropLevels[i] : 0;
                list.Add(new DropSourceData((FUNCTION_ID)config.dropTypes[i], id));
            }
            return list;
        }

        /// <summary>
        /// Whether a source can be gone to now: its stage is open, or its feature is.
        /// </summary>
        public bool CheckEnableJump(DropSourceData data)
        {
            if ((data.DropType == FUNCTION_ID.NormalLevel || data.DropType == FUNCTION_ID.EleteLevel) && data.DropId > 0)
            {
                return LevelModel.Instance.CheckEnableJump(data.DropId);
            }
            return FunctionModel.Instance.IsOpen(data.DropType);
        }
    }
}
