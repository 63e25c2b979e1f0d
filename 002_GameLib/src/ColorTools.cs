using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The colours of the client's texts and the rich-text helpers that apply them.
    /// </summary>
    public static class ColorTools
    {
    }
}
