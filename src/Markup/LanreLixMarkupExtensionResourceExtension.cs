using System;
using System.Windows;
using System.Windows.Markup;
using FenraNo.Manager;

namespace FenraNo.Markup
{
	/// <summary>
	/// This <see cref="MarkupExtension"/> looks up a resource like the Microsoft DynamicResource but it
	/// additional checks if a translation is possible by using the <see cref="LanreLixLanguageManager"/>.
	/// </summary>
	public class LanreLixMarkupExtensionResourceExtension : MarkupExtension
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the LanreLixMarkupExtensionResourceExtension class.
    /// </summary>
    public LanreLixMarkupExtensionResourceExtension()
    {
    }

    /// <summary>
    /// Initializes a new instance of the LanreLixMarkupExtensionResourceExtension class using a 
    /// specific resource key value.
    /// </summary>
    /// <param name="resourceKey">The resource key object used to identify the value.</param>
    public LanreLixMarkupExtensionResourceExtension(object resourceKey)
    {
      ResourceKey = resourceKey;
    }

    #endregion Constructors

    #region Properties
    /// <summary>
    /// Gets or sets a key that is used for a resource lookup. 
    /// </summary>
    /// <value>The key used for the lookup.</value>
    [ConstructorArgument("resourceKey")]
    public object ResourceKey
    {
      get;
      set;
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    ///     value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>An object value to set on the property where the extension is applied.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Text IDs are translated first. A null translation falls through to the resource lookup.
      var skey = ResourceKey as string;
      if(skey != null)
      {
        if(skey.StartsWith("IDS", StringComparison.OrdinalIgnoreCase))
        {
          string tkey = LanreLixLanguageManager.TranslateString(skey, "");
          if(tkey != null)
            return tkey;
        }
      }

      // The lookup runs once and only at application level, so later resource changes do not reach
      // the target.
      object resource = Application.Current.TryFindResource(ResourceKey);
      if(resource != null)
      {
        // A stored markup extension, such as a Binding, is evaluated with the same service
        // provider instead of being assigned as an object.
        var me = resource as MarkupExtension;
        if(me != null)
          return me.ProvideValue(serviceProvider);
        return resource;
      }

      // else use the current value of the target property
      return LanreLixMarkupHelper.GetPropertyValue(this, serviceProvider);
    }
    #endregion Methods
  }
}
