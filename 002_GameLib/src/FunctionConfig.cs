/*
 * Config rows for feature unlocking. FuncOpenConfig holds the requirements (user level, PVE stage,
 * task, union level and main city level), a jump target and LangAsset texts. GetFuncOpenConfig
 * fetches the row for a FUNCTION_ID. FuncUnlockByUserLvConfig pairs a user-level threshold with an
 * icon and a description.
 */
using HonorCore;
using HonorCore.Config;
namespace GameLib
{
    public class FuncOpenConfig : Config
    {
        [LangAsset]
        public readonly string name;
        public readonly eJumpFuncType jumpFuncType;
        public readonly string jumpFuncArgs;
        public readonly string showIcon;
        [LangAsset]
        public readonly string unlockDesc;
        [LangAsset]
        public readonly string dropDesc;
        public readonly int userLv;
        public readonly long pveId;
        public readonly long taskId;
        public readonly int unionLv;
        public readonly int mainCityLv;

        /// <summary>
        /// The enum is cast to long and used as the dictionary key, so FUNCTION_ID values must
        /// equal the row ids.
        /// </summary>
        public static FuncOpenConfig GetFuncOpenConfig(FUNCTION_ID functionId)
        {
            return ConfigManager.Instance.GetConfigFromDic<FuncOpenConfig>((long)functionId);
        }
    }

    public class FuncUnlockByUserLvConfig : Config
    {
        public readonly int type;
        public readonly int valueType;
        public readonly int userlv;
        public readonly string showIcon;
        public readonly string unlockDesc;
    }
}
