// Stand-in for DOTween's LoopType (DG.Tweening): how a looped tween starts each loop.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }
}
