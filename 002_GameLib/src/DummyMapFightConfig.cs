/*
 * Config row holding three read-only integers: angle, len and value.
 */
namespace GameLib
{
    public class DummyMapFightConfig : HonorCore.Config.Config
    {
        public readonly int angle;
        public readonly int len;
        public readonly int value;
    }
}
