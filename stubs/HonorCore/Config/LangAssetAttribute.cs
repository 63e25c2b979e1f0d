// Replacement of the HonorCore language text marker (outside framework).
using System;

namespace HonorCore.Config
{
    /// <summary>
    /// Marks a string member whose table text is a language key: the loader passes it through
    /// ConfigManager.GetLang.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public partial class LangAssetAttribute : Attribute
    {
    }
}
