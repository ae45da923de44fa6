using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenraNo.Collections
{
    /// <summary>
    /// Dictionary in insertion order that reports its changes. The events carry the boxed
    /// KeyValuePair entries; Clear sends a Reset.
    /// </summary>
    public class LanreLixObservableDictionary<TKey, TValue> : LanreLixListDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when an entry is added, replaced or removed, or the dictionary is cleared.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Keeps the entries in an observable list and passes its changes on as this dictionary's.
        /// </summary>
        protected override IList<KeyValuePair<TKey, TValue>> CreateList(IDictionary dictionary)
        {
            var list = new ObservableCollection<KeyValuePair<TKey, TValue>>(base.CreateList(dictionary));
            list.CollectionChanged += (sender, e) =>
            {
                var handler = CollectionChanged;
                if (handler != null)
                    handler(this, e);
            };
            return list;
        }
    }
}
