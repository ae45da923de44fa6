using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Saving of settings needs a non-empty Name on each instance; the Loaded handler switches both
    /// save flags off when Name is empty.
    /// </summary>
    public class LanreLixDataGrid : System.Windows.Controls.DataGrid
    {
        /// <summary>
        /// Null until something assigns it through ColumnHeadersPresenter; when set, it is told to
        /// recompute its last item after each change of a column's display index.
        /// </summary>
        private LanreLixDataGridColumnHeadersPresenter _columnHeadersPresenter;

        /// <summary>
        /// Names of grids that are loaded and saving settings, shared by every instance in the
        /// process and compared without regard to case. A name is added in Loaded and removed in
        /// Unloaded, so a second grid with an equal name that loads in between has saving turned
        /// off.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> _activeSavingGrids = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Bubbling event raised by OnPreviewKeyDown when Return is pressed anywhere in the grid
        /// except on a combo box item.
        /// </summary>
        public static readonly System.Windows.RoutedEvent ReturnPressedEvent;
        public static readonly System.Windows.DependencyProperty IsOneClickEditProperty;
        public static readonly System.Windows.DependencyProperty GroupStyleWrapperProperty;
        public static readonly System.Windows.DependencyProperty PreventDoubleClickOnLastColumnProperty;
        public static readonly DependencyProperty ColumnNameProperty;
        public static readonly DependencyProperty SaveGridColumnSettingsProperty;
        public static readonly DependencyProperty SaveGridSortSettingsProperty;
        public static readonly DependencyProperty ColumnInfoProperty;
        public static readonly DependencyProperty ConfigHelperProperty;
        public static readonly DependencyProperty CanCommitEditProperty;
        public static readonly DependencyProperty ActivateRowEditModeProperty;
        public static readonly DependencyProperty CommitOnActivateRowEditEndProperty;
        public static readonly System.Windows.DependencyProperty IsSelectionVisibleProperty;
        public static readonly System.Windows.DependencyProperty ResetSelectedItemOnLoadedProperty;

        /// <summary>
        /// Handlers go through the routed event system, so elements above the grid can also listen
        /// with AddHandler.
        /// </summary>
        public event System.Windows.RoutedEventHandler ReturnPressed
        {
            add
            {
                AddHandler(ReturnPressedEvent, value);
            }
            remove
            {
                RemoveHandler(ReturnPressedEvent, value);
            }
        }

        internal LanreLixDataGridColumnHeadersPresenter ColumnHeadersPresenter
        {
            get
            {
                return _columnHeadersPresenter;
            }
            set
            {
                _columnHeadersPresenter = value;
            }
        }

        /// <summary>
        /// When true, each change of the selected cells calls BeginEdit, which OnBeginningEdit
        /// still cancels unless ActivateRowEditMode is true.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob eine Zelle bei einem einzelnen Klick in den Editiermodus geht.")]
        public bool IsOneClickEdit
        {
            get
            {
                return (bool)GetValue(IsOneClickEditProperty);
            }
            set
            {
                SetValue(IsOneClickEditProperty, value);
            }
        }

        /// <summary>
        /// Changes to this collection reach GroupStyle only when OnPropertyChanged copies it, which
        /// happens when HasItems turns true or the Style changes while GroupStyle is empty.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Diese Property dient als quasi Wrapper der eigentlichen GroupStyle-Property. Sobald Items in das DataGrid geladen wurden wird der hier als Wrapper definierte GroupStyle als richtiger GroupStyle gesetzt. ")]
        public System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.GroupStyle> GroupStyleWrapper
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.GroupStyle>)GetValue(GroupStyleWrapperProperty);
            }
            set
            {
                SetValue(GroupStyleWrapperProperty, value);
            }
        }

        [System.Windows.AttachedPropertyBrowsableForType(typeof(LanreLixDataGrid))]
        [System.Windows.AttachedPropertyBrowsableForType(typeof(LanreLixDataGridColumnHeader))]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt einen Wert zurück, der festlegt, ob die letzte sichtbare Spalte des LanreLixDataGrids per Doppelklick minimiert werden kann False oder nicht True.")]
        public static bool GetPreventDoubleClickOnLastColumn(System.Windows.DependencyObject obj)
        {
            return (bool)obj.GetValue(PreventDoubleClickOnLastColumnProperty);
        }
        public static void SetPreventDoubleClickOnLastColumn(System.Windows.DependencyObject obj, bool value)
        {
            obj.SetValue(PreventDoubleClickOnLastColumnProperty, value);
        }

        /// <summary>
        /// The value is matched case-sensitively against ColumnInfo entry names by
        /// ColumnInfoChanged and ColumnInfoSortChanged; a column left at the empty default matches
        /// no saved entry.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static string GetColumnName(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnNameProperty);
        }

        public static void SetColumnName(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnNameProperty, value);
        }

        /// <summary>
        /// Either this flag or SaveGridSortSettings is enough to make Loaded read the saved XML and
        /// Unloaded write it. This flag alone decides whether a new ColumnInfo collection reorders
        /// the columns.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("SaveGridColumnSettings")]
        public bool SaveGridColumnSettings
        {
            get
            {
                return (bool)this.GetValue(SaveGridColumnSettingsProperty);
            }
            set
            {
                this.SetValue(SaveGridColumnSettingsProperty, value);
            }
        }

        /// <summary>
        /// When true, the first sorted entry of a new ColumnInfo collection is applied, and the
        /// saved sort is reapplied on later loads and whenever one ItemsSource replaces another.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("SaveGridSortSettings")]
        public bool SaveGridSortSettings
        {
            get
            {
                return (bool)this.GetValue(SaveGridSortSettingsProperty);
            }
            set
            {
                this.SetValue(SaveGridSortSettingsProperty, value);
            }
        }

        /// <summary>
        /// Binds two-way by default, so snapshots written by UpdateColumnInfo flow out to a bound
        /// source. Only assigning a different collection runs ColumnInfoChangedCallback; adding to
        /// or removing from the current collection does not.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("ColumnInfos zum Speichern der Spaltenpositionen")]
        public System.Collections.ObjectModel.ObservableCollection<ColumnInfo> ColumnInfo
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<ColumnInfo>)this.GetValue(ColumnInfoProperty);
            }
            set
            {
                this.SetValue(ColumnInfoProperty, value);
            }
        }
          
        /// <summary>
        /// Applies an incoming collection, layout first and then sort, each under its own flag. It
        /// is skipped while UpdateColumnInfo writes a snapshot taken from the columns themselves,
        /// so that snapshot is not pushed back onto the columns it came from.
        /// </summary>
        private static void ColumnInfoChangedCallback(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var grid = (LanreLixDataGrid)sender;

            if (!grid._updatingColumnInfo)
            {
                if (grid.SaveGridColumnSettings)
                {
                    grid.ColumnInfoChanged();
                }
                if (grid.SaveGridSortSettings)
                {
                    grid.ColumnInfoSortChanged();
                }
            }
        }

        /// <summary>
        /// Without a helper nothing is read or written, although the name registration in Loaded
        /// still takes place.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("ConfigHelper um Configuration Settings speichern zu koennen.")]
        public SiIConfigurationHelper ConfigHelper
        {
            get
            {
                return (SiIConfigurationHelper)this.GetValue(ConfigHelperProperty);
            }
            set
            {
                this.SetValue(ConfigHelperProperty, value);
            }
        }

        /// <summary>
        /// When false, OnCanExecuteCommitEdit reports the commit command as unavailable.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("legt fest ob das DataGrid Committen kann")]
        public bool CanCommitEdit
        {
            get
            {
                return (bool)GetValue(CanCommitEditProperty);
            }
            set
            {
                SetValue(CanCommitEditProperty, value);
            }
        }

        /// <summary>
        /// Changing it to true opens the selected row for editing; changing it to false commits or
        /// cancels according to CommitOnActivateRowEditEnd. It also gates every edit start through
        /// OnBeginningEdit.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("soll selektierte Zeile komplett in Editmode?")]
        public bool ActivateRowEditMode
        {
            get
            {
                return (bool)GetValue(ActivateRowEditModeProperty);
            }
            set
            {
                SetValue(ActivateRowEditModeProperty, value);
            }
        }

        /// <summary>
        /// Before load, columns and row containers may not exist yet. The change is therefore only
        /// flagged, and the Loaded handler later evaluates whatever value is current then.
        /// </summary>
        private static void ActivateRowEditModePropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var that = sender as LanreLixDataGrid;

            if (that != null && 
                args.NewValue != null)
            {
                if (!that._isLoaded)
                {
                    that._reevaluateRowEditMode = true;
                }
                else
                {
                    that.EvaluateRowEditMode((bool)args.NewValue);
                }
            }
        }

        /// <summary>
        /// Coercion returns the value unchanged.
        /// </summary>
        private static object ActivateRowEditModeCoerceValue(System.Windows.DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Read only in EvaluateRowEditMode, at the moment ActivateRowEditMode turns false.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Legt fest ob das DataGrid am Ende vom ActivateRowEditMode committed oder abbricht. 'true' committed, 'false' bricht ab. Default ist 'false'. ")]
        public bool CommitOnActivateRowEditEnd
        {
            get
            {
                return (bool)GetValue(CommitOnActivateRowEditEndProperty);
            }
            set
            {
                SetValue(CommitOnActivateRowEditEndProperty, value);
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Selektion der Elemente sichtbar ist. Der Default ist true.")]
        public bool IsSelectionVisible
        {
            get
            {
                return (bool)GetValue(IsSelectionVisibleProperty);
            }
            set
            {
                SetValue(IsSelectionVisibleProperty, value);
            }
        }

        /// <summary>
        /// When true and an item is selected, Loaded clears SelectedItem and sets it again, so
        /// selection handling runs once more for the same item.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurueck oder setzt einen Wert, der festlegt ob das SelectedItem im OnLoaded einmal neue gesetzt werden soll <c>true</c> oder nicht <c>false</c>.")]
        public bool ResetSelectedItemOnLoaded
        {
            get
            {
                return (bool)GetValue(ResetSelectedItemOnLoadedProperty);
            }
            set
            {
                SetValue(ResetSelectedItemOnLoadedProperty, value);
            }
        }

        /// <summary>
        /// True only during UpdateColumnInfo, which mutes ColumnInfoChangedCallback.
        /// </summary>
        private bool _updatingColumnInfo = false;
        /// <summary>
        /// Set after the saved XML has been looked up. It is set only when ConfigHelper is present,
        /// so that later loads do not overwrite the live layout with the stored one.
        /// </summary>
        private bool _isColumnInfoInitialized = false;
        /// <summary>
        /// False until the end of the first Loaded. On that first load the sort arrives through the
        /// restored ColumnInfo; on later loads it is reapplied explicitly.
        /// </summary>
        private bool _isColumnSortInfoInitialized = false;
        /// <summary>
        /// Kept in step by Loaded and Unloaded so that ActivateRowEditMode changes made while
        /// unloaded can be deferred.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Set when ActivateRowEditMode changes before load; the Loaded handler reads it and clears
        /// it.
        /// </summary>
        private bool _reevaluateRowEditMode = false;

        /// <summary>
        /// Gives each grid its own GroupStyleWrapper collection through SetCurrentValue, which
        /// leaves any binding on the property in place. The load, unload and mouse leave handlers
        /// drive the settings persistence.
        /// </summary>
        public LanreLixDataGrid()
        {
            SetCurrentValue(GroupStyleWrapperProperty, new System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.GroupStyle>());
            Loaded += LanreLixDataGrid_Loaded;
            Unloaded += LanreLixDataGrid_Unloaded;
            MouseLeave += LanreLixDataGrid_MouseLeave;
        }

        static LanreLixDataGrid()
        {
            IsOneClickEditProperty = System.Windows.DependencyProperty.Register("IsOneClickEdit", typeof(bool), typeof(LanreLixDataGrid), new System.Windows.FrameworkPropertyMetadata(false));

            // The default collection is one static instance; each grid gets its own collection in
            // the instance constructor.
            GroupStyleWrapperProperty = System.Windows.DependencyProperty.Register("GroupStyleWrapper", typeof(System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.GroupStyle>),
                                                                                   typeof(LanreLixDataGrid), new System.Windows.PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.GroupStyle>()));

            // The inherits option lets a value set on the grid reach its header elements without
            // being set on each one; the default is true.
            PreventDoubleClickOnLastColumnProperty = System.Windows.DependencyProperty.RegisterAttached("PreventDoubleClickOnLastColumn",
                                                                                                         typeof(bool), typeof(LanreLixDataGrid),
                                                                                                         new System.Windows.FrameworkPropertyMetadata(true, System.Windows.FrameworkPropertyMetadataOptions.Inherits));

            // The owner is DataGridColumn, not LanreLixDataGrid; ColumnName is meant to be set on
            // columns, and the layout code matches on it.
            ColumnNameProperty = DependencyProperty.RegisterAttached("ColumnName", typeof(string), typeof(DataGridColumn), new FrameworkPropertyMetadata(string.Empty));

            SaveGridColumnSettingsProperty = DependencyProperty.Register("SaveGridColumnSettings", typeof(bool), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(false));

            SaveGridSortSettingsProperty = DependencyProperty.Register("SaveGridSortSettings", typeof(bool), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(false));

            // With null as the default, ColumnInfoChanged and ColumnInfoSortChanged return at once
            // until a collection is supplied. GetColumnInformation's refill from the columns also
            // needs an existing, empty collection.
            ColumnInfoProperty = DependencyProperty.Register("ColumnInfo", typeof(System.Collections.ObjectModel.ObservableCollection<ColumnInfo>), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ColumnInfoChangedCallback));

            ConfigHelperProperty = DependencyProperty.Register("ConfigHelper", typeof(SiIConfigurationHelper), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(null));

            // The default of true leaves commit availability to the base DataGrid unless a grid
            // turns it off.
            CanCommitEditProperty = DependencyProperty.Register("CanCommitEdit", typeof(bool), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(true));

            ActivateRowEditModeProperty = DependencyProperty.Register("ActivateRowEditMode", typeof(bool), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(false, ActivateRowEditModePropertyChanged, ActivateRowEditModeCoerceValue));

            CommitOnActivateRowEditEndProperty = DependencyProperty.Register("CommitOnActivateRowEditEnd", typeof(bool), typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(false));

            IsSelectionVisibleProperty = System.Windows.DependencyProperty.Register("IsSelectionVisible", typeof(bool), typeof(LanreLixDataGrid), new System.Windows.FrameworkPropertyMetadata(true));

            ResetSelectedItemOnLoadedProperty = System.Windows.DependencyProperty.Register("ResetSelectedItemOnLoaded", typeof(bool), typeof(LanreLixDataGrid), new System.Windows.FrameworkPropertyMetadata(false));

            // Auto-generation is off by default for this type, so OnAutoGeneratingColumn runs only
            // on grids that set AutoGenerateColumns to true.
            AutoGenerateColumnsProperty.OverrideMetadata(typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(false));
            // Makes WPF look up the theme style keyed by LanreLixDataGrid rather than the one for
            // the base DataGrid.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixDataGrid), new FrameworkPropertyMetadata(typeof(LanreLixDataGrid)));

            ReturnPressedEvent = System.Windows.EventManager.RegisterRoutedEvent("ReturnPressed", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(LanreLixDataGrid));
        }

        /// <summary>
        /// On activation it focuses the grid and puts the current cell on SelectedItem in the
        /// visible, writable column with the lowest DisplayIndex. It then scrolls to that item and
        /// starts editing. For example, with visible columns at display indices 0 (read-only) and 2
        /// (writable), index 2 is chosen; if no column qualifies, the cell info carries a null
        /// column. On deactivation the row is committed or its whole edit is cancelled.
        /// </summary>
        private void EvaluateRowEditMode(bool bActivate)
        {
            if (bActivate)
            {
                Focus();
                DataGridColumn firstEditableColumn = Columns.Where(x => x.Visibility == System.Windows.Visibility.Visible && !x.IsReadOnly).OrderBy(x => x.DisplayIndex).FirstOrDefault();                
                CurrentCell = new DataGridCellInfo(SelectedItem, firstEditableColumn);
                ScrollIntoView(SelectedItem);
                BeginEdit();
            }
            else
            {
                if (CommitOnActivateRowEditEnd)
                {
                    CommitEdit();
                }
                else
                {
                    CancelEdit(DataGridEditingUnit.Row);
                }
            }
        }

        /// <summary>
        /// Sorts the default view of ItemsSource with the column's comparer. It returns true only
        /// when the column already has a direction, that view is a ListCollectionView and a
        /// property name can be found; otherwise nothing changes and false lets OnSorting fall back
        /// to the base sort. A null SortDirection counts as unsorted, so the first header click on
        /// such a column goes to the base sort.
        /// </summary>
        private bool SortColumn(DataGridColumn column, SiIColumnComparer columnComparer, bool switchDirection = true)
        {
            var bIsSortColumnHandled = false;
            if (column.SortDirection != null)
            {
                ListSortDirection direction = column.SortDirection.Value;
                // With switchDirection true the direction toggles, so Ascending becomes
                // Descending. With false it is kept, which is what reapplying a stored or initial
                // sort needs.
                if (switchDirection)
                {
                    direction = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                // When the default view of ItemsSource is not a ListCollectionView, such as a plain
                // IEnumerable, lv is null and nothing is changed.
                System.Windows.Data.ListCollectionView lv = System.Windows.Data.CollectionViewSource.GetDefaultView(ItemsSource) as System.Windows.Data.ListCollectionView;
                if (lv != null)
                {
                    // An explicit ComparePropertyName takes priority; only when it is blank is the
                    // name read from the comparer's binding.
                    string propertyName = columnComparer.ComparePropertyName;
                    if (string.IsNullOrWhiteSpace(propertyName))
                    {
                        propertyName = LanreLixDataGridHelper.ExtractPropertyNameFromBinding(columnComparer.CompareBindingBase);
                    }
                    if (!string.IsNullOrWhiteSpace(propertyName))
                    {
                        var customSorter = columnComparer.CurrentColumnComparer as LanreLixComparatorBase;
                        if (customSorter != null)
                        {
                            // A LanreLixComparatorBase gets the property and direction before it is
                            // installed, so it compares the right member in the right order.
                            customSorter.PropertyName = propertyName;
                            customSorter.SortDirection = direction;
                        }

                        // SortDirection is written as well, so the column header shows the
                        // direction the comparer applies.
                        bIsSortColumnHandled = true;
                        column.SortDirection = direction;
                        // Assigning CustomSort replaces any SortDescriptions on the view, so the
                        // comparer alone decides the order.
                        lv.CustomSort = columnComparer.CurrentColumnComparer;
                    }
                }
            }
            return bIsSortColumnHandled;
        }

        /// <summary>
        /// For each action column, looks at the column next to it in display order and sets
        /// HasAdditionalActionOnTheRight to whether that neighbour is also an action column. For
        /// example, with six columns, action columns at display indices 3 and 4 set index 3's flag
        /// to true, and index 4's flag depends on the column at 5. The action column in the last
        /// display position is not examined, so its flag keeps its previous value.
        /// </summary>
        private void InvalidateDataGridActionColumns()
        {
            foreach (var col in Columns)
            {
                LanreLixDataGridActionColumn column = col as LanreLixDataGridActionColumn;

                if (column != null)
                {
                    int i = column.DisplayIndex + 1;
                    if (i < Columns.Count)
                    {
                        LanreLixDataGridActionColumn rightColumn = ColumnFromDisplayIndex(i) as LanreLixDataGridActionColumn;
                        if (rightColumn != null)
                        {
                            column.HasAdditionalActionOnTheRight = true;
                        }
                        else
                        {
                            column.HasAdditionalActionOnTheRight = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies at most one sort, taken from the first ColumnInfo entry that has a direction.
        /// The loop stops at that entry even when no grid column carries its name, so later entries
        /// with a direction are never tried.
        /// </summary>
        private void ColumnInfoSortChanged()
        {
            if (ColumnInfo == null)
            {
                return;
            }

            foreach (var column in ColumnInfo)
            {
                if (column.SortDirection != null)
                {
                    ListSortDirection direction = (ListSortDirection)column.SortDirection;

                    var sortColumn = Columns.Where(x => column.Name.Equals(x.GetValue(ColumnNameProperty))).FirstOrDefault();
                    // If no column carries that ColumnName, sortColumn is null and no sort is applied.
                    if (sortColumn != null)
                    {
                        SortDataGrid(sortColumn, direction);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Button columns are counted in offset and kept out of the reorder list, so the count
        /// passed to ColumnInfo.Apply excludes them; seven columns with two button columns pass 5.
        /// Each matched column is removed from columnsToReorder, leaving only the columns that the
        /// saved info does not name.
        /// </summary>
        private void ColumnInfoChanged()
        {
            if (ColumnInfo == null)
            {
                return;
            }
            var offset = 0;
            var columnsToReorder = new System.Collections.Generic.List<System.Windows.Controls.DataGridColumn>();

            foreach (var col in Columns)
            {
                if (col is LanreLixDataGridButtonColumn)
                {
                    offset++;
                }
                else
                {
                    columnsToReorder.Add(col);
                }
            }

            foreach (var column in ColumnInfo)
            {
                var affectedColumn = Columns.Where(x => column.Name.Equals(x.GetValue(ColumnNameProperty))).FirstOrDefault();
                if (affectedColumn == null)
                {
                    continue;
                }

                column.Apply(affectedColumn, Columns.Count - offset);

                columnsToReorder.Remove(affectedColumn);
            }

            // reorder missing columns
            if (columnsToReorder.Count > 0)
            {
                foreach (var missingColumn in columnsToReorder)
                {
                    // Each unnamed column is moved to the same index, Columns.Count - offset - 2;
                    // with seven columns and two button columns that is 3. WPF shifts the other
                    // columns to make room on each assignment.
                    missingColumn.DisplayIndex = Columns.Count - offset - 2;
                }
            }
        }

        /// <summary>
        /// Clears the direction on every column before marking the target, so only one column shows
        /// a sort arrow. It then takes one of three paths: the column's comparer without toggling,
        /// a raised Sorting for grids that allow custom sort, or a single SortDescription on
        /// SortMemberPath.
        /// </summary>
        private void SortDataGrid(DataGridColumn column, ListSortDirection? sortDirection)
        {
            foreach (DataGridColumn col in Columns)
            {
                col.SortDirection = null;
            }
            column.SortDirection = sortDirection;

            SiIColumnComparer cmpColumn = column as SiIColumnComparer;
            if (cmpColumn != null && cmpColumn.CurrentColumnComparer != null)
            {
                SortColumn(column, cmpColumn, false);
            }
            else
            {
                bool isCustomSortAllowed = (bool)GetValue(LanreLixDataGridCustomSorting.AllowCustomSortProperty);
                if (isCustomSortAllowed) 
                {
                    // The direction is flipped before sorting, so a sort that toggles the column's
                    // current direction ends on the requested one. A requested Descending is first
                    // set to Ascending and then toggled back to Descending.
                    column.SortDirection = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

                    DataGridSortingEventArgs eventArgs = new DataGridSortingEventArgs(column);

                    // This goes through this class's OnSorting override, so a column sorted by the
                    // view model runs its sort command instead of sorting the view.
                    OnSorting(eventArgs);
                }
                else 
                {
                    Items.SortDescriptions.Clear();
                    // Requires a non-null sortDirection; ColumnInfoSortChanged passes one taken
                    // from an entry whose direction it has checked.
                    Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(column.SortMemberPath, sortDirection.Value));
                }
            }
        }

        /// <summary>
        /// Replaces ColumnInfo with a new collection built from all columns, dropping entries whose
        /// Name is empty. SetCurrentValue keeps a two-way binding in place, so the new collection
        /// is pushed to its source.
        /// </summary>
        private void UpdateColumnInfo()
        {
            _updatingColumnInfo = true;

            SetCurrentValue(ColumnInfoProperty, new System.Collections.ObjectModel.ObservableCollection<ColumnInfo>(Columns.Select(x => new ColumnInfo(x)).Where(x => !string.IsNullOrEmpty(x.Name))));

            _updatingColumnInfo = false;
        }

        /// <summary>
        /// The returned text comes from a StringWriter, so the XML declaration it contains names
        /// the UTF-16 encoding.
        /// </summary>
        private string SerializeObjectToXML<T>(T item)
        {
            // The XmlSerializer(Type) constructor is used because its generated serializer is
            // cached per type.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var sw = new System.IO.StringWriter())
            {
                x.Serialize(sw, item);

                return sw.ToString();
            }
        }

        /// <summary>
        /// Parses with DTD processing prohibited and no resolver, so a document carrying a DTD
        /// raises an exception and no external reference is fetched. Malformed XML or XML of the
        /// wrong shape also throws, and SetColumnInformation turns that into false.
        /// </summary>
        private T DeserializeFromXml<T>(string xml)
        {
            T result;
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (System.IO.TextReader tr = new System.IO.StringReader(xml))
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(tr, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                result = (T)ser.Deserialize(reader);
            }

            return result;
        }

        /// <summary>
        /// Produces the XML that is stored on unload. An empty collection is first refilled from
        /// the columns; a filled one is serialized as it stands, holding the last snapshot or the
        /// restored layout.
        /// </summary>
        private string GetColumnInformation()
        {
            //if it hasn't been filled, we can get the informations from the DataGrid Columns
            if (ColumnInfo != null && ColumnInfo.Count == 0)
            {
                UpdateColumnInfo();
            }

            return SerializeObjectToXML(ColumnInfo);
        }

        /// <summary>
        /// Assigning the parsed collection runs ColumnInfoChangedCallback, which applies layout and
        /// sort to the columns. Any exception yields false, and a parse failure leaves ColumnInfo
        /// as it was; the Loaded handler does not inspect the result.
        /// </summary>
        private bool SetColumnInformation(string xmlOfColumnInformation)
        {
            try
            {
                SetCurrentValue(ColumnInfoProperty, DeserializeFromXml<System.Collections.ObjectModel.ObservableCollection<ColumnInfo>>(xmlOfColumnInformation));
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns null when the selected item has no generated row container, for example when
        /// virtualization has not realized it.
        /// </summary>
        private DataGridRow GetSelectedRow(DataGrid grid)
        {
            return (DataGridRow)grid
                       .ItemContainerGenerator
                       .ContainerFromItem(grid.SelectedItem);
        }

        /// <summary>
        /// If the row is not realized yet, forces a layout pass and scrolls its item into view so
        /// virtualization generates it, then asks again. The result can still be null, and an index
        /// outside Items throws on that retry path.
        /// </summary>
        private DataGridRow GetRow(DataGrid grid, int index)
        {
            var row = (DataGridRow)grid
                       .ItemContainerGenerator
                       .ContainerFromIndex(index);
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid
                    .ItemContainerGenerator
                    .ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Looks for the row's cells presenter in its visual tree. If the row template has not
        /// produced one, it scrolls the row and column into view and searches again. column is an
        /// index into both grid.Columns and the presenter's generated cells; a null row yields
        /// null.
        /// </summary>
        private DataGridCell GetCell(DataGrid grid, DataGridRow row, int column)
        {
            if (row == null)
                return null;

            var presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);

            if (presenter == null)
            {
                grid.ScrollIntoView(row, grid.Columns[column]);
                presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
            }

            return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        /// <summary>
        /// Depth-first search that returns the first T in child order, searching a child's whole
        /// subtree before the child's next sibling. The parent itself is never tested, and the
        /// result is null when no descendant matches.
        /// </summary>
        private T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Tests the element itself first, then each visual ancestor in turn. The walk returns null
        /// at the root or at a parent that is not a UIElement, and also returns null at once for a
        /// null element.
        /// </summary>
        public static T FindVisualParent<T>(System.Windows.UIElement element) where T : System.Windows.UIElement
        {
            System.Windows.UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as System.Windows.UIElement;
            }
            return null;
        }

        /// <summary>
        /// Acts only in row edit mode, after the base has run. Ctrl-clicks are marked handled and
        /// dropped, so they do not reach the grid's selection handling. Clicks in action columns
        /// pass through untouched so their buttons keep working, while a click in any other
        /// writable cell not yet editing moves focus and the current cell there and starts editing.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (ActivateRowEditMode)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    e.Handled = true;
                    return;
                }

                // OriginalSource that is not a UIElement, such as a text run, gives a null cell
                // and no action.
                var cell = FindVisualParent<DataGridCell>(e.OriginalSource as UIElement);
                if (cell != null)
                {
                    if (cell.Column is LanreLixDataGridActionColumn)
                    {
                        return;
                    }

                    if (!cell.IsEditing && !cell.IsReadOnly)
                    {
                        cell.Focus();
                        CurrentCell = new DataGridCellInfo(SelectedItem, cell.Column);
                        ScrollIntoView(SelectedItem);
                        BeginEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Each edit start, whether from a click, a key, IsOneClickEdit or BeginEdit, is cancelled
        /// unless ActivateRowEditMode is true. The base is still called with the cancelled args, so
        /// the BeginningEdit event is still raised.
        /// </summary>
        protected override void OnBeginningEdit(System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            if (!ActivateRowEditMode)
            {
                e.Cancel = true;
            }

            base.OnBeginningEdit(e);
        }

        /// <summary>
        /// Return is consumed before the base DataGrid sees it, so the grid's own Enter handling of
        /// committing and moving to the next row does not run. Return on a combo box item is left
        /// to the base so the drop-down can take it. The source control gets focus, or the grid
        /// when the source is not a Control, and then ReturnPressed is raised with the grid as
        /// source.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key.Equals(System.Windows.Input.Key.Return) && !(e.OriginalSource is System.Windows.Controls.ComboBoxItem))
            {
                e.Handled = true;

                var focusableElement = e.OriginalSource as System.Windows.Controls.Control;
                if (focusableElement != null)
                {
                    // A text box source pushes its Text binding to the source before handlers of
                    // ReturnPressed run.
                    var textBox = focusableElement as System.Windows.Controls.TextBox;
                    if (textBox != null)
                    {
                        var bindingExpression = textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                        if (bindingExpression != null)
                        {
                            bindingExpression.UpdateSource();
                        }
                    }
                    focusableElement.Focus();
                }
                else
                {
                    Focus();
                }

                RaiseEvent(new System.Windows.RoutedEventArgs(LanreLixDataGrid.ReturnPressedEvent, this));
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Chooses a path from the column's IsSortedByViewModel attached value. A comparer column
        /// not sorted by the view model goes to SortColumn with toggling and falls back to the base
        /// sort when SortColumn declines; other columns not sorted by the view model get the base
        /// sort. A view-model column runs its SortCommand with the column itself as parameter,
        /// provided the column implements SiISortedCommandParameter and CanExecute allows it, and
        /// the view is not reordered here.
        /// </summary>
        protected override void OnSorting(System.Windows.Controls.DataGridSortingEventArgs eventArgs)
        {
            var typedColumn = eventArgs.Column as SiIColumnComparer;
            var column = eventArgs.Column;
            bool isSortedByViewModel = (bool)column.GetValue(LanreLixDataGridColumnService.IsSortedByViewModelProperty);
            if (typedColumn != null &&
                typedColumn.CurrentColumnComparer != null &&
                column != null &&
                !isSortedByViewModel)
            {
                bool bIsSortColumnHandled = SortColumn(column, typedColumn, true);

                if (bIsSortColumnHandled)
                {
                    eventArgs.Handled = true;
                }
                else
                {
                    base.OnSorting(eventArgs);
                }
            }
            else if (!isSortedByViewModel)
            {
                base.OnSorting(eventArgs);
            }
            else if (isSortedByViewModel)
            {
                var sortCommandParameter = eventArgs.Column as SiISortedCommandParameter;
                var sortCommand = column.GetValue(LanreLixDataGridColumnService.SortCommandProperty) as System.Windows.Input.ICommand;

                if (sortCommandParameter != null && sortCommand != null && sortCommand.CanExecute(sortCommandParameter))
                {
                    sortCommand.Execute(sortCommandParameter);
                }
            }
        }

        /// <summary>
        /// Keeps GroupStyle in step with HasItems. When items appear and GroupStyle is empty, the
        /// wrapper's styles are copied in; when the last item goes, GroupStyle is cleared. Copying
        /// only into an empty GroupStyle prevents duplicates when HasItems flips more than once,
        /// and a new Style runs the same steps, clearing first when there are no items.
        /// </summary>
        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == System.Windows.Controls.ItemsControl.HasItemsProperty && GroupStyle != null && GroupStyleWrapper != null)
            {
                if (HasItems && GroupStyle.Count == 0)
                {
                    foreach (var gs in GroupStyleWrapper)
                    {
                        GroupStyle.Add(gs);
                    }
                }
                else if (!HasItems)
                {
                    GroupStyle.Clear();
                }
            }
            else if (e.Property == StyleProperty && GroupStyle != null && GroupStyleWrapper != null)
            {
                if (!HasItems)
                {
                    GroupStyle.Clear();
                }

                if (GroupStyle.Count == 0 && HasItems)
                {
                    foreach (var gs in GroupStyleWrapper)
                    {
                        GroupStyle.Add(gs);
                    }
                }
            }
        }

        /// <summary>
        /// An item that is already a LanreLixDataGridRow serves as its own row, and each other item
        /// gets a new one from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is LanreLixDataGridRow;
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new LanreLixDataGridRow();
        }

        /// <summary>
        /// Each row gets PreventVisualEnabledStacking set to true after the base has prepared it
        /// for its item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            LanreLixDataGridRow dataGridRow = element as LanreLixDataGridRow;

            if (dataGridRow != null)
            {
                dataGridRow.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            }
        }

        /// <summary>
        /// After a display index change, both the action columns' right-neighbour flags and the
        /// header presenter's last-item state are recomputed, because either can change with
        /// display order.
        /// </summary>
        protected override void OnColumnDisplayIndexChanged(System.Windows.Controls.DataGridColumnEventArgs e)
        {
            base.OnColumnDisplayIndexChanged(e);

            InvalidateDataGridActionColumns();
            if (_columnHeadersPresenter != null)
            {
                _columnHeadersPresenter.InvalidateLastItem();
            }
        }

        /// <summary>
        /// Replaces the generated column with one chosen by property type, tested in this order:
        /// enum, ICollectionView, string, bool, action toggle button, action button, and otherwise
        /// text. Enum columns offer Enum.GetValues as choices and bind the selected item, while
        /// ICollectionView columns bind the property as their item source. An int property, for
        /// example, falls through to a text column and stays sortable because int implements
        /// IComparable.
        /// </summary>
        protected override void OnAutoGeneratingColumn(System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);

            var column = default(System.Windows.Controls.DataGridColumn);
            var comboBoxColumn = default(LanreLixDataGridComboBoxColumn);
            var actionColumn = default(LanreLixDataGridActionColumn);

            if (e.PropertyType.IsEnum)
            {
                comboBoxColumn = new LanreLixDataGridComboBoxColumn();
                comboBoxColumn.ItemsSource = Enum.GetValues(e.PropertyType);

                column = comboBoxColumn;
            }
            else if (typeof(System.ComponentModel.ICollectionView).IsAssignableFrom(e.PropertyType))
            {
                comboBoxColumn = new LanreLixDataGridComboBoxColumn();

                column = comboBoxColumn;
            }
            else if (typeof(string).IsAssignableFrom(e.PropertyType))
            {
                column = new LanreLixDataGridTextColumn();
            }
            else if (typeof(bool).IsAssignableFrom(e.PropertyType))
            {
                column = new LanreLixDataGridCheckBoxColumn();
            }
            else if (typeof(SiIDataGridActionToggleButton).IsAssignableFrom(e.PropertyType))
            {
                actionColumn = new LanreLixDataGridToggleButtonColumn();

                column = actionColumn;
            }
            else if(typeof(SiIDataGridActionButton).IsAssignableFrom(e.PropertyType))
            {
                actionColumn = new LanreLixDataGridButtonColumn();

                column = actionColumn;
            }
            else
            {
                column = new LanreLixDataGridTextColumn();
            }

            //Sortable logic: If the PropertyType dosen't implement IComparable the column will not be sortable
            if (column != null)
            {
                // An ICollectionView property, for example, does not implement IComparable, so its
                // column gets CanUserSort set to false.
                if (!typeof(IComparable).IsAssignableFrom(e.PropertyType))
                {
                    column.CanUserSort = false;
                }

                //Header-Text: Property type is an SiIDataGridAction ==> no Column-Header should be written
                if (!typeof(SiIDataGridAction).IsAssignableFrom(e.PropertyType))
                {
                    column.Header = e.PropertyName;
                }

                // Comparer columns receive the property name, so SortColumn can use it without
                // reading it from a binding.
                if (column is SiIColumnComparer)
                {
                    (column as SiIColumnComparer).ComparePropertyName = e.PropertyName;
                }

                System.Windows.Controls.DataGridBoundColumn boundColumn = column as System.Windows.Controls.DataGridBoundColumn;

                if (boundColumn != null ||
                    comboBoxColumn != null ||
                    actionColumn != null)
                {
                    // This single binding on the property path serves combo box and bound columns;
                    // action columns bind to sub-paths of the property instead.
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding(e.PropertyName);

                    if (comboBoxColumn != null)
                    {
                        if (typeof(System.ComponentModel.ICollectionView).IsAssignableFrom(e.PropertyType))
                        {
                            comboBoxColumn.ItemsSourceBinding = binding;
                        }
                        else
                        {
                            comboBoxColumn.SelectedItemBinding = binding;
                        }
                    }
                    else if (actionColumn != null)
                    {
                        // Each action binding reads one member of the row's action object,
                        // one-way. A property named Delete, for example, gives the paths
                        // Delete.IsVisible, Delete.Command, Delete.Description and
                        // Delete.ContentGeometry.
                        System.Windows.Data.Binding buttonVisibilityPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".IsVisible");
                        buttonVisibilityPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        buttonVisibilityPropertyBinding.Converter = new Converter.LanreLixUniversalVisibilityConverterExtension(Converter.VisibilityConverterMode.BoolToVisibility);
                        buttonVisibilityPropertyBinding.ConverterParameter = System.Windows.Visibility.Hidden;
                        actionColumn.IsVisibleBinding = buttonVisibilityPropertyBinding;

                        System.Windows.Data.Binding commandPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".Command");
                        commandPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        actionColumn.CommandBinding = commandPropertyBinding;

                        System.Windows.Data.Binding descriptionPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".Description");
                        descriptionPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        actionColumn.DescriptionBinding = descriptionPropertyBinding;

                        System.Windows.Data.Binding contentGeometryPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".ContentGeometry");
                        contentGeometryPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        actionColumn.ContentGeometryBinding = contentGeometryPropertyBinding;

                        //Handling of Buttons that have an Action(-Button) on the right side 
                        System.Windows.Data.MultiBinding hasAdditionalActionOnTheRightMultiBinding = new System.Windows.Data.MultiBinding();
                        // The multi binding joins the row action's own
                        // HasAdditionalActionOnTheRight with the column flag that
                        // InvalidateDataGridActionColumns keeps current, through a converter in
                        // NOR mode.
                        hasAdditionalActionOnTheRightMultiBinding.Converter = new Converter.LanreLixUniversalVisibilityMultiConverterExtension(Converter.VisibilityMultiConverterMode.BoolToVisibilityNOR);
                        hasAdditionalActionOnTheRightMultiBinding.ConverterParameter = System.Windows.Visibility.Collapsed;

                        System.Windows.Data.Binding hasAdditionalActionOnTheRightPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".HasAdditionalActionOnTheRight");
                        hasAdditionalActionOnTheRightPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        hasAdditionalActionOnTheRightMultiBinding.Bindings.Add(hasAdditionalActionOnTheRightPropertyBinding);

                        System.Windows.Data.Binding hasAdditionalActionOnTheRightActionColumnBinding = new System.Windows.Data.Binding(LanreLixDataGridActionColumn.HasAdditionalActionOnTheRightProperty.Name);
                        hasAdditionalActionOnTheRightActionColumnBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                        hasAdditionalActionOnTheRightActionColumnBinding.Source = actionColumn;                        
                        hasAdditionalActionOnTheRightMultiBinding.Bindings.Add(hasAdditionalActionOnTheRightActionColumnBinding);

                        actionColumn.HasAdditionalActionOnTheRightBinding = hasAdditionalActionOnTheRightMultiBinding;

                        //Handling of ToggleButtonColumns 
                        LanreLixDataGridToggleButtonColumn toggleButtonColumn = column as LanreLixDataGridToggleButtonColumn;
                        if (toggleButtonColumn != null)
                        {
                            System.Windows.Data.Binding checkedContentGeometryPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".CheckedContentGeometry");
                            checkedContentGeometryPropertyBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                            toggleButtonColumn.CheckedContentGeometryBinding = checkedContentGeometryPropertyBinding;

                            System.Windows.Data.Binding isCheckedPropertyBinding = new System.Windows.Data.Binding(e.PropertyName + ".IsChecked");
                            // IsChecked binds two-way with a PropertyChanged trigger, so each
                            // toggle is written to the action object as soon as it changes.
                            isCheckedPropertyBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                            isCheckedPropertyBinding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                            toggleButtonColumn.IsCheckedBinding = isCheckedPropertyBinding;
                        }
                    }
                    else if (boundColumn != null)
                    {
                        boundColumn.Binding = binding;
                    }

                    // A read-only property makes the column read-only and the binding one-way. The
                    // Binding changed here is the same instance already handed to a bound or combo
                    // box column. PropertyDescriptor covers properties described by type
                    // descriptors, and PropertyInfo covers the reflection case.
                    System.ComponentModel.PropertyDescriptor propertyDescriptor = e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;
                    if (propertyDescriptor != null)
                    {
                        if (propertyDescriptor.IsReadOnly)
                        {
                            binding.Mode = System.Windows.Data.BindingMode.OneWay;
                            column.IsReadOnly = true;
                        }
                    }
                    else
                    {
                        System.Reflection.PropertyInfo propertyInfo = e.PropertyDescriptor as System.Reflection.PropertyInfo;
                        if (propertyInfo != null)
                        {
                            if (!propertyInfo.CanWrite)
                            {
                                binding.Mode = System.Windows.Data.BindingMode.OneWay;
                                column.IsReadOnly = true;
                            }
                        }
                    }                    
                }

                e.Column = column;
            }
        }

        /// <summary>
        /// With IsOneClickEdit, each selection change tries to start editing at once;
        /// OnBeginningEdit still cancels it unless ActivateRowEditMode is true.
        /// </summary>
        protected override void OnSelectedCellsChanged(System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);

            if (IsOneClickEdit)
            {
                BeginEdit(new System.Windows.RoutedEventArgs());
            }
        }

        /// <summary>
        /// The snapshot is taken before the base raises ColumnReordered, so handlers of that event
        /// already see the new ColumnInfo.
        /// </summary>
        protected override void OnColumnReordered(System.Windows.Controls.DataGridColumnEventArgs e)
        {
            UpdateColumnInfo();
            base.OnColumnReordered(e);
        }

        /// <summary>
        /// With CanCommitEdit false, the commit command is reported unavailable, its routing stops
        /// here and focus returns to the grid; otherwise the base decides.
        /// </summary>
        protected override void OnCanExecuteCommitEdit(System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!CanCommitEdit)
            {
                e.CanExecute = false;
                e.ContinueRouting = false;
                e.Handled = true;
                Focus();
            }
            else
            {
                base.OnCanExecuteCommitEdit(e);
            }
        }

        /// <summary>
        /// Setting a first source or clearing the source does not reapply the sort; first display
        /// is covered by the Loaded handler.
        /// </summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // The saved sort is reapplied only when one source replaces another.
            base.OnItemsSourceChanged(oldValue, newValue);
            if (oldValue != null && newValue != null)
            {
                if (SaveGridSortSettings)
                {
                    ColumnInfoSortChanged();
                }
            }
        }

        /// <summary>
        /// Runs in this order: selection reset, comparer sort of the first column, name
        /// registration, one-time restore of the saved XML, action column flags, sort reapply on
        /// later loads, and finally any deferred row edit mode.
        /// </summary>
        private void LanreLixDataGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _isLoaded = true;

            if (ResetSelectedItemOnLoaded && SelectedItem != null)
            {
                var currentItem = SelectedItem;
                // Clearing and then restoring the item makes the selection change twice, so code
                // reacting to selection sees the item selected anew.
                base.SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, null);
                SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, currentItem);
            }


            if (Columns.Count > 0)
            {
                // Only the first column in collection order, not display order, is checked. If it
                // has a comparer and already a direction, its sort is reapplied without toggling.
                var cmpColumn = Columns[0] as SiIColumnComparer;

                var objColumn = Columns[0];
                if (cmpColumn != null &&
                    cmpColumn.CurrentColumnComparer != null &&
                    objColumn != null)
                {
                    SortColumn(objColumn, cmpColumn, false);
                }
            }

            if ((SaveGridColumnSettings || SaveGridSortSettings) && !_isColumnInfoInitialized)
            {
                // If the grid name is empty or we are already saving to this grid, disable the Column and Sort settings
                if (Name.Equals(string.Empty) || _activeSavingGrids.Contains(Name))
                {
                    // SetCurrentValue turns saving off for this instance without removing bindings
                    // on the two flags. With both flags false, this grid's Unloaded neither
                    // removes the name registered by the other grid nor writes settings.
                    SetCurrentValue(SaveGridColumnSettingsProperty, false);
                    SetCurrentValue(SaveGridSortSettingsProperty, false);
                }
                else
                {
                    // The registration lasts until Unloaded; another grid with this name that
                    // loads in the meantime finds it here.
                    _activeSavingGrids.Add(Name);
                }
            }
            
            if ((SaveGridColumnSettings || SaveGridSortSettings) && ConfigHelper != null && !_isColumnInfoInitialized)
            {
                // Reads the stored XML for this Name in user scope. An empty result means nothing
                // was saved, and the columns keep their declared layout.
                var savedinformation = ConfigHelper.GetConfigString(SiEConfigScope.User, SiEConfigSection.GridSettings, Name, string.Empty, true);
                if (savedinformation != string.Empty)
                {
                    SetColumnInformation(savedinformation);
                }

                // Marked only when ConfigHelper was present, so a grid that receives ConfigHelper
                // later still restores on a later load.
                _isColumnInfoInitialized = true;
            }

            InvalidateDataGridActionColumns();
            // On the first load, the restore above already applied the sort through
            // ColumnInfoChangedCallback, so the explicit reapply waits for a later load.
            if (SaveGridSortSettings && _isColumnSortInfoInitialized)
            {
                ColumnInfoSortChanged();

            }

            _isColumnSortInfoInitialized = true;

            if (_reevaluateRowEditMode)
            {
                _reevaluateRowEditMode = false;
                // Applies the ActivateRowEditMode value current at load time, not the value
                // carried by the deferred change.
                EvaluateRowEditMode(ActivateRowEditMode);
            }
        }

        /// <summary>
        /// Releases the name from the shared set and, when saving is on, writes the serialized
        /// layout under this Name. Without a ConfigHelper the name is still released.
        /// </summary>
        private void LanreLixDataGrid_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _isLoaded = false;

            if (SaveGridColumnSettings || SaveGridSortSettings)
            {
                _activeSavingGrids.Remove(Name);

                if (ConfigHelper != null)
                {
                    // GetColumnInformation refills an empty ColumnInfo from the columns before
                    // serializing, so a grid whose collection was never filled still stores its
                    // layout.
                    ConfigHelper.SetConfigString(SiEConfigScope.User, SiEConfigSection.GridSettings, Name, GetColumnInformation());
                }
            }
        }

        /// <summary>
        /// Refreshes the ColumnInfo snapshot each time the pointer leaves the grid, so ColumnInfo
        /// and any two-way bound source follow changes the user made with the mouse without waiting
        /// for a reorder.
        /// </summary>
        private void LanreLixDataGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            UpdateColumnInfo();
        }
    }
}
