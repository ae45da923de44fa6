/*
 * Keeps a list of item models built from data objects. Subclasses map data to new items through
 * CreateItemModel and find existing items through GetItemModel. The add, update and remove
 * methods, single or per range, run each item's Update and then call empty virtual hooks for
 * subclasses. The model also holds a SelectionListType with change notification. IsAnyItemVisible
 * is kept current whenever the items, their properties or the list's own visibility change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using FenraNo.Base;
using FenraNo.Diagnostics;

namespace FenraNo.SelectionList
{
    /// <summary>
    /// Fixes the item type to SiISelectionListItem for lists that need no more specific item model.
    /// </summary>
    public abstract class LanreLixSelectionListModel<TKey, TItemData, TSelectionListType> : LanreLixSelectionListModel<TKey, SiISelectionListItem, TItemData, TSelectionListType>
        where TSelectionListType : struct
    {
        #region CTOR + DTOR
        protected LanreLixSelectionListModel()
        {
            
        }
        #endregion
    }

    public abstract class LanreLixSelectionListModel<TKey, TItem, TItemData, TSelectionListType> : LanreLixSelectableItemsNotifyObject<TKey, TItem>, SiISelectionList<TItemData, TSelectionListType>
        where TItem : SiISelectionListItem
        where TSelectionListType : struct
    {
        #region Fields
        private TSelectionListType _selectionListType;
        private bool _isAnyItemVisible;
        #endregion

        #region Abstract Methods
        protected abstract TItem CreateItemModel(TItemData info);
        /// <summary>
        /// Must return null when no item matches, because UpdateItem treats null as not found.
        /// </summary>
        protected abstract TItem GetItemModel(TItemData info);
        #endregion

        #region Items Manipulation
        public virtual void AddItem(TItemData info)
        {
            TItem item = CreateItemModel(info);
            // The item joins Items before Update fills it, so collection-change handlers see it
            // unfilled. AddRange instead fills every item first.
            Items.Add(item);
            item.Update(info);

            OnItemAdded(info);
        }

        public void AddRange(IList list)
        {
            var itemsList = new List<TItem>();

            // Each element is cast to TItemData, so an element of another type throws
            // InvalidCastException. All items are added in one AddRange before any OnItemAdded
            // runs, and OnItemRangeAdded comes last.
            foreach (TItemData dataItem in list)
            {
                TItem item = CreateItemModel(dataItem);
                item.Update(dataItem);
                itemsList.Add(item);
            }

            Items.AddRange(itemsList);

            foreach (TItemData dataItem in list)
            {
                OnItemAdded(dataItem);
            }

            OnItemRangeAdded(list);
        }

        protected virtual void OnItemRangeAdded(IList list)
        {

        }

        protected virtual void OnItemAdded(TItemData info)
        {

        }

        public virtual bool UpdateItem(TItemData info)
        {
            // When GetItemModel finds no item, returns false and, with development logging on,
            // logs a warning. The hook runs only on success.
            TItem item = GetItemModel(info);
            if (item != null)
            {
                item.Update(info);
                OnItemUpdated(info);
            }
            else if (LanreLixLogger.IsDevelopmentLoggingEnabled)
            {
                LanreLixLogger.LogWithObjectMembers(SiELogLevel.Warning, "UpdateItem: Cannot find item in SelectionList", info, false);
            }
            return item != null;
        }

        public void UpdateRange(IList list)
        {
            foreach (TItemData dataItem in list)
            {
                // Items that are not found are skipped, and OnItemRangeUpdated still runs for the
                // whole list.
                UpdateItem(dataItem);
            }

            OnItemRangeUpdated(list);
        }

        protected virtual void OnItemRangeUpdated(IList list)
        {

        }

        protected virtual void OnItemUpdated(TItemData info)
        {

        }

        public virtual bool RemoveItem(TItemData info)
        {
            TItem item = GetItemModel(info);
            bool ret = Items.Remove(item);

            // OnItemRemoved runs even when Remove returned false.
            OnItemRemoved(info);
            return ret;
        }

        public void RemoveRange(IList list)
        {
            foreach (TItemData dataItem in list)
            {
                RemoveItem(dataItem);
            }

            OnItemRangeRemoved(list);
        }

        protected virtual void OnItemRangeRemoved(IList list)
        {

        }

        protected virtual void OnItemRemoved(TItemData info)
        {

        }

        public virtual void ClearItems()
        {
            Items.Clear();
            OnItemsCleared();
        }

        protected virtual void OnItemsCleared()
        {

        }
        #endregion

        #region SelectionListType

        public TSelectionListType SelectionListType
        {
            get { return _selectionListType; }
            set
            {
                // Equals compares the struct values, so a notification is raised only for an
                // actual change.
                if (!_selectionListType.Equals(value))
                {
                    _selectionListType = value;
                    OnPropertyChanged("SelectionListType");
                }
            }
        }
        #endregion

        #region ShowOnCrystalLayer

        /// <summary>
        /// Overridable defaults: false here, and null for ContainerType and GetSelectedItem below.
        /// </summary>
        public virtual bool ShowOnCrystalLayer()
        {
            return false;
        }

        #endregion

        public virtual Type ContainerType
        {
            get { return null; }
        }

        public virtual Object GetSelectedItem()
        {
            return null;
        }

        #region IsAnyItemVisible

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // This override and the two below recompute the flag after the base handling. Any
            // change to the items, to the list's visibility or to an item property can therefore
            // switch it.
            IsAnyItemVisible = CheckItemsVisible();
        }

        protected override void OnIsVisibleChanged(EventArgs eventArgs)
        {
            base.OnIsVisibleChanged(eventArgs);
            IsAnyItemVisible = CheckItemsVisible();
        }

        protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);
            IsAnyItemVisible = CheckItemsVisible();
        }

        /// <summary>
        /// False when the list itself is hidden or empty. Otherwise it scans from the last item and
        /// stops at the first visible one; if the last item is visible, one check is enough.
        /// </summary>
        private bool CheckItemsVisible()
        {
            IList<TItem> items = Items;
            if (IsVisible && items.Count > 0)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].IsVisible)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsAnyItemVisible
        {
            get { return _isAnyItemVisible; }
            private set
            {
                // Setting the same value does nothing, so PropertyChanged fires only when the flag
                // flips.
                if (_isAnyItemVisible == value) return;

                _isAnyItemVisible = value;
                OnIsAnyItemVisible(EventArgs.Empty);
            }
        }

        protected virtual void OnIsAnyItemVisible(EventArgs eventArgs)
        {
            OnPropertyChanged("IsAnyItemVisible");
        }
        #endregion
    }
}
