/*
 * Config row for one building: type, unlock conditions, max level, localized name and description,
 * icons and models, and offsets and field of view for the upgrade camera and effect. It also holds
 * arrays for upgrade and dismantle time, experience, output rate, storage and build speed. The
 * rest covers offsets for the name, unlock, function and bubble displays, NPC ids, function icons,
 * audio, and mutual and dispatch flags.
 */
using HonorCore.Config;

namespace GameLib
{
    public class BuildingConfig : Config
    {
        public readonly int Type;
        //解锁条件类型int(1主将等级 2科技id 3主城内建筑id)，建筑id，等级或科技id
        public readonly int[][] LVLimitBuildingType;
        public readonly int MaxLV;
        [LangAsset] public readonly string Name;
        [LangAsset] public readonly string Description;
        public readonly string[] IconAndModel;
        public readonly string[] BuildingModel;
        public readonly float[] UpgradeViewCameraOffset ;
        public readonly float[] UpgradeEffectOffset;
        public readonly float UpdragdeViewCameraFov;
        public readonly long UpgradeResourceCost;
        public readonly int[] UpgradeTimeCost;
        public readonly int[] DissTimeCost; //拆除时间
        public readonly string UpgradeAnimation;
        public readonly int[] Awardcasfactor;
        public readonly int[] LordAddEXP;
        public readonly int OutputType;
        public readonly int[] OutputRate;
        public readonly int[] StorageLimit;
        public readonly int[] NameShowOffset;
        public readonly int[] UnlockShowOffset;
        public readonly int[] FunctionShowOffset;
        public readonly int[] BubbleShowOffset;

        /// <summary>
        /// 物理建筑展示的道具 默认为0(为0表示不需要展示奖励)
        /// </summary>
        public readonly int ShowItemScale;
        public readonly long[] NPCID;
        public readonly int[] BuildSpeed;
        public readonly string[] FunctionIconPath;
        public readonly long AudioId;
        public readonly bool isMutualBuilding;
        public readonly bool IsCanDispatch;
    }
}
