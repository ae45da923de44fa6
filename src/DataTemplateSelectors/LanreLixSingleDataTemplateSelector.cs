/*
 * Returns a fixed Template when one is set; otherwise it looks up ResourceKey through
 * LanreLixDataTemplateManager using the resource selector context. Items rejected by the
 * FilterItemType test get null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
    public class LanreLixSingleDataTemplateSelector : DataTemplateSelector, SiIDataTemplateSelector
    {
        #region Constructors
        public LanreLixSingleDataTemplateSelector()
        {
        }

        public LanreLixSingleDataTemplateSelector(object resourceKey)
        {
            this.ResourceKey = resourceKey;
        }
        #endregion

        #region Properties

        public DataTemplate Template { get; set; }
        public object ResourceKey { get; set; }
        public Type FilterItemType { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return SelectTemplate(item, container, null);
        }

        public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
        {
            if (!LanreLixDataTemplateFilterSelector.CheckItemType(item, FilterItemType)) return null;
            // Template takes precedence over ResourceKey.
            if (Template != null) return Template;
            // A missing resource gives null, but a null ResourceKey makes the lookup throw
            // ArgumentNullException.
            return LanreLixDataTemplateManager.TryFindDataTemplate(ResourceKey, item, resourceSelectorContext, container);
        }
        #endregion
    }
}
