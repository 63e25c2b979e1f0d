// Stand-in for HonorFore's ListItem (HonorFore.GUI.AorUI.Components): a row of a UI list; given its
// data it draws itself (drawListItem).
using HonorFore.App;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ListItem : MonoSwitch
    {
        /// <summary>The row's data.</summary>
        protected object _data;

        /// <summary>Gives the row its data and draws it.</summary>
        public void SetData(object data)
        {
            _data = data;
            drawListItem();
        }

        protected virtual void drawListItem()
        {
        }
    }
}
