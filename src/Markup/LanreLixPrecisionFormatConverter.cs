using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	/// <summary>
	/// Multi Value Converter that formats a value with a given precision and an optional unit.
	/// A leading boolean value can switch the output off.
	/// </summary>
	public class LanreLixPrecisionFormatConverter : MarkupExtension, IMultiValueConverter
  {
    #region Methods

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string format;
      // values[0] is an optional bool switch, values[1] the decimal count, values[2] the number
      // and values[3] an optional unit. At least three values are needed. For example, {true, 2,
      // 3.14159, "mm"} gives "3.14 mm".
      object[] parameters = new object[values.Length-1];
      for (int i = 0; i < values.Length-1; i++ )
      {
        parameters[i] = values[i + 1];
      }
      // Without a precision, the value uses its default ToString formatting.
      if (parameters[0] == null || parameters[0] == DependencyProperty.UnsetValue )
      {
        format = "{1}" + (parameters.Length == 3 ? " {2}" : string.Empty);
      }
      else
      {
        // The precision is appended as text, so 2 becomes "{1:F2}".
        format = "{1:F" + parameters[0] + "}" + (parameters.Length == 3 ? " {2}" : string.Empty);
      }
      // if check is used on the left : evaluate the value
      if(values[0] is bool)
      {
        // False blanks the output. A first value that is not a bool, such as UnsetValue, does not
        // block formatting.
        if((bool) values[0])
        {
          return string.Format(format, parameters);
        }
        else
        {
          return string.Empty;
        }
      }
      // otherwise return value
      return string.Format(format, parameters);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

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

    #endregion Methods
  }
}
