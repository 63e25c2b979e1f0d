// Stand-in for HonorFore's SimpleSpritePlayer (HonorFore.GUI.AorUI.Components): plays a group of sprites as a frame animation.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class SimpleSpritePlayer : MonoBehaviour
    {
    }
}
