using System.Collections.Concurrent;

namespace LanleDor
{
    /// <summary>
    /// The queue of items waiting for a <see cref="Worker{T}"/>: items are added from any thread
    /// and taken in the order they were added.
    /// </summary>
    public class DataStore<T>
    {
        private readonly ConcurrentQueue<T> items = new ConcurrentQueue<T>();

        public bool IsEmpty
        {
            get { return this.items.IsEmpty; }
        }

        public void Add(T item)
        {
            this.items.Enqueue(item);
        }

        /// <summary>
        /// Takes the oldest item, or the default value when the store is empty.
        /// </summary>
        public T Next()
        {
            T item;
            this.items.TryDequeue(out item);
            return item;
        }
    }
}
