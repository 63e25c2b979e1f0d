// Stand-in for HonorFore's Gradient (HonorFore.GUI.AorUI.effects): a colour gradient over a UI text or
// image; nothing is drawn.
using UnityEngine;

namespace HonorFore.GUI.AorUI.effects
{
    public partial class Gradient : MonoBehaviour
    {
    }
}
