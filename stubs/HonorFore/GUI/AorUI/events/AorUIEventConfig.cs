// Stand-in for HonorFore's AorUIEventConfig (HonorFore.GUI.AorUI.events): the UI input thresholds.

namespace HonorFore.GUI.AorUI.events
{
    public partial class AorUIEventConfig
    {
    }
}
