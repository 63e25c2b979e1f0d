// Stand-in for HonorFore's SpriteEx (HonorFore.Graphics): a sprite drawn from its own quad mesh; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class SpriteEx : MonoBehaviour
    {
    }
}
