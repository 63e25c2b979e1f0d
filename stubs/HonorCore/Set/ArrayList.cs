// Replacement of the HonorCore array list (outside framework): a growable list with fast unordered removal.
using System.Collections.Generic;

namespace HonorCore.Set
{
    /// <summary>
    /// A List with a Size property and RemoveAtFast, which fills the freed slot with the last
    /// item instead of shifting the rest (so the order of the remaining items changes).
    /// </summary>
    public partial class ArrayList<T> : List<T>
    {
        public ArrayList()
        {
        }

        public ArrayList(int capacity) : base(capacity)
        {
        }

        public int Size
        {
            get { return Count; }
        }

        /// <summary>
        /// Removes the first item equal to the given one by moving the last item into its slot.
        /// Returns false when the item is not in the list.
        /// </summary>
        public bool RemoveAtFast(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAtFast(index);
            return true;
        }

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
