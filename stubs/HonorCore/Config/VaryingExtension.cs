// Replacement of the HonorCore varying extension (outside framework): what a varying config value depends on.
namespace HonorCore.Config
{
    /// <summary>
    /// Base of the values that select the variant of a config (see LevelVaryingExtension). The
    /// key tells variants apart: configs fetched with equal keys are the same instances.
    /// </summary>
    public abstract partial class VaryingExtension
    {
        internal abstract string Key { get; }
    }
}
