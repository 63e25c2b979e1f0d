// Replacement of the HonorCore level variable table (outside framework): values by level, named by id from other tables.
using System;

namespace HonorCore.Config
{
    /// <summary>
    /// One list of values by level (values[0] is level 1). A level-varying cell of another table
    /// written as {"$var":id} takes its values from the row with that id.
    /// </summary>
    [Serializable]
    public partial class ConfigLevelVar : Config
    {
        public readonly double[] values;
    }
}
