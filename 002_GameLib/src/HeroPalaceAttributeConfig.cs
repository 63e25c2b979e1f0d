/*
 * Config row holding one jagged string table of attribute entries.
 */
using HonorCore.Config;

namespace GameLib
{
    public class HeroPalaceAttributeConfig : Config
    {
        public readonly string[][] attribute;
    }
}
