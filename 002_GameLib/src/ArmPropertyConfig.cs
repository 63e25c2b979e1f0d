/*
 * Internal config row that pairs an atlas sprite with localized title, detail and tip text.
 */
using HonorCore.Config;

namespace GameLib
{
    internal class ArmPropertyConfig : Config
    {
        public readonly string AtlasPath;
        public readonly string SpriteName;
        
        [LangAsset] public readonly string title;
        [LangAsset] public readonly string details;
        [LangAsset] public readonly string tipLabel;
    }
}
