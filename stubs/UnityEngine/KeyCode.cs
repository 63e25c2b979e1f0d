// Stand-in for Unity's KeyCode (UnityEngine): keyboard keys.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        F1 = 282,
        F5 = 286,
        F6 = 287,
        F7 = 288
    }
}
