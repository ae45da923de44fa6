/*
 * Keeps an ordered list of UIElements in step with the layer lists of a SiILayerSource. Each
 * change registers or unregisters the elements as logical children of the source. It also places
 * them into, or takes them out of, the layer that GetLayerOf picks, all before listeners hear of
 * the change. Inside each layer, elements keep the relative order they have in this collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace FenraNo.Collections
{
    public class LanreLixLayerItemsCollection : ObservableCollection<UIElement>
    {
        private SiILayerSource layerSource;

        public LanreLixLayerItemsCollection(SiILayerSource layerSource)
        {
            this.layerSource = layerSource;
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // The new items are already in this collection when this runs, so AddToLayer can
                // see their neighbours.
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                        layerSource.AddLogicalChild(item);

                    AddList(e.NewItems, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                        layerSource.RemoveLogicalChild(item);

                    RemoveList(e.OldItems, e.OldStartingIndex);
                    break;

                // A move keeps the same elements, so only layer positions are redone and logical
                // children are left alone.
                case NotifyCollectionChangedAction.Move:
                    RemoveList(e.OldItems, e.OldStartingIndex);
                    AddList(e.NewItems, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    RemoveList(e.OldItems, e.OldStartingIndex);
                    AddList(e.NewItems, e.NewStartingIndex);

                    foreach (var item in e.OldItems)
                        layerSource.RemoveLogicalChild(item);

                    foreach (var item in e.NewItems)
                        layerSource.AddLogicalChild(item);

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // The Reset raised by Clear supplies no OldItems; ClearItems removes those
                    // logical children beforehand. The layers are always emptied.
                    if (e.OldItems != null)
                    {
                        foreach (var item in e.OldItems)
                            layerSource.RemoveLogicalChild(item);
                    }

                    ClearLayers();
                    break;
            }
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                layerSource.RemoveLogicalChild(item);

            base.ClearItems();
        }

        /// <summary>
        /// Empties each layer list in place and skips null layers or a null layer set; this
        /// collection is untouched.
        /// </summary>
        private void ClearLayers()
        {
            var layers = layerSource.Layers;
            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    if (layer != null)
                        layer.Clear();
                }
            }

        }

        /// <summary>
        /// Rebuilds every layer by re-adding all elements in collection order, for when GetLayerOf
        /// results may have changed.
        /// </summary>
        public void GroupItems()
        {
            ClearLayers();
            AddList(this, 0);
        }

        /// <summary>
        /// Re-places one element: it leaves whichever layer holds it and goes into the layer
        /// GetLayerOf returns now, at the spot matching its index. Throws for null or for an
        /// element not in this collection.
        /// </summary>
        public void GroupItem(UIElement uie)
        {
            if (uie == null) throw new ArgumentNullException("uie");
            int i = this.IndexOf(uie);
            if (i < 0) throw new ArgumentOutOfRangeException("The UIElement is not in this list");
            UIElement[] list = new UIElement[] { uie };
            RemoveList(list, i);
            AddList(list,i);
        }

        /// <summary>
        /// Items are taken to sit at consecutive indices from startIndex. Non-UIElement entries and
        /// elements with a null layer stay out of every layer.
        /// </summary>
        private void AddList(System.Collections.IList items, int startIndex)
        {
            for (int i = 0, n = items.Count; i < n; i++)
            {
                UIElement uie = items[i] as UIElement;
                if (uie != null)
                {
                    IList layer = layerSource.GetLayerOf(uie);
                    if (layer != null) AddToLayer(layer, i + startIndex, uie);
                }
            }
        }

        /// <summary>
        /// Scans this collection from the end for the nearest earlier element already in the layer
        /// and inserts just after it. Failing that, it uses the layer position of the earliest
        /// later element, or appends. Example: collection [A,B,C,D], layer [A,D], adding C at index
        /// 2. D gives 1; C and B are absent; A gives 0 and lies before index 2, so the insert index
        /// becomes 1 and the layer reads [A,C,D].
        /// </summary>
        protected virtual void AddToLayer(IList layer, int itemIndex, UIElement item)
        {
            if (layer.Count == 0) layer.Add(item); // just append to empty list
            else // search best insert index
            {
                int insertIndex = -1;
                for (int li = Count - 1; li >= 0; li--) // iterate over all items
                {
                    int layerIndex = layer.IndexOf(this[li]);
                    if (layerIndex < 0) continue; // item is not in layer - next item

                    insertIndex = layerIndex; // remember found position
                    if (li < itemIndex) // item before our new item
                    {
                        insertIndex++;  // insert after the item in layer
                        break; // found borders - nothing to search anymore
                    }
                }
                // insert at index or append
                if (insertIndex >= 0) layer.Insert(insertIndex, item);
                else layer.Add(item);
            }

        }

        /// <summary>
        /// Walks the items from last to first and removes each from the first layer that holds it.
        /// startIndex only offsets the loop.
        /// </summary>
        private void RemoveList(System.Collections.IList items, int startIndex)
        {
            for (int i = startIndex + items.Count - 1; i >= startIndex; i--)
            {
                object item = items[i - startIndex];
                foreach (var layer in layerSource.Layers)
                {
                    int layerIndex = layer.IndexOf(item);
                    if (layerIndex < 0) continue;;
                    layer.RemoveAt(layerIndex);
                    break;
                }
            }
        }


    }
}
