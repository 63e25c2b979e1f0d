// Stand-in for DOTween's Ease (DG.Tweening): the easing curve of a tween (kept, not applied: tweens
// here reach their end value in one step).
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InOutQuad,
        InCubic,
        OutQuart,
        InQuint,
        InOutExpo,
        InCirc,
        OutCirc,
        OutBack,
        InOutBack
    }
}
