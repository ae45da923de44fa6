using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Security.Permissions;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Abstrakte Basisklasse für dieses Controltyp.
    /// </summary>
    public abstract class LanreLixDataGridActionColumn : DataGridColumn, SiISortedCommandParameter, SiIDataGridColumn 
    {

        #region Properties for Binding

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropCommand = "Command";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropIsVisible = "IsVisible";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropDescription = "Description";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropContentGeometry = "ContentGeometry";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropCommandBinding = "CommandBinding";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropCommandParameterBinding = "CommandParameterBinding";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropHasAdditionalActionOnTheRight = "HasAdditionalActionOnTheRight";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropIsVisibleBinding = "IsVisibleBinding";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropDescriptionBinding = "DescriptionBinding";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropContentGeometryBinding = "ContentGeometryBinding";

        /// <summary>
        /// Property für andere DependencyPropertys, die im Binding genutzt werden sollen
        /// </summary>
        public const string PropHasAdditionalActionOnTheRightBinding = "HasAdditionalActionOnTheRightBinding";
        #endregion

        #region fields
        /// <summary>
        /// These bindings are not dependency properties: they are only read when a cell element is
        /// generated, so changing one affects cells created afterwards, not cells that already
        /// exist.
        /// </summary>
        private BindingBase _commandBinding;
        private BindingBase _commandParameterBinding;
        private BindingBase _isVisibleBinding;
        private BindingBase _descriptionBinding;
        private BindingBase _contentGeometryBinding;
        private BindingBase _hasAdditionalActionOnTheRightBinding;
        #endregion
        
        #region Bindings
        
        /// <summary>
        /// Gibt zurück oder setzt das CommandBinding.
        /// </summary>
        public virtual BindingBase CommandBinding
        {
            // The binding is returned as stored; it is never applied to this column itself, only
            // copied onto each generated cell element.
            get
            {
                return _commandBinding;
            }
            set
            {
                // Assigning the same instance again is ignored, so no change notification fires
                // for it.
                if (_commandBinding != value)
                {
                    BindingBase oldValue = _commandBinding;
                    _commandBinding = value;
                    // The field is updated before the hook runs, so overrides already see the new
                    // value through the property.
                    this.OnCommandBindingChanged(oldValue, this._commandBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt das CommmandParameterBinding.
        /// </summary>
        public virtual BindingBase CommandParameterBinding
        {
            // The stored binding is used as the CommandParameter of each generated button.
            get
            {
                return _commandParameterBinding;
            }
            set
            {
                // Reference comparison only: a different but equal binding instance still counts
                // as a change.
                if (_commandParameterBinding != value)
                {
                    var oldValue = _commandParameterBinding;
                    _commandParameterBinding = value;
                    this.OnCommandParameterBindingChanged(oldValue, this._commandParameterBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt das IsVisibleBinding.
        /// </summary>
        public virtual BindingBase IsVisibleBinding
        {
            // When this is null, generated cells keep their default visibility.
            get
            {
                return _isVisibleBinding;
            }
            set
            {
                // Only a real change of instance calls the change hook.
                if (_isVisibleBinding != value)
                {
                    var oldValue = _isVisibleBinding;
                    _isVisibleBinding = value;
                    this.OnIsVisibleBindingChanged(oldValue, this._isVisibleBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt den Beschreibungstext.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Beschreibung der Action, die als ToolTip dargestellt werden soll. Wird von DescriptionBinding überschrieben.")]
        public string Description
        {
            // This plain value is used only when DescriptionBinding is null; a set
            // DescriptionBinding takes precedence.
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty für den Inhalt des Tooltips.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
                PropDescription,
                typeof(String),
                typeof(LanreLixDataGridActionColumn)
                );

        /// <summary>
        /// Gibt zurück oder setzt das DescriptionBinding für den Tooltip.
        /// </summary>
        public virtual BindingBase DescriptionBinding
        {
            // When set, this binding feeds the tooltip text instead of the Description property.
            get
            {
                return _descriptionBinding;
            }
            set
            {
                if (_descriptionBinding != value)
                {
                    var oldValue = _descriptionBinding;
                    _descriptionBinding = value;
                    this.OnDescriptionBindingChanged(oldValue, this._descriptionBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt das ContentGeometryBinding.
        /// </summary>
        public virtual BindingBase ContentGeometryBinding
        {
            // When set, this binding feeds the button geometry instead of the ContentGeometry
            // property.
            get
            {
                return _contentGeometryBinding;
            }
            set
            {
                if (_contentGeometryBinding != value)
                {
                    var oldValue = _contentGeometryBinding;
                    _contentGeometryBinding = value;
                    this.OnContentGeometryBindingChanged(oldValue, this._contentGeometryBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Geometry, die für diese Action als Gesicht dargestellt werden soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist. Wird von ContentGeometryBinding überschrieben.")]
        public Geometry ContentGeometry
        {
            // This value is used only when ContentGeometryBinding is null.
            get { return (Geometry)GetValue(ContentGeometryProperty); }
            set { SetValue(ContentGeometryProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty für den Inhalt.
        /// </summary>
        public static readonly DependencyProperty ContentGeometryProperty = DependencyProperty.Register(
                PropContentGeometry,
                typeof(Geometry),
                typeof(LanreLixDataGridActionColumn)
                );


        /// <summary>
        /// Gibt zurück oder setzt das HasAdditionalActionOnTheRightBinding.
        /// </summary>
        public virtual BindingBase HasAdditionalActionOnTheRightBinding
        {
            // When set, this binding drives the right separator visibility directly, bypassing
            // HasAdditionalActionOnTheRight.
            get
            {
                return _hasAdditionalActionOnTheRightBinding;
            }
            set
            {
                if (_hasAdditionalActionOnTheRightBinding != value)
                {
                    var oldValue = _hasAdditionalActionOnTheRightBinding;
                    _hasAdditionalActionOnTheRightBinding = value;
                    this.OnHasAdditionalActionOnTheRightBindingChanged(oldValue, this._hasAdditionalActionOnTheRightBinding);
                }
            }
        }

        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob eine weitere Aktion rechts neben dieser liegt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob eine weitere Aktion rechts neben dieser liegt.")]
        public bool HasAdditionalActionOnTheRight
        {
            // The setter is internal, so only this assembly decides whether an action sits to the
            // right; the default is false.
            get { return (bool)GetValue(HasAdditionalActionOnTheRightProperty); }
            internal set { SetValue(HasAdditionalActionOnTheRightProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty für HasAdditionalActionOnTheRight.
        /// </summary>
        public static readonly DependencyProperty HasAdditionalActionOnTheRightProperty = DependencyProperty.Register(
                PropHasAdditionalActionOnTheRight,
                typeof(bool),
                typeof(LanreLixDataGridActionColumn),
                new FrameworkPropertyMetadata(false)
                );


        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der fesltegt, ob der Gripper für die Spalte HitTestVisible sein darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible
        {
            // Defaults to false here, while the checkbox column defaults to true.
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty für die IsGripperHitTestVisible.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register(
                "IsGripperHitTestVisible",
                typeof(bool),
                typeof(LanreLixDataGridActionColumn),
                new FrameworkPropertyMetadata(false)
                );

        #endregion

        #region ctor

        /// <summary>
        /// Der Standard Konstruktor für diesen Controltyp.
        /// </summary>
        public LanreLixDataGridActionColumn()
        {
            // Action columns may be moved but not resized or sorted.
            CanUserReorder = true;
            CanUserResize = false;
            CanUserSort = false;

            // Minimum and maximum width are both 48, which pins the column to exactly 48 units
            // regardless of Width.
            MinWidth = 48.0;
            MaxWidth = 48.0;

            // Set as a local value so cells of action columns do not show the selection look.
            this.SetValue(LanreLixDataGridColumnService.PreventVisualSelectionProperty, true);
        }
        #endregion

        #region Create engine

        /// <summary>
        /// Display and editing use the same control, so entering edit mode does not change what the
        /// cell shows.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return GenerateActionControl();
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateActionControl();
        }

        /// <summary>
        /// Called once per generated cell; each call must return a new element tree because WPF
        /// elements cannot have two parents.
        /// </summary>
        protected abstract FrameworkElement GenerateActionControl();

        #endregion

        #region OnChanged Overrides

        /// <summary>
        /// Wird aufgerufen wenn das IsvisibleBinding-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnIsVisibleBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            // Raises change notification with the binding name constant, so listeners can react to
            // the swap.
            NotifyPropertyChanged(PropIsVisibleBinding);
        }

        /// <summary>
        /// Wird aufgerufen wenn das CommandBinding-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnCommandBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropCommandBinding);
        }

        /// <summary>
        /// Wird aufgerufen wenn das CommandParameterBinding-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnCommandParameterBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropCommandParameterBinding);
        }

        /// <summary>
        /// Wird aufgerufen wenn das Descriptonbinding-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnDescriptionBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropDescriptionBinding);
        }

        /// <summary>
        /// Wird aufgerufen wenn das ContentGeometryBinding-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnContentGeometryBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropContentGeometryBinding);
        }

        /// <summary>
        /// Wird aufgerufen wenn das HasAdditionalActionOnTheRight-Property geändert wird.
        /// </summary>
        /// <param name="oldBinding"></param>
        /// <param name="newBinding"></param>
        protected virtual void OnHasAdditionalActionOnTheRightBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropHasAdditionalActionOnTheRightBinding);
        }
        #endregion

        #region SiISortet- and Filterable-CommandParameter Implementation

        /// <summary>
        /// Gibt den Header der Spalte zurück.
        /// </summary>
        object SiISortedCommandParameter.Header
        {
            // Explicit implementations forward to the DataGridColumn members, so sorting code can
            // treat this column like any other column.
            get { return this.Header; }
        }

        /// <summary>
        /// Gibt den SortMemberPath der Spalte zurück.
        /// </summary>
        string SiISortedCommandParameter.SortMemberPath
        {
            get { return this.SortMemberPath; }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Sortierung.
        /// </summary>
        Nullable<ListSortDirection> SiISortedCommandParameter.SortDirection
        {
            get
            {

                return this.SortDirection;
            }
            set
            {
                // Writes the DataGridColumn SortDirection, which drives the sort arrow shown in
                // the header.
                this.SortDirection = value;
            }
        }
        #endregion
    }

}
