using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	/// <summary>
	/// One way only converter that converts a string if it is not empty to true otherwise false.
	/// </summary>
	public class LanreLixStringToBooleanConverter : MarkupExtension, IValueConverter
  {
    #region Methods

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    ///     value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>An object value to set on the property where the extension is applied.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // A non-string value gives false because the "as" cast yields null. Whitespace such as " "
      // gives true.
      return !string.IsNullOrEmpty(value as string);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion Methods
  }
}
