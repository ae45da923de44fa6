/*
 * Lays out items in LanreLixSelectionListItem containers on a StackPanel by default and exposes
 * itself to UI automation through LanreLixItemsControlAutomationPeer. Each item that is a
 * DependencyObject is passed to its container's PrepareForItem before the standard container
 * preparation.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Base;

namespace FenraNo.SelectionList
{
    /// <summary>
    /// Items control whose containers are always LanreLixSelectionListItem; items that are already such
    /// containers are used as they are.
    /// </summary>
    public class LanreLixSelectionList : ItemsControl
    {
        private static readonly ItemsPanelTemplate defaultItemsPanelTemplate;

        static LanreLixSelectionList()
        {
#pragma warning disable 612,618
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixSelectionList),
                                                     new FrameworkPropertyMetadata(typeof(LanreLixSelectionList)));
#pragma warning restore 612,618

            // The panel is named PART_SelectionListItemsPanel and built once in the static
            // constructor, so every list shares this template unless ItemsPanel is set.
            var factory = new FrameworkElementFactory(typeof(StackPanel));
            factory.SetValue(NameProperty, "PART_SelectionListItemsPanel");
            defaultItemsPanelTemplate = new ItemsPanelTemplate(factory);

            // Overriding the metadata changes the ItemsPanel default only for this type and its
            // subclasses.
            ItemsPanelProperty.OverrideMetadata(typeof(LanreLixSelectionList), new FrameworkPropertyMetadata(defaultItemsPanelTemplate));
        }

        #region AutomationPeers
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LanreLixItemsControlAutomationPeer(this);
        }
        #endregion

        #region ItemContainerGenerator

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LanreLixSelectionListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is LanreLixSelectionListItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Plain data items skip PrepareForItem and reach the container only through the base
            // call.
            var cItem = element as LanreLixSelectionListItem;
            if (cItem != null)
            {
                var depObj = item as DependencyObject;
                if (depObj != null)
                    cItem.PrepareForItem(depObj);
            }

            base.PrepareContainerForItemOverride(element, item);
        }
        #endregion

        #region HasOptionalItems
        /// <summary>
        /// Read-only: the private key means only this class can set it, and it starts as false.
        /// </summary>
        private static readonly DependencyPropertyKey HasOptionalItemsPropertyKey = DependencyProperty.RegisterReadOnly("HasOptionalItems", typeof(bool), typeof(LanreLixSelectionList), new PropertyMetadata(false));
        public static readonly DependencyProperty HasOptionalItemsProperty = HasOptionalItemsPropertyKey.DependencyProperty;

        public bool HasOptionalItems
        {
            get { return (bool)GetValue(HasOptionalItemsPropertyKey.DependencyProperty); }
            private set { SetValue(HasOptionalItemsPropertyKey, value); }
        }
        #endregion
    }
}
