// Stand-in for DOTween's DOSetter (DG.Tweening.Core): writes the value a tween animates.
namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
