// Replacement of the HonorCore config asset marker (outside framework).
using System;

namespace HonorCore.Config
{
    /// <summary>
    /// Marks a config member that holds asset paths (loaded by the caller; the table loader reads
    /// it as plain text).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public partial class ConfigAssetAttribute : Attribute
    {
    }
}
