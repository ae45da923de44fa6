/*
 * Holds a selection of items that is pruned whenever the parent's item list changes. The
 * constructor subscribes to the parent's Items if they are an ObservableCollection<T>. Each change
 * there runs UpdateList, which drops selected entries no longer found in the parent's Items.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using FenraNo.Base;

namespace FenraNo.Collection
{
  /// <summary>
  /// Auflistung ausgewählter Elemente, die mit den Elementen des Elternobjekts abgeglichen wird.
  /// </summary>
  internal class LanreLixSelectedItemCollection<T> : ObservableCollection<T> where T : SiIChildObject
  {
    #region Private Fields
    private SiIItemsObject _parent;

    #endregion Private Fields

    #region Private Methods

    protected virtual void UpdateList(SiIItemsObject parent)
    {
      // If Items is not an ICollection<T> of the same element type, nothing is pruned.
      ICollection<T> items = parent.Items as ICollection<T>;

      if (items == null)
        return;

      // Walks from the end so that removing index i does not shift entries not yet checked. Each
      // removal raises its own Remove notification.
      for (int i = Count - 1; i >= 0; i--)
      {
        if (!items.Contains(this[i]))
          RemoveItem(i);
      }
    }

    #endregion Private Methods

    #region Constructors

    internal LanreLixSelectedItemCollection(SiIItemsObject parent)
    {
      _parent = parent;

      ObservableCollection<T> observeItems = parent.Items as ObservableCollection<T>;

      // Without an observable item list no handler is attached, so the selection is never pruned
      // automatically.
      if (observeItems != null)
        observeItems.CollectionChanged += new NotifyCollectionChangedEventHandler(items_CollectionChanged);
    } 

    #endregion Constructors

    #region Private Events

    private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateList(_parent);
    }

    #endregion Private Events
  }
}
