/*
 * Config row naming the atlas, sprite and material for a map tag icon, plus a localized
 * description.
 */
using HonorCore.Config;

namespace GameLib
{
    internal class MapTagIconConfig : Config
    {
        public readonly string atlasName;
        public readonly string spriteName;
        public readonly string materialName;
        [LangAsset]public readonly string desc;
    }
}
