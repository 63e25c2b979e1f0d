/*
 * Equipment row extending ItemConfig with slot, star level, level limit, strengthen caps, base,
 * offset and suit attributes, scores and suit ids.
 */
using HonorCore.Config;
namespace GameLib
{
    public class EquipConfig:ItemConfig
    {
        public readonly int equipPart;
        public readonly int starLv;
        public readonly int limitLevel;
        public readonly int StrengthenMax;
        public readonly float StrengthenMaxForPlayer;
        public readonly string[][] Attribute;
        public readonly string[][] OffsetAttribute;
        public readonly int[] sorce;
        public readonly string[][] suitAttribute;
        public readonly long[] suitID;
    }
}
