using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Attached settings of data grid columns: whose sort it is (the grid's or the view model's,
    /// through SortCommand) and whether cells show the selection look.
    /// </summary>
    public static class LanreLixDataGridColumnService
    {
        #region PreventVisualSelection

        /// <summary>
        /// Cells of a column with this flag do not show the selection look; the cell style reads it.
        /// </summary>
        public static readonly DependencyProperty PreventVisualSelectionProperty =
            DependencyProperty.RegisterAttached(
                "PreventVisualSelection",
                typeof(bool),
                typeof(LanreLixDataGridColumnService),
                new PropertyMetadata(false));

        #endregion

        #region IsSortedByViewModel

        /// <summary>
        /// With this flag the grid does not sort the column itself but executes SortCommand with
        /// the column as its SiISortedCommandParameter.
        /// </summary>
        public static readonly DependencyProperty IsSortedByViewModelProperty =
            DependencyProperty.RegisterAttached(
                "IsSortedByViewModel",
                typeof(bool),
                typeof(LanreLixDataGridColumnService),
                new PropertyMetadata(false));

        public static bool GetIsSortedByViewModel(DataGridColumn obj)
        {
            return (bool)obj.GetValue(IsSortedByViewModelProperty);
        }

        public static void SetIsSortedByViewModel(DataGridColumn obj, bool value)
        {
            obj.SetValue(IsSortedByViewModelProperty, value);
        }

        #endregion

        #region SortCommand

        /// <summary>
        /// The view model's command that sorts a column marked IsSortedByViewModel.
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.RegisterAttached(
                "SortCommand",
                typeof(ICommand),
                typeof(LanreLixDataGridColumnService),
                new PropertyMetadata(null));

        public static ICommand GetSortCommand(DataGridColumn obj)
        {
            return (ICommand)obj.GetValue(SortCommandProperty);
        }

        public static void SetSortCommand(DataGridColumn obj, ICommand value)
        {
            obj.SetValue(SortCommandProperty, value);
        }

        #endregion
    }
}
