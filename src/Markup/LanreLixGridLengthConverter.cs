using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
  /// <summary>
  /// Double to gridlength converter
  /// </summary>
  public class LanreLixGridLengthConverter : MarkupExtension, IValueConverter
  {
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
      if (value is double)
      {
        // NaN stands for "take the remaining space" and becomes 1*. Any other double is pixels, so
        // 120 becomes 120 px. Null and non-doubles throw.
        if (Double.IsNaN((double) value))
          return new GridLength(1.0, GridUnitType.Star);
        return new GridLength((double) value, GridUnitType.Pixel);
      }
      throw new InvalidCastException("Cannot cast value to double");
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Unboxing throws if the value is not a GridLength. Star and Auto both come back as NaN, so
      // 2* returns as 1*.
      var length = (GridLength)value;
      if (length.IsAbsolute)
        return length.Value;
      return Double.NaN;
    }
  }
}
