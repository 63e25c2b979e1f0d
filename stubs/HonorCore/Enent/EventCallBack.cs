// Replacement of the HonorCore event handler delegate (outside framework).
namespace HonorCore.Enent
{
    public delegate void EventCallBack(params object[] args);
}
