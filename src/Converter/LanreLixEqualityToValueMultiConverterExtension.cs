using FenraNo.Markup;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Returns <see cref="TrueValue"/> or <see cref="FalseValue"/> based on the equality of all input values.
  /// </summary>
  /// <remarks>If <see cref="CompareValue"/> is null and <see cref="UseCompareValueIfNull"/> is false, the input values are compared to the first input value.
  /// Otherwise all input values are compared to <see cref="CompareValue"/>, even if it is null. This is useful for e.g. two mutually exclusive collections
  /// with multi-binding on <see cref="IList.Count"/>.</remarks>
  public class LanreLixEqualityToValueMultiConverterExtension : MarkupExtension, IMultiValueConverter
  {
    #region Properties

    /// <summary>
    /// A custom value that is used to compare all values. If it is null (the default) and <see cref="UseCompareValueIfNull"/> is false,
    /// then all the values must match values[0].
    /// </summary>
    [DefaultValue(null)]
    public Object CompareValue { get; set; }

    /// <summary>
    /// If set to true then <see cref="CompareValue"/> is used for the comparison even if it is null.
    /// </summary>
    [DefaultValue(false)]
    public bool UseCompareValueIfNull { get; set; }

    /// <summary>
    /// The value that is returned if the input values are not equal.
    /// </summary>
    [DefaultValue(false)]
    public Object FalseValue { get; set; }

    /// <summary>
    /// The value that is returned if the input values are equal.
    /// </summary>
    [DefaultValue(true)]
    public Object TrueValue { get; set; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// The defaults match the DefaultValue attributes, so XAML that leaves out the properties gets
    /// true/false output and compares against values[0].
    /// </summary>
    public LanreLixEqualityToValueMultiConverterExtension()
    {
      CompareValue = null;
      UseCompareValueIfNull = false;
      TrueValue = true;
      FalseValue = false;
    }

    #endregion Constructors

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    #endregion MarkupExtension

    #region IMultiValueConverter

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // An empty array gives UnsetValue rather than TrueValue, even though All() would be
      // vacuously true.
      if (values == null || values.Length == 0)
      {
        return DependencyProperty.UnsetValue;
      }

      object cmpVal;
      // A null CompareValue is used only when UseCompareValueIfNull is set. Example: with it set,
      // {null, null} gives TrueValue.
      bool isCmpValValid = (CompareValue != null || UseCompareValueIfNull);
      if (isCmpValValid)
      {
        cmpVal = CompareValue;
      }
      else
      {
        // if CompareValue has not been set, the first value must be equal to all other values
        cmpVal = values[0];
      }

      // all values must match the CompareValue
      var retVal = values.All(value => Object.Equals(value, cmpVal)) ? this.TrueValue : this.FalseValue;

      // if the targetType is a value type, the retVal must not be null or must be assignable to targetType
      if (retVal == null && targetType.IsValueType || retVal != null && !targetType.IsAssignableFrom(retVal.GetType()))
      {
        // The result goes through LanreLixTargetTypeConverter when it is null for a value type or has
        // the wrong type. Example: TrueValue set to the string "Visible" for a Visibility target.
        return LanreLixTargetTypeConverter.Convert(retVal, targetType, null);
      }
      return retVal;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion IMultiValueConverter
  }
}
