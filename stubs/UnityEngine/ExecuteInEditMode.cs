// Stand-in for Unity's ExecuteInEditMode attribute (UnityEngine): an editor hint, no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class ExecuteInEditMode : Attribute
    {
    }
}
