
/*
 * Read-only config row pairing a path string with a number.
 */
namespace GameLib
{
    class SuperEffectsConfig : HonorCore.Config.Config
    {
        public readonly string path;
        public readonly int num;
    }
}
