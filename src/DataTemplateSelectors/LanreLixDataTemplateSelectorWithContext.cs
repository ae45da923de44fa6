using System.Windows;
using System.Windows.Controls;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
    /// <summary>
    /// Hands a plain template selection on to an <see cref="SiIDataTemplateSelector"/> together with the resource context captured at parse time.
    /// </summary>
    public partial class LanreLixDataTemplateSelectorWithContext : DataTemplateSelector
    {
        #region Constructors

        public LanreLixDataTemplateSelectorWithContext(SiIDataTemplateSelector dataTemplateSelector, SiIResourceSelectorContext resourceSelectorContext)
        {
            _dataTemplateSelector = dataTemplateSelector;
            _resourceSelectorContext = resourceSelectorContext;
        }
        #endregion

        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return _dataTemplateSelector.SelectTemplate(item, container, _resourceSelectorContext);
        }
        #endregion
    }
}
