/*
 * Chapter row with a name, a description, an icon and a long array of levels.
 */
namespace GameLib
{
    public class SociatyChapterConfig : HonorCore.Config.Config
    {
        public readonly string name;
        public readonly string desc;
        public readonly string icon;
        public readonly long[] levels;
    }
}
