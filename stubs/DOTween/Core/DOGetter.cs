// Stand-in for DOTween's DOGetter (DG.Tweening.Core): reads the value a tween animates.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
