// Stand-in for Unity's SkinnedMeshRenderer (UnityEngine): draws a mesh bent by bones; nothing is drawn.
namespace UnityEngine
{
    public partial class SkinnedMeshRenderer : Renderer
    {
    }
}
