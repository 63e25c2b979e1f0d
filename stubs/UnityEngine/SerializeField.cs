// Stand-in for Unity's SerializeField attribute (UnityEngine): marks a private field that is saved
// with an object, so Instantiate copies it.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class SerializeField : Attribute
    {
    }
}
