/*
 * Config row for a building area: its precondition, whether building is needed, model and building
 * ids, allowed build types, extra params and whether a click unlocks it.
 */
using HonorCore.Config;

namespace GameLib
{
    public class BuildingAreaConfig: Config
    {
        public readonly int Precondition;
        public readonly bool IsNeedBuild;
        public readonly bool IsStaticModel;
        public readonly long BuildingSID;
        public readonly int[] BuildType;
        public readonly string SceneModePath;
        public readonly string[] param;
        public readonly bool ClickUnlock;
        public readonly int resourceType; //1为主城内 2为野外资源地点，需要打开其他详情界面
    }
}
