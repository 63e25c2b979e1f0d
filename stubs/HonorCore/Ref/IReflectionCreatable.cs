// Replacement of the HonorCore reflection-created object interface (outside framework).
namespace HonorCore.Ref
{
    /// <summary>
    /// An object made by ReflectionUtils.Create: made with its parameterless constructor, then
    /// given its data through SetData.
    /// </summary>
    public partial interface IReflectionCreatable
    {
        void SetData(params object[] args);
    }
}
