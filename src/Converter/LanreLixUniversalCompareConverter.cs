/*
 * Compares a bound number against the converter parameter using the mode fixed at construction,
 * and returns the outcome as a boxed bool. Both sides are read through their string form with
 * double.TryParse in the current culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Vergleicht zwei Zahlen miteinander und gibt das Ergebnis zurück.
  /// </summary>
  public class LanreLixUniversalCompareConverter : MarkupExtension, IValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den Vergleichsmodus wieder.
    /// </summary>
    public CompareMode CurrentCompareMode
    { get; private set; }

    #endregion Properties

    #region Constructors

    public LanreLixUniversalCompareConverter(CompareMode currentCurrentCompareMode)
    {
      CurrentCompareMode = currentCurrentCompareMode;
    }

    #endregion Constructors

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    #endregion MarkupExtension

    #region IValueConverter

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object result = false;
      double leftValue = double.NaN;
      double rightValue = double.NaN;
      if (value != null)
      {
        // A failed parse sets leftValue to 0 rather than leaving NaN, so non-numeric text compares
        // as zero. Only a null input, or text that parses as NaN, keeps NaN.
        double.TryParse(value.ToString(), out leftValue);
      }
      if (parameter != null)
      {
        double.TryParse(parameter.ToString(), out rightValue);
      }
      
      // With NaN on either side, for example a null parameter, the result stays false for every
      // mode.
      if (!double.IsNaN(leftValue) && !double.IsNaN(rightValue))
      {
        // A mode without a case leaves the default false. Example: value 5, parameter "10" and
        // LesserThan give true.
        switch(CurrentCompareMode)
        {
          case CompareMode.LesserThan:
            result = leftValue < rightValue;
            break;
          
          case CompareMode.GreaterThan:
            result = leftValue > rightValue;
            break;
          
          case CompareMode.LesserThanEqual:
            result = leftValue <= rightValue;
            break;
          
          case CompareMode.GreaterThanEqual:
            result = leftValue >= rightValue;
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Backward conversion always gives null.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }

    #endregion IValueConverter
  }
}
