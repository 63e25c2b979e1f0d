// Replacement of the HonorCore expanded dictionary (outside framework): a map whose keys and values are also kept as lists.
using System;
using System.Collections.Generic;

namespace HonorCore.Set
{
    /// <summary>
    /// A map that also keeps its keys and values in two parallel lists: Keys[i] belongs to
    /// Values[i]. The lists are the live ones (no copy); they follow the order of adding, except
    /// that removing an entry moves the last entry into its place.
    /// </summary>
    public partial class DictionaryExpand<K, V>
    {
        private readonly Dictionary<K, int> _index = new Dictionary<K, int>();
        private readonly ArrayList<K> _keys = new ArrayList<K>();
        private readonly ArrayList<V> _values = new ArrayList<V>();

        public ArrayList<K> Keys
        {
            get { return _keys; }
        }

        public ArrayList<V> Values
        {
            get { return _values; }
        }

        public int Count
        {
            get { return _keys.Count; }
        }

        /// <summary>Reading a missing key throws KeyNotFoundException; writing adds or replaces.</summary>
        public V this[K key]
        {
            get
            {
                int i;
                if (!_index.TryGetValue(key, out i))
                {
                    throw new KeyNotFoundException("DictionaryExpand: no key " + key);
                }
                return _values[i];
            }
            set
            {
                int i;
                if (_index.TryGetValue(key, out i))
                {
                    _values[i] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        /// <summary>Adds the entry; a key that is already there throws ArgumentException.</summary>
        public void Add(K key, V value)
        {
            if (_index.ContainsKey(key))
            {
                throw new ArgumentException("DictionaryExpand: key already added " + key);
            }
            _index.Add(key, _keys.Count);
            _keys.Add(key);
            _values.Add(value);
        }

        public bool ContainsKey(K key)
        {
            return _index.ContainsKey(key);
        }

        public bool TryGetValue(K key, out V value)
        {
            int i;
            if (_index.TryGetValue(key, out i))
            {
                value = _values[i];
                return true;
            }
            value = default(V);
            return false;
        }

        /// <summary>Removes the entry; the last entry moves into its place in Keys and Values.</summary>
        public bool Remove(K key)
        {
            int i;
            if (!_index.TryGetValue(key, out i))
            {
                return false;
            }
            int last = _keys.Count - 1;
            if (i != last)
            {
                K movedKey = _keys[last];
                _keys[i] = movedKey;
                _values[i] = _values[last];
                _index[movedKey] = i;
            }
            _keys.RemoveAt(last);
            _values.RemoveAt(last);
            _index.Remove(key);
            return true;
        }

        public void Clear()
        {
            _index.Clear();
            _keys.Clear();
            _values.Clear();
        }

        /// <summary>
        /// Calls the callback for each entry in list order until it returns false.
        /// </summary>
        public void Foreach(Func<K, V, bool> callBack)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                if (!callBack(_keys[i], _values[i]))
                {
                    return;
                }
            }
        }
    }
}
