using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Copies of plain data lists.
    /// </summary>
    public static class BaseDataTypeExtends
    {
        /// <summary>
        /// A deep copy: a new list of new arrays, so sorting or changing it leaves the source as
        /// it was.
        /// </summary>
        public static List<long[]> clone(List<long[]> list)
        {
            return list.ConvertAll(item => (long[])item.Clone());
        }
    }
}
