// Stand-in for HonorFore's AorFormat (HonorFore.GUI.AorUI): turns language keys into text through
// the game's hook, and knows whether the text runs right to left.
using System;

namespace HonorFore.GUI.AorUI
{
    public partial class AorFormat
    {
        /// <summary>The game's lookup of a key's text.</summary>
        public static Func<string, string> keyFormatCall;

        /// <summary>The text runs right to left.</summary>
        public bool isRTL;
    }
}
