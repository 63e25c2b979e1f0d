// Stand-in for HonorFore's AorFont (HonorFore.GUI.AorUI): the font object that the UI texts share;
// fontPath names the font it was made with, useFont is the font the texts use.
using UnityEngine;

namespace HonorFore.GUI.AorUI
{
    public partial class AorFont : MonoBehaviour
    {
        /// <summary>Resource path of the font the object was made with.</summary>
        public string fontPath = string.Empty;

        public Font useFont;
    }
}
