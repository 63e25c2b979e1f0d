// Stand-in for Unity's Collider (UnityEngine): a physics shape; there is no physics here.
namespace UnityEngine
{
    public partial class Collider : Component
    {
    }
}
