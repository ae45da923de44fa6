/*
 * Keeps a checked-descendant flag on nested context menu items and a rectangle for placing their
 * submenu popup. When an item becomes checked, it raises the flag on its parent MenuItem, and a
 * raised flag keeps climbing through LanreLixContextMenuItem parents. Each change to Items rescans
 * the children for selected data items or already flagged child menu items. Each arrange pass
 * rebuilds PopupPlacementRect from the arranged size and PopupMargin. Generated containers are
 * also LanreLixContextMenuItem, so every nested level behaves the same.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Modified MenuItem that can be used within a LanreLixContextMenu.
	/// </summary>
	public class LanreLixContextMenuItem : MenuItem
	{
        /// <summary>
		/// Dependency Property for IsAnySubItemChecked
		/// </summary>
		public static readonly DependencyProperty IsAnySubItemCheckedProperty =
			DependencyProperty.Register(
			"IsAnySubItemChecked",
			typeof(Boolean),
			typeof(LanreLixContextMenuItem),
			new FrameworkPropertyMetadata(false));
		
		/// <summary>
		/// Determines if any subitem of this item is selected.<br />
		/// <see cref="IsAnySubItemCheckedProperty"/>
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Gibt an, ob eins der Unterelemente ausgewählt ist")]
		public Boolean IsAnySubItemChecked
		{
			get { return (Boolean)GetValue(IsAnySubItemCheckedProperty); }
			set
            {
                SetValue(IsAnySubItemCheckedProperty, value);
            }
		}

        /// <summary>
		/// Dependency Property for PopupMargin
		/// </summary>
		public static readonly DependencyProperty PopupMarginProperty =
			DependencyProperty.Register(
			"PopupMargin",
			typeof(Thickness),
			typeof(LanreLixContextMenuItem),
			new FrameworkPropertyMetadata(new Thickness(0.0)));
		
		/// <summary>
		/// Margin of the popup for subitems. This influences the placement of the popup<br />
		/// <see cref="PopupMarginProperty"/>
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Dieser Rand beeinflusst die Platzierung des Popups für das Untermenü, sofern vorhanden.")]
		public Thickness PopupMargin
		{
			get { return (Thickness)GetValue(PopupMarginProperty); }
			set
            {
                SetValue(PopupMarginProperty, value);
            }
		}

        /// <summary>
		/// Dependency Property for PopupPlacementRect
		/// </summary>
		public static readonly DependencyProperty PopupPlacementRectProperty =
			DependencyProperty.Register(
			"PopupPlacementRect",
			typeof(Rect),
			typeof(LanreLixContextMenuItem),
			new FrameworkPropertyMetadata(Rect.Empty));
		
		/// <summary>
		/// Rect, at whose edge the popup of the subitems will be placed (considering the PopupMargin). This influences the placement of the popup<br />
		/// <see cref="PopupPlacementRectProperty"/>
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Rect, an dessen Rand das Popup für das Untermenü unter Berücksichtigung von PopupMargin platziert wird.")]
		public Rect PopupPlacementRect
		{
			get { return (Rect)GetValue(PopupPlacementRectProperty); }
			// Outside code cannot set this through the CLR property. ArrangeOverride supplies the
			// value with SetCurrentValue after each arrange.
			private set
            {
                SetValue(PopupPlacementRectProperty, value);
            }
		}

        /// <summary>
        /// Makes WPF look up the theme style keyed by LanreLixContextMenuItem instead of the plain
        /// MenuItem style.
        /// </summary>
        static LanreLixContextMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixContextMenuItem),
                new FrameworkPropertyMetadata(typeof(LanreLixContextMenuItem)));
        }
        
        /// <summary>
		/// <see cref="ArrangeOverride"/>
		/// </summary>
		/// <param name="arrangeBounds"></param>
		/// <returns></returns>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			Size finalSize = base.ArrangeOverride(arrangeBounds);
			// The left and top margin become the rectangle's origin, and the right and bottom
			// margin shrink its size. For example, margin (4,4,6,6) and a final size of 200x30
			// give Rect(4, 4, 194, 24).
			this.SetCurrentValue(PopupPlacementRectProperty, new Rect(PopupMargin.Left, PopupMargin.Top,
				finalSize.Width - PopupMargin.Right,
				finalSize.Height - PopupMargin.Bottom));
			return finalSize;
		}

        /// <summary>
        /// Generated children are LanreLixContextMenuItem, so the flag propagation and placement
        /// logic apply at every submenu level.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LanreLixContextMenuItem();
        }

        /// <summary>
        /// An item that is already a LanreLixContextMenuItem is used directly as its own container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(Object item)
        {
            return item is LanreLixContextMenuItem;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The parent is flagged only when this item turns checked, and only if its logical
            // Parent is a MenuItem.
            if (e.Property == IsCheckedProperty)
            {
                if (Parent != null && Parent is MenuItem && IsChecked)
                {
                    (Parent as MenuItem).SetCurrentValue(IsAnySubItemCheckedProperty, IsChecked);
                }
            }
            else if (e.Property == IsAnySubItemCheckedProperty)
            {
                // The flag climbs through nested LanreLixContextMenuItem parents so every ancestor
                // reports a checked descendant.
                if (Parent != null && Parent is LanreLixContextMenuItem && IsAnySubItemChecked)
                {
                    (Parent as LanreLixContextMenuItem).SetCurrentValue(IsAnySubItemCheckedProperty, IsAnySubItemChecked);
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Any add, remove, replace or reset of Items triggers a fresh scan of the children.
            RefreshSubItemSelection();
        }

        private void RefreshSubItemSelection()
        {
            // Returns without touching the flag when there are no items.
            if (HasItems)
            {
                foreach (Object o in Items)
                {
                    if (o != null)
                    {
                        // Data items count when they are selected themselves or report a selected
                        // sub item. The first such item raises the flag and ends the scan.
                        if ((o is Base.SiISelectable && (o as Base.SiISelectable).IsSelected) ||
                            (o is Base.SiISelectableSubItems && (o as Base.SiISelectableSubItems).IsAnySubItemSelected))
                        {
                            this.SetCurrentValue(IsAnySubItemCheckedProperty, true);
                            break;
                        }
                        else if (o is LanreLixContextMenuItem && (o as LanreLixContextMenuItem).IsAnySubItemChecked)
                        {
                            (o as LanreLixContextMenuItem).RefreshSubItemSelection();
                            this.SetCurrentValue(IsAnySubItemCheckedProperty, true);
                            break;
                        }
                    }
                }
            }
        }
	}
}
