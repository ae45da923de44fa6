using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNo.Collections
{
    /// <summary>
    /// Writable collection view over the values of a dictionary. A value cannot bring its own key,
    /// so Add must be overridden by a class that knows how to make one.
    /// </summary>
    public class LanreLixWritableDictionaryValuesCollection<TKey, TValue> : ICollection<TValue>
    {
        public LanreLixWritableDictionaryValuesCollection(IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");
            Dictionary = dictionary;
        }

        /// <summary>
        /// The dictionary whose values this collection shows.
        /// </summary>
        public IDictionary<TKey, TValue> Dictionary { get; private set; }

        #region ICollection<TValue> interface
        public virtual void Add(TValue item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the first entry whose value equals item.
        /// </summary>
        public virtual bool Remove(TValue item)
        {
            foreach (KeyValuePair<TKey, TValue> kv in Dictionary)
            {
                if (object.Equals(kv.Value, item))
                    return Dictionary.Remove(kv);
            }
            return false;
        }

        public void Clear()
        {
            Dictionary.Clear();
        }

        public bool Contains(TValue item)
        {
            return Dictionary.Values.Contains(item);
        }

        public void CopyTo(TValue[] array, int arrayIndex)
        {
            Dictionary.Values.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return Dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return Dictionary.IsReadOnly; }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return Dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
