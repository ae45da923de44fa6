/*
 * Extends the WPF menu so it tracks which submenu item is open, how deep that item sits, and which
 * item the pointer is over. The SubmenuOpened and SubmenuClosed routed events update
 * OpenSubMenuItem. Its change callback recomputes OpenSubMenuLevel, which switches the visual
 * state, and clears the cached popup element that OnMouseMove uses to resolve MouseOverItem. After
 * each open or close, UpdateSiblingsEnabled walks the open chain and, when
 * CanOpenNextSubMenuDirect is false, lets only the open item at each level keep CanOpenSubMenu.
 * Item containers call OnSelectionChanged to keep CurrentSelection up to date.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace FenraNo
{
    public class LanreLixMenu : Menu
    {
        /// <summary>
        /// Popup element of OpenSubMenuItem found by OnMouseMove, or the item itself when its
        /// template has no PART_Popup. It is reset to null whenever OpenSubMenuItem changes, so it
        /// is looked up again for the new item.
        /// </summary>
        private FrameworkElement _popupCache;

        public LanreLixMenu()
        {
            // Registered on the menu so that open and close events bubbling up from items at any
            // depth arrive here; OriginalSource is the item whose submenu changed.
            AddHandler(MenuItem.SubmenuOpenedEvent, new RoutedEventHandler(LanreLixMenu_SubmenuOpened));
            AddHandler(MenuItem.SubmenuClosedEvent, new RoutedEventHandler(LanreLixMenu_SubmenuClosed));
        }

        void LanreLixMenu_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            var mi = e.OriginalSource as MenuItem;
            // A close of any item other than the tracked one leaves OpenSubMenuItem unchanged.
            if (mi != null && mi == OpenSubMenuItem)
            {
                // Climbs container parents to the nearest one whose submenu is still open. With
                // levels 1 and 2 open and level 3 closing, the tracked item becomes the level-2
                // item. Reaching the menu yields null and level 0.
                for (; ; )
                {
                    mi = ItemsControl.ItemsControlFromItemContainer(mi) as MenuItem;
                    if (mi == null || mi.IsSubmenuOpen)
                    {
                        OpenSubMenuItem = mi;
                        break;
                    }
                }
            }
            // Called with init false after every close, so only the chain of open items is
            // visited.
            UpdateSiblingsEnabled(this, CanOpenNextSubMenuDirect, false);
        }

        void LanreLixMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // The most recently opened item becomes the tracked one, whatever its depth.
            OpenSubMenuItem = e.OriginalSource as MenuItem;
            UpdateSiblingsEnabled(this, CanOpenNextSubMenuDirect, false);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }


        /// <summary>
        /// Items get LanreLixMenuItem containers, which UpdateSiblingsEnabled needs in order to set
        /// CanOpenSubMenu.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LanreLixMenuItem();
        }
        #region IsSubmenuOpenOnMouseEnter
        /// <summary>
        /// Read by OnMouseMove to decide whether mouse capture may be released when the pointer is
        /// outside the menu.
        /// </summary>
        public static readonly DependencyProperty IsSubmenuOpenOnMouseEnterProperty = DependencyProperty.Register("IsSubmenuOpenOnMouseEnter", typeof(bool), typeof(LanreLixMenu), new FrameworkPropertyMetadata(false));
        [Description("Holt oder setzt ein Flag das Sagt dass das auf MouseEnter das SubMenü geöffnet wird.")]
        public bool IsSubmenuOpenOnMouseEnter
        {
            get { return (bool)GetValue(IsSubmenuOpenOnMouseEnterProperty); }
            set { SetValue(IsSubmenuOpenOnMouseEnterProperty, value); }
        }
        #endregion IsSubmenuOpenOnMouseEnter

        #region SubmenuOpenDelay
        public static readonly DependencyProperty SubmenuOpenDelayProperty = DependencyProperty.Register("SubmenuOpenDelay", typeof(int), typeof(LanreLixMenu), new FrameworkPropertyMetadata(0));
        [Description("Open-Verzögerung in Millisekunden")]
        public int SubmenuOpenDelay
        {
            get { return (int)GetValue(SubmenuOpenDelayProperty); }
            set { SetValue(SubmenuOpenDelayProperty, value); }
        }
        #endregion

        #region OpenSubMenuLevel
        /// <summary>
        /// Depth of the open submenu item, 0 when none is open. Each change moves the menu to the
        /// visual state SubMenuLevel followed by the number, e.g. SubMenuLevel2.
        /// </summary>
        private static readonly DependencyPropertyKey OpenSubMenuLevelPropertyKey = DependencyProperty.RegisterReadOnly("OpenSubMenuLevel", typeof(int), typeof(LanreLixMenu), new PropertyMetadata(0, (sender, args) =>
        {
            VisualStateManager.GoToState((LanreLixMenu)sender, "SubMenuLevel" + args.NewValue, true);
        }));

        public static readonly DependencyProperty OpenSubMenuLevelProperty = OpenSubMenuLevelPropertyKey.DependencyProperty;
        public int OpenSubMenuLevel
        {
            get { return (int)GetValue(OpenSubMenuLevelPropertyKey.DependencyProperty); }
            private set { SetValue(OpenSubMenuLevelPropertyKey, value); }
        }
        #endregion OpenSubMenuLevel

        #region OpenSubMenuItem
        /// <summary>
        /// Setting this recomputes OpenSubMenuLevel through the change callback, which runs only
        /// when the item actually differs.
        /// </summary>
        private static readonly DependencyPropertyKey OpenSubMenuItemPropertyKey = DependencyProperty.RegisterReadOnly("OpenSubMenuItem", typeof(MenuItem), typeof(LanreLixMenu), new PropertyMetadata(null, (sender, args) =>
        {
            ((LanreLixMenu)sender).SetOpenSubMenuLevel((MenuItem)args.NewValue);
        }));

        public static readonly DependencyProperty OpenSubMenuItemProperty = OpenSubMenuItemPropertyKey.DependencyProperty;
        public MenuItem OpenSubMenuItem
        {
            get { return (MenuItem)GetValue(OpenSubMenuItemPropertyKey.DependencyProperty); }
            private set { SetValue(OpenSubMenuItemPropertyKey, value); }
        }
        #endregion OpenSubMenuItem

        #region CanOpenNextSubMenuDirect
        /// <summary>
        /// With the default of true, every item may open its submenu. When false, only the
        /// currently open item at each level keeps CanOpenSubMenu.
        /// </summary>
        public static readonly DependencyProperty CanOpenNextSubMenuDirectProperty = DependencyProperty.Register("CanOpenNextSubMenuDirect", typeof(bool), typeof(LanreLixMenu), new FrameworkPropertyMetadata(true, OnCanOpenNextSubMenuDirectPropertyChanged));
        [Description("Holt oder setzt ein Flag das angibt ob ein Geschwister-Element sich direkt öffnen darf, wenn das zur Zeit geöffnete sich auf gleicher Ebene befindet.")]
        public bool CanOpenNextSubMenuDirect
        {
            get { return (bool)GetValue(CanOpenNextSubMenuDirectProperty); }
            set { SetValue(CanOpenNextSubMenuDirectProperty, value); }
        }

        private static void OnCanOpenNextSubMenuDirectPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var menu = (LanreLixMenu)sender;
            // Passes init true so the recursion resets every nested container, including closed
            // ones, not only the open chain.
            UpdateSiblingsEnabled(menu, menu.CanOpenNextSubMenuDirect, true);
        }

        /// <summary>
        /// Works on one level at a time. It finds the open container with the highest index, gives
        /// only that one CanOpenSubMenu, and recurses into it. When nothing is open, or direct
        /// opening is allowed, every LanreLixMenuItem on the level gets CanOpenSubMenu true.
        /// Containers that are not LanreLixMenuItem are skipped.
        /// </summary>
        internal static void UpdateSiblingsEnabled(ItemsControl subMenu, bool canOpenNextSubMenuDirect, bool init)
        {
            var items = subMenu.Items;
            var ig = subMenu.ItemContainerGenerator;

            MenuItem mi = null;
            int openIndex = -1;
            if (!canOpenNextSubMenuDirect)
            {
                // Scans from the end, so among several open items the last one wins.
                for (int i = items.Count; i >= 0; --i)
                {
                    var si = ig.ContainerFromIndex(i) as MenuItem;
                    if (si != null && si.IsSubmenuOpen)
                    {
                        mi = si;
                        openIndex = i;
                        break;
                    }
                }
            }
            if (mi != null)
            {
                for (int i = items.Count; i >= 0; --i)
                {
                    var si = ig.ContainerFromIndex(i) as LanreLixMenuItem;
                    if (si != null)
                        si.CanOpenSubMenu = (i == openIndex);
                }
                UpdateSiblingsEnabled(mi, canOpenNextSubMenuDirect, init);
            }
            else
            {
                for (int i = items.Count; i >= 0; --i)
                {
                    var si = ig.ContainerFromIndex(i) as LanreLixMenuItem;
                    if (si != null)
                    {
                        si.CanOpenSubMenu = true;
                        // Only on init does the reset descend into every child; otherwise nested
                        // levels under closed items keep their earlier values.
                        if (init)
                            UpdateSiblingsEnabled(si, canOpenNextSubMenuDirect, init);
                    }
                }
            }
        }
        #endregion CanOpenNextSubMenuDirect

        void SetOpenSubMenuLevel(MenuItem item)
        {
            _popupCache = null;
            OpenSubMenuLevel = GetSubMenuLevel(item);
        }
        /// <summary>
        /// Counts container steps up to the enclosing MenuBase: a top-level item whose parent is
        /// the menu gives 1, and its child gives 2. A null item, or one not inside any MenuBase,
        /// gives 0.
        /// </summary>
        int GetSubMenuLevel(MenuItem item)
        {
            ItemsControl ic = item;
            int count = 1;
            while (ic != null)
            {
                ic = ItemsControl.ItemsControlFromItemContainer(ic);
                if (ic is MenuBase)
                    return count;
                count++;
            }
            return 0;
        }


        #region CurrentSelection
        /// <summary>
        /// Read-only; written only through OnSelectionChanged.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentSelectionPropertyKey = DependencyProperty.RegisterReadOnly("CurrentSelection", typeof(MenuItem), typeof(LanreLixMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty CurrentSelectionProperty = CurrentSelectionPropertyKey.DependencyProperty;
        public MenuItem CurrentSelection
        {
            get { return (MenuItem)GetValue(CurrentSelectionPropertyKey.DependencyProperty); }
            private set { SetValue(CurrentSelectionPropertyKey, value); }
        }
        /// <summary>
        /// Called by item containers when their selection flag changes. A deselect clears
        /// CurrentSelection only if it still refers to that item, so a late deselect of the
        /// previous item does not wipe out a newer selection.
        /// </summary>
        internal void OnSelectionChanged(MenuItem item, bool value)
        {
            if (value)
            {
                CurrentSelection = item;
            }
            else if (CurrentSelection == item)
            {
                CurrentSelection = null;
            }
        }
        #endregion CurrentSelection

        /// <summary>
        /// Climbs from the open item to its top-level ancestor and closes that item's submenu; does
        /// nothing when OpenSubMenuItem is null.
        /// </summary>
        public void CloseSubMenu()
        {
            var item = OpenSubMenuItem;
            MenuItem si = item;
            while (si != null)
            {
                // Each step goes from the current item to its parent container. The loop ends once
                // the parent is not a MenuItem, leaving item at the top level.
                si = ItemsControl.ItemsControlFromItemContainer(item) as MenuItem;
                if (si != null)
                    item = si;
            }
            if (item != null)
                item.IsSubmenuOpen = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var p = e.MouseDevice.GetPosition(this);
            HitTestResult hr = VisualTreeHelper.HitTest(this, p);
            if (hr != null)
            {
                // The area checked is the open item's PART_Popup, else the open item itself, else
                // the whole menu when nothing is open. Hits outside it clear MouseOverItem.
                FrameworkElement popup = _popupCache;
                if (popup == null)
                {
                    var openItem = OpenSubMenuItem;
                    if (openItem != null)
                    {
                        _popupCache = openItem.Template.FindName("PART_Popup", openItem) as FrameworkElement;
                        popup = _popupCache ?? openItem;
                        _popupCache = popup;
                    }
                }

                popup = popup ?? this;
                if (popup.IsAncestorOf(hr.VisualHit))
                {
                    var si = LanreLixVisualTreeTools.FindParent<MenuItem>(hr.VisualHit, true);
                    ItemsControl ic = si;
                    // Walks up from the hit item, keeping in si the last item visited, and stops
                    // at the first item whose submenu is open. si then becomes that item's child
                    // on the path, or null when the hit item is itself open. Reaching the menu
                    // leaves si at the top-level item. E.g. with A and its child B open, pointing
                    // at B gives null, and pointing at a sibling of B gives that sibling.
                    while (ic != null)
                    {
                        var mi = ic as MenuItem;
                        if (mi != null)
                        {
                            if (mi.IsSubmenuOpen)
                            {
                                if (mi == si)
                                    si = null;
                                break;
                            }
                            si = mi;
                        }
                        ic = ItemsControl.ItemsControlFromItemContainer(ic);
                        if (ic is MenuBase)
                            break;
                    }
                    MouseOverItem = si;
                }
                else
                    MouseOverItem = null;
            }


            #region MouseFocus
            // When the menu holds mouse capture and the pointer is over nothing, or over an
            // element outside the menu, capture is released. The exception is a captured
            // LanreLixMenuItem whose IsNotSliding is false.
            if (IsSubmenuOpenOnMouseEnter)
            {
                if (IsMouseCaptureWithin)
                {
                    var hit = InputHitTest(p);
                    if (hit == null ||
                        (hit != this && !this.IsAncestorOf((Visual)hit)))
                    {
                        var si = Mouse.Captured as LanreLixMenuItem;
                        if (si == null || (si != null && si.IsNotSliding))
                        {
                            Mouse.Capture(null);
                        }
                    }
                }
            }
            #endregion MouseFocus
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the menu clears the hovered item, since OnMouseMove no longer runs for this
            // pointer.
            MouseOverItem = null;
        }

        #region MouseOverItem
        /// <summary>
        /// Item under the pointer as resolved by OnMouseMove; null when the pointer is outside the
        /// checked area or has left the menu.
        /// </summary>
        private static readonly DependencyPropertyKey MouseOverItemPropertyKey = DependencyProperty.RegisterReadOnly("MouseOverItem", typeof(MenuItem), typeof(LanreLixMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty MouseOverItemProperty = MouseOverItemPropertyKey.DependencyProperty;
        public MenuItem MouseOverItem
        {
            get { return (MenuItem)GetValue(MouseOverItemPropertyKey.DependencyProperty); }
            private set { SetValue(MouseOverItemPropertyKey, value); }
        }
        #endregion MouseOverItem
    }
}
