// Replacement of the HonorCore event listener base (outside framework): handlers kept by event key.
using System.Collections.Generic;

namespace HonorCore.Enent
{
    /// <summary>
    /// Holds handlers by event key (any value; keys match by Equals, so enum members of different
    /// enum types never match). Handlers run in the order they were added. A handler added with
    /// once=true is removed when it first runs.
    /// </summary>
    public partial class EventListeners
    {
        private sealed class Entry
        {
            public EventCallBack callBack;
            public bool once;
            public bool removed;
        }

        private Dictionary<object, List<Entry>> _events;

        /// <summary>
        /// Registers the handler under the key. With unique, a handler already registered under
        /// the key is not added a second time.
        /// </summary>
        public void AddEvent(object key, EventCallBack callBack, bool once = false, bool unique = false)
        {
            if (key == null || callBack == null || (unique && ContainsEvent(key, callBack)))
            {
                return;
            }
            if (_events == null)
            {
                _events = new Dictionary<object, List<Entry>>();
            }
            List<Entry> list;
            if (!_events.TryGetValue(key, out list))
            {
                list = new List<Entry>();
                _events[key] = list;
            }
            list.Add(new Entry { callBack = callBack, once = once });
        }

        /// <summary>Removes every registration of the handler under the key.</summary>
        public void RemoveEvent(object key, EventCallBack callBack)
        {
            List<Entry> list;
            if (key == null || _events == null || !_events.TryGetValue(key, out list))
            {
                return;
            }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].callBack == callBack)
                {
                    list[i].removed = true;
                    list.RemoveAt(i);
                }
            }
            if (list.Count == 0)
            {
                _events.Remove(key);
            }
        }

        /// <summary>Removes every handler under the key.</summary>
        public void RemoveEvent(object key)
        {
            List<Entry> list;
            if (key == null || _events == null || !_events.TryGetValue(key, out list))
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                list[i].removed = true;
            }
            _events.Remove(key);
        }

        /// <summary>True when some handler is registered under the key.</summary>
        public bool ContainsEvent(object key)
        {
            return ContainsEventCount(key) > 0;
        }

        /// <summary>True when the handler is registered under the key.</summary>
        public bool ContainsEvent(object key, EventCallBack callBack)
        {
            List<Entry> list;
            if (key == null || _events == null || !_events.TryGetValue(key, out list))
            {
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].callBack == callBack)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>How many handlers are registered under the key.</summary>
        public int ContainsEventCount(object key)
        {
            List<Entry> list;
            if (key == null || _events == null || !_events.TryGetValue(key, out list))
            {
                return 0;
            }
            return list.Count;
        }

        /// <summary>Removes every handler under every key.</summary>
        public void Dispose()
        {
            if (_events == null)
            {
                return;
            }
            foreach (List<Entry> list in _events.Values)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].removed = true;
                }
            }
            _events.Clear();
        }

        /// <summary>
        /// Calls the handlers registered under the key when the dispatch starts, with the given
        /// arguments. A handler removed by an earlier handler of the same dispatch is skipped;
        /// one added during the dispatch runs from the next dispatch on.
        /// </summary>
        public void DispatchEvent(object key, params object[] args)
        {
            List<Entry> list;
            if (key == null || _events == null || !_events.TryGetValue(key, out list) || list.Count == 0)
            {
                return;
            }
            Entry[] entries = list.ToArray();
            for (int i = 0; i < entries.Length; i++)
            {
                Entry entry = entries[i];
                if (entry.removed)
                {
                    continue;
                }
                if (entry.once)
                {
                    entry.removed = true;
                    list.Remove(entry);
                    if (list.Count == 0 && _events.TryGetValue(key, out List<Entry> current) && current == list)
                    {
                        _events.Remove(key);
                    }
                }
                entry.callBack(args ?? new object[0]);
            }
        }
    }
}
