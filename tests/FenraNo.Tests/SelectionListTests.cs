/*
 * Checks a selection list model fed from records. The test subclass creates blank items, finds
 * existing items by Id, and copies Id and selection from each record in Update. The test adds,
 * updates and removes records, then checks the selected items, the item order and the visibility
 * flag.
 */
using System;
using System.Linq;
using FenraNo.SelectionList;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// Selection list models fed from data records.
    /// </summary>
    public class SelectionListTests
    {
        /// <summary>
        /// Record is the info type fed to the model: Id identifies the item and IsSelected sets its
        /// selection.
        /// </summary>
        private class Record
        {
            public int Id;
            public bool IsSelected;
        }

        /// <summary>
        /// IEquatable stands in for WPF's reference equality of DependencyObjects, which Mono
        /// leaves unimplemented.
        /// </summary>
        private class Item : LanreLixSelectionListItemModel, IEquatable<Item>
        {
            public int Id;

            /// <summary>
            /// Both fields are copied on every update, so a record whose IsSelected is false clears
            /// an existing selection.
            /// </summary>
            protected override void Update(object info)
            {
                Record record = (Record)info;
                Id = record.Id;
                IsSelected = record.IsSelected;
            }

            public bool Equals(Item other)
            {
                return ReferenceEquals(this, other);
            }
        }

        private class Model : LanreLixSelectionListModel<int, Item, Record, int>
        {
            protected override Item CreateItemModel(Record info)
            {
                return new Item();
            }

            /// <summary>
            /// Matching by Id lets UpdateItem and RemoveItem find the item from a new Record
            /// instance; FirstOrDefault yields null when no item has that Id.
            /// </summary>
            protected override Item GetItemModel(Record info)
            {
                return Items.FirstOrDefault(i => i.Id == info.Id);
            }
        }

        [Fact]
        public void RecordsFeedTheItemsAndTheirSelection()
        {
            var model = new Model();
            Assert.False(model.IsAnyItemVisible);

            model.AddItem(new Record { Id = 1, IsSelected = true });
            model.AddItem(new Record { Id = 2 });
            model.AddItem(new Record { Id = 3, IsSelected = true });
            Assert.True(model.IsAnyItemVisible);
            Assert.Equal(new[] { 1, 3 }, model.SelectedItems.Select(i => i.Id));

            // IsSelected defaults to false here, so item 1 is deselected and only item 3 stays
            // selected.
            Assert.True(model.UpdateItem(new Record { Id = 1 }));
            Assert.Equal(new[] { 3 }, model.SelectedItems.Select(i => i.Id));
            // No item has Id 9, so UpdateItem reports false.
            Assert.False(model.UpdateItem(new Record { Id = 9 }));
            Assert.True(model.RemoveItem(new Record { Id = 3 }));
            Assert.Empty(model.SelectedItems);
            Assert.Equal(new[] { 1, 2 }, model.Items.Select(i => i.Id));

            // Hiding the list makes IsAnyItemVisible false even though items remain.
            model.IsVisible = false;
            Assert.False(model.IsAnyItemVisible);
        }
    }
}
