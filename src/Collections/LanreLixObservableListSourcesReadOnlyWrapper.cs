/*
 * Shows the items of several list sources as one list, in the order of the sources. No items are
 * cached: every read calls GetList on each source again, so Count, the indexer and enumeration
 * reflect the lists as they are at that moment. The constructor hooks the source collection when
 * it reports changes, and ObserveLists hooks each list that reports changes. A change of sources
 * first moves the list handlers to the new set of lists and then raises the Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FenraNo.Collections
{
    /// <summary>
    /// Read-only list that joins the lists of several list sources, in source order, into one.
    /// It follows the source collection and each source's list and raises a Reset when either
    /// changes. Every changing member throws <see cref="NotSupportedException"/>.
    /// </summary>
    public class LanreLixObservableListSourcesReadOnlyWrapper<TItem, TSource> : IList<TItem>, INotifyCollectionChanged where TSource : IListSource
    {
        private readonly IList<TSource> _sources;
        /// <summary>
        /// The lists currently hooked, kept so that ObserveLists can unhook exactly these when the
        /// sources change.
        /// </summary>
        private readonly List<INotifyCollectionChanged> _observedLists = new List<INotifyCollectionChanged>();

        public LanreLixObservableListSourcesReadOnlyWrapper(IList<TSource> sources)
        {
            _sources = sources;
            INotifyCollectionChanged observableSources = sources as INotifyCollectionChanged;
            if (observableSources != null) observableSources.CollectionChanged += OnSourcesChanged;
            ObserveLists();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #region observing
        /// <summary>
        /// Drops the handlers on the former lists and hooks the lists of the current sources.
        /// </summary>
        private void ObserveLists()
        {
            // Unhooking first means a list that stays among the sources does not end up with a
            // second handler and raise two Resets per change.
            foreach (INotifyCollectionChanged list in _observedLists) list.CollectionChanged -= OnListChanged;
            _observedLists.Clear();
            foreach (TSource source in _sources)
            {
                INotifyCollectionChanged list = source.GetList() as INotifyCollectionChanged;
                // A list that does not report changes is still read, but its changes raise no
                // event.
                if (list == null) continue;
                list.CollectionChanged += OnListChanged;
                _observedLists.Add(list);
            }
        }

        private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObserveLists();
            // OnListChanged ignores these args and raises a Reset in their place.
            OnListChanged(sender, e);
        }

        private void OnListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler ev = CollectionChanged;
            if (ev != null) ev(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion

        #region IList<TItem> interface
        public TItem this[int index]
        {
            get
            {
                // Walks the lists and subtracts each count: with lists of 2 and 3 items, index 3
                // skips the first list (3 >= 2), becomes 1 and returns the second list's item 1. A
                // negative index, or one at or past the total, throws.
                if (index >= 0)
                {
                    foreach (TSource source in _sources)
                    {
                        IList list = source.GetList();
                        if (index < list.Count) return (TItem)list[index];
                        index -= list.Count;
                    }
                }
                throw new ArgumentOutOfRangeException("index");
            }
            set { throw new NotSupportedException(); }
        }

        public int Count
        {
            get
            {
                int count = 0;
                // Recomputed on every call by summing the current list counts.
                foreach (TSource source in _sources) count += source.GetList().Count;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public int IndexOf(TItem item)
        {
            int index = 0;
            // Linear search in the joined order; the first item equal under TItem's default
            // comparer wins.
            foreach (TItem current in this)
            {
                if (EqualityComparer<TItem>.Default.Equals(current, item)) return index;
                index++;
            }
            return -1;
        }

        public bool Contains(TItem item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            // Writes the items in joined order, starting at arrayIndex.
            foreach (TItem item in this) array[arrayIndex++] = item;
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            foreach (TSource source in _sources)
            {
                // The items of the non-generic list are cast to TItem as they are yielded;
                // enumeration is lazy, so each list is read only when the enumeration reaches it.
                foreach (TItem item in source.GetList()) yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TItem item) { throw new NotSupportedException(); }
        public void Insert(int index, TItem item) { throw new NotSupportedException(); }
        public bool Remove(TItem item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        #endregion
    }
}
