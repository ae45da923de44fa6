using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Eine LanreLix-Designverbesserte DataGridComboBoxColumn.
    /// </summary>
    public class LanreLixDataGridComboBoxColumn : DataGridComboBoxColumn, SiISortedCommandParameter, SiIDataGridColumn
    {
        #region [Properties]
        
        /// <summary>
        /// The name passed to NotifyPropertyChanged, because ItemsSourceBinding is a plain property
        /// and not a dependency property.
        /// </summary>
        public const string PropItemsSourceBinding = "ItemsSourceBinding";
       
        private BindingBase _itemsSourceBinding;
        /// <summary>
        /// Gets or sets the binding used for hosted FrameworkElement.ItemsSource and all types from System.Windows.Controls.Primitives.Selector.
        /// </summary>
        public virtual BindingBase ItemsSourceBinding
        {
            get { return _itemsSourceBinding; }

            // Change notification only fires when a different binding instance is assigned;
            // assigning the same instance again does nothing.
            set
            {
                if (_itemsSourceBinding != value)
                {
                    BindingBase oldBinding = _itemsSourceBinding;
                    _itemsSourceBinding = value;

                    OnItemsSourceBindingChanged(oldBinding, _itemsSourceBinding);
                }
            }
        }

        /// <summary>
        /// Defaults to true, so the resize grip can be hit-tested unless it is turned off per
        /// column.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(LanreLixDataGridComboBoxColumn), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gets or sets a value indicating whether the Gripper might be hit-testable or not.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible
        {
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }
        #endregion
        
        #region [Ctor]

        /// <summary>
        /// Erstellt eine neue Instanz der LanreLixDataGridComboBoxColumn class.
        /// </summary>
        public LanreLixDataGridComboBoxColumn()
            : base()
        {
        }

        /// <summary>
        /// Statische Initialisierung der LanreLixDataGridComboBoxColumn Klasse.
        /// </summary>
        static LanreLixDataGridComboBoxColumn()
        {
        }

        #endregion

        #region [Base Overrides]

        /// <summary>
        /// Applies all column properties into the comboBox.
        /// </summary>
        /// <param name="comboBox">The comboBox to apply the base-values.</param>
        private void ApplyColumnProperties(LanreLixComboBox comboBox)
        {
            // Binding
            LanreLixDataGridHelper.ApplyBinding(comboBox, Selector.SelectedItemProperty, SelectedItemBinding);
            // The display and editing combo boxes receive the same bindings, so both show the same
            // selection.
            LanreLixDataGridHelper.ApplyBinding(comboBox, Selector.SelectedValueProperty, SelectedValueBinding);
            LanreLixDataGridHelper.ApplyBinding(comboBox, ComboBox.TextProperty, TextBinding);

            // A column-level ItemsSource takes precedence; ItemsSourceBinding is only used when
            // ItemsSource is null.
            if (ItemsSource == null)
            {
                LanreLixDataGridHelper.ApplyBinding(comboBox, ItemsControl.ItemsSourceProperty, ItemsSourceBinding);
                // When the items come from the binding, the selection does not follow the current
                // item of the bound collection view, so each row keeps its own selection.
                comboBox.IsSynchronizedWithCurrentItem = false;
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.ItemsSourceProperty, DataGridComboBoxColumn.ItemsSourceProperty);
            }
            LanreLixDataGridHelper.SyncColumnProperty(this, comboBox, Selector.SelectedValuePathProperty, DataGridComboBoxColumn.SelectedValuePathProperty);
            LanreLixDataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.DisplayMemberPathProperty, DataGridComboBoxColumn.DisplayMemberPathProperty);
        }

        /// <summary>
        /// Zieht ein Framework-Element ab welches den ausgewählten Wert in der Zelle anzeigt.
        /// </summary>
        /// <param name="cell">Ist die Zelle in welcher das Framework-Element gezogen wird.</param>
        /// <param name="dataItem">Ist der Datensatz mit dem das Element verbunden ist.</param>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Erstelle ComboBox
            LanreLixComboBox comboBox = new LanreLixComboBox();

            // Styles anwenden
            LanreLixDataGridHelper.ApplyStyle(false, false, comboBox, EditingElementStyle, ElementStyle);

            ApplyColumnProperties(comboBox);

            return comboBox;
        }

        /// <summary>
        /// Zieht ein Framework-Element ab welches in der Zelle verwendet wird um den entsprechenden Wert zu bearbeiten.
        /// </summary>
        /// <param name="cell">Ist die Zelle in welcher das Framework-Element gezogen wird.</param>
        /// <param name="dataItem">Ist der Datensatz mit dem das Element verbunden ist.</param>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Erstelle ComboBox
            LanreLixComboBox comboBox = new LanreLixComboBox();

            // Styles anwenden
            LanreLixDataGridHelper.ApplyStyle(true, false, comboBox, EditingElementStyle, ElementStyle);

            ApplyColumnProperties(comboBox);

            return comboBox;
        }

        /// <summary>
        /// Coerce-Validator - returns true if the ItemsSourceBinding is one-way, otherwise the base value is coerced.
        /// </summary>
        /// <param name="baseValue">The value to coerce.</param>
        /// <returns>The coerced read-only state.</returns>
        protected override bool OnCoerceIsReadOnly(bool baseValue)
        {
            // A one-way ItemsSourceBinding forces the column read-only whatever the base value is;
            // otherwise the normal coercion applies.
            if (LanreLixDataGridHelper.IsOneWay(_itemsSourceBinding))
            {
                return true;
            }

            return base.OnCoerceIsReadOnly(baseValue);
        }

        #endregion

        #region [e.g. Target Methods]

        /// <summary>
        /// Wird wenn sich der Binding ändert gerufen.
        /// </summary>
        /// <param name="oldBinding">Ist der alte Wert.</param>
        /// <param name="newBinding">Ist der neue Wert.</param>
        protected virtual void OnItemsSourceBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            // Notifies under the same property name for every change, including when the binding
            // is set to null.
            NotifyPropertyChanged(PropItemsSourceBinding);
        }

        #endregion

        #region ISortedCommandParameter Members

        object SiISortedCommandParameter.Header
        {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath
        {
            get { return this.SortMemberPath; }
        }

        /// <summary>
        /// Sort direction is forwarded to the column in both directions, so setting it through the
        /// interface changes the column's own SortDirection.
        /// </summary>
        Nullable<System.ComponentModel.ListSortDirection> SiISortedCommandParameter.SortDirection
        {
            get { return this.SortDirection; }
            set { this.SortDirection = value; }
        }

        #endregion
    }
}
