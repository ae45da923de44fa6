using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Attached custom sort of a data grid: with AllowCustomSort set, a click on the header of a
    /// column that has a CustomSorter sorts the grid's view with that sorter instead of the
    /// default sort. Columns without a sorter keep the default sort.
    /// </summary>
    public static class LanreLixDataGridCustomSorting
    {
        #region AllowCustomSort

        public static readonly DependencyProperty AllowCustomSortProperty =
            DependencyProperty.RegisterAttached(
                "AllowCustomSort",
                typeof(bool),
                typeof(LanreLixDataGridCustomSorting),
                new PropertyMetadata(false, OnAllowCustomSortChanged));

        public static bool GetAllowCustomSort(DataGrid obj)
        {
            return (bool)obj.GetValue(AllowCustomSortProperty);
        }

        public static void SetAllowCustomSort(DataGrid obj, bool value)
        {
            obj.SetValue(AllowCustomSortProperty, value);
        }

        #endregion

        #region CustomSorter

        public static readonly DependencyProperty CustomSorterProperty =
            DependencyProperty.RegisterAttached(
                "CustomSorter",
                typeof(SiICustomColumnComparer),
                typeof(LanreLixDataGridCustomSorting),
                new PropertyMetadata(null));

        public static SiICustomColumnComparer GetCustomSorter(DataGridColumn obj)
        {
            return (SiICustomColumnComparer)obj.GetValue(CustomSorterProperty);
        }

        public static void SetCustomSorter(DataGridColumn obj, SiICustomColumnComparer value)
        {
            obj.SetValue(CustomSorterProperty, value);
        }

        #endregion

        #region Methods

        private static void OnAllowCustomSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid grid = d as DataGrid;
            if (grid != null)
            {
                grid.Sorting -= HandleCustomSorting;
                if ((bool)e.NewValue)
                {
                    grid.Sorting += HandleCustomSorting;
                }
            }
        }

        /// <summary>
        /// Flips the column's direction as the default sort would (unsorted and Descending become
        /// Ascending) and installs the column's sorter for it.
        /// </summary>
        private static void HandleCustomSorting(object sender, DataGridSortingEventArgs e)
        {
            SiICustomColumnComparer sorter = GetCustomSorter(e.Column);
            ListCollectionView view = CollectionViewSource.GetDefaultView(((DataGrid)sender).ItemsSource) as ListCollectionView;
            if (sorter == null || view == null)
            {
                return;
            }

            e.Handled = true;
            ListSortDirection direction = e.Column.SortDirection != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            e.Column.SortDirection = direction;
            sorter.SortDirection = direction;
            sorter.SortMemberPath = e.Column.SortMemberPath;
            view.CustomSort = sorter;
        }

        #endregion
    }
}
