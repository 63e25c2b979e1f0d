// Stand-in for DOTween's PathMode (DG.Tweening): whether a path tween turns its target along the path.
namespace DG.Tweening
{
    public enum PathMode
    {
        Ignore,
        Full3D
    }
}
