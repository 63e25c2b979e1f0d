// Stand-in for HonorFore's ListItem (HonorFore.GUI.AorUI.Components): a row of a ScrollList; given
// its data it draws itself (drawListItem).
using HonorFore.App;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ListItem : MonoSwitch
    {
        /// <summary>The row's data.</summary>
        protected object _data;

        /// <summary>The row's place in its list.</summary>
        public int id;

        internal void SetItemData(int id, object data)
        {
            this.id = id;
            _data = data;
            drawListItem();
        }

        protected virtual void drawListItem()
        {
        }
    }
}
