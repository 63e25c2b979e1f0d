// Stand-in for HonorFore's ScaleModeType (HonorFore.GUI.AorUI): how the UI stage, or a floating item,
// follows the screen's size.
namespace HonorFore.GUI.AorUI
{
    public enum ScaleModeType
    {
        /// <summary>Scaled to fit the screen, keeping its size.</summary>
        OnlyScale,
        /// <summary>Keeps the authored height; the width follows the screen's aspect.</summary>
        HeightMatch,
        /// <summary>Not scaled.</summary>
        DontScaling
    }
}
