// Stand-in for HonorFore's AorUIComponent (HonorFore.GUI.AorUI.Core): the base of the UI's own components.
using HonorFore.App;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIComponent : MonoSwitch
    {
    }
}
