// Stand-in for Unity's YieldInstruction (UnityEngine): the base of what a coroutine may yield.
namespace UnityEngine
{
    public partial class YieldInstruction
    {
    }
}
