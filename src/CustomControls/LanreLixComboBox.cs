using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SiEffects.Behavior;

namespace FenraNo.CustomControls
{
    /// <summary>
    ///     Modified ComboBox Control
    /// </summary>
    [TemplatePart(Name = TemplatePartNamePopup, Type = typeof(Popup))]
    [TemplatePart(Name = TemplatePartNameToggleButton, Type = typeof(ToggleButton))]
    [TemplatePart(Name = TemplatePartNameTextBox, Type = typeof(TextBox))]
    public class LanreLixComboBox : ComboBox, INotifyPropertyChanged
    {
        #region Event Handling

        /// <summary>
        ///     PropertyChanged-Eventhanlder
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region DependencyProperties

        #region StylePattern

        /// <summary>
        ///     Dependency Property for holding the StylePattern-AttachedProperty of the LanreLixComboBox.
        ///     <para>
        ///         <see cref="LanreLixComboBox.GetStylePattern" />
        ///     </para>
        ///     <para>
        ///         <see cref="LanreLixComboBox.SetStylePattern" />
        ///     </para>
        ///     <para>
        ///         <see cref="LanreLixComboBox.StylePatternProperty" />
        ///     </para>
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.RegisterAttached(
                "StylePattern",
                typeof (SiEStylePatternComboBox),
                typeof (LanreLixComboBox),
                new FrameworkPropertyMetadata(SiEStylePatternComboBox.Default,
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        ///     Gets the current visual pattern of the LanreLixComboBox.
        /// </summary>
        /// <param name="obj">Parent <see cref="DependencyObject" />.</param>
        /// <returns>The currently set <see cref="SiEStylePatternComboBox" />.</returns>
        [AttachedPropertyBrowsableForType(typeof (LanreLixComboBox))]
        [AttachedPropertyBrowsableForType(typeof (LanreLixComboBoxItem))]
        [Category("Evvovik")]
        [Description("Gibt das visuelle Pattern, welches diese LanreLixComboBox annehmen soll, zurück.")]
        public static SiEStylePatternComboBox GetStylePattern(DependencyObject obj)
        {
            return (SiEStylePatternComboBox) obj.GetValue(StylePatternProperty);
        }

        /// <summary>
        ///     Sets the current visual pattern of the Control, which is set in the Style.
        /// </summary>
        /// <param name="obj">Parent <see cref="DependencyObject" />.</param>
        /// <param name="value">New <see cref="SiEStylePatternComboBox" />.</param>
        public static void SetStylePattern(DependencyObject obj, SiEStylePatternComboBox value)
        {
            obj.SetValue(StylePatternProperty, value);
        }

        #endregion

        #region IsFaded

        /// <summary>
        ///     Dependency Property for holding the IsFaded value.
        /// </summary>
        public static readonly DependencyProperty IsFadedProperty =
            DependencyProperty.Register(
                "IsFaded",
                typeof(bool),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets a value determining wether the LanreLixComboBox borders fade out or not.
        ///     <para>
        ///         <see cref="IsFadedProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ränder des Separator ausgefaded werden. Der Default ist false.")]
        public bool IsFaded
        {
            get { return (bool)GetValue(IsFadedProperty); }
            set
            {
                SetValue(IsFadedProperty, value);
            }
        }

        #endregion

        #region IsBlurringEnabled

        /// <summary>
        ///     Dependency Property for holding the IsBlurringEnabled value.
        /// </summary>
        public static readonly DependencyProperty IsBlurringEnabledProperty =
            DependencyProperty.Register(
                "IsBlurringEnabled",
                typeof(bool),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        ///     Gets or sets a value determining wether the blurring effect on the popup behind the LanreLixComboBox is enabled or not.
        ///     <para>
        ///         <see cref="IsBlurringEnabledProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob das Blurring für das Popup-Fenster aktiviert ist. Der Default ist true.")]
        public bool IsBlurringEnabled
        {
            get { return (bool)GetValue(IsBlurringEnabledProperty); }
            set
            {
                SetValue(IsBlurringEnabledProperty, value);
            }
        }

        #endregion

        #region ForwardItemAsDataContext

        /// <summary>
        ///     Dependency Property for holding the ForwardItemAsDataContext value.
        /// </summary>
        public static readonly DependencyProperty ForwardItemAsDataContextProperty =
            DependencyProperty.Register(
                "ForwardItemAsDataContext",
                typeof(bool),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets if the underlying item forwarded as DataContext to generated LanreLixComboBoxItem instances.
        ///     <para>
        ///         <see cref="ForwardItemAsDataContextProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob generierte LanreLixComboBoxItem-Instanzen das zugrunde liegende Item als DataContext bekommen. Der Default ist false.")]
        public bool ForwardItemAsDataContext
        {
            get { return (bool)GetValue(ForwardItemAsDataContextProperty); }
            set
            {
                SetValue(ForwardItemAsDataContextProperty, value);
            }
        }

        #endregion

        #region AutoClosePopup

        /// <summary>
        ///     Dependency Property for holding the AutoClosePopup value.
        /// </summary>
        public static readonly DependencyProperty AutoClosePopupProperty =
            DependencyProperty.Register(
                "AutoClosePopup",
                typeof (bool),
                typeof (LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets if the popup is automatically closed when the mouse leaves it
        ///     <para>
        ///         <see cref="AutoClosePopupProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Boolean der angibt, ob das Popup beim MouseLeave automatisch geschlossen wird.")]
        public bool AutoClosePopup
        {
            get { return (bool)GetValue(AutoClosePopupProperty); }
            set
            {
                SetValue(AutoClosePopupProperty, value);
            }
        }

        #endregion

        #region AutoOpenOnToggleButtonMouseEnter

        /// <summary>
        ///     Dependency Property for holding the AutoOpenOnToggleButtonMouseEnter value.
        /// </summary>
        public static readonly DependencyProperty AutoOpenOnToggleButtonMouseEnterProperty =
            DependencyProperty.Register(
                "AutoOpenOnToggleButtonMouseEnter",
                typeof (bool),
                typeof (LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets if the popup is automatically opening when a mouse enters the toggle button
        ///     <para>
        ///         <see cref="AutoOpenOnToggleButtonMouseEnterProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Boolean der angibt, ob das Popup beim MouseEnter auf dem ToggleButton automatisch geoeffnet wird..")]
        public bool AutoOpenOnToggleButtonMouseEnter
        {
            get { return (bool)GetValue(AutoOpenOnToggleButtonMouseEnterProperty); }
            set
            {
                SetValue(AutoOpenOnToggleButtonMouseEnterProperty, value);
            }
        }

        #endregion

        #region SelectionStart

        /// <summary>
        ///     Dependency Property for holding the SelectionStart value.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register(
                "SelectionStart",
                typeof(int),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(0, selectionStartChanged));

        /// <summary>
        ///     Gets or sets current SelectionStart
        ///     <para>
        ///         <see cref="SelectionStartProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("<see cref=\"TextBox.SelectionStart\"/>")]
        public int SelectionStart
        {
            get
            {
                if (_currentTextBox != null)
                {
                    return _currentTextBox.SelectionStart;
                }
                else return (int)GetValue(SelectionStartProperty);
            }
            set
            {
                SetValue(SelectionStartProperty, value);
            }
        }

        private static void selectionStartChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var lanrelixComboBox = sender as LanreLixComboBox;

            if (lanrelixComboBox != null && lanrelixComboBox._currentTextBox != null)
            {
                lanrelixComboBox._currentTextBox.SelectionStart = (int)args.NewValue;
            }
        }

        #endregion

        #region SelectionLength

        /// <summary>
        ///     Dependency Property for holding the SelectionLength value.
        /// </summary>
        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.Register(
                "SelectionLength",
                typeof(int),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(0, selectionLengthChanged));

        /// <summary>
        ///     Gets or sets current SelectionLength
        ///     <para>
        ///         <see cref="SelectionLengthProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("<see cref=\"TextBox.SelectionLength\"/>")]
        public int SelectionLength
        {
            get
            {
                if (_currentTextBox != null)
                {
                    return _currentTextBox.SelectionLength;
                }
                else return (int)GetValue(SelectionLengthProperty);
            }
            set
            {
                SetValue(SelectionLengthProperty, value);
            }
        }

        private static void selectionLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var lanrelixComboBox = sender as LanreLixComboBox;

            if (lanrelixComboBox != null && lanrelixComboBox._currentTextBox != null)
            {
                lanrelixComboBox._currentTextBox.SelectionLength = (int)args.NewValue;
            }
        }

        #endregion

        #region IsChanged

        /// <summary>
        ///     Dependency Property for holding the IsChanged value.
        /// </summary>
        public static readonly DependencyProperty IsChangedProperty =
            DependencyProperty.Register(
                "IsChanged",
                typeof(bool),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets a value determining wether the LanreLixComboBox is changed or not.
        ///     <para>
        ///         <see cref="IsChangedProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die ComboBox vom Benutzer geändert wurde. Der Default ist false.")]
        public bool IsChanged
        {
            get { return (bool)GetValue(IsChangedProperty); }
            set
            {
                SetValue(IsChangedProperty, value);
            }
        }

        #endregion

        #region UpdateSelectedItemBindingOnReselection

        /// <summary>
        ///     Dependency Property for holding the UpdateSelectedItemBindingOnReselection value.
        /// </summary>
        public static readonly DependencyProperty UpdateSelectedItemBindingOnReselectionProperty =
            DependencyProperty.Register(
                "UpdateSelectedItemBindingOnReselection",
                typeof (bool),
                typeof (LanreLixComboBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Gets or sets a value determining wether the LanreLixComboBox will update the SelectedItem Binding or not.
        ///     <para>
        ///         <see cref="UpdateSelectedItemBindingOnReselectionProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt, ob das Binding für die SelectedItem-Property aktualisiert werden soll, wenn das bereits selektierte Item erneut angeklickt wurde.")]
        public bool UpdateSelectedItemBindingOnReselection
        {
            get { return (bool) GetValue(UpdateSelectedItemBindingOnReselectionProperty); }
            set
            {
                SetValue(UpdateSelectedItemBindingOnReselectionProperty, value);
            }
        }

        #endregion

        #region Watermark

        /// <summary>
        ///     Dependency Property for holding the Watermark value.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(
                "Watermark",
                typeof(string),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        ///     Gets or sets current Watermark.
        ///     <para>
        ///         <see cref="WatermarkProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Watermark")]
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        #endregion

        #region IsWatermarkVisible

        /// <summary>
        ///     Dependency Property for holding the IsWatermarkVisible value.
        /// </summary>
        public static readonly DependencyProperty IsWatermarkVisibleProperty =
            DependencyProperty.Register(
                "IsWatermarkVisible",
                typeof(bool),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        ///     Gets or sets IsWatermarkVisible.
        ///     <para>
        ///         <see cref="IsWatermarkVisibleProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Sichtbarkeit der Watermark")]
        public bool IsWatermarkVisible
        {
            get { return (bool)GetValue(IsWatermarkVisibleProperty); }
            set
            {
                SetValue(IsWatermarkVisibleProperty, value);
            }
        }

        #endregion

        #region MaxLength

        /// <summary>
        ///     Dependency Property for holding the MaxLengthProperty value.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(
                "MaxLength",
                typeof(int),
                typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        ///     Gets or sets current MaxLength.
        ///     <para>
        ///         <see cref="MaxLengthProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Zeichenanzahl für manuell eingegebenen Text (bei IsEditable=true). 0=unendlich")]
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        #endregion

        #endregion

        #region Member Fields

        private const string TemplatePartNamePopup = "PART_Popup";
        private const string TemplatePartNameToggleButton = "PART_ToggleButton";
        private const string TemplatePartNameTextBox = "PART_EditableTextBox";
        private static string BlurId;
        private Popup _currentPopup;
        private ToggleButton _currentToggleButton;
        private TextBox _currentTextBox;
        private bool _oldClipToBoundsCache;
        private Window _ownerCache;
        private object _selectedItemWhenDropDownOpened;
        private ComboBoxItem _selectedItemWithRegisteredEvents;
        private bool _hasSelectedItemBeenClicked = false;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes Watermark-Binding
        /// </summary>
        public LanreLixComboBox()
        {
            //Watermark-Binding initialisieren
            updateWatermarkVisibility();
        }

        #endregion

        #region Style

        static LanreLixComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixComboBox),
                new FrameworkPropertyMetadata(typeof(LanreLixComboBox)));

            //create global Blur-ID
            BlurId = Guid.NewGuid().ToString();
        }

        #endregion

        #region Methods

        #region Initialization/Misc

        /// <summary>
        /// Reads or assigns the owner window's effect-layer source ID and hands it to the popup
        /// child so the blur shows the window behind it. BlurId is static, so the last window
        /// initialized wins for every instance.
        /// </summary>
        private void InitializeOwnerBlurID()
        {
            if (IsBlurringEnabled)
            {
                _ownerCache = LanreLixVisualTreeTools.FindParent<Window>(this, false);

                if (_ownerCache != null)
                {
                    var id = _ownerCache.GetValue(LanreLixEffectLayerManager.EffectLayerSourceIDProperty) as string;

                    // Assumes the window's first visual child is its root element; a window with
                    // no visual child yet would make GetChild throw.
                    var windowChild = VisualTreeHelper.GetChild(_ownerCache, 0) as FrameworkElement;

                    if (windowChild != null)
                    {
                        _oldClipToBoundsCache = windowChild.ClipToBounds;
                        // Clipping is switched on while blurring and the previous value is kept so
                        // OnDropDownClosed can put it back.
                        windowChild.ClipToBounds = true;
                    }

                    // An empty or whitespace ID means the window has none yet, so a new GUID is
                    // stored on it; later combo boxes in the same window then reuse it.
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        BlurId = Guid.NewGuid().ToString();
                        _ownerCache.SetValue(LanreLixEffectLayerManager.EffectLayerSourceIDProperty, BlurId);
                    }
                    else
                    {
                        BlurId = id;
                    }

                    if (_currentPopup != null && _currentPopup.Child != null)
                    {
                        _currentPopup.Child.SetValue(LanreLixManagedEffectLayerPresenter.EffectSourcesProperty, BlurId);
                    }
                }
            }
        }

        /// <summary>
        /// Containers may not exist when the drop-down opens; this waits for generation once and
        /// then unsubscribes so it fires only one time.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                RegisterForSelectedItemContainerMouseUp();
            }
        }

        /// <summary>
        /// ContainerFromItem returns null for a null SelectedItem or an unrealized container, in
        /// which case no click is tracked.
        /// </summary>
        private void RegisterForSelectedItemContainerMouseUp()
        {
            var selectedItemContainer = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ComboBoxItem;
            if (selectedItemContainer != null)
            {
                selectedItemContainer.PreviewMouseUp += selectedItemContainer_PreviewMouseUp;
                _selectedItemWithRegisteredEvents = selectedItemContainer;
            }
        }

        /// <summary>
        /// Marks that the already selected entry was clicked, which OnDropDownClosed uses to push
        /// the binding even though the selection did not change.
        /// </summary>
        private void selectedItemContainer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _hasSelectedItemBeenClicked = true;
            updateWatermarkVisibility();
        }

        /// <summary>
        /// The watermark shows only while Text is null or empty.
        /// </summary>
        private void updateWatermarkVisibility()
        {
            SetValue(IsWatermarkVisibleProperty, string.IsNullOrEmpty(Text));
        }

        #endregion

        #region Event Methods

        /// <summary>
        ///     <see cref="OnDropDownOpened" />
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);

            //Setzt den selectedItem bei einer nicht leeren Inputbox auf den "ersten" wert  des mit dem currentwert anfenglich uebereinstimmt
            if (IsEditable && !LanreLixStringExtensions.IsNullOrEmpty(_currentTextBox.Text))
            {
                var value = _currentTextBox.Text;
                // The text of an item is the content of a LanreLixComboBoxItem, else the item itself;
                // the first item whose text starts with the typed text is chosen, e.g. "Ber" selects
                // "Berlin" before "Bern" if listed first.
                foreach (var item in Items)
                {
                    var comboBoxItem = item as LanreLixComboBoxItem;
                    if (Convert.ToString(comboBoxItem != null ? comboBoxItem.Content : item).StartsWith(value))
                    {
                        SelectedItem = item;
                        break;
                    }
                }

                IsDropDownOpen = true;
            }

            // Snapshot of the selection at open time so a reselection can be told apart from a
            // real change when closing.
            if (UpdateSelectedItemBindingOnReselection)
            {
                _selectedItemWhenDropDownOpened = SelectedItem;
                _hasSelectedItemBeenClicked = false;

                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    RegisterForSelectedItemContainerMouseUp();
                }
                else
                {
                    ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                }
            }
        }

