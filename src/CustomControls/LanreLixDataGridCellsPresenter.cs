/*
 * Row cell presenter that creates LanreLixDataGridCell containers and keeps ColumnGapWidth equal
 * to the horizontal space left over beside the visible cells. The value is produced only in the
 * coerce callback, which ignores any base value and measures the cells, so it is refreshed by
 * calling CoerceValue whenever something it depends on changes: the presenter's size, its items,
 * and each cell's size or visibility. Cell handlers are attached when a container is prepared and
 * removed when it is cleared, so cleared cells stop triggering recomputation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    public class LanreLixDataGridCellsPresenter : DataGridCellsPresenter
    {
        #region Property

        /// <summary>
        /// Definiert eine Dependency Property für die Breite des Spacings zwischen DataGridColumns und dem Außenbereich des Datagrids.
        /// </summary>
        public static readonly DependencyProperty ColumnGapWidthProperty =
            DependencyProperty.Register("ColumnGapWidth", typeof(double), typeof(LanreLixDataGridCellsPresenter),
                                        new FrameworkPropertyMetadata((double)0, null,
                                                                      ColumnGapWidthPropertyCoerceValue));

        /// <summary>
        /// Gibt die Breite des Spacings zwischen letzter DataGrid-Cell und dem Außenbereich des Datagrids zurück bzw. setzt diese.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt eine Breite, die zwischen letzter DataGrid-Zelle und DataGrid Außenbereich definiert ist. Der Default ist 0.")]
        public double ColumnGapWidth
        {
            get { return (double)GetValue(ColumnGapWidthProperty); }
            private set { SetValue(ColumnGapWidthProperty, value); }
        }

        /// <summary>
        /// For a presenter of this type the freshly computed gap replaces whatever value was set,
        /// so the private setter has no lasting effect; for any other sender the base value passes
        /// through.
        /// </summary>
        private static Object ColumnGapWidthPropertyCoerceValue(DependencyObject sender, Object baseValue)
        {
            double newValue = (double)baseValue;

            LanreLixDataGridCellsPresenter typeSafeSender = sender as LanreLixDataGridCellsPresenter;

            if (typeSafeSender != null)
            {
                newValue = typeSafeSender.ComputeColumnGapWidth();
            }

            return newValue;
        }

        #endregion

        #region Construction

        static LanreLixDataGridCellsPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LanreLixDataGridCellsPresenter), new FrameworkPropertyMetadata(typeof(LanreLixDataGridCellsPresenter)));
        }

        /// <summary>
        /// Standradkonstruktor
        /// </summary>
        public LanreLixDataGridCellsPresenter()
        {
            SizeChanged += this.LanreLixDataGridCellsPresenter_SizeChanged;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Sums ActualWidth of every visible cell and subtracts it from the presenter's
        /// ActualWidth. Example: width 500 with visible cells of 120, 200 and 100 gives 80; cells
        /// totalling 520 give -20, which is clamped to 0.
        /// </summary>
        private double ComputeColumnGapWidth()
        {
            double result = 0;
            double accumulatedWidth = 0;
            for (int i = 0; i < Items.Count; ++i)
            {
                // Items may already be cells; otherwise the generated container is looked up, and
                // an index without a container adds nothing.
                LanreLixDataGridCell item = Items[i] as LanreLixDataGridCell;
                if (item == null)
                {
                    item = this.ItemContainerGenerator.ContainerFromIndex(i) as LanreLixDataGridCell;
                }

                // Hidden cells take no space, so they are left out of the sum.
                if ((item != null) && (item.IsVisible))
                {
                    accumulatedWidth += item.ActualWidth;
                }
            }

            result = this.ActualWidth - accumulatedWidth;
            if (result < 0)
            {
                result = 0;
            }

            return result;
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// A LanreLixDataGridCell item is used as its own container instead of being wrapped.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is LanreLixDataGridCell);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LanreLixDataGridCell();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            LanreLixDataGridCell dataCell = element as LanreLixDataGridCell;
            if (dataCell != null)
            {
                // Each cell is flagged through PreventVisualEnabledStackingProperty and watched
                // for size and visibility changes, since either alters the gap.
                dataCell.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);

                dataCell.SizeChanged += this.LanreLixDataGridCell_SizeChanged;
                dataCell.IsVisibleChanged += this.LanreLixDataGridCell_IsVisibleChanged;
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Added or removed items change the summed width, so the gap is recomputed after the
            // base has processed the change.
            CoerceValue(ColumnGapWidthProperty);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            LanreLixDataGridCell dataCell = element as LanreLixDataGridCell;
            if (dataCell != null)
            {
                // Detaching here matches the subscriptions made in
                // PrepareContainerForItemOverride.
                dataCell.SizeChanged -= this.LanreLixDataGridCell_SizeChanged;
                dataCell.IsVisibleChanged -= this.LanreLixDataGridCell_IsVisibleChanged;
            }
        }

        /// <summary>
        /// The presenter's own width is the other term of the gap, so a resize recomputes it.
        /// </summary>
        private void LanreLixDataGridCellsPresenter_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }

        private void LanreLixDataGridCell_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }

        private void LanreLixDataGridCell_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }
        #endregion
    }
}
