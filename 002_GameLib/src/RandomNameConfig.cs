/*
 * Config row holding a list of name strings, with no logic.
 */
using HonorCore.Config;

namespace GameLib
{
    public class RandomNameConfig : Config
    {
        public readonly string[] name;
    }
}
