/*
 * Carries a popup's title and its rows of left and right text, which CommonPopTipWindow draws one
 * row per DescData.
 */
using System.Collections.Generic;

namespace GameLib
{
    public class CommonPopTipData
    {
        public struct DescData
        {
            public string left;
            public string right;
        }

        private string title;
        private List<DescData> descList;
        public string Title { get { return title; } }
        public List<DescData> DescList { get { return descList; } }


        public CommonPopTipData(string _title, List<DescData> _descList)
        {
            this.title = _title;
            // The list reference is stored as given, not copied.
            this.descList = _descList;
        }
    }
}
