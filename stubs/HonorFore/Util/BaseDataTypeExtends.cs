// Stand-in for HonorFore's BaseDataTypeExtends (HonorFore.Util): copies of collections.
using System.Collections.Generic;

namespace HonorFore.Util
{
    public static partial class BaseDataTypeExtends
    {
        /// <summary>A new list with the same items (and, for arrays, copies of them).</summary>
        public static List<T> clone<T>(List<T> list)
        {
            List<T> copy = new List<T>(list.Count);
            foreach (T item in list)
            {
                System.Array array = item as System.Array;
                copy.Add(array != null ? (T)array.Clone() : item);
            }
            return copy;
        }
    }
}
