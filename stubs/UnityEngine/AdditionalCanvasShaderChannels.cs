// Stand-in for Unity's AdditionalCanvasShaderChannels (UnityEngine): extra vertex data for UI shaders.
using System;

namespace UnityEngine
{
    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        Normal = 8,
        Tangent = 16
    }
}
