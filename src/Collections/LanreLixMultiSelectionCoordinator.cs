namespace FenraNo.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;


    /// <summary>
    ///     Provides a way to synchronize the selections of multiple <see cref="SiIMultiSelectable"/> objects.
    ///     Clients need to listen ro the <see cref="SiIMultiSelectableItem.SelectionRequested"/> event of the
    ///     items and call <see cref="SiIMultiSelectableItem.RequestSelection(bool)"/> to request a multiselection
    ///     for that item.
    /// </summary>
    public class LanreLixMultiSelectionCoordinator
    {


        /// <summary>
        ///     All items that are managed by this <see cref="LanreLixMultiSelectionCoordinator"/>.
        /// </summary>
        private IEnumerable<SiIMultiSelectableItem> _items;


        /// <summary>
        ///     The items as they were passed to the constructor.
        /// </summary>
        private IEnumerable _originalItems;


        /// <summary>
        ///     The collection item that has the focus. May be null when no item is selected.
        /// </summary>
        private SiIMultiSelectableItem _activeItem;


        /// <summary>
        ///     A cached collection of all items, including sub items.
        /// </summary>
        private IEnumerable<SiIMultiSelectableItem> _cachedFlatItems;


        /// <summary>
        ///     All items whose <see cref="SiIMultiSelectableItem.SelectionRequested"/> event is currently hooked.
        /// </summary>
        private readonly HashSet<SiIMultiSelectableItem> _hookedItems = new HashSet<SiIMultiSelectableItem>();


        #region Constructors


        /// <summary>
        ///     Creates a new <see cref="LanreLixMultiSelectionCoordinator"/> instance.
        /// </summary>
        /// <param name="items">
        ///     The items that can share their selection using the <see cref="LanreLixMultiSelectionCoordinator"/>.
        ///     May not be null.
        /// </param>
        public LanreLixMultiSelectionCoordinator(IEnumerable<SiIMultiSelectableItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            this._items = items;
            // The untyped source is kept so that Stop detaches from the same collection instance
            // that was hooked. In the non-generic constructor _items is a filtering wrapper that
            // raises no change events.
            _originalItems = items;
            this.HandleItemsChanged(null, items);
        }

        /// <summary>
        /// Creates a new <see cref="LanreLixMultiSelectionCoordinator"/> instance.
        /// </summary>
        /// <param name="items">
        ///     The items that can share their selection using the <see cref="LanreLixMultiSelectionCoordinator"/>.
        ///     May not be null.
        /// </param>
        public LanreLixMultiSelectionCoordinator(IEnumerable items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // OfType is evaluated lazily, so _items follows later changes of the source and skips
            // elements that are not SiIMultiSelectableItem.
            this._items = items.OfType<SiIMultiSelectableItem>();
            _originalItems = items;
            // The raw collection is passed, not _items, so that its CollectionChanged event can be
            // subscribed.
            this.HandleItemsChanged(null, items);
        }


        #endregion


        #region Methods


        /// <summary>
        ///     Stops the coordination by unregsitering all events.
        /// </summary>
        public void Stop()
        {
            // Unhooks the root collection, every item and, recursively, every sub item collection.
            // The selection states of the items are left as they are.
            this.HandleItemsChanged(_originalItems, null);
        }


        /// <summary>
        ///     Called when the items that are managed by this <see cref="LanreLixMultiSelectionCoordinator"/>
        ///     changed.
        /// </summary>
        /// <param name="oldItems">
        ///     The old value of the <see cref="_items"/> property.
        /// </param>
        /// <param name="newItems">
        ///     The new value of the <see cref="_items"/> property.
        /// </param>
        private void HandleItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            //Remove all item->handler connections
            this.HandleItemsRemoved(oldItems);

            //Establish all new connections
            this.HandleItemsAdded(newItems);            
        }


        /// <summary>
        ///     Handles the <see cref="E:ItemsChanged"/> event.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset carries no item lists, so every hooked item is released and the current
                // items are hooked again.
                var activeItem = this._activeItem;
                foreach (var item in this._hookedItems.ToList())
                {
                    this.HandleItemRemoved(item);
                }
                this.HandleItemsChanged(_originalItems, _originalItems);
                if (activeItem != null && this.GetFlatItems().Contains(activeItem))
                {
                    this._activeItem = activeItem;
                }
                return;
            }

            this.HandleItemsAdded(e.NewItems);
            this.HandleItemsRemoved(e.OldItems);
        }

        /// <summary>
        ///     Hooks the <see cref="SiIMultiSelectableItem.SelectionRequested"/> to the newly added
        ///     items and starts listening for additions to sub collections.
        /// </summary>
        /// <param name="newItems">
        ///     The items that were added. May not be null.
        /// </param>
        private void HandleItemsAdded(IEnumerable newItems)
        {
            if (newItems != null)
            {
                // Sub item collections also reach this method through HandleItemAdded, so
                // additions below the top level are tracked too.
                var notifyCollection = newItems as INotifyCollectionChanged;
                if (notifyCollection != null) 
                { 
                    notifyCollection.CollectionChanged += items_CollectionChanged; 
                }

                foreach (var item in newItems.OfType<SiIMultiSelectableItem>())
                {
                    this.HandleItemAdded(item);
                }
            }
        }


        /// <summary>
        ///     Disconnects the <see cref="SiIMultiSelectableItem.SelectionRequested"/> to the removed
        ///     items and stops to listen for changes in the sub collections.
        /// </summary>
        /// <param name="oldItems">
        ///     The items that were removed. May not be null.
        /// </param>
        private void HandleItemsRemoved(IEnumerable oldItems)
        {
            if (oldItems != null)
            {
                var notifyCollection = oldItems as INotifyCollectionChanged;
                if (notifyCollection != null) 
                { 
                    notifyCollection.CollectionChanged -= this.items_CollectionChanged; 
                }

                foreach (var item in oldItems.OfType<SiIMultiSelectableItem>())
                {
                    this.HandleItemRemoved(item);
                }
            }
        }


        /// <summary>
        ///     Registers the selection event and listens to sub item collection changes.
        /// </summary>
        /// <param name="addedItem">
        ///     An item that is now managed by this <see cref="LanreLixMultiSelectionCoordinator"/>.
        ///     May not be null.
        /// </param>
        private void HandleItemAdded(SiIMultiSelectableItem addedItem)
        {
            // Any change of the managed set drops the flattened snapshot, and it is rebuilt on the
            // next GetFlatItems call. This happens even for a null item.
            this._cachedFlatItems = null;

            if (addedItem != null)
            {
                addedItem.SelectionRequested += this.item_SelectionRequested;
                this._hookedItems.Add(addedItem);

                var subItems = addedItem.GetSubItems();
                // GetSubItems may return null, and HandleItemsAdded ignores a null collection.
                this.HandleItemsAdded(subItems);
            }
        }


        /// <summary>
        ///     Unregisters the selection event and stops listening to sub item collection changes.
        /// </summary>
        /// <param name="removedItem">
        ///     An item that was removed by this <see cref="LanreLixMultiSelectionCoordinator"/>.
        ///     May not be null.
        /// </param>
        private void HandleItemRemoved(SiIMultiSelectableItem removedItem)
        {
            this._cachedFlatItems = null;

            if (removedItem != null)
            {
                removedItem.SelectionRequested -= this.item_SelectionRequested;
                this._hookedItems.Remove(removedItem);

                var subItems = removedItem.GetSubItems();
                this.HandleItemsRemoved(subItems);

                // An item that leaves the coordinator must not stay the Shift anchor. With no
                // active item, the next request falls back to the first selected item.
                if (Equals(removedItem, _activeItem))
                {
                    _activeItem = null;
                }
            }
        }


        /// <summary>
        ///     Called when a <see cref="SiIMultiSelectableItem"/> raised the <see cref="SiIMultiSelectableItem.SelectionRequested"/>
        ///     to request a multiselection.
        /// </summary>
        /// <param name="sender">
        ///     The <see cref="SiIMultiSelectableItem"/> that raised the event.
        /// </param>
        /// <param name="e">
        ///     A <see cref="LanreLixHandledEventArgs"/> instance containing the event data.
        /// </param>
        private void item_SelectionRequested(object sender, LanreLixHandledEventArgs e)
        {
            // The previous active item is the anchor of a Shift range.
            SiIMultiSelectableItem previousActiveItem = this._activeItem;

            // No item is set as active
            if (previousActiveItem == null)
            {
                // Try to find an item that is active
                previousActiveItem = GetFlatItems().FirstOrDefault(item => item.IsSelected);
            }

            // A sender that is not a SiIMultiSelectableItem leaves no active item. In that case a
            // Shift range is empty and a Ctrl toggle does nothing.
            this._activeItem = sender as SiIMultiSelectableItem;

            bool handled = this.UpdateMultiSelection(previousActiveItem, this._activeItem);

            // Handled is only ever set, never cleared, so a true value from another handler is
            // kept.
            if (handled)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        ///     Updates the multiple selection base not the currently pressed modifier keys.
        /// </summary>
        /// <param name="previousActiveItem">
        ///     May be null.
        /// </param>
        /// <param name="newActiveItem">
        ///     May be null.
        /// </param>
        /// <returns>
        ///     Whether the multiselection was updated.
        /// </returns>
        private bool UpdateMultiSelection(SiIMultiSelectableItem previousActiveItem, SiIMultiSelectableItem newActiveItem)
        {
            // The keyboard is polled at the time of the request, because the event data carries no
            // modifier state.
            bool isCtrlKeyDown = IsControlKeyDown();
            bool isShiftKeyDown = IsShiftKeyDown();

            if (isCtrlKeyDown || isShiftKeyDown)
            {
                // Every item is told before the first selection change and again after the last
                // one, so the items can treat the whole batch as one operation.
                this.StartMultiSelection();

                // Shift decides the range, and Ctrl together with Shift only keeps the existing
                // selection. Example: with flat order A, B, C, D and anchor B, Shift on D selects
                // B, C, D and deselects A, while Ctrl+Shift on D leaves A selected.
                if (isShiftKeyDown)
                {
                    //Get all items between the selected and pressed item
                    var itemsInSelectionRegion = this.GetItemsBetween(previousActiveItem, newActiveItem);

                    //If ctrl is not pressed, mark all item that were selected before as unselected
                    if (!isCtrlKeyDown)
                    {
                        var flatItems = this.GetFlatItems();
                        var selectedItems = flatItems.Where(item => item.IsSelected);
                        // itemsInSelectionRegion is a lazy iterator, so it is walked again here
                        // and in the loop below. Except compares with default equality. When the
                        // anchor is null the range is empty and every selected item is deselected.
                        var itemsToDeselect = selectedItems.Except(itemsInSelectionRegion);
                        foreach (var item in itemsToDeselect)
                        {
                            item.SetMultiSelected(false);
                        }
                    }

                    //Select all items in the selection region
                    foreach (var item in itemsInSelectionRegion)
                    {
                        // Already selected items are skipped, so SetMultiSelected(true) is only
                        // called for real changes.
                        if (item != null && !item.IsSelected)
                        {
                            item.SetMultiSelected(true);
                        }
                    }
                }
                else if (isCtrlKeyDown)
                {
                    //Swich the selection of the newly selected item
                    if (newActiveItem != null)
                    {
                        // Ctrl alone toggles only the clicked item, and all others keep their
                        // state.
                        newActiveItem.SetMultiSelected(!newActiveItem.IsSelected);
                    }
                }

                this.FinishMultiSelection();
            }

            // Reports true for any Ctrl or Shift press, even when no selection changed.
            return isCtrlKeyDown || isShiftKeyDown;
        }


        /// <summary>
        ///     Notifies all items that the multi selection started.
        /// </summary>
        private void StartMultiSelection()
        {
            foreach (var item in this.GetFlatItems())
            {
                item.HandleMultiSelectionStarted();
            }
        }


        /// <summary>
        ///     Notifies all items that the multi selection finished.
        /// </summary>
        private void FinishMultiSelection()
        {
            foreach (var item in this.GetFlatItems())
            {
                item.HandleMultiSelectionFinished();
            }
        }


        /// <summary>
        ///     Gets all items that are between the given <paramref name="item1"/> and <paramref name="item2"/>.
        /// </summary>
        /// <param name="item1">
        ///     The first item in the list of items. May be null.
        /// </param>
        /// <param name="item2">
        ///     The last item in the list of items. May be null.
        /// </param>
        /// <returns>
        ///     All items between the first and the last item, including the first and including the last item.
        ///     May be <see cref="Enumerable.Empty{T}()"/>.
        /// </returns>
        private IEnumerable<SiIMultiSelectableItem> GetItemsBetween(SiIMultiSelectableItem item1, SiIMultiSelectableItem item2)
        {
            // If either item is null, the sequence is empty.
            if (item1 != null && item2 != null)
            {
                // Same item -> return the item without asking the displaying stuff
                if (Equals(item1, item2))
                {
                    // A single item is returned even if it is not in the flattened list.
                    yield return item1;
                }
                else
                {
                    var flatItems = this.GetFlatItems();

                    bool startFound = false;
                    bool endFound = false;

                    // The order of the arguments does not matter, because the range starts at
                    // whichever of the two comes first in flat order. Example: with flat order A,
                    // B, C, D, item1 D and item2 B yield B, C, D. If only one of them is found,
                    // the range runs from it to the end of the list.
                    foreach (var currentItem in flatItems)
                    {
                        //Check whether the current item is the start or the end item
                        if (Equals(currentItem, item1) || Equals(currentItem, item2))
                        {
                            if (!startFound)
                            {
                                startFound = true;
                            }
                            else
                            {
                                endFound = true;
                            }
                        }

                        //Return the current item, when the range has started
                        if (startFound)
                        {
                            yield return currentItem;
                        }

                        //if the end was found, abort the loop
                        if (endFound) { break; }
                    }
                }
            }
        }


        /// <summary>
        ///     Gets all items as flat item through all levels of hierarchy that are available.
        /// </summary>
        /// <returns>
        ///     A collection of all items. May not be null.
        /// </returns>
        private IEnumerable<SiIMultiSelectableItem> GetFlatItems()
        {
            // The flattened list is a snapshot. It stays in use until HandleItemAdded or
            // HandleItemRemoved resets the cache.
            if (this._cachedFlatItems == null)
            {
                this._cachedFlatItems = CreateFlatItems(this._items);
            }
            return this._cachedFlatItems;
        }


        /// <summary>
        ///     Recursively created a flat collection out of one, that contains multiple levels.
        /// </summary>
        /// <param name="hierarchicalItems">
        ///     The hierachical items to flatten. May not be null.
        /// </param>
        /// <returns>
        ///     A collection of all items, that are available in the <paramref name="hierarchicalItems"/>,
        ///     including the items of all sub items. May not be null nor empty.
        /// </returns>
        private static IEnumerable<SiIMultiSelectableItem> CreateFlatItems(IEnumerable<SiIMultiSelectableItem> hierarchicalItems)
        {
            // Null or empty input gives Enumerable.Empty, so callers never receive null.
            if (hierarchicalItems == null || !hierarchicalItems.Any())
            {
                return Enumerable.Empty<SiIMultiSelectableItem>();
            }
            else
            {
                // Flatten all items
                var resultItems = new List<SiIMultiSelectableItem>();
                // The walk is depth-first with each parent before its sub items. Example: A with
                // sub items A1 and A2, followed by B, gives A, A1, A2, B.
                foreach (var item in hierarchicalItems)
                {
                    resultItems.Add(item);
                    var subItems = item.GetSubItems();
                    if (subItems != null)
                    {
                        // Sub items that are not SiIMultiSelectableItem are dropped here, and
                        // their own sub items are not visited.
                        var subItemsFlat = CreateFlatItems(subItems.OfType<SiIMultiSelectableItem>());
                        if (subItemsFlat != null && subItemsFlat.Any())
                        {
                            resultItems.AddRange(subItemsFlat);
                        }
                    }
                }

                return resultItems;
            }            
        }


        /// <summary>
        ///     Gets a value indicating whether the cotrol key is currently pressed.
        /// </summary>
        /// <returns>
        ///     True when either the left or the right ctrl key is pressed, otherwise false.
        /// </returns>
        private static bool IsControlKeyDown()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                   System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
        }


        /// <summary>
        ///     Gets a value indicating whether the shift key is currently pressed.
        /// </summary>
        /// <returns>
        ///     True when either the left or the right shift key is pressed, otherwise false.
        /// </returns>
        private static bool IsShiftKeyDown()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                   System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
        }


        #endregion


    }
}
