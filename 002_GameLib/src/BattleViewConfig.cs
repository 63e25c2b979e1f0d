/*
 * Config row for a battle scene: scene name and path, an audio id, a loong path as float arrays,
 * light values for chief, troops and loong, and a camera type.
 */
using HonorCore.Config;

namespace GameLib
{
    public class BattleViewConfig : Config
    {
        public readonly string SceneName;
        public readonly string ScenePath;
        public readonly long AudioID;
        //神龙轨迹
        public readonly float[][] LoongPath;
        //主将光效
        public readonly float chiefLight;
        //兵光效
        public readonly float troopLight;
        //神龙光效
        public readonly float loongLight;
        
        public readonly int cameraType;
    }
}
