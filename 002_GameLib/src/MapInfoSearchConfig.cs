/*
 * Config row for a map search entry. MapInfoType casts the stored InfoType int without a range
 * check, so an unknown number gives an undeclared enum value.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapInfoSearchConfig : Config
    {
        public MapInfoType MapInfoType
        {
            get { return (MapInfoType) InfoType; }
        }

        [LangAsset] public readonly string Name;
        public readonly string Icon;
        public readonly int DetailType;
        public readonly int InfoType;
        public readonly int Quanity;
        public readonly int UnlockSearchMaxLv;
    }
}
