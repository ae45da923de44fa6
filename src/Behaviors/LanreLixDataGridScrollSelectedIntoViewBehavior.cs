/*
 * Scrolls a LanreLixDataGrid to its selected item whenever the selection changes. Attaching
 * subscribes to SelectionChanged and detaching unsubscribes. The handler queues the scroll on the
 * grid's dispatcher at Loaded priority, so it runs after pending layout work.
 */
using FenraNo.CustomControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FenraNo.Behaviors
{
    public class LanreLixDataGridScrollSelectedIntoViewBehavior : Behavior<LanreLixDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selectors nested inside the grid, such as a
            // combo box in a cell, also raise it here; the OriginalSource test ignores those.
            if ((sender is LanreLixDataGrid) && (e.OriginalSource is LanreLixDataGrid))
            {
                LanreLixDataGrid grid = sender as LanreLixDataGrid;
                grid.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (grid.SelectedItem != null)
                        {
                            // Forcing layout first lets ScrollIntoView find the row. MoveCurrentTo
                            // keeps the items view's current item in step with the selection.
                            grid.UpdateLayout();
                            grid.Items.MoveCurrentTo(grid.SelectedItem);
                            grid.ScrollIntoView(grid.SelectedItem);
                        }
                    }), DispatcherPriority.Loaded, null);
            }

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
