// Stand-in for HonorFore's ListItem (HonorFore.GUI.AorUI.Components): a row of a UI list that draws itself from its data.
using HonorFore.App;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ListItem : MonoSwitch
    {
    }
}
