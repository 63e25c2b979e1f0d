/*
 * Config row for a map spawn point, holding its name, a StateBelong value, a UV grid coordinate
 * and a name offset.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapSpawnPointConfig : Config
    {
        public readonly string name;

        //只占据一个格子
        public readonly int StateBelong;

        public readonly int[] UVCoord;

        public readonly int[] FstNameOffSet;
    }
}
