// Stand-in for HonorFore's GrayManager (HonorFore.GUI.AorUI): shows UI graphics grey.
using UnityEngine;

namespace HonorFore.GUI.AorUI
{
    public partial class GrayManager
    {
    }
}
