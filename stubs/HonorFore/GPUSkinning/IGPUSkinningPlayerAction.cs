// Stand-in for HonorFore's IGPUSkinningPlayerAction (HonorFore.GPUSkinning): the animation player of a
// model skinned on the GPU.
namespace HonorFore.GPUSkinning
{
    public partial interface IGPUSkinningPlayerAction
    {
    }
}
