// Stand-in for HonorFore's ScrollList (HonorFore.GUI.AorUI.Components): a scrolled column of rows,
// one ListItem made from the template for each datum, laid out top down; a row may be opened
// taller.
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class ScrollList : MonoBehaviour
    {
        /// <summary>The row copied for each datum (the first ListItem under the list when not set).</summary>
        public ListItem ItemTemplate;

        private readonly List<ListItem> _items = new List<ListItem>();
        private readonly Dictionary<int, float> _extraHeights = new Dictionary<int, float>();

        public void ListDataClear()
        {
            foreach (ListItem item in _items)
            {
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            _items.Clear();
            _extraHeights.Clear();
        }

        /// <summary>Adds a row for each datum, after the rows there are.</summary>
        public void AddListDataRange(object[] data)
        {
            if (ItemTemplate == null)
            {
                ItemTemplate = gameObject.GetComponentInChildren<ListItem>(true);
            }
            if (ItemTemplate == null)
            {
                return;
            }
            ItemTemplate.gameObject.SetActive(false);
            foreach (object datum in data)
            {
                ListItem item = Instantiate(ItemTemplate, ItemTemplate.transform.parent, false);
                item.gameObject.SetActive(true);
                _items.Add(item);
                item.SetItemData(_items.Count - 1, datum);
            }
            Layout();
        }

        /// <summary>Opens the row at the index by the height (a negative height makes it taller), or closes it.</summary>
        public void CheckItemSize(int index, float height, bool open)
        {
            if (open)
            {
                _extraHeights[index] = -height;
            }
            else
            {
                _extraHeights.Remove(index);
            }
            Layout();
        }

        private void Layout()
        {
            float y = 0f;
            for (int i = 0; i < _items.Count; i++)
            {
                RectTransform rect = _items[i].transform as RectTransform;
                if (rect == null)
                {
                    continue;
                }
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -y);
                float extra;
                _extraHeights.TryGetValue(i, out extra);
                y += rect.rect.height + extra;
            }
        }
    }
}
