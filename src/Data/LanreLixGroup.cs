using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace FenraNo.Data {
    /// <summary>
    /// Gruppierung von Objekten.
    /// </summary>
    /// <typeparam name="TGroupProperty">Typ der Eigenschaft nach der die Objekte aufgeteilt sind.</typeparam>
    /// <typeparam name="TItem">Typ des einzelnen zu gruppierenden Objektes.</typeparam>
    [DebuggerDisplay("LanreLixGroup[Key={Key}, Items.Count={Items.Count}]")]
    public class LanreLixGroup<TGroupProperty, TItem> {

        // Members
        // ------------------------------------------
        private TGroupProperty _key;
        /// <summary>
        /// May be the caller's collection, passed into the constructor and kept as it is; only a
        /// null argument gets a fresh collection.
        /// </summary>
        private ObservableCollection<TItem> _items;


        // Properties
        // ------------------------------------------
        /// <summary>
        /// Key der Gruppe. <br />
        /// Entspricht die gemeinsame Eigenschaft der gruppieren Elemente.
        /// </summary>
        /// <remarks>Immutable</remarks>
        public TGroupProperty Key {
            get { return _key; }
            private set { _key = value; }
        }
        public ObservableCollection<TItem> Items {
            get { return _items; }
        }
        /// <summary>
        /// Liefert, ob die Gruppe leer ist.
        /// </summary>
        public bool IsEmpty {
            get { return _items == null || _items.Count == 0; }
        }


        /// <summary>
        /// Initialisiert eine neue LanreLixGroup-Instanz..
        /// </summary>
        public LanreLixGroup(TGroupProperty key, ObservableCollection<TItem> items = null) {
            this.Key = key;
            if(items == null) {
                _items = new ObservableCollection<TItem>();
            }else{
                _items = items;
            }
        }
    }
    
    /// <summary>
    /// Repräsentiert eine Observable-Collection, die die Inhalte nach einer bestimmten Eigenschaft in Gruppen darstellt (Grouped behaviour).
    /// </summary>
    /// <typeparam name="TGroupProperty">Typ der Eigenschaft nach welcher die Elemente aufgeteilt sind.</typeparam>
    /// <typeparam name="TItem">Der einzelne Typ in der Collection.</typeparam>
    public partial class LanreLixGroupingCollectionView<TGroupProperty, TItem, TCollection>
        where TCollection: INotifyCollectionChanged, IList {

        /// <summary>
        /// Keeps a dictionary for key lookup and an observable list of groups in creation order.
        /// Every add or remove must change both together.
        /// </summary>
        private Dictionary<TGroupProperty, LanreLixGroup<TGroupProperty, TItem>> _groupedItems;
        private ObservableCollection<LanreLixGroup<TGroupProperty, TItem>> _groups;
        private object _groupKeysLock;
        private Func<TItem, bool> _filter;
        TCollection _observedCollection;
        /// <summary>
        /// Delegate, der die Eigenschaft holt, auf dem die Elemente Gruppen-Weise angeordnet werden.
        /// </summary>
        private Func<TItem, TGroupProperty> _groupPropertyGetter;
        /// <summary>
        /// Liefert den Delegate, der die Eigenschaft holt, auf dem die Elemente Gruppen-Weise angeordnet werden.
        /// </summary>
        public Func<TItem, TGroupProperty> GroupPropertyGetter {
            get { return _groupPropertyGetter; }
            private set { _groupPropertyGetter = value; }
        }
        /// <summary>
        /// Liste der Gruppen, die zugewiesene Eigenschaften haben aufgrund des GroupPropertyFilter-Feldes.
        /// </summary>
        public ObservableCollection<LanreLixGroup<TGroupProperty, TItem>> Groups {
            get { return _groups; }
        }
        public Func<TItem, bool> Filter {
            get { return _filter; }
            // Replacing the filter rebuilds all groups from the observed collection.
            set {
                _filter = value;
                HandleReset();
            }
        }


        /// <summary>
        /// Initialisiert eine neue Instanz der LanreLixGroupingCollectionView-Klasse.
        /// </summary>
        /// <param name="collectionToObserve">Die beobachtete Collection.</param>
        /// <param name="groupPropertyGetter">Delegate, der die Eigenschaft holt, auf dem die Elemente Gruppen-Weise angeordnet werden.</param>
        /// <exception cref="System.ArgumentNullException">Wenn ein Parameter null ist.</exception>
        public LanreLixGroupingCollectionView(TCollection collectionToObserve, Func<TItem, TGroupProperty> groupPropertyGetter) {
            _groupedItems = new Dictionary<TGroupProperty, LanreLixGroup<TGroupProperty, TItem>>();
            _groupKeysLock = new Object();
            _groups = new ObservableCollection<LanreLixGroup<TGroupProperty, TItem>>();
            _filter = null;

            if(collectionToObserve == null) {
                throw new ArgumentNullException("collectionToObserve");
            }
            if(groupPropertyGetter == null) {
                throw new ArgumentNullException("groupPropertyGetter");
            }

            _observedCollection = collectionToObserve;
            this.GroupPropertyGetter = groupPropertyGetter;
            // Items already in the collection are grouped as on a Reset.
            HandleReset();
            // Subscribes only after both arguments are checked and the present items are grouped,
            // so a constructor that throws leaves no handler behind.
            _observedCollection.CollectionChanged += m_observedCollection_CollectionChanged;
        }

        /// <summary>
        /// Ruft die Gruppe ab, deren Gruppenschlüssel (groupKey) innerhalb _groupedItems vorder liegt.
        /// </summary>
        /// <param name="groupKey">Der Schlüssel für die Gruppe, nach welcher gesucht werden soll.</param>
        /// <param name="createAndAddIfNotFound">  Bestimmt ob eine neue Gruppe erstellt und dem Inneren- und äußeren-Gruppen hinzugefügt werden soll, wenn sie nicht existiert.</param>
        /// <returns>  (<c>false</c>) Es wird <c>null</c> zurück gegeben wenn <c>createAndAddIfNotFound</c> <c>false</c> ist und eine Gruppe <c>groupN</c> damit nicht gefunden werden kann.
        ///            (<c>true</c>) Es wird eine existieren Gruppe <c>groupN</c>, oder eine neue erstellte, geleerte und zu den Gruppen hinzugefügte Gruppe, <c>groupN</c> zurück geliefert, abhängig davon, ob eine existiert.</returns>
        private LanreLixGroup<TGroupProperty, TItem> GetGroup(TGroupProperty groupKey, bool createAndAddIfNotFound) {
            // Dictionary keys cannot be null, so a getter returning null for an item makes adding
            // that item throw.
            if(groupKey == null)
            {
                throw new ArgumentNullException("groupKey", "Der Gruppen-Key darf nicht <null> sein, da keine Gruppe mit diesem Key existieren kann!");
            }

            LanreLixGroup<TGroupProperty, TItem> group = null;
            if(!_groupedItems.TryGetValue(groupKey, out group))
            {
                if(createAndAddIfNotFound)
                {
                    group = CreateAndAddEmptyGroup(groupKey);
                }
            }

            return group;
        }

        /// <summary>
        /// Only Add, Remove, Replace and Reset change the groups; other actions leave them as they are.
        /// </summary>
        private void m_observedCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add: HandleItemsAdded(e.NewItems); break;
                case NotifyCollectionChangedAction.Replace: HandleItemsRemoved(e.OldItems); HandleItemsAdded(e.NewItems); break;
                case NotifyCollectionChangedAction.Remove: HandleItemsRemoved(e.OldItems); break;
                case NotifyCollectionChangedAction.Reset: HandleReset(); break;
            }
        }

        /// <summary>
        /// Items rejected by the filter are skipped. A group is created with its first item, so
        /// groups appear in order of first arrival.
        /// </summary>
        private void HandleItemsAdded(System.Collections.IList addedItems) {
            if(addedItems == null)
                return;

            foreach(TItem currItem in addedItems) {
                if((this.Filter != null) && !this.Filter(currItem)) {
                    continue;
                }
                TGroupProperty groupKey = this.GroupPropertyGetter(currItem);
                LanreLixGroup<TGroupProperty, TItem> groupN = GetGroup(groupKey, true);  // Gruppe erstellen, wenn noch nicht vorhanden!
                groupN.Items.Add(currItem);
            }
        }

        /// <summary>
        /// The key is computed again at removal time, so it must equal the key the item had when
        /// added; otherwise nothing is removed.
        /// </summary>
        private void HandleItemsRemoved(System.Collections.IList removedItems) {
            if(removedItems == null)
                return;

            foreach(TItem currItem in removedItems) {
                TGroupProperty groupKey = this.GroupPropertyGetter(currItem);
                LanreLixGroup<TGroupProperty, TItem> groupN = GetGroup(groupKey, false);     // Wir entfernen nur, wenn es bereits eine Gruppe gibt!
                if(groupN != null) {
                    groupN.Items.Remove(currItem);
                    RemoveGroupIfEmpty(groupN);
                }
            }
        }

        /// <summary>
        /// Also runs when the filter changes. Both group stores are cleared before everything is
        /// regrouped from the full collection.
        /// </summary>
        private void HandleReset() {
            _groupedItems.Clear();
            _groups.Clear();
            HandleItemsAdded(_observedCollection);
        }

        /// <summary>
        /// Adds the group to the dictionary and the list together so they stay in step.
        /// </summary>
        private LanreLixGroup<TGroupProperty, TItem> CreateAndAddEmptyGroup(TGroupProperty groupKey) {
            LanreLixGroup<TGroupProperty, TItem> newGroup = new LanreLixGroup<TGroupProperty, TItem>(groupKey);
            _groupedItems.Add(groupKey, newGroup);
            _groups.Add(newGroup);
            return newGroup;
        }

        /// <summary>
        /// Überprüft, ob die Gruppe leer ist und entfernt sie vom inneren- und äußeren-Gruppenlisten, wenn das zutrifft.
        /// </summary>
        /// <param name="group">Gruppe, die überprüft wird, ob sie leer ist.</param>
        private void RemoveGroupIfEmpty(LanreLixGroup<TGroupProperty, TItem> group) {
            if(group == null) {
                throw new ArgumentNullException("group");
            }

            // A group disappears as soon as its last item is removed, so no empty groups are kept.
            if(group.Items==null || group.Items.Count == 0) {
                _groupedItems.Remove(group.Key);
                _groups.Remove(group);
            }
        }
        /// <summary>
        /// Ruft die Gruppe ab, deren Gruppenschlüssel (groupKey) innerhalb _groupedItems vorder liegt.
        /// </summary>
        /// <param name="groupKey">Der Schlüssel für die Gruppe, nach welcher gesucht werden soll.</param>
        /// <returns>Die existierende Gruppe <c>groupN</c>, oder <c>null</c>, wenn keine Gruppe gefunden werden kann.</returns>
        public LanreLixGroup<TGroupProperty, TItem> GetGroup(TGroupProperty groupKey) {
            return GetGroup(groupKey, false);
        }
        
    }
    
}
