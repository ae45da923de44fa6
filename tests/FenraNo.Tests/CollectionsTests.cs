/*
 * Exercises the library's collection types: batched change notifications, an insertion-ordered
 * dictionary and its read-only mode, a sub-collection that mirrors into a wrapped list, per-item
 * add/remove callbacks, the multi-selection coordinator's hooking of items, and a sort that leaves
 * its input alone. Each fact builds its own instances, so no state is shared between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraNo.Collection;
using FenraNo.Collections;
using Xunit;

namespace FenraNo.Tests
{
    public class CollectionsTests
    {
        /// <summary>
        /// The entry is added before Flags is set to NoAdd, which makes the constructor the only
        /// place that can add. The test expects an indexer write to an existing key to still work,
        /// IsReadOnly to report true, and Add and Remove to throw.
        /// </summary>
        private class NoAddDictionary : LanreLixListDictionary<string, int>
        {
            public NoAddDictionary()
            {
                Add("a", 1);
                Flags = EListDictionaryFlags.NoAdd;
            }
        }

        /// <summary>
        /// IsHooked reports whether anything is subscribed to SelectionRequested, which is how the
        /// coordinator test sees an item being registered and released.
        /// </summary>
        private class SelectableItem : SiIMultiSelectableItem
        {
            public event EventHandler<LanreLixHandledEventArgs> SelectionRequested;
            public bool IsHooked { get { return SelectionRequested != null; } }
            public bool IsSelected { get; set; }
            public void SetMultiSelected(bool isSelected) { IsSelected = isSelected; }
            public IEnumerable GetSubItems() { return null; }
            public void HandleMultiSelectionStarted() { }
            public void HandleMultiSelectionFinished() { }
        }

        [Fact]
        public void ObservableCollectionBatchesItsNotifications()
        {
            var collection = new LanreLixObservableCollection<int>();
            var actions = new List<string>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());
            // AddRange is expected to raise a single Reset rather than one Add per item.
            collection.AddRange(new[] { 1, 2, 3 });
            Assert.Equal(new[] { "Reset" }, actions);

            // While suppression is on, Add raises nothing; switching suppression off is expected
            // to raise one Reset that covers the change.
            collection.SuppressCollectionChangedEvent = true;
            collection.Add(4);
            collection.SuppressCollectionChangedEvent = false;
            Assert.Equal(new[] { "Reset", "Reset" }, actions);
            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
        }

        [Fact]
        public void ListDictionaryKeepsInsertionOrder()
        {
            var d = new LanreLixListDictionary<string, int>();
            d.Add("b", 1);
            d.Add("a", 2);
            // Overwriting an existing key keeps its position, and a null key is accepted and
            // appended at the end.
            d["b"] = 7;
            d[null] = 0;
            Assert.Equal(new[] { "b", "a", null }, d.Keys);
            Assert.Equal(new[] { 7, 2, 0 }, d.Values);

            // Built from a SortedList, the dictionary takes the source's enumeration order, which
            // is sorted by key, so "m" comes before "z".
            var sorted = new LanreLixListDictionary<string, int>(new SortedList { { "z", 1 }, { "m", 2 } });
            Assert.Equal(new[] { "m", "z" }, sorted.Keys);
        }

        [Fact]
        public void ListDictionaryErrors()
        {
            var d = new LanreLixListDictionary<string, int> { { "b", 1 } };
            // The generic indexer throws on a missing key, while the non-generic IDictionary
            // indexer returns null.
            Assert.Throws<KeyNotFoundException>(() => d["zz"]);
            Assert.Null(((IDictionary)d)["zz"]);
            Assert.Throws<ArgumentException>(() => d.Add("b", 2));

            var noAdd = new NoAddDictionary();
            noAdd["a"] = 5;
            Assert.Equal(5, noAdd["a"]);
            Assert.True(noAdd.IsReadOnly);
            Assert.Throws<NotSupportedException>(() => noAdd.Add("x", 1));
            Assert.Throws<NotSupportedException>(() => noAdd.Remove("a"));
        }

        [Fact]
        public void SubCollectionMirrorsIntoTheWrappedListAfterEndInit()
        {
            var wrapped = new List<string> { "x" };
            // Adds go straight through to the wrapped list, after its existing "x". Between
            // BeginInit and EndInit they are held back, then appended in order. Clear removes only
            // the sub-collection's own items, and an EndInit without a matching BeginInit throws.
            var sub = new LanreLixSubCollection<string>(wrapped);
            sub.Add("a");
            Assert.Equal(new[] { "x", "a" }, wrapped);
            sub.BeginInit();
            sub.Add("b");
            sub.Add("c");
            Assert.Equal(new[] { "x", "a" }, wrapped);
            sub.EndInit();
            Assert.Equal(new[] { "x", "a", "b", "c" }, wrapped);
            sub.Remove("a");
            Assert.Equal(new[] { "x", "b", "c" }, wrapped);
            sub.Clear();
            Assert.Equal(new[] { "x" }, wrapped);
            Assert.Throws<InvalidOperationException>(() => sub.EndInit());
        }

        [Fact]
        public void CollectionHelperFollowsAddsRemovesAndReplaces()
        {
            var list = new ObservableCollection<int> { 1, 2 };
            var log = new List<string>();
            // Existing items get the add callback at once (+1, +2). After Remove(1) the list is
            // [2, 3], so replacing index 0 logs -2 then +9. Dispose calls the remove callback for
            // each remaining item (-9, -3), and a second Dispose adds nothing. A plain List, which
            // raises no change events, gets null.
            var helper = list.RegisterItemHelper(i => log.Add("+" + i), i => log.Add("-" + i));
            list.Add(3);
            list.Remove(1);
            list[0] = 9;
            helper.Dispose();
            helper.Dispose();
            Assert.Equal(new[] { "+1", "+2", "+3", "-1", "-2", "+9", "-9", "-3" }, log);
            Assert.Null(new List<int>().RegisterItemHelper(i => { }, i => { }));
        }

        [Fact]
        public void CoordinatorReleasesItemsWhenTheCollectionIsCleared()
        {
            var item = new SelectableItem();
            var items = new ObservableCollection<SelectableItem> { item };
            // The coordinator is not kept in a variable. The item is hooked on construction, and
            // Clear is expected to unhook it even though a Reset from ObservableCollection lists
            // no removed items.
            new LanreLixMultiSelectionCoordinator(items);
            Assert.True(item.IsHooked);
            items.Clear();
            Assert.False(item.IsHooked);
        }

        [Fact]
        public void ToSortedListLeavesTheInputAsItIs()
        {
            var input = new[] { 3, 1, 2 };
            // With a null argument the items come back in ascending order as a new sequence, and
            // the input array keeps its order.
            Assert.Equal(new[] { 1, 2, 3 }, input.ToSortedList(null));
            Assert.Equal(new[] { 3, 1, 2 }, input);
        }
    }
}
