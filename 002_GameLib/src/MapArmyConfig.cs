/*
 * Config row holding only the model path for a map army.
 */
using HonorCore.Config;
namespace GameLib
{
    public class MapArmyConfig : HonorCore.Config.Config
    {
        public readonly string modelPath;
    }
}
