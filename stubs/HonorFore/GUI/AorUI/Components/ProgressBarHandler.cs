// Stand-in for HonorFore's ProgressBarHandler (HonorFore.GUI.AorUI.Components): a progress bar
// showing LoadedBytes of TotalBytes (by default a percentage).
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ProgressBarHandler : MonoBehaviour
    {
        public float TotalBytes = 100f;

        public float LoadedBytes;

        /// <summary>The share shown, 0 to 1.</summary>
        public float Progress
        {
            get { return TotalBytes > 0f ? Mathf.Clamp01(LoadedBytes / TotalBytes) : 0f; }
        }
    }
}
