using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	/// <summary>
	/// A multi converter to check if a value is null. If not you get the value back. This is helpful if you want to
	/// choose not not null value.
	/// </summary>
	public class LanreLixNotNullMultiConverter : MarkupExtension, IMultiValueConverter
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

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Returns the first value, in binding order, that is neither null nor UnsetValue. For
      // example, {null, Unset, "A", "B"} gives "A".
      for (int i = 0; i < values.Length; i++)
      {
        object value = values[i];
        if (value != null && !(value == DependencyProperty.UnsetValue))
          return value;
      }
      // No usable value, including an empty array, gives UnsetValue so the MultiBinding's
      // FallbackValue applies.
      return DependencyProperty.UnsetValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }


    #endregion Methods
  }

  /// <summary>
  /// A multi value converter that implements the Math.Or function.
  /// </summary>
  public class LanreLixOrConverter : MarkupExtension, IMultiValueConverter
  {
    #region Properties

    /// <summary>
    /// Gets or sets the result converter.
    /// </summary>
    public IValueConverter ResultConverter { get; set; }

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
      return this;
    }

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      bool bResult = false;
      // Only a boxed true counts. Non-bool values and UnsetValue count as false, and an empty
      // array gives false.
      foreach (var iValue in values)
      {
        if (iValue is bool && (bool)iValue)
        {
          bResult = true;
          break;
        }
      }
      // The boolean result can be passed on, for example to a visibility converter, with the same
      // target type and parameter.
      if (ResultConverter != null)
        return ResultConverter.Convert(bResult, targetType, parameter, culture);
      return bResult;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion Methods
  }
}
