using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// A list whose ids stay valid when other items are removed.
    /// </summary>
    internal class OrderList<T>
    {
        #region Fields
        private readonly List<T> items = new List<T>();
        #endregion

        #region Properties
        public T this[int id] => items[id];
        #endregion

        #region Methods
        public int Add(T item)
        {
            items.Add(item);
            return items.Count - 1;
        }

        public void RemoveAt(int id) => items[id] = default(T);
        #endregion
    }
}
