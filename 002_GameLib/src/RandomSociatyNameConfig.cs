/*
 * Config row holding a list of sociaty name strings, with no logic.
 */
using HonorCore.Config;

namespace GameLib
{
    public class RandomSociatyNameConfig:Config
    {
        public readonly string[] name;
    }
}
