using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	/// <summary>
	/// One way converter that converts Null or empty string to <see cref="Visibility.Collapsed"/>.
	/// </summary>
	public class LanreLixStringToVisibilityConverter : MarkupExtension, IValueConverter
  {
    #region Methods

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    ///     value of the target property for this markup extension.
    /// </summary>
    /// <returns>An object value to set on the property where the extension is applied.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var text = value as string;
      // Collapsed, not Hidden, so empty text takes no layout space. Non-string values also
      // collapse, while whitespace stays visible.
      return string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion Methods
  }
}
