/*
 * Checks the grouping view over an ObservableCollection. Items are grouped by the selector's key,
 * and the groups stay in step with adds, removes, replacements and a filter. Describe flattens the
 * view into "key:item,item" text, so both group order and item order are part of every assertion.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FenraNo.Data;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// The grouping view.
    /// </summary>
    public class GroupingTests
    {
        /// <summary>
        /// Groups are listed in the order their keys first appeared, and items within a group in
        /// source order.
        /// </summary>
        private static string Describe(LanreLixGroupingCollectionView<char, string, ObservableCollection<string>> view)
        {
            return string.Join(" ", view.Groups.Select(g => g.Key + ":" + string.Join(",", g.Items)));
        }

        [Fact]
        public void GroupsFollowAddRemoveAndFilter()
        {
            var source = new ObservableCollection<string>();
            var view = new LanreLixGroupingCollectionView<char, string, ObservableCollection<string>>(source, s => s[0]);
            source.Add("apple");
            source.Add("banana");
            source.Add("avocado");
            Assert.Equal("a:apple,avocado b:banana", Describe(view));

            // Removing a group's last item removes the group, and GetGroup then returns null.
            source.Remove("banana");
            Assert.Equal("a:apple,avocado", Describe(view));
            Assert.Null(view.GetGroup('b'));

            // Setting Filter regroups at once, and items added later pass through the same filter.
            view.Filter = s => s != "apple";
            Assert.Equal("a:avocado", Describe(view));
            source.Add("apple");
            Assert.Equal("a:avocado", Describe(view));
        }

        [Fact]
        public void ReplacedItemIsRegrouped()
        {
            var source = new ObservableCollection<string> { "apple", "banana" };
            var view = new LanreLixGroupingCollectionView<char, string, ObservableCollection<string>>(source, s => s[0]);
            // A replacement removes the old item from its group and files the new one under its
            // own key, so the "b" group disappears.
            source[1] = "cherry";
            Assert.Equal("a:apple c:cherry", Describe(view));
        }

        [Fact]
        public void ItemsPresentAtConstructionAreGrouped()
        {
            var source = new ObservableCollection<string> { "cherry", "apple", "cranberry" };
            var view = new LanreLixGroupingCollectionView<char, string, ObservableCollection<string>>(source, s => s[0]);
            // Items already in the source are grouped at construction in source order, which puts
            // "c" first because cherry comes first.
            Assert.Equal("c:cherry,cranberry a:apple", Describe(view));
        }

        [Fact]
        public void GroupingRejectsNullArgumentsAndNullKeys()
        {
            var source = new ObservableCollection<string>();
            Assert.Throws<System.ArgumentNullException>(() => new LanreLixGroupingCollectionView<string, string, ObservableCollection<string>>(source, null));
            // A null key from the selector throws ArgumentNullException, both when an item is
            // added and when a view is built over a source that already holds such an item. The
            // final Add throws nothing, so the view whose construction failed does not stay
            // subscribed to the source.
            var view = new LanreLixGroupingCollectionView<string, string, ObservableCollection<string>>(source, s => s.Length > 0 ? s : null);
            Assert.Throws<System.ArgumentNullException>(() => source.Add(""));

            var holdingNullKey = new ObservableCollection<string> { "" };
            Assert.Throws<System.ArgumentNullException>(() => new LanreLixGroupingCollectionView<string, string, ObservableCollection<string>>(holdingNullKey, s => s.Length > 0 ? s : null));
            holdingNullKey.Add("");
        }
    }
}
