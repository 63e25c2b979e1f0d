// Stand-in for Unity's Touch (UnityEngine): a finger on the screen (there are none here).
namespace UnityEngine
{
    public partial struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }
}
