// Stand-in for HonorCore's XLua marker (outside framework): marks a class the Lua scripts may reach.
using System;

namespace HonorCore.XLua
{
    /// <summary>
    /// Marks a class as exposed to the Lua side. No Lua runs here, so the mark only documents it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public partial class CSLuaTypeAttribute : Attribute
    {
    }
}
