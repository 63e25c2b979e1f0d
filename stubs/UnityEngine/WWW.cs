// Stand-in for Unity's WWW (UnityEngine): only its URL text helper is used.
using System;

namespace UnityEngine
{
    public partial class WWW
    {
        /// <summary>Decodes %xx escapes (as UTF-8) and '+' as a space.</summary>
        public static string UnEscapeURL(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
