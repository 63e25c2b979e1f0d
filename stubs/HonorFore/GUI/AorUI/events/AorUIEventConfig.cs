// Stand-in for HonorFore's AorUIEventConfig (HonorFore.GUI.AorUI.events): the UI input thresholds.
namespace HonorFore.GUI.AorUI.events
{
    public static partial class AorUIEventConfig
    {
        /// <summary>Pixels a pointer may move and still count as a tap, not a drag.</summary>
        public static int PosThreshold = 20;
    }
}
