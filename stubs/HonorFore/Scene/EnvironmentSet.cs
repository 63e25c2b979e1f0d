// Stand-in for HonorFore's scene environment settings (HonorFore.Scene): a scene's light and fog,
// applied to the renderer when updated; nothing is drawn here.
namespace HonorFore.Scene
{
    public partial class EnvironmentSet
    {
        /// <summary>The settings were last applied for a transparent background (AR view).</summary>
        public bool IsTransparent { get; private set; }

        public void UpdateEnvironmentData(bool transparent)
        {
            IsTransparent = transparent;
        }
    }
}
