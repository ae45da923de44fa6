/*
 * A selectable content container that keeps its visual state in step with IsEnabled, IsSelected
 * and IsMouseOver. Each change routes through UpdateVisualStates, which picks a single state by
 * priority. Changes to the attached HasMouseOverEffect flag also route there. The flag is set on a
 * descendant and read lazily by scanning the item's children. The result is cached and the cache
 * is cleared on each layout pass and whenever the flag changes. Enabled-state and layout listeners
 * are attached only while the item is loaded.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.Windows.Automation.Peers;

namespace FenraNo.SelectionList
{
    public class LanreLixSelectionListItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty HasMouseOverEffectProperty;

        /// <summary>
        /// IsSelected is an ordinary property with a change callback. HasMouseOverEffect is
        /// attached and nullable, so null means not set. Overriding the default style key lets a
        /// theme style keyed by this type apply.
        /// </summary>
        static LanreLixSelectionListItem() 
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected",
                                                           typeof(bool),
                                                           typeof(LanreLixSelectionListItem),
                                                           new FrameworkPropertyMetadata(false, IsSelectedPropertyChanged));

            HasMouseOverEffectProperty = DependencyProperty.RegisterAttached("HasMouseOverEffect",
                                                               typeof(Nullable<bool>),
                                                               typeof(LanreLixSelectionListItem),
                                                               new FrameworkPropertyMetadata(null, HasMouseOverEffectPropertyChanged));


            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixSelectionListItem),
                    new FrameworkPropertyMetadata(typeof(LanreLixSelectionListItem)));
        }

        public LanreLixSelectionListItem()
        {
            // Loaded and Unloaded are forwarded to virtual methods so subclasses can extend the
            // setup and teardown.
            this.Loaded += (sender, e) => OnLoaded(e);
            this.Unloaded += (sender, e) => OnUnloaded(e);
        }

        protected virtual void OnLoaded(RoutedEventArgs e)
        {
            // These subscriptions are undone in OnUnloaded; the removal works because delegates
            // compare equal by method and target.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(LanreLixSelectionListItem_IsEnabledChanged);
            this.LayoutUpdated += new EventHandler(LanreLixSelectionListItem_LayoutUpdated);
            // The template is applied first so its visual state groups exist; transitions are off
            // so the initial state snaps into place.
            this.ApplyTemplate();
            UpdateVisualStates(false);
        }

        protected virtual void OnUnloaded(RoutedEventArgs e)
        {
            this.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(LanreLixSelectionListItem_IsEnabledChanged);
            this.LayoutUpdated -= new EventHandler(LanreLixSelectionListItem_LayoutUpdated);
        }


        private void LanreLixSelectionListItem_LayoutUpdated(object sender, EventArgs e)
        {
            // Dropping the cache makes the next HasMouseOverEffect read rescan descendants,
            // picking up children added by the template or by new content.
            _hasMouseOverEffect = null;
        }


        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void IsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixSelectionListItem c = sender as LanreLixSelectionListItem;
            if (c != null)
            {
                c.UpdateVisualStates(true);
            }
        }

        [Description("Bestimmt ob das Item ein MouseoverEffect hat. Wird an ein Child des LanreLixSelectionListItem angehängt.")]
        public static Nullable<bool> GetHasMouseOverEffect(DependencyObject obj)
        {
            return (Nullable<bool>)obj.GetValue(HasMouseOverEffectProperty);
        }

        public static void SetHasMouseOverEffect(DependencyObject obj, Nullable<bool> value)
        {
            obj.SetValue(HasMouseOverEffectProperty, value);
        }

        private static void HasMouseOverEffectPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The flag sits on a child, so the change is handed up to the owning item, which drops
            // its cache and refreshes.
            LanreLixSelectionListItem c = LanreLixVisualTreeTools.FindParent<LanreLixSelectionListItem>(sender, false);
            if (c != null)
            {
                c._hasMouseOverEffect = null;
                c.UpdateVisualStates(true);
            }
        }

        private void UpdateStyle()
        {
            // Prefers the owning list's ItemContainerStyle, falls back to its style selector, and
            // keeps the current style when neither yields one.
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(this);
            if (itemsControl != null)
            {
                // ItemContainerStyle
                Style style = itemsControl.ItemContainerStyle;
                if (style == null)
                {
                    // ItemContainerStyleSelector
                    StyleSelector styleSelector = itemsControl.ItemContainerStyleSelector;
                    if (styleSelector != null)
                        style = styleSelector.SelectStyle(itemsControl.ItemContainerGenerator.ItemFromContainer(this), this);
                }

                // If we found a new style, apply it
                if (style != null)
                    this.Style = style;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // IsMouseOver has no change callback here, so its changes are caught in this override
            // before the base handling runs.
            if (e.Property == UIElement.IsMouseOverProperty)
            {
                UpdateVisualStates(true);
            }
            base.OnPropertyChanged(e);
        }

        private void UpdateVisualStates(bool useTransitions)
        {
            // An item with no logical parent is not yet in a tree, so it switches states without
            // transitions.
            if (useTransitions && LogicalTreeHelper.GetParent(this) == null)
                useTransitions = false;

            // Disabled wins over Selected, which wins over MouseOver. For example, a hovered
            // selected item shows Selected, and a hovered item whose descendant set the flag false
            // shows Normal.
            if (!this.IsEnabled)
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            else if (IsSelected)
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            else if (this.IsMouseOver && HasMouseOverEffect)
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            else
                VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        private Nullable<bool> _hasMouseOverEffect = null;
        private bool HasMouseOverEffect
        {
            get
            {
                if (!_hasMouseOverEffect.HasValue)
                {
                    // The first descendant with a non-null value decides, in the order
                    // GetChildrenRecursive yields them.
                    foreach (DependencyObject o in LanreLixVisualTreeTools.GetChildrenRecursive(this))
                    {
                        Nullable<bool> val = GetHasMouseOverEffect(o);
                        if (val.HasValue)
                        {
                            _hasMouseOverEffect = val;
                            break;
                        }
                    }
                }
                // If no descendant sets the flag, true is cached, so the mouse-over effect is on
                // by default until the cache is cleared.
                if (!_hasMouseOverEffect.HasValue)
                    _hasMouseOverEffect = true;
                return _hasMouseOverEffect.Value;
            }
        }

        /// <summary>
        /// The item argument is not used; the state is refreshed without transitions.
        /// </summary>
        internal void PrepareForItem(DependencyObject item)
        {
            UpdateVisualStates(false);
        }

        private void LanreLixSelectionListItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualStates(true);
        }
    }
}
