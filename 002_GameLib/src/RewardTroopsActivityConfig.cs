/*
 * Row holding three integers: xcount, count and cost.
 */
namespace GameLib
{
    public class RewardTroopsActivityConfig : HonorCore.Config.Config
    {
        public readonly int xcount;
        public readonly int count;
        public readonly int cost;
    }
}
