/*
 * Drives the comparer base through ArrayList.Sort with a subclass that compares raw values. The
 * facts check that it reads the value named by PropertyName from each item, follows dotted paths,
 * treats unresolved values as null and reverses the order for a descending direction.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNo.CustomControls;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// The column comparer that the data grid installs as its view's CustomSort. The
    /// grid, its columns and ColumnInfo need PresentationFramework and do not load under Mono.
    /// </summary>
    public class DataGridTests
    {
        private class Person
        {
            public string Name { get; set; }
            public Person Boss { get; set; }
        }

        /// <summary>
        /// What a caller sets as a column's CurrentColumnComparer.
        /// </summary>
        private class TextComparer : LanreLixComparatorBase
        {
            /// <summary>
            /// The base resolves each item's property value and passes those values here.
            /// Comparer.Default orders strings and puts null before any string.
            /// </summary>
            protected override int CompareValues(object x, object y)
            {
                return Comparer.Default.Compare(x, y);
            }
        }

        /// <summary>
        /// ArrayList.Sort calls the comparer through the non-generic IComparer, the interface a
        /// view's CustomSort takes.
        /// </summary>
        private static List<string> Sort(LanreLixComparatorBase comparer, params Person[] people)
        {
            var items = new ArrayList(people);
            items.Sort(comparer);
            return items.Cast<Person>().Select(x => x.Name).ToList();
        }

        [Fact]
        public void ComparerSortsByTheGridsPropertyInTheGridsDirection()
        {
            var comparer = new TextComparer { PropertyName = "Name", SortDirection = ListSortDirection.Ascending };
            Person[] people = { new Person { Name = "b" }, new Person { Name = "c" }, new Person { Name = "a" } };
            Assert.Equal(new[] { "a", "b", "c" }, Sort(comparer, people));

            comparer.SortDirection = ListSortDirection.Descending;
            Assert.Equal(new[] { "c", "b", "a" }, Sort(comparer, people));
        }

        [Fact]
        public void ComparerFollowsAPathAndTreatsMissingValuesAsNull()
        {
            // noBoss has no Boss, so the path yields null, which sorts first. The order is n, then
            // y (boss "a"), then x (boss "z").
            var comparer = new TextComparer { PropertyName = "Boss.Name" };
            var x = new Person { Name = "x", Boss = new Person { Name = "z" } };
            var y = new Person { Name = "y", Boss = new Person { Name = "a" } };
            var noBoss = new Person { Name = "n" };
            Assert.Equal(new[] { "n", "y", "x" }, Sort(comparer, x, noBoss, y));

            // A property that does not exist gives null for both items, so they compare as equal.
            comparer.PropertyName = "Missing";
            Assert.Equal(0, comparer.Compare(x, y));
        }
    }
}
