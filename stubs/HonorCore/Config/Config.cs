// Replacement of the HonorCore config base (outside framework): one row of a config table.
using System;

namespace HonorCore.Config
{
    /// <summary>
    /// Base of every config class: one row of a table, keyed by id. The fields of a subclass are
    /// filled by ConfigManager from the table's columns of the same names.
    /// </summary>
    [Serializable]
    public abstract partial class Config
    {
        public long id;
    }
}
