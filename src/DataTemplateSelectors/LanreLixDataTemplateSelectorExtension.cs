using System;
using System.Windows.Markup;
using System.Windows.Controls;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  /// Wraps a selector implementing SiIDataTemplateSelector with a resource context taken from the
  /// XAML service provider; other selectors are returned unchanged.
  /// </summary>
  public class LanreLixDataTemplateSelectorExtension : MarkupExtension
  {
    public LanreLixDataTemplateSelectorExtension()
    {
    }

    public LanreLixDataTemplateSelectorExtension(DataTemplateSelector dataTemplateSelector)
    {
      this.DataTemplateSelector = dataTemplateSelector;
    }

    /// <summary>
    /// Gets or sets the data template selector.
    /// </summary>
    /// <value>The data template selector.</value>
    [ConstructorArgument("dataTemplateSelector")]
    public DataTemplateSelector DataTemplateSelector { get; set; }

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>
    /// The object value to set on the property where the extension is applied.
    /// </returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      if (DataTemplateSelector is SiIDataTemplateSelector)
      {
        LanreLixResourceSelectorContext resourceSelectorContext;
        // When no context can be created the bare selector is returned, and its lookups fall back
        // to application resources.
        if (LanreLixResourceSelectorContext.CreateResourceSelectorContext(serviceProvider, out resourceSelectorContext, this.GetType()))
          return new LanreLixDataTemplateSelectorWithContext((SiIDataTemplateSelector)DataTemplateSelector, resourceSelectorContext);
      }
      return this.DataTemplateSelector;
    }
  }

  public partial class LanreLixDataTemplateSelectorWithContext
  {
    private readonly SiIDataTemplateSelector _dataTemplateSelector;
    private readonly SiIResourceSelectorContext _resourceSelectorContext;
  }
}
