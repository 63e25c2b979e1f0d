// Stand-in for DOTween's PathType (DG.Tweening): straight or curved path segments.
namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom
    }
}
