/*
 * Config row holding an x, y position and a scale array for a minimap detail.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MiniMapDetailConfig : Config
    {
        public readonly int x;
        public readonly int y;
        public readonly int[] scale;
    }
}