        /// <summary>
        ///     <see cref="OnDropDownClosed" />
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            // Restores the clipping saved by InitializeOwnerBlurID; _ownerCache is cleared below,
            // so this happens once per blur setup.
            if (_ownerCache != null)
            {
                var windowChild = VisualTreeHelper.GetChild(_ownerCache, 0) as FrameworkElement;

                if (windowChild != null)
                {
                    windowChild.ClipToBounds = _oldClipToBoundsCache;
                }
            }

            // Unhooks the click handler so a container is not left with a handler registered for a
            // later opening.
            if (_selectedItemWithRegisteredEvents != null)
            {
                _selectedItemWithRegisteredEvents.PreviewMouseUp -= selectedItemContainer_PreviewMouseUp;
            }

            if (UpdateSelectedItemBindingOnReselection)
            {
                if (_hasSelectedItemBeenClicked)
                {
                    // Only when the same item was clicked again is the source pushed, since a
                    // changed selection already updates the binding normally.
                    if (Equals(_selectedItemWhenDropDownOpened, SelectedItem))
                    {
                        var bindingExpression = GetBindingExpression(SelectedItemProperty);

                        if (bindingExpression != null)
                        {
                            bindingExpression.UpdateSource();
                        }
                    }
                }
            }

            _selectedItemWhenDropDownOpened = null;
            _ownerCache = null;

