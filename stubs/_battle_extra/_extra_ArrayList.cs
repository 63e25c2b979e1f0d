// Replacement of the HonorCore array list (outside framework): removal by index, as the battle's delayed events use it.
namespace HonorCore.Set
{
    public partial class ArrayList<T>
    {
        /// <summary>
        /// Removes the item at index by moving the last item into its slot.
        /// </summary>
        public void RemoveAtFast(int index)
        {
            int last = Count - 1;
            if (index != last)
            {
                this[index] = this[last];
            }
            RemoveAt(last);
        }
    }
}
