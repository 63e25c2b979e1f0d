// Stand-in for HonorFore's SpriteEx (HonorFore.Graphics): a sprite drawn from its own quad (four
// corners, their texture coordinates and colours) with a material; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class SpriteEx : MonoBehaviour
    {
        public Material Material;

        public Vector3[] Vertices = new Vector3[4];

        public Vector2[] TexCoords = new Vector2[4];

        public Color[] Colors = { Color.white, Color.white, Color.white, Color.white };
    }
}
