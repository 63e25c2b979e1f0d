// Stand-in for HonorFore's IGPUSkinningPlayerAction (HonorFore.GPUSkinning): the animation player of a
// model skinned on the GPU, with its material's values.
namespace HonorFore.GPUSkinning
{
    public partial interface IGPUSkinningPlayerAction
    {
        void Play(string clipName, float speed, float startTime);

        void CrossFade(string clipName, float speed, float startTime, float transitionDuration);

        void SetClipWrapMode(string clipName, GPUSkinningDef.GPUSkinningWrapMode wrapMode);

        /// <summary>A float of the material's property block (by shader property id).</summary>
        float GetMaterialFloatBlock(int propertyId);

        void SetMaterialPropertyBlock(int propertyId, float value);
    }
}
