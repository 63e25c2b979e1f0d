// Stand-in for HonorFore's SplineWalkerMode (HonorFore.Splines): what a walk along a spline does at its end.
namespace HonorFore.Splines
{
    public enum SplineWalkerMode
    {
        Once
    }
}
