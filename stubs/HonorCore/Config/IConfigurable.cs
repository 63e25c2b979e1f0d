// Replacement of the HonorCore configurable interface (outside framework).
namespace HonorCore.Config
{
    /// <summary>
    /// A runtime object that carries the config it was made from.
    /// </summary>
    public partial interface IConfigurable<T>
    {
        T Config { get; }

        void SetConfig(T config);
    }
}
