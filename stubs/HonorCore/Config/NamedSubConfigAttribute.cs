// Replacement of the HonorCore sub-config name attribute (outside framework).
using System;

namespace HonorCore.Config
{
    /// <summary>
    /// Names a config class for the "$type" of sub-configs written in tables. Label is the
    /// description shown to table writers; Name is the "$type" value (the class name when not
    /// given).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public partial class NamedSubConfigAttribute : Attribute
    {
        public readonly string Label;
        public readonly string Name;

        public NamedSubConfigAttribute(string label)
        {
            Label = label;
        }

        public NamedSubConfigAttribute(string label, string name)
        {
            Label = label;
            Name = name;
        }
    }
}
