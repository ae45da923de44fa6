/*
 * Presents the column headers of a LanreLixDataGrid and generates a LanreLixDataGridColumnHeader
 * container for each column. When its template is applied, it registers itself as the grid's
 * ColumnHeadersPresenter and subscribes to the grid's ColumnDisplayIndexChanged event.
 * InvalidateLastItem runs after each header container is prepared and after each display-index
 * change. It recomputes which visible header is first and which is last, and it sets each visible
 * header's PreviousColumn and NextColumn from the current display order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Ein für LanreLixDataGrid angepasster DataGridColumnHeadersPresenter (befindet sich in der ControlTemplate des DataGrids, ersetzt den ItemsPresenter).
    /// </summary>
    public class LanreLixDataGridColumnHeadersPresenter : DataGridColumnHeadersPresenter
    {
        #region [Properties]

        /// <summary>
        /// The parent grid is looked up once and cached; a null result is not cached, so the lookup
        /// repeats until the presenter sits inside a LanreLixDataGrid.
        /// </summary>
        private LanreLixDataGrid _parentDataGrid;
        /// <summary>
        /// Gibt das LanreLixDataGrid zurück in dem sich dieses DataGridColumnHeadersPresenter befindet.
        /// </summary>
        internal LanreLixDataGrid ParentDataGrid
        {
            get
            {
                if (_parentDataGrid == null)
                {
                    _parentDataGrid = LanreLixVisualTreeTools.FindParent<LanreLixDataGrid>(this, false);
                }

                // Can be null while the presenter is not inside a LanreLixDataGrid, so callers
                // such as OnApplyTemplate must check for null.
                return _parentDataGrid;
            }
        }

        #endregion

        #region [Ctor]

        /// <summary>
        /// Initialisiert eine neue Instanz der LanreLixDataGridColumnHeadersPresenter class.
        /// </summary>
        public LanreLixDataGridColumnHeadersPresenter()
            : base()
        {
        }
         
        /// <summary>
        /// Statische Initialisierung der LanreLixDataGridColumnHeadersPresenter Klasse.
        /// </summary>
        static LanreLixDataGridColumnHeadersPresenter()
        {
            // Makes WPF look up the default style keyed by this type instead of the one for
            // DataGridColumnHeadersPresenter, so a theme style keyed by this class is the one
            // applied by default.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixDataGridColumnHeadersPresenter), new FrameworkPropertyMetadata(typeof(LanreLixDataGridColumnHeadersPresenter)));
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Recomputes IsFirstItem, IsLastItem and the neighbouring columns for every header that
        /// can be found. Each visible header scans all items again, so the cost grows with the
        /// square of the column count. Headers whose container cannot be obtained are skipped, so
        /// the result covers only headers generated so far.
        /// </summary>
        internal void InvalidateLastItem()
        {           
            // With no items, nothing is reset or set.
            if (this.Items != null && this.Items.Count > 0)
            {
                LanreLixDataGridColumnHeader lastItem = null;
                LanreLixDataGridColumnHeader firstItem = null;

                for (int i = 0; i < this.Items.Count; i++)
                {
                    LanreLixDataGridColumnHeader header = this.Items[i] as LanreLixDataGridColumnHeader;

                    // When the item is not itself a header, the container generated for it is used
                    // instead. ContainerFromItem yields null for an item that has no generated
                    // container yet, and such items are skipped.
                    if (header == null)
                        header = this.ItemContainerGenerator.ContainerFromItem(this.Items[i]) as LanreLixDataGridColumnHeader;

                    if (header != null)
                    {
                        // Flags are cleared on every found header, including hidden ones, so only
                        // the two headers chosen after the loop end up true.
                        header.IsFirstItem = false;
                        header.IsLastItem = false;
                        
                        // Headers that are not Visible count neither as first or last nor as
                        // anyone's neighbour.
                        if (header.Visibility == System.Windows.Visibility.Visible)
                        {
                            // First and last are chosen by the column's DisplayIndex, not by
                            // position in Items. For example, visible columns with DisplayIndex 3,
                            // 0 and 7 in item order give first = 0 and last = 7.
                            if (lastItem == null || (lastItem != null && lastItem.Column.DisplayIndex < header.Column.DisplayIndex))
                            {
                                lastItem = header;
                            }

                            if (firstItem == null || (firstItem != null && firstItem.Column.DisplayIndex > header.Column.DisplayIndex))
                            {
                                firstItem = header;
                            }

                            LanreLixDataGridColumnHeader previousCol = null;
                            LanreLixDataGridColumnHeader nextCol = null;

                            for (int j = 0; j < this.Items.Count; j++)
                            {
                                LanreLixDataGridColumnHeader other = this.Items[j] as LanreLixDataGridColumnHeader;

                                if (other == null)
                                    other = this.ItemContainerGenerator.ContainerFromItem(this.Items[j]) as LanreLixDataGridColumnHeader;

                                if (other != null)
                                {
                                    if (other != header && other.Visibility == System.Windows.Visibility.Visible)
                                    {
                                        // previousCol ends as the visible header with the largest
                                        // DisplayIndex below this header's, and nextCol as the one
                                        // with the smallest DisplayIndex above it. Example for a
                                        // header at 0 with others at 5 and 2, in that item order:
                                        // 5 becomes nextCol first, then 2 replaces it because 2 >
                                        // 0 and 2 < 5.
                                        if ((previousCol == null && other.DisplayIndex < header.DisplayIndex) || (previousCol != null && other.DisplayIndex < header.DisplayIndex && other.DisplayIndex > previousCol.DisplayIndex))
                                        {
                                            // A candidate without a Column is never taken as a
                                            // neighbour.
                                            if (other.Column != null)
                                                previousCol = other;
                                        }

                                        if ((nextCol == null && other.DisplayIndex > header.DisplayIndex) || (nextCol != null && other.DisplayIndex > header.DisplayIndex && other.DisplayIndex < nextCol.DisplayIndex && nextCol.Column != null))
                                        {
                                            if (other.Column != null)
                                                nextCol = other;
                                        }
                                    }
                                }
                            }

                            // Neighbours are assigned only when one was found. The cast yields
                            // null if the column does not implement SiIDataGridColumn.
                            if (previousCol != null)
                                header.PreviousColumn = previousCol.Column as SiIDataGridColumn;

                            if (nextCol != null)
                                header.NextColumn = nextCol.Column as SiIDataGridColumn;
                        }
                    }
                }

                // The flags are set only after the loop, because every header's flags were cleared
                // inside it.
                if (firstItem != null)
                    firstItem.IsFirstItem = true;

                if (lastItem != null)
                    lastItem.IsLastItem = true;
            }
        }

        #endregion

        #region [Base Overrides]

        /// <summary>
        /// Wird gerufen wenn ein Template dieses Elements ersetzt wird.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Without a LanreLixDataGrid ancestor, the presenter neither registers with a grid nor
            // subscribes to its event.
            if (ParentDataGrid != null)
            {
                ParentDataGrid.ColumnHeadersPresenter = this;
                // Keeps the first/last flags and neighbour columns in line with column reordering.
                ParentDataGrid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(ParentDataGrid_ColumnDisplayIndexChanged);
            }
        }


        /// <summary>
        /// Gibt true wenn dieser Container als Items dient.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are LanreLixDataGridColumnHeader instances are used directly,
            // with no generated container.
            return item is LanreLixDataGridColumnHeader;
        }

        /// <summary>
        /// Gibt einen Container für dieses Control zurück.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every other item gets a LanreLixDataGridColumnHeader, the only container type that
            // InvalidateLastItem recognises.
            return new LanreLixDataGridColumnHeader();
        }

        /// <summary>
        /// Bereitet den DataGridColumnHeader für diesen Datensatz vor.
        /// </summary>
        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            LanreLixDataGridColumnHeader dataGridHeader = element as LanreLixDataGridColumnHeader;

            if (dataGridHeader != null)
            {
                // Applied only when the container is the custom header type.
                dataGridHeader.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            }

            // Runs once per prepared container, so headers prepared earlier are re-evaluated each
            // time a further header is generated.
            InvalidateLastItem();
        }

        #endregion

        #region [Private Methods]
        private void ParentDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            InvalidateLastItem();
        }
        #endregion
    }
}
