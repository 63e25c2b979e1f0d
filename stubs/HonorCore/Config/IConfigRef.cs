// Replacement of the HonorCore config reference holder (outside framework).
using System.Collections.Generic;

namespace HonorCore.Config
{
    /// <summary>
    /// A config that lists every config it reaches through references and sub-configs. The
    /// implementing class keeps the list in a List&lt;Config&gt; field, which ConfigManager creates
    /// and fills when it builds the config.
    /// </summary>
    public partial interface IConfigRef
    {
        List<Config> ConfigRef { get; }
    }
}
