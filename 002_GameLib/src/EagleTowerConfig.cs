/*
 * Config row giving unlock level, maximum look count and cost.
 */
using HonorCore.Config;
namespace GameLib
{
    public class EagleTowerConfig:Config
    {
        public readonly int unlockLv;
        public readonly int lookMaxCount;
        public readonly int[] cost;
    }
}
