// Replacement of the HonorCore parsable config interface (outside framework).
namespace HonorCore.Config
{
    /// <summary>
    /// A config that builds a runtime object from itself.
    /// </summary>
    public partial interface IParsableConfig<T>
    {
        T GetObject();
    }
}
