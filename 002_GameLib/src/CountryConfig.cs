/*
 * Config row for a country: localized name, icon, path and sort order.
 */
using HonorCore.Config;

namespace GameLib
{
    public class CountryConfig : Config
    {
        [LangAsset] 
        public readonly string name;
        public readonly string icon;
        public readonly string path;
        public readonly int sort;
    }
}
