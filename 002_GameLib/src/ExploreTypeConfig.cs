/*
 * Config row pairing a content string with an integer type.
 */
using HonorCore.Config;

namespace GameLib
{
    //探索类型
    public class ExploreTypeConfig : HonorCore.Config.Config
    {
        public readonly string content;
        public readonly int type;
    }
}
