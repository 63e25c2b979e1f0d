/*
 * Shop row holding a title, tag types, an icon, refresh times, spend values, a duration and a
 * resource type.
 */
namespace GameLib
{
    public class ShopConfig : HonorCore.Config.Config
    {
        public readonly string title;
        public readonly int[] showTagType;
        public readonly string shopIcon;
        public readonly string[] refreshTime;
        public readonly int[] spend;
        public readonly int DurationTime;
        public readonly int useResType;
    }
}