            updateWatermarkVisibility();
        }

        /// <summary>
        /// The Text check sits inside the null test, so the watermark is refreshed here only while
        /// someone listens to PropertyChanged.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                //update watermark visibility if Text has been updated
                if(propertyName == "Text")
                {
                    updateWatermarkVisibility();
                }
            }
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        ///     <see cref="Control.OnApplyTemplate" />
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            #region Popup-Template-Part

            // Handlers on an old template's parts are removed before the new parts are fetched, so
            // a reapplied template does not leave duplicate subscriptions.
            if (_currentPopup != null)
            {
                //Unregister old Popup
                _currentPopup.MouseLeave -= CurrentPopup_MouseLeave;
                _currentPopup.CustomPopupPlacementCallback = null;
            }

            // Register the new popup with its events
            _currentPopup = GetTemplateChild(TemplatePartNamePopup) as Popup;
            if (_currentPopup != null)
            {
                _currentPopup.MouseLeave += CurrentPopup_MouseLeave;
                _currentPopup.CustomPopupPlacementCallback = Popup_CustomPlacement;

                // The blur ID can only be passed on when the popup already has a child to carry
                // it.
                if (_currentPopup.Child != null && IsBlurringEnabled)
                {
                    InitializeOwnerBlurID();
                }
            }

            #endregion

            #region ToggleButton-Template-Part

            if (_currentToggleButton != null)
            {
                //Unregister old ToggleButton
                _currentToggleButton.MouseLeave -= CurrentToggleButton_MouseLeave;
                _currentToggleButton.MouseEnter -= CurrentToggleButton_MouseEnter;
            }

            // Register the new ToggleButton with its events
            _currentToggleButton = GetTemplateChild(TemplatePartNameToggleButton) as ToggleButton;
            if (_currentToggleButton != null)
            {
                _currentToggleButton.MouseLeave += CurrentToggleButton_MouseLeave;
                _currentToggleButton.MouseEnter += CurrentToggleButton_MouseEnter;
            }

            #endregion

            #region TextBox-Template-Part

            if (_currentTextBox != null)
            {
                //Unregister old TextBox
                _currentTextBox.TextChanged -= TextBox_OnTextChanged;
            }

            // Register the new TextBox with its events
            _currentTextBox = GetTemplateChild(TemplatePartNameTextBox) as TextBox;
            if (_currentTextBox != null)
            {
                _currentTextBox.TextChanged += TextBox_OnTextChanged;
                updateWatermarkVisibility();
            }

            #endregion
        }

        #endregion

        #region inherited Methods

        /// <summary>
        ///     <see cref="GetContainerForItemOverride" />
        /// </summary>
        /// <returns><see cref="DependencyObject" /></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items get their Foreground bound to this combo box so they follow its color rather
            // than an inherited one.
            var containerItem = new LanreLixComboBoxItem();
            var containerBinding = new Binding
            {
                Path = new PropertyPath("Foreground"),
                Source = this
            };
            BindingOperations.SetBinding(containerItem, ForegroundProperty, containerBinding);
            return containerItem;
        }

        /// <summary>
        ///     <see cref="IsItemItsOwnContainerOverride" />
        /// </summary>
        /// <param name="item"><see cref="object" /></param>
        /// <returns><see cref="bool" /></returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is LanreLixComboBoxItem;
        }

        /// <summary>
        ///     <see cref="PrepareContainerForItemOverride" />
        /// </summary>
        /// <param name="element"><see cref="DependencyObject" /></param>
        /// <param name="item"><see cref="object" /></param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // Only generated LanreLixComboBoxItem containers receive the item as DataContext, and only
            // when ForwardItemAsDataContext is set.
            if (element is LanreLixComboBoxItem && ForwardItemAsDataContext)
            {
                ((element as LanreLixComboBoxItem)).DataContext = item;
            }
        }

        /// <summary>
        ///     <see cref="OnCreateAutomationPeer" />
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return base.OnCreateAutomationPeer();
        }

        #endregion

        #region Private Handler

        /// <summary>
        ///     Handler getriggert bei TextChanged von TextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_OnTextChanged(object sender, EventArgs e)
        {
            updateWatermarkVisibility();
        }

        /// <summary>
        ///     Handler getriggert bei MouseLeave von Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            // The drop-down stays open while the mouse moves from popup onto the toggle button;
            // SetCurrentValue keeps any binding on IsDropDownOpen.
            if (AutoClosePopup &&
                sender.GetType() == typeof (Popup) &&
                _currentToggleButton != null &&
                !_currentToggleButton.IsMouseOver)
            {
                this.SetCurrentValue(IsDropDownOpenProperty, false);
            }
        }

        /// <summary>
        ///     Handler getriggert bei MouseLeave von ToggleButton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentToggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mirror of the popup rule: leaving the button onto the popup keeps the drop-down
            // open.
            if (AutoClosePopup &&
                sender.GetType() == typeof (ToggleButton) &&
                _currentPopup != null &&
                !_currentPopup.IsMouseOver)
            {
                this.SetCurrentValue(IsDropDownOpenProperty, false);
            }
        }

        private void CurrentToggleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (AutoOpenOnToggleButtonMouseEnter &&
                sender.GetType() == typeof (ToggleButton) &&
              !IsDropDownOpen)
            {
                this.SetCurrentValue(IsDropDownOpenProperty, true);
            }
        }

        /// <summary>
        /// WPF tries these in order and uses the first that fits on screen: below, above aligned to
        /// the bottom edge, then both with the right edges aligned. E.g. popup 100 high, target 20
        /// gives an offset of -80 for the upward placements.
        /// </summary>
        private CustomPopupPlacement[] Popup_CustomPlacement(Size popupSize, Size targetSize, Point target)
        {
            return new[]
            {
                // bottom-right 
                new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical),
                // top-right
                new CustomPopupPlacement(new Point(0, -popupSize.Height + targetSize.Height), PopupPrimaryAxis.Vertical),
                // right-bottom
                new CustomPopupPlacement(new Point(-popupSize.Width + targetSize.Width, 0), PopupPrimaryAxis.Horizontal),
                // right-top
                new CustomPopupPlacement(new Point(-popupSize.Width + targetSize.Width, -popupSize.Height + targetSize.Height), PopupPrimaryAxis.Horizontal)
            };
        }

        #endregion

        #region Cascade-Binding

        /// <summary>
        ///     received TextChangedEvents from Textbox for binding from perspective of Window (Cascade: ComboBox->Window)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox1_TextUpdate(object sender, EventArgs e)
        {
            //Update Notification for Watermark-Binding
            updateWatermarkVisibility();
            NotifyPropertyChanged();
        }

        #endregion

        #endregion
    }
}
