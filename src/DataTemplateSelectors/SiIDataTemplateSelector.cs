using System.Windows;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
    /// <summary>
    /// A data template selector that can look up its templates in a resource selector context.
    /// </summary>
    public interface SiIDataTemplateSelector
    {
        /// <summary>
        /// Selects the template for <paramref name="item"/>; a null <paramref name="resourceSelectorContext"/> searches the application resources only.
        /// </summary>
        DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext);
    }
}
