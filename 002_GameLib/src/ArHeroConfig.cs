/*
 * Config row giving a model path and a list of action names.
 */
using HonorCore.Config;

namespace GameLib
{
    public class ArHeroConfig:Config
    {
        public readonly string ModelPath;
        public readonly string[] Action;
    }
}
