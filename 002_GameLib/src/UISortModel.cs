/*
 * Lazily created singleton holding one UISortData per UISortType, so a list's sort and filter
 * choices last while the process runs.
 */
using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The sort and filter choices of each sortable list, kept for the session.
    /// </summary>
    public class UISortModel
    {
        private static UISortModel instance;

        public static UISortModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UISortModel();
                }
                return instance;
            }
        }

        private Dictionary<UISortType, UISortData> mSortDatas = new Dictionary<UISortType, UISortData>();

        public UISortData GetUISortData(UISortType type)
        {
            UISortData data;
            // The first request for a type stores a new default UISortData. Later requests return
            // that same object, so changes made to it are kept.
            if (!mSortDatas.TryGetValue(type, out data))
            {
                data = new UISortData();
                mSortDatas.Add(type, data);
            }
            return data;
        }

        public void UpdateSortData(UISortType type, int sortIndex, bool selectAll, List<int> selectIndex)
        {
            UISortData data = GetUISortData(type);
            data.m_nSortIndex = sortIndex;
            data.m_bSelctAll = selectAll;
            // The list is copied, so later changes to the caller's list leave the stored selection
            // alone; a null list throws here.
            data.m_nSelectIndex = new List<int>(selectIndex);
        }
    }
}
