/*
 * Keeps callbacks in step with a collection's items. RegisterItemHelper first passes every current
 * item to the added callback. If the collection raises change notifications, it returns a
 * disposable subscriber that forwards removals, additions and resets to the callbacks. Disposing
 * that subscriber unsubscribes and passes every remaining item to the removed callback.
 */
using System.Collections.Specialized;

namespace FenraNo.Collections
{
    using System;
    using System.Collections.Generic;

    public static class LanreLixCollectionHelper
    {
        /// <summary>
        /// Clears its fields on Dispose, so a second Dispose does nothing.
        /// </summary>
        private class ItemHelper<T> : IDisposable
        {
            private IEnumerable<T> _list;
            private Action<T> _added;
            private Action<T> _removed;
            private Action _resetted;
            private readonly bool _doAddedOnReset;

            public ItemHelper(IEnumerable<T> list, Action<T> added, Action<T> removed, Action resetted, bool doAddedOnReset)
            {
                _list = list;
                _added = added;
                _removed = removed;
                _resetted = resetted;
                _doAddedOnReset = doAddedOnReset;
                ((INotifyCollectionChanged)list).CollectionChanged += OnCollectionChanged;
            }

            void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // A reset lists no items, so removed is not called here; resetted lets the caller
                // clear its state, and added is then replayed over the current contents.
                if(e.Action == NotifyCollectionChangedAction.Reset)
                {
                    if (_resetted != null) _resetted();
                    if (_doAddedOnReset && _added != null)
                    {
                        foreach (T item in _list)
                        {
                            _added(item);
                        }
                    }
                }
                else
                {
                    // Removals run before additions, so a Replace reports the old item before the
                    // new one; each element is cast to T.
                    if (_removed != null && e.OldItems != null && e.OldItems.Count > 0)
                    {
                        foreach (T item in e.OldItems)
                        {
                            _removed(item);
                        }
                    }
                    if (_added != null && e.NewItems != null && e.NewItems.Count > 0)
                    {
                        foreach (T item in e.NewItems) 
                        {
                            _added(item);
                        }
                    } 
                }
            }

            public void Dispose()
            {
                if (_list != null)
                {
                    ((INotifyCollectionChanged)_list).CollectionChanged -= OnCollectionChanged;
                    if (_removed != null)
                    {
                        // Reports each remaining item as removed, the counterpart of the added
                        // pass in RegisterItemHelper.
                        foreach (T item in _list) _removed(item);
                    }
                    _list = null;
                    _added = null;
                    _removed = null;
                    _resetted = null;
                } 
            }
        }

        public static IDisposable RegisterItemHelper<T>(this IEnumerable<T> list, Action<T> added, Action<T> removed, Action resetted = null, bool doAddedOnReset = true)
        {
            if (list == null) throw new ArgumentNullException("list");
            if (added != null)
            {
                foreach (T item in list) added(item);
            }
            if (list is INotifyCollectionChanged)
            {
                return new ItemHelper<T>(list, added, removed, resetted, doAddedOnReset);
            }
            // A collection without change notifications cannot be tracked, so callers get null and
            // must check it before disposing.
            return null;
        }

        public static IList<T> ToSortedList<T>(this IEnumerable<T> list, IComparer<T> comparer)
        {
            // Sorts a new copy, so the source keeps its order.
            var result = new List<T>(list);
            result.Sort(comparer);
            return result;
        }
    }
}
