/*
 * Config row holding a single LangAsset content string for loading tips.
 */
using HonorCore.Config;

namespace GameLib
{
    public class LoadingTipConfig : Config
    {
        [LangAsset]
        public readonly string content;
    }
}
