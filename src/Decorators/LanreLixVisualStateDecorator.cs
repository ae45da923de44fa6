/*
 * Drives the visual states of four template groups (common, focus, check and selection) on this
 * control through VisualStateManager. For each group, a state property left at Automatic is
 * resolved from a source element; any other value is applied as set. The source is
 * StateSourceElement when that is a UIElement, and otherwise the first logical child. Handlers on
 * that source are attached once the control is loaded, detached on unload, and moved when
 * StateSourceElement changes. Every handler, state-property change and template application calls
 * UpdateVisualStates, and the states go to this control, not to the source element.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FenraNo.Decorators
{
    /// <summary>
    /// These are the states a template can define. UpdateVisualStates passes the enum member name
    /// through ToString, so a template state is reached only where its name equals that member
    /// name.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]

    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]

    [TemplateVisualState(Name = "Unchecked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Checked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Indeterminate", GroupName = "CheckStates")]

    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    public class LanreLixVisualStateDecorator : ContentControl
    {
        #region CommonStateProperty
        /// <summary>
        /// Defaults to Automatic, which lets UpdateVisualStates derive the state from the source
        /// element; any other value pins the group. Every change reapplies all groups with
        /// transitions.
        /// </summary>
        public static readonly DependencyProperty CommonStateProperty = DependencyProperty.Register("CommonState",
                                                                                                    typeof(EVisualCommonStates),
                                                                                                    typeof(LanreLixVisualStateDecorator),
                                                                                                    new FrameworkPropertyMetadata(EVisualCommonStates.Automatic, VisualStatePropertyChanged)
        );
        #endregion

        #region FocusStateProperty
        public static readonly DependencyProperty FocusStateProperty = DependencyProperty.Register("FocusState",
                                                                                                    typeof(EVisualFocusStates),
                                                                                                    typeof(LanreLixVisualStateDecorator),
                                                                                                    new FrameworkPropertyMetadata(EVisualFocusStates.Automatic, VisualStatePropertyChanged)
        );
        #endregion

        #region CheckStateProperty
        public static readonly DependencyProperty CheckStateProperty = DependencyProperty.Register("CheckState",
                                                                                                    typeof(EVisualCheckStates),
                                                                                                    typeof(LanreLixVisualStateDecorator),
                                                                                                    new FrameworkPropertyMetadata(EVisualCheckStates.Automatic, VisualStatePropertyChanged)
        );
        #endregion

        #region SelectionStateProperty
        public static readonly DependencyProperty SelectionStateProperty = DependencyProperty.Register("SelectionState",
                                                                                                       typeof(EVisualSelectionStates),
                                                                                                       typeof(LanreLixVisualStateDecorator),
                                                                                                       new FrameworkPropertyMetadata(EVisualSelectionStates.Automatic, VisualStatePropertyChanged)
        );
        #endregion

        #region StateSourceElement
        /// <summary>
        /// When this is null, or is not a UIElement, GetStateSourceElement falls back to the first
        /// logical child, which is the control's content.
        /// </summary>
        public static readonly DependencyProperty StateSourceElementProperty = DependencyProperty.Register("StateSourceElement",
                                                                                                           typeof(DependencyObject),
                                                                                                           typeof(LanreLixVisualStateDecorator),
                                                                                                           new FrameworkPropertyMetadata(null, StateSourceElementPropertyChanged)
        );
        #endregion

        static LanreLixVisualStateDecorator()
        {
            // Points the default style lookup at this type, so a theme style keyed by it supplies
            // the template that holds the visual states.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixVisualStateDecorator),
                new FrameworkPropertyMetadata(typeof(LanreLixVisualStateDecorator)));
        }

        /// <summary>
        /// Property descriptors let value-changed callbacks be hooked per element for IsSelected,
        /// IsPressed and IsChecked, so these dependency properties can be watched on any element
        /// without a dedicated event.
        /// </summary>
        private DependencyPropertyDescriptor s_isSelectedDescriptor = DependencyPropertyDescriptor.FromProperty(Selector.IsSelectedProperty, typeof(Selector));
        private DependencyPropertyDescriptor s_isPressedDescriptor = DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase));
        private DependencyPropertyDescriptor s_isCheckedDescriptor = DependencyPropertyDescriptor.FromProperty(ToggleButton.IsCheckedProperty, typeof(ToggleButton));

        public LanreLixVisualStateDecorator()
        {
            // Subscriptions to the source element exist only between Loaded and Unloaded;
            // RegisterEvents attaches nothing while the control is not loaded.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A null StateSourceElement makes RegisterEvents fall back to the first logical child.
            RegisterEvents(StateSourceElement);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops the source's events from updating this control after it leaves
            // the tree; a later Loaded attaches them again.
            UnregisterEvents(StateSourceElement);
        }

        [Category("VisualStates")]
        public EVisualCommonStates CommonState
        {
            get { return (EVisualCommonStates)GetValue(CommonStateProperty); }
            set { SetValue(CommonStateProperty, value); }
        }
        [Category("VisualStates")]
        public EVisualFocusStates FocusState
        {
            get { return (EVisualFocusStates)GetValue(FocusStateProperty); }
            set { SetValue(FocusStateProperty, value); }
        }
        [Category("VisualStates")]
        public EVisualCheckStates CheckState
        {
            get { return (EVisualCheckStates)GetValue(CheckStateProperty); }
            set { SetValue(CheckStateProperty, value); }
        }
        [Category("VisualStates")]
        public EVisualSelectionStates SelectionState
        {
            get { return (EVisualSelectionStates)GetValue(SelectionStateProperty); }
            set { SetValue(SelectionStateProperty, value); }
        }
        [Category("VisualStates")]
        [Description("Das Quellelement für die automatische Auswertung der States. Wenn null dann wird das logische Kind-Element genommen.")]
        public DependencyObject StateSourceElement
        {
            get { return (DependencyObject)GetValue(StateSourceElementProperty); }
            set { SetValue(StateSourceElementProperty, value); }
        }

        private static void StateSourceElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixVisualStateDecorator)sender).OnStateSourceElementChanged((DependencyObject)args.OldValue, (DependencyObject)args.NewValue);
        }

        private void OnStateSourceElementChanged(DependencyObject oldValue, DependencyObject newValue)
        {
            // Without an old source, the handlers were attached to the logical child.
            UnregisterEvents(oldValue ?? Content as DependencyObject);
            // A null new value attaches to the logical child, because RegisterEvents falls back
            // through GetStateSourceElement. Before loading, this call only refreshes the states.
            RegisterEvents(newValue);
        }

        /// <summary>
        /// Null falls back to the resolved source. Handlers are attached only when the control is
        /// loaded and the source is a UIElement, yet the states are refreshed without transitions
        /// in every case.
        /// </summary>
        protected void RegisterEvents(DependencyObject uie)
        {
            if (uie == null) uie = GetStateSourceElement();
            if (IsLoaded)
                if (uie is UIElement) RegisterEventsOverride((UIElement)uie);
            UpdateVisualStates(false);
        }

        /// <summary>
        /// Unlike RegisterEvents, this detaches whether or not the control is loaded, so a source
        /// change before loading still removes handlers from the old source.
        /// </summary>
        protected void UnregisterEvents(DependencyObject uie)
        {
            if (uie == null) uie = GetStateSourceElement();
            if (uie is UIElement) UnregisterEventsOverride((UIElement)uie);
            UpdateVisualStates(false);
        }

        /// <summary>
        /// Mouse, enable, selection, focus, pressed and toggle-check changes refresh the states.
        /// </summary>
        protected virtual void RegisterEventsOverride(UIElement uie)
        {
            uie.MouseEnter += uie_MouseEnterLeave;
            uie.MouseLeave += uie_MouseEnterLeave;
            uie.IsEnabledChanged += uie_IsEnabledChanged;
            // IsSelected is an attached property of Selector, so it is watched on every source,
            // not only on selector items.
            s_isSelectedDescriptor.AddValueChanged(uie, OnSelectedChanged);
            uie.GotFocus += OnSourceStateChanged;
            uie.LostFocus += OnSourceStateChanged;
            // The ButtonBase and ToggleButton checks here mirror those in
            // UnregisterEventsOverride. An override must keep both lists in step so every handler
            // comes off again.
            if (uie is ButtonBase) s_isPressedDescriptor.AddValueChanged(uie, OnSourceStateChanged);
            if (uie is ToggleButton) s_isCheckedDescriptor.AddValueChanged(uie, OnSourceStateChanged);
        }

        protected virtual void UnregisterEventsOverride(UIElement uie)
        {
            uie.MouseEnter -= uie_MouseEnterLeave;
            uie.MouseLeave -= uie_MouseEnterLeave;
            uie.IsEnabledChanged -= uie_IsEnabledChanged;
            s_isSelectedDescriptor.RemoveValueChanged(uie, OnSelectedChanged);
            uie.GotFocus -= OnSourceStateChanged;
            uie.LostFocus -= OnSourceStateChanged;
            if (uie is ButtonBase) s_isPressedDescriptor.RemoveValueChanged(uie, OnSourceStateChanged);
            if (uie is ToggleButton) s_isCheckedDescriptor.RemoveValueChanged(uie, OnSourceStateChanged);
        }

        /// <summary>
        /// Shared by the focus events and by the IsPressed and IsChecked descriptor callbacks;
        /// every source change refreshes with transitions.
        /// </summary>
        private void OnSourceStateChanged(object sender, EventArgs e)
        {
            UpdateVisualStates(true);
        }

        private void uie_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualStates(true);
        }

        private void uie_MouseEnterLeave(object sender, MouseEventArgs e)
        {
            UpdateVisualStates(true);
        }

        private void OnSelectedChanged(object sender, EventArgs e)
        {
            UpdateVisualStates(true);
        }

        /// <summary>
        /// A change to any one of the four state properties reapplies all four groups, not only the
        /// changed one.
        /// </summary>
        private static void VisualStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixVisualStateDecorator)sender).UpdateVisualStates(true);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A newly applied template starts in the current states without animating into them.
            UpdateVisualStates(false);
        }

        /// <summary>
        /// Each group resolves its state and calls GoToState. child and lookupState are shared
        /// across groups, so the source element is looked up at most once per update.
        /// </summary>
        protected virtual void UpdateVisualStates(bool useTransactions)
        {
            // Both stay unset until the first Automatic group needs the source. Groups with an
            // explicit state never trigger the lookup.
            UIElement child = null;
            int lookupState = 0;

            EVisualCommonStates commonState = CommonState;
            if (commonState == EVisualCommonStates.Automatic)
            {
                // The order sets precedence: Disabled over Pressed over MouseOver over Normal. A
                // disabled button that reports IsPressed therefore shows Disabled, and Pressed is
                // considered only for ButtonBase sources.
                commonState = EVisualCommonStates.Normal;

                if (GetStateSourceElement(ref child, ref lookupState))
                {
                    if (!child.IsEnabled) commonState = EVisualCommonStates.Disabled;
                    else if (child is ButtonBase && ((ButtonBase)child).IsPressed) commonState = EVisualCommonStates.Pressed;
                    else if (child.IsMouseOver) commonState = EVisualCommonStates.MouseOver;
                }
            }
            GotoState(commonState.ToString(), useTransactions);

            EVisualFocusStates focusState = FocusState;
            // Automatic focus starts from Unfocused.
            if (focusState == EVisualFocusStates.Automatic)
            {
                focusState = EVisualFocusStates.Unfocused;
                if (GetStateSourceElement(ref child, ref lookupState))
                {
                    // IsFocused reflects focus on the source element itself, so focus on one of
                    // its descendants leaves the group at Unfocused.
                    if (child.IsFocused) focusState = EVisualFocusStates.Focused;
                }
            }
            GotoState(focusState.ToString(), useTransactions);

            EVisualCheckStates checkState = CheckState;
            if (checkState == EVisualCheckStates.Automatic)
            {
                checkState = EVisualCheckStates.Unchecked;
                if (GetStateSourceElement(ref child, ref lookupState))
                {
                    ToggleButton toggleButton = child as ToggleButton;
                    if (toggleButton != null)
                    {
                        // A null IsChecked maps to Indeterminate. For non-toggle sources, or when
                        // IsChecked is false, Unchecked is kept as the state.
                        if (!toggleButton.IsChecked.HasValue) checkState = EVisualCheckStates.Indeterminate;
                        else if (toggleButton.IsChecked.Value) checkState = EVisualCheckStates.Checked;
                    }
                }
            }
            GotoState(checkState.ToString(), useTransactions);

            EVisualSelectionStates selectionState = SelectionState;
            if (selectionState == EVisualSelectionStates.Automatic)
            {
                selectionState = EVisualSelectionStates.Unselected;
                if (GetStateSourceElement(ref child, ref lookupState))
                {
                    // The attached IsSelected is read on any source. An element that never had it
                    // set reads the default false and stays Unselected.
                    if (Selector.GetIsSelected(child)) selectionState = EVisualSelectionStates.Selected;
                }
            }
            GotoState(selectionState.ToString(), useTransactions);
        }

        /// <summary>
        /// lookupState is 0 when not yet looked up, 1 when a child was found, and 2 when none was
        /// found.
        /// </summary>
        private bool GetStateSourceElement(ref UIElement child, ref int lookupState)
        {
            // Example: with no content and no StateSourceElement, the first Automatic group gets
            // null and stores 2. The later groups then return false at once and keep their
            // fallback states.
            if (lookupState == 0)
            {
                child = GetStateSourceElement();
                lookupState = child != null ? 1 : 2;
            }

            return lookupState == 1;
        }

        /// <summary>
        /// Returns StateSourceElement when it is a UIElement. A non-UIElement value is passed over
        /// in favour of the first logical child, and null comes back when that child is missing or,
        /// like string content, is not a UIElement.
        /// </summary>
        protected virtual UIElement GetStateSourceElement()
        {
            var fe = StateSourceElement as UIElement;
            if (fe != null) return fe;

            var enumerator = LogicalChildren;
            if (enumerator != null && enumerator.MoveNext())
            {
                return enumerator.Current as UIElement;
            }


            return null;
        }

        private void GotoState(string state, bool useTransitions)
        {
            // GoToState returns false when the template has no such state. That result is dropped,
            // so a template may define only some of the states.
            VisualStateManager.GoToState(this, state, useTransitions);
        }
    }
}
