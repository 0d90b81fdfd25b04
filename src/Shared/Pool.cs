using System.Collections.Generic;

namespace KaleidoscopeShared
{
    /// <summary>
    /// A store of reusable items: Fetch hands back an item given to Insert earlier, oldest first.
    /// It creates nothing itself, so it must be filled before items are fetched.
    /// </summary>
    public class Pool<T>
    {
        #region Fields

        private readonly Queue<T> items;

        #endregion

        #region Initialization

        public Pool(int capacity)
        {
            items = new Queue<T>(capacity);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts an item in the pool for later use.
        /// </summary>
        public void Insert(T item)
        {
            items.Enqueue(item);
        }

        /// <summary>
        /// Takes the item that has waited longest out of the pool. Throws when the pool is empty.
        /// </summary>
        public T Fetch()
        {
            return items.Dequeue();
        }

        #endregion
    }
}
