using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// A row of a ScrollList: the list hands it its data and index, and the row draws itself in
    /// drawListItem.
    /// </summary>
    public class ListItem : MonoSwitch
    {
        /// <summary>
        /// The row's index in the list.
        /// </summary>
        public int id;

        /// <summary>
        /// The row's data.
        /// </summary>
        public object _data;

        public void SetData(int index, object data)
        {
            id = index;
            _data = data;
            drawListItem();
        }

        protected virtual void drawListItem()
        {
        }
    }
}
