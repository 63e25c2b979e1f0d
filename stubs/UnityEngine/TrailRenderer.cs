// Stand-in for Unity's TrailRenderer (UnityEngine): draws a trail behind a moving object; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class TrailRenderer : Renderer
    {
        /// <summary>Removes the trail's points (there are none to remove).</summary>
        public void Clear()
        {
        }
    }
}
