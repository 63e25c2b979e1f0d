// Stand-in for HonorFore's WindowType (HonorFore.GUI.AorUI.layout): where a stage's main window goes.
namespace HonorFore.GUI.AorUI.layout
{
    public enum WindowType
    {
        /// <summary>A page of its own on the scene layer (it becomes the current page).</summary>
        SceneLayer,
        /// <summary>Opened inside the current page.</summary>
        ChildLayer
    }
}
