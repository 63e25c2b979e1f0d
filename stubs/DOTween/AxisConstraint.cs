// Stand-in for DOTween's AxisConstraint (DG.Tweening): an axis a path tween keeps fixed.
namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None,
        X
    }
}
