// Replacement of the HonorCore list helpers (outside framework): extension methods on List<T>.
using System.Collections.Generic;

namespace HonorCore
{
    public static partial class ListExtends
    {
        /// <summary>
        /// A new list holding the same items in the same order (a shallow copy), so later changes
        /// to either list leave the other as it was. A null list gives null.
        /// </summary>
        public static List<T> clone<T>(this List<T> list)
        {
            return list == null ? null : new List<T>(list);
        }
    }
}
