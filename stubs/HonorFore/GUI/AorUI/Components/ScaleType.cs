// Stand-in for HonorFore's ScaleType (HonorFore.GUI.AorUI.Components): how a floating item's size
// follows its target's distance from the camera.
namespace HonorFore.GUI.AorUI.Components
{
    public enum ScaleType
    {
        /// <summary>Keeps its own scale.</summary>
        None,
        /// <summary>The same scale at any distance (the reference value).</summary>
        Constant,
        /// <summary>Scaled alike on both axes with the distance.</summary>
        UniformScale,
        /// <summary>Scaled with the screen's height.</summary>
        Height
    }
}
