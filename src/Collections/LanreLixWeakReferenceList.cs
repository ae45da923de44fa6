using System;
using System.Collections;
using System.Collections.Generic;

namespace FenraNo.Collections
{
    /// <summary>
    /// List that holds its items through weak references, so it keeps none of them alive.
    /// Enumeration yields the living items in insertion order and skips the collected ones.
    /// </summary>
    public class LanreLixWeakReferenceList<T> : ICollection<T> where T : class
    {
        private readonly List<WeakReference<T>> _items;

        public LanreLixWeakReferenceList(int capacity)
        {
            _items = new List<WeakReference<T>>(capacity);
        }

        #region ICollection<T> interface
        public void Add(T item)
        {
            _items.Add(new WeakReference<T>(item));
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(T item)
        {
            foreach (T living in this)
            {
                if (object.Equals(living, item)) return true;
            }
            return false;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null) throw new ArgumentNullException("array");
            foreach (T living in this) array[arrayIndex++] = living;
        }

        /// <summary>
        /// Counts the items still alive.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (T living in this) count++;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the first reference whose living target equals item.
        /// </summary>
        public bool Remove(T item)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                T target;
                if (_items[i].TryGetTarget(out target) && object.Equals(target, item))
                {
                    _items.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (WeakReference<T> reference in _items)
            {
                T target;
                if (reference.TryGetTarget(out target)) yield return target;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
