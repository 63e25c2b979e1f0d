// Stand-in for HonorFore's GPUSkinningDef (HonorFore.GPUSkinning): the settings of GPU-skinned animation.
namespace HonorFore.GPUSkinning
{
    public static partial class GPUSkinningDef
    {
        public enum GPUSkinningWrapMode
        {
            LOOP
        }
    }
}
