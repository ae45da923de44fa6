/*
 * Combines several bound values into one bool under the mode given to the constructor: OR, AND or
 * XOR, each optionally inverted to give NOR, NAND and XNOR. Convert picks a comparator delegate
 * and an invert flag. GetBool then folds the values left to right through that comparator. Any
 * value that is not a bool counts as false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Kombiniert mehrere Daten mit logischen Verknüpfungen und gibt das Ergebnis zurück.
  /// </summary>
  public class LanreLixUniversalBoolMultiConverterExtension : MarkupExtension, IMultiValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den aktuellen Modus des Konverters wieder.
    /// </summary>
    public BoolMultiConverterMode CurrentBoolMultiConverterMode
    { get; private set; }

    #endregion Properties

    #region Comparators

    private Func<bool, bool, bool> ORComparator = new Func<bool, bool, bool>((left, right) =>
    {
      return left | right;
    });

    private Func<bool, bool, bool> XORComparator = new Func<bool, bool, bool>((left, right) =>
    {
      return left ^ right;
    });

    private Func<bool, bool, bool> ANDComparator = new Func<bool, bool, bool>((left, right) =>
    {
      return left & right;
    });

    #endregion Comparators

    #region Constructors

    public LanreLixUniversalBoolMultiConverterExtension(BoolMultiConverterMode currentBoolMultiConverterMode)
    {
      CurrentBoolMultiConverterMode = currentBoolMultiConverterMode;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Left fold starting from values[0]. For example, XOR over true, true, true gives
    /// (true^true)^true = true, so XOR is true for an odd number of true values. An empty array
    /// folds to false, which NOR, NAND and XNOR invert to true.
    /// </summary>
    private bool GetBool(object[] values, Func<bool, bool, bool> comparator, bool invertResult)
    {
      bool result = false;
      if (values != null && comparator != null)
      {
        bool tempValue = false;
        // A non-bool first value, such as null or DependencyProperty.UnsetValue while bindings
        // initialise, starts the fold at false.
        if (values.Length > 0 && values[0] is bool)
        {
          tempValue = (bool)values[0];
        }
        for (int i = 1; i < values.Length; i++)
        {
          bool rightValue = false;
          if (values[i] is bool)
          {
            rightValue = (bool)values[i];
          }
          tempValue = comparator(tempValue, rightValue);
        }

        // Inversion is applied once to the folded result, not to each input.
        if (invertResult)
        {
          tempValue = !tempValue;
        }

        result = tempValue;
      }
      return result;
    }

    #endregion Methods

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    #endregion MarkupExtension

    #region IValueConverter

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // A null values array, or a mode without a case here, yields UnsetValue.
      object result = DependencyProperty.UnsetValue;
      if (values != null)
      {
        switch (CurrentBoolMultiConverterMode)
        {
          case BoolMultiConverterMode.OR:
            result = GetBool(values, ORComparator, false);
            break;

          case BoolMultiConverterMode.NOR:
            result = GetBool(values, ORComparator, true);
            break;

          case BoolMultiConverterMode.AND:
            result = GetBool(values, ANDComparator, false);
            break;

          case BoolMultiConverterMode.NAND:
            result = GetBool(values, ANDComparator, true);
            break;

          case BoolMultiConverterMode.XOR:
            result = GetBool(values, XORComparator, false);
            break;

          case BoolMultiConverterMode.XNOR:
            result = GetBool(values, XORComparator, true);
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Only one-way multi-bindings are supported.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion IValueConverter
  }
}
