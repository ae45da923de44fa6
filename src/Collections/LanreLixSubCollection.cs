/*
 * Mirrors the items of an observable collection into a separate wrapped IList, which may also hold
 * other entries. After each change it removes the changed-away items and all current items from
 * the wrapped list, then appends the current items in order. BeginInit and EndInit batch changes:
 * during a batch, updates are only flagged. The outermost EndInit then applies one update against
 * the items captured at the outermost BeginInit.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace FenraNo.Collections
{
    public class LanreLixSubCollection<TItem> : ObservableCollection<TItem>, ISupportInitialize
    {
        public event EventHandler WrappedCollectionChanged;

        private IList wrappedCollection;
        private int initCount;
        private bool mustUpdate;
        /// <summary>
        /// Snapshot from the outermost BeginInit; EndInit uses it as the items to take out of the
        /// wrapped list.
        /// </summary>
        private TItem[] oldItems;

        public LanreLixSubCollection()
        {
        }

        public LanreLixSubCollection(IList wrappedCollection)
        {
            this.wrappedCollection = wrappedCollection;
        }

        /// <summary>
        /// Reset from Clear lists no old items. Outside a batch, each current item is therefore
        /// removed from the wrapped list here; inside a batch, the snapshot covers them at EndInit.
        /// </summary>
        protected override void ClearItems()
        {
            if (initCount == 0)
            {
                if (wrappedCollection != null)
                {
                    for (int i = Count - 1; i >= 0; i--)
                        wrappedCollection.Remove(this[i]);
                }
            }
            else
                UpdateWrappedList(null);
            base.ClearItems();
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateWrappedList(e.OldItems);
            base.OnCollectionChanged(e);
        }


        public IList WrappedCollection
        {
            get { return wrappedCollection; }
            // Moves this collection's items from the old list to the new one, drops any pending
            // batched update and raises WrappedCollectionChanged.
            set
            {
                if (wrappedCollection == value) return;

                if (wrappedCollection != null)
                {
                    for (int i = Count - 1; i >= 0; i--)
                        wrappedCollection.Remove(this[i]);
                }

                wrappedCollection = value;

                if (wrappedCollection != null)
                {
                    for (int i = 0, n = Count; i < n; i++)
                        wrappedCollection.Add(this[i]);
                }

                mustUpdate = false;

                OnWrappedCollectionChanged();
            }
        }

        private void OnWrappedCollectionChanged()
        {
            if (WrappedCollectionChanged != null)
                WrappedCollectionChanged(this, EventArgs.Empty);
        }

        public void BeginInit()
        {
            if (initCount == 0) oldItems = this.ToArray();
            initCount++;
        }

        public void EndInit()
        {
            initCount--;
            if (initCount < 0) throw new InvalidOperationException("EndInt() befor BeginInit().");
            if (initCount == 0)
            {
                if (mustUpdate)
                    UpdateWrappedListInternal(oldItems);
                oldItems = null;
            }
        }

        private void UpdateWrappedList(IList oldItems)
        {
            if (initCount == 0)
                UpdateWrappedListInternal(oldItems);
            else
                mustUpdate = true;
        }

        /// <summary>
        /// Example: wrapped [X,A,B], this [A,B], then B is removed. B from the event and then A are
        /// taken out, leaving [X], and appending A gives [X,A]. The wrapped list's own BeginInit
        /// and EndInit bracket the work when it supports them, and finally runs EndInit even if a
        /// call throws.
        /// </summary>
        private void UpdateWrappedListInternal(IList oldItems)
        {
            if (wrappedCollection == null) return;

            ISupportInitialize inv = wrappedCollection as ISupportInitialize;
            if (inv != null) inv.BeginInit();
            try
            {
                if (oldItems != null)
                {
                    for (int i = oldItems.Count - 1; i >= 0; i--)
                        wrappedCollection.Remove(oldItems[i]);
                }
                for (int i = Count - 1; i >= 0; i--)
                    wrappedCollection.Remove(this[i]);

                for (int i = 0, n = Count; i < n; i++)
                    wrappedCollection.Add(this[i]);

                mustUpdate = false;
            }
            finally
            {
                if (inv != null) inv.EndInit();
            }
        }
    }
}
