/*
 * Config row giving strengthen costs in three currencies and the attributes gained.
 */
using HonorCore.Config;
namespace GameLib
{
    public class EquipStrengthConfig:Config
    {
        public readonly int[] Money;
        public readonly int[] TreasureCoin;
        public readonly int[] Iron;
        public readonly string[][] Attribute;
    }
}
