/*
 * Config row of five jagged string tables: globalAttribute, addTag, battleAttribute, attribute and
 * dragonAtt.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MagicDragonAllAttributeConfig : Config
    {
        public readonly string[][] globalAttribute;
        public readonly string[][] addTag;
        public readonly string[][] battleAttribute;
        public readonly string[][] attribute;
        public readonly string[][] dragonAtt;
    }
}
