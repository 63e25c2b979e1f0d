// Replacement of the HonorCore array queue (outside framework): a first-in first-out queue.
using System.Collections.Generic;

namespace HonorCore.Set
{
    /// <summary>
    /// A first-in first-out queue: Add puts an item at the back, Get reads the front, Remove
    /// takes the front off.
    /// </summary>
    public partial class ArrayQueue<T>
    {
        private readonly Queue<T> _queue;

        public ArrayQueue(int capacity)
        {
            _queue = new Queue<T>(capacity);
        }

        public int Size
        {
            get { return _queue.Count; }
        }

        public void Add(T item)
        {
            _queue.Enqueue(item);
        }

        /// <summary>The front item, or the default value when the queue is empty.</summary>
        public T Get()
        {
            return _queue.Count > 0 ? _queue.Peek() : default(T);
        }

        /// <summary>Takes the front item off and returns it (the default value when empty).</summary>
        public T Remove()
        {
            return _queue.Count > 0 ? _queue.Dequeue() : default(T);
        }

        public void Clear()
        {
            _queue.Clear();
        }
    }
}
