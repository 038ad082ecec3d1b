using System;
using System.Collections.Generic;

namespace dadooGames
{
    /// <summary>
    /// An item that a <see cref="Pool{T}"/> hands out again once it is no longer alive.
    /// </summary>
    public interface IPoolable
    {
        bool IsAlive { get; set; }
    }

    /// <summary>
    /// Reuses items: <see cref="Instance"/> hands back an item that is no longer alive, and creates
    /// new items only while the pool holds fewer than its capacity, or beyond it when
    /// <see cref="AllowNewInstancesAtCapacity"/> is set.
    /// </summary>
    public class Pool<T> where T : class, IPoolable, new()
    {
        private readonly List<T> items;
        private readonly int capacity;

        public Pool(int capacity)
        {
            this.capacity = capacity;
            this.items = new List<T>(capacity);
        }

        /// <summary>
        /// Lets the pool grow past its capacity when every item is alive; otherwise Instance throws then.
        /// </summary>
        public bool AllowNewInstancesAtCapacity { get; set; }

        /// <summary>
        /// A free item, marked alive.
        /// </summary>
        public T Instance
        {
            get
            {
                foreach (T item in items)
                {
                    if (!item.IsAlive)
                    {
                        item.IsAlive = true;
                        return item;
                    }
                }

                if (items.Count >= capacity && !AllowNewInstancesAtCapacity)
                    throw new InvalidOperationException("Every item of the pool is in use.");

                T created = new T();
                created.IsAlive = true;
                items.Add(created);
                return created;
            }
        }
    }
}
