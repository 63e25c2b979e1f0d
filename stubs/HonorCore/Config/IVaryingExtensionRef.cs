// Replacement of the HonorCore varying extension holder (outside framework).
namespace HonorCore.Config
{
    /// <summary>
    /// A config that keeps the extension it was fetched with (set by ConfigManager).
    /// </summary>
    public partial interface IVaryingExtensionRef
    {
        VaryingExtension VaryingExtension { get; set; }
    }
}
