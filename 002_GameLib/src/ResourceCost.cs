/*
 * Config row holding a description and a table of resource rows as strings.
 */
using HonorCore.Config;

namespace GameLib
{
    public class ResourceCost : Config
    {
        public readonly string desc;
        public readonly string[][] ResourceS;
    }
}
