using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

using FenraNo.Base;
using FenraNo.Collection;

namespace FenraNo.Base
{
    /// <summary>
    /// Observable Collection stellt wird von LanreLixItemsNotifyObject verwendet.
    /// Das zusätzliche CollectionView ermöglicht feste Sortierungen, Filter auf kontextbezogene Items zur Verwendung für GUI.
    /// </summary>
    /// <typeparam name="TItem">Type of the items</typeparam>
    public class LanreLixSortedObservableCollection<TItem> : LanreLixObservableCollection<TItem>
    {
        /// <summary>
		/// Ermöglicht Gruppierungen, Sortierungen oder Filter bzw. und Abfragen auf dem observer Result
		/// </summary>
        private readonly ListCollectionView _collectionView;
        public ListCollectionView CollectionView
        {
            get
            {
                return _collectionView;
            }
        }

        public LanreLixSortedObservableCollection()
        {
			// The view wraps this collection and follows its change notifications. It is created
			// once and never replaced.
			_collectionView = new ListCollectionView(this);
        }

        /// <summary>
        /// Changes the order in the CollectionView
        /// </summary>
        /// <param name="order">Ascending or Decending</param>
        /// <remarks>Otherwise CollectionView can not be used</remarks>
        public void SortOrder(ListSortDirection order)
        {
            _collectionView.SortDescriptions.Clear();
            // The empty property path sorts by the item itself, so TItem must be comparable.
            // Clearing first replaces the previous direction instead of adding a second sort key.
            _collectionView.SortDescriptions.Add(new SortDescription("", order));
        }
	}
}
