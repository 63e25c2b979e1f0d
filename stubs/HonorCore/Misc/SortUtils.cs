// Replacement of the HonorCore list sorting helpers (outside framework).
using System;
using System.Collections.Generic;
using HonorCore.Mathlib;

namespace HonorCore.Misc
{
    /// <summary>
    /// Sorting helpers for lists: an in-place quick sort by a comparison, and a shuffle driven by
    /// a seeded random generator (so a battle shuffles the same way every time).
    /// </summary>
    public static partial class SortUtils
    {
        /// <summary>
        /// Sorts the list in place by the comparison (smallest first). With onlyFirst, only the
        /// first place is settled: the smallest item is moved to the front and the others keep
        /// their order.
        /// </summary>
        public static void QuickSort<T>(this List<T> list, Comparison<T> comparison, bool onlyFirst = false)
        {
            if (list == null || list.Count < 2)
            {
                return;
            }
            if (onlyFirst)
            {
                int best = 0;
                for (int i = 1; i < list.Count; i++)
                {
                    if (comparison(list[i], list[best]) < 0)
                    {
                        best = i;
                    }
                }
                if (best != 0)
                {
                    T item = list[best];
                    list.RemoveAt(best);
                    list.Insert(0, item);
                }
                return;
            }
            Sort(list, comparison, 0, list.Count - 1);
        }

        private static void Sort<T>(List<T> list, Comparison<T> comparison, int low, int high)
        {
            while (low < high)
            {
                T pivot = list[low + (high - low) / 2];
                int i = low;
                int j = high;
                while (i <= j)
                {
                    while (i < high && comparison(list[i], pivot) < 0)
                    {
                        i++;
                    }
                    while (j > low && comparison(list[j], pivot) > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        T t = list[i];
                        list[i] = list[j];
                        list[j] = t;
                        i++;
                        j--;
                    }
                }
                // Recurse into the smaller part and loop on the larger one.
                if (j - low < high - i)
                {
                    Sort(list, comparison, low, j);
                    low = i;
                }
                else
                {
                    Sort(list, comparison, i, high);
                    high = j;
                }
            }
        }

        /// <summary>Shuffles the list in place (Fisher-Yates) with the given generator.</summary>
        public static void RamdomSort<T>(this List<T> list, RandomBase random)
        {
            if (list == null)
            {
                return;
            }
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.randomValue(0, i);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
        }
    }
}
