// Stand-in for HonorFore's EAorLayerType (HonorFore.GUI.AorUI): the UI manager's layers, bottom up.
namespace HonorFore.GUI.AorUI
{
    public enum EAorLayerType
    {
        /// <summary>The pages (the stages' main windows).</summary>
        Scene,
        /// <summary>Windows above every page (loading views, tips).</summary>
        WindowTop
    }
}
