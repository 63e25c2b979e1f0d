// Stand-in for Unity's UnityException (UnityEngine): an error raised by the engine.
using System;

namespace UnityEngine
{
    public partial class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
