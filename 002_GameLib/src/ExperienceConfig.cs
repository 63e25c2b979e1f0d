/*
 * Internal config row holding an array of experience values.
 */
using HonorCore.Config;
namespace GameLib
{
    class ExperienceConfig:Config
    {
        public readonly long[] ExpValue;
    }
}
