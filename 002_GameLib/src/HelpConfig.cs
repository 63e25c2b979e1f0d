/*
 * Help-entry row with a title, an icon, linked long item values and a show flag.
 */
namespace GameLib
{
    public class HelpConfig : HonorCore.Config.Config
    {

        //1-名称，2-对应描述
        public readonly string Title;

        public readonly string Icon;

        public readonly long[] Items;

        public readonly string IsShow;
    }
}
