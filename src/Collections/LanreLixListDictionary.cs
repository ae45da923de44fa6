/*
 * Stores a dictionary as a list of key/value pairs, so entries keep insertion order and each
 * lookup is a linear scan comparing keys with object.Equals. The non-generic interface members
 * cast their arguments and forward to the generic ones. Protected Flags restrict changes: NoAdd
 * blocks new keys, NoSet blocks the indexer setter, and any flag makes Remove and Clear throw.
 * Keys and Values are read-only views over the live list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNo.Collections
{
    public class LanreLixListDictionary<TKey,TValue> : IDictionary<TKey,TValue>, IDictionary
    {
        /// <summary>
        /// ReadOnly is both bits together; IsReadOnly is already true when either bit alone is set.
        /// </summary>
        public enum EListDictionaryFlags { None = 0, NoAdd = 1, NoSet = 2, ReadOnly = NoAdd | NoSet }
        /// <summary>
        /// Pair order is insertion order; replacing a value through the indexer keeps the pair at
        /// its position.
        /// </summary>
        private IList<KeyValuePair<TKey,TValue>> list;

        protected EListDictionaryFlags Flags { get; set; }

        /// <summary>
        /// Starts empty, because CreateList returns a new list for a null source.
        /// </summary>
        public LanreLixListDictionary()
            : this((IDictionary)null)
        {
        }

        public LanreLixListDictionary(IDictionary dictionary)
        {
            list = CreateList(dictionary);
        }

        /// <summary>
        /// Called from the constructor, before Flags can be set. Copies entries through the
        /// source's IDictionaryEnumerator and casts each key and value, so an entry of another type
        /// raises InvalidCastException.
        /// </summary>
        protected virtual IList<KeyValuePair<TKey,TValue>> CreateList(IDictionary dictionary)
        {
            if (dictionary != null)
            {
                List<KeyValuePair<TKey,TValue>> l = new List<KeyValuePair<TKey,TValue>>(dictionary.Count);
                IEnumerator ie = dictionary.GetEnumerator();
                IDictionaryEnumerator ide = ie as IDictionaryEnumerator;
                if (ide != null)
                {
                    while (ide.MoveNext())
                    {
                        DictionaryEntry de = (DictionaryEntry) ide.Current;
                        l.Add(new KeyValuePair<TKey, TValue>((TKey)de.Key, (TValue)de.Value));
                    }
                }
                else
                {
                    while (ide.MoveNext())
                    {
                        ((IList)l).Add(ide.Current);
                    }
                }
                return l;
            }
            return new List<KeyValuePair<TKey, TValue>>();
        }

        /// <summary>
        /// Returns the index of the first pair whose key equals the argument, or -1. A null key
        /// matches a stored null key, since object.Equals treats two nulls as equal.
        /// </summary>
        protected int IndexOf(TKey key)
        {
            for (int i = 0, n = list.Count; i < n; i++)
            {
                if (object.Equals(key,list[i].Key)) return i;
            }
            return -1;
        }

        #region public interface
        /// <summary>
        /// Throws NotSupportedException under NoAdd and ArgumentException for a key already
        /// present, so keys added this way stay unique.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if ((Flags & EListDictionaryFlags.NoAdd) != 0) throw new NotSupportedException();
            if (ContainsKey(key)) throw new ArgumentException("Cannot add duplicate");
            list.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool ContainsKey(TKey key)
        {
            return IndexOf(key) >= 0;
        }

        /// <summary>
        /// Each access builds a new view that reads the current list, so later changes show
        /// through.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return new KeyCollection(this); }
        }

        /// <summary>
        /// Refused whenever any flag is set, NoAdd alone included.
        /// </summary>
        public bool Remove(TKey key)
        {
            if (IsReadOnly) throw new NotSupportedException();
            int i = IndexOf(key);
            if (i < 0) return false;
            list.RemoveAt(i);
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int i = IndexOf(key);
            if (i < 0)
            {
                value = default(TValue);
                return false;
            }
            value = list[i].Value;
            return true;
        }

        public ICollection<TValue> Values
        {
            get { return new ValueCollection(this); }
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key, while the non-generic indexer
        /// returns null. The setter replaces an existing pair in place and appends a new key unless
        /// NoAdd is set. Example with Flags = NoAdd: setting an existing key succeeds; setting a
        /// new one throws.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                for (int i = 0, n = list.Count; i < n; i++)
                {
                    KeyValuePair<TKey, TValue> kvp = list[i];
                    if (object.Equals(key,kvp.Key)) return kvp.Value;
                }
                throw new KeyNotFoundException();
            }
            set
            {
                if ((Flags & EListDictionaryFlags.NoSet) != 0) throw new NotSupportedException();
                int i = IndexOf(key);
                if (i >= 0) list[i] = new KeyValuePair<TKey,TValue>(key,value);
                else if ((Flags & EListDictionaryFlags.NoAdd) == 0) list.Add(new KeyValuePair<TKey, TValue>(key, value));
                else throw new NotSupportedException();
            }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key,item.Value);
        }

        public void Clear()
        {
            if (IsReadOnly) throw new NotSupportedException();
            list.Clear();
        }

        /// <summary>
        /// Matches on key and value together, using KeyValuePair's default equality, unlike
        /// ContainsKey.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return list.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return Flags != EListDictionaryFlags.None;  }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (IsReadOnly) throw new NotSupportedException();
            return list.Remove(item);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)list).GetEnumerator();
        }
        #endregion  

        #region IDictionary Interface
        /// <summary>
        /// Object arguments are cast to TKey and TValue, so a wrongly typed argument throws
        /// InvalidCastException.
        /// </summary>
        void IDictionary.Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        bool IDictionary.Contains(object key)
        {
            return ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new DictionaryEnumerator(list.GetEnumerator());
        }

        /// <summary>
        /// Fixed size here means no new keys; existing values can still be overwritten unless NoSet
        /// is set.
        /// </summary>
        bool IDictionary.IsFixedSize
        {
            get { return (Flags & EListDictionaryFlags.NoAdd) != 0; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        ICollection IDictionary.Keys
        {
            get { return (ICollection)Keys; }
        }

        void IDictionary.Remove(object key)
        {
            Remove((TKey)key);
        }

        ICollection IDictionary.Values
        {
            get { return (ICollection)Values; }
        }

        object IDictionary.this[object key]
        {
            get 
            {
                TValue value;
                if (TryGetValue((TKey)key, out value)) return value;
                return null;
            }
            set { this[(TKey)key] = (TValue)value;  }
        }
        /// <summary>
        /// Writes each pair, boxed as KeyValuePair, into consecutive slots from index; bounds and
        /// element type are left to Array.SetValue.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null) throw new ArgumentNullException("array");
            for (int i=0,n=Count; i<n; i++)
            {
                array.SetValue(list[i], index++);
            }
        }
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Locks on the inner list, and the key and value views hand out this same object.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return list; }
        }
        #endregion

        #region Internal Collections
        /// <summary>
        /// Adapts the list's generic enumerator to IDictionaryEnumerator, so non-generic
        /// enumeration yields DictionaryEntry values. CreateList reads that shape when copying from
        /// another instance.
        /// </summary>
        private class DictionaryEnumerator : IDictionaryEnumerator
        {
            private IEnumerator<KeyValuePair<TKey, TValue>> inner;
            internal DictionaryEnumerator(IEnumerator<KeyValuePair<TKey, TValue>> inner) { this.inner = inner; }
            public DictionaryEntry Entry
            {
                get { return new DictionaryEntry(inner.Current.Key, inner.Current.Value); }
            }
            public object Key
            {
                get { return inner.Current.Key; }
            }
            public object Value
            {
                get { return inner.Current.Value; }
            }
            public object Current
            {
                get { return Entry; }
            }
            public bool MoveNext() { return inner.MoveNext(); }
            public void Reset() { inner.Reset(); }
        }

        /// <summary>
        /// Shared base for the Keys and Values views. The subclass indexes into the owning list,
        /// and Add, Clear and Remove throw NotSupportedException.
        /// </summary>
        private abstract class KeyValueCollection<T> : ICollection<T>, ICollection
        {
            internal LanreLixListDictionary<TKey, TValue> dict;
            internal KeyValueCollection(LanreLixListDictionary<TKey, TValue> dict) { this.dict = dict; }
            protected abstract T this[int i] { get; }
            #region ICollection<T> interface
            void ICollection<T>.Add(T item) { throw new NotSupportedException(); }
            void ICollection<T>.Clear() { throw new NotSupportedException(); }
            public bool Contains(T item)
            {
                foreach(T sitem in this)
                {
                    if (object.Equals(sitem, item)) return true;
                }
                return false;
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                if (array == null) throw new ArgumentNullException("array");
                for (int i=0,n=Count; i<n; i++)
                {
                    array[arrayIndex++] = this[i];
                }
            }

            /// <summary>
            /// Count() goes through the dictionary's ICollection&lt;T&gt;.Count, so it equals the
            /// number of pairs.
            /// </summary>
            public int Count
            {
                get { return dict.Count(); }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            bool ICollection<T>.Remove(T item)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// Yields by index into the live list, reading Count once when enumeration starts.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                for (int i=0,n=Count; i<n; i++) yield return this[i];
            }
            #endregion

            #region IEnumerable Interface
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
            #endregion

            #region IDictionary.ICollection Interface
            void ICollection.CopyTo(Array array, int index)
            {
                if (array == null) throw new ArgumentNullException("array");
                for (int i = 0, n = Count; i < n; i++)
                {
                    array.SetValue(this[i], index++);
                }
            }
            /// <summary>
            /// Both forward to the owning dictionary, so a view shares the dictionary's lock
            /// object.
            /// </summary>
            bool ICollection.IsSynchronized
            {
                get { return ((ICollection)dict).IsSynchronized; }
            }

            object ICollection.SyncRoot
            {
                get { return ((ICollection)dict).SyncRoot; }
            }
            #endregion
        }

        private class KeyCollection : KeyValueCollection<TKey>
        {
            internal KeyCollection(LanreLixListDictionary<TKey,TValue> dict) : base(dict) { }
            protected override TKey this[int i]
            {
                get { return dict.list[i].Key; }
            }
        }
        private class ValueCollection : KeyValueCollection<TValue>
        {
            internal ValueCollection(LanreLixListDictionary<TKey, TValue> dict) : base(dict) { }
            protected override TValue this[int i]
            {
                get { return dict.list[i].Value; }
            }
        }

        #endregion
    }
}
