/*
 * Builds a ListCollectionView that groups items by names stored per grouping level in an attached
 * string array, and sorts the items when asked to. CreateCollectionView adds a private
 * GroupDescription. When the view asks that description for an item's group at some level, it may
 * borrow the name of another source item that the group comparer gives a non-null result for and
 * that already has a name at that level; otherwise it stores a new numbered name on the item. When
 * no sort comparer is given, the same description also sorts, comparing level by level up to the
 * deepest level it has seen. GetGroupName and SetGroupName read the names and replace the whole
 * array on each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace FenraNo
{
    /// <summary>
    /// Helper, um Gruppen und Sortierung zu ermöglichen
    /// </summary>
    public static class LanreLixItemsSourceHelper
    {
        /// <summary>
        /// Holds one group name per level, where index 0 is the outermost level; null means no
        /// names have been stored yet. The change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty GroupNameArrayProperty =
             DependencyProperty.RegisterAttached("GroupNameArray", typeof(string[]), typeof(LanreLixItemsSourceHelper),
             new FrameworkPropertyMetadata((string[])null,
             new PropertyChangedCallback(GroupNameArrayPropertyChanged)));

        #region private class LanreLixGroupDescription : GroupDescription, IComparer

        private class LanreLixGroupDescription : GroupDescription, IComparer
        {
            /// <summary>
            /// The same list the view wraps. It is scanned in full for each item that has no name
            /// at the requested level, so naming n such items can take up to n squared comparer
            /// calls.
            /// </summary>
            private IList source;
            private SiIGroupComparer groupComparer;

            /// <summary>
            /// Highest level passed to GroupNameFromItem so far. Compare walks levels 0 through
            /// this value, so a sort that runs before any grouping call compares only level 0.
            /// </summary>
            private int maxLevel;

            public LanreLixGroupDescription(IList source, SiIGroupComparer groupComparer)
            {
                this.source = source;
                this.groupComparer = groupComparer;
            }

            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                // maximum gruppierung level ermitteln
                if (level > maxLevel)
                    maxLevel = level;

                // Items that are not DependencyObjects have nowhere to store a name, so they get a
                // null group.
                DependencyObject dependencyItem = item as DependencyObject;
                if (dependencyItem != null)
                {
                    // vorhandener gruppename
                    var groupName = LanreLixItemsSourceHelper.GetGroupName(dependencyItem, level);
                    if (groupName == null && groupComparer != null)
                    {
                        for (int index = 0; index < source.Count; index++)
                        {
                            DependencyObject otherItem = source[index] as DependencyObject;
                            if (otherItem != null && dependencyItem != otherItem)
                            {
                                // Any non-null comparer result counts as a match here, whatever
                                // its value. The first matching item that has a name at this level
                                // lends that name.
                                if (groupComparer.CompareGroupItems(dependencyItem, otherItem, level) != null)
                                {
                                    // vorhandener gruppename
                                    groupName = LanreLixItemsSourceHelper.GetGroupName(otherItem, level);
                                    if (groupName != null)
                                    {
                                        LanreLixItemsSourceHelper.SetGroupName(dependencyItem, level, groupName);
                                        return groupName;
                                    }
                                }
                            }
                        }
                    }

                    groupName = CreateGroupName();
                    LanreLixItemsSourceHelper.SetGroupName(dependencyItem, level, groupName);
                    return groupName;
                }

                return null;
            }

            private int groupNumber = 0;

            /// <summary>
            /// The counter belongs to one description, so names are unique within one view:
            /// successive calls yield AutoGroup0, AutoGroup1, AutoGroup2.
            /// </summary>
            private string CreateGroupName()
            {
                return "AutoGroup" + (groupNumber++);
            }

            #region IComparer

            /// <summary>
            /// Compares from level 0 upward and stops at the first nonzero result. A null result at
            /// any level gives -1 whatever the argument order. With maxLevel 1, level results (0,
            /// 3) give 3 and (0, 0) give 0.
            /// </summary>
            public int Compare(object x, object y)
            {
                int result = -1;

                for (int level = 0; level <= maxLevel; level++)
                {
                    var r = groupComparer.CompareGroupItems(x, y, level);
                    if (r == null)
                        return -1;

                    result = r.Value;
                    if (result != 0)
                    {
                        break;
                    }
                }

                return result;
            }

            #endregion IComparer
        }

        #endregion private class LanreLixGroupDescription : GroupDescription

        #region source: set/get

        public static string[] GetGroupNameArray(DependencyObject obj)
        {
            return (string[])obj.GetValue(GroupNameArrayProperty);
        }

        public static void SetGroupNameArray(DependencyObject obj, string[] value)
        {
            obj.SetValue(GroupNameArrayProperty, value);
        }

        private static void GroupNameArrayPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Returns null when no array is set or when the level lies beyond the array's end; a
        /// negative level throws.
        /// </summary>
        public static string GetGroupName(DependencyObject obj, int level)
        {
            if (level < 0)
                throw new ArgumentOutOfRangeException("level", level, "level must >= 0");

            var groupNameArray = GetGroupNameArray(obj);
            if (groupNameArray != null && level < groupNameArray.Length)
                return groupNameArray[level];
            else
                return null;
        }

        /// <summary>
        /// Never writes into the stored array. It copies into a new array and assigns that array,
        /// so the attached property receives a new value. Setting the value already stored, or
        /// setting null beyond the array's end, changes nothing.
        /// </summary>
        public static void SetGroupName(DependencyObject obj, int level, string value)
        {
            if (level < 0)
                throw new ArgumentOutOfRangeException("level", level, "level must >= 0");

            var groupNameArray = GetGroupNameArray(obj);
            if (groupNameArray != null && level < groupNameArray.Length)
            {
                if (groupNameArray[level] == value)
                    return;
            }
            else
            {
                if (value == null)
                    return;
            }

            // copy to new array
            var oldLength = groupNameArray != null ? groupNameArray.Length : 0;
            // The array only grows. With an existing length of 2 and level 4, the new array has
            // length 5 and indices 2 and 3 are null; a lower level keeps the old length.
            var newArray = new string[Math.Max(level + 1, oldLength)];
            if (groupNameArray != null)
                Array.Copy(groupNameArray, newArray, oldLength);
            newArray[level] = value;

            SetGroupNameArray(obj, newArray);
        }

        /// <summary>
        /// Erstellt einen ListCollectionView mit Gruppen- und Sortier-Beschreibungen.
        /// </summary>
        /// <param name="source">Die Liste, die als Datenquelle dient.</param>
        /// <param name="groupComparer">Der Comparer, der anzeigt, ob zwei Objekte zur selben Gruppe gehören.</param>
        /// <param name="sortComparer">Der Comparer, der die Sortierreihenfolge von Objekten festlegt.</param>
        public static ICollectionView CreateCollectionView(IList source,
            SiIGroupComparer groupComparer = null, IComparer sortComparer = null)

        {
            var collectionView = new ListCollectionView(source);
            LanreLixGroupDescription itemGroupDescription = null;
            if (groupComparer != null)
                collectionView.GroupDescriptions.Add(itemGroupDescription = new LanreLixGroupDescription(source, groupComparer));

            // With a group comparer and no sort comparer, the group description's level-by-level
            // Compare does the sorting. Otherwise the given sort comparer is used, or null for no
            // custom sort.
            if (sortComparer == null && itemGroupDescription != null)
                collectionView.CustomSort = itemGroupDescription;
            else collectionView.CustomSort = sortComparer;

            return collectionView;
        }

        #endregion source: get/set
    }
}
