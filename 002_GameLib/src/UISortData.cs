/*
 * Holds a sort index, a select-all flag and the selected indices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class UISortData
    {
        public int m_nSortIndex;

        public bool m_bSelctAll = false;

        public List<int> m_nSelectIndex = new List<int>();
    }
}
