// Stand-in for Unity's MeshRenderer (UnityEngine): draws a mesh; nothing is drawn.
namespace UnityEngine
{
    public partial class MeshRenderer : Renderer
    {
    }
}
