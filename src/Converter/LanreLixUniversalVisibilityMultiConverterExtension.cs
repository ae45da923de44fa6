/*
 * Combines several bound values into one Visibility or bool under a mode fixed at construction.
 * Each input counts as true if it is the bool true or Visibility.Visible, and as false otherwise.
 * Convert picks a comparator and an invert flag. The two-argument comparators are folded over all
 * values, while the AND-OR mode combines exactly three values. The VisibilityToBool modes run the
 * same Visibility computation and report whether it came out Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Konvertiert alle erdenklichen Typen von <see cref="Visibility"/> und <see cref="bool"/> miteinander.
  /// </summary>
  public class LanreLixUniversalVisibilityMultiConverterExtension : MarkupExtension, IMultiValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den aktuellen Konvertierungsmodus wieder.
    /// </summary>
    public VisibilityMultiConverterMode CurrentVisibilityMultiConverterMode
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

    /// <summary>
    /// Computes (first AND second) OR third. It is used only by the three-value overload below.
    /// </summary>
    private Func<bool, bool, bool, bool> ANDORComparator = new Func<bool, bool, bool, bool>((left, middle, right) =>
    {
      return (left && middle) | right;
    });

    #endregion Comparators

    #region Constructors
    public LanreLixUniversalVisibilityMultiConverterExtension(VisibilityMultiConverterMode currentVisibilityMultiConverterMode)
    {
      CurrentVisibilityMultiConverterMode = currentVisibilityMultiConverterMode;
    }

    #endregion Constructors

    #region Methods
    /// <summary>
    /// Left fold from values[0]; for example, AND over true, Visible, Hidden gives (true &amp;
    /// true) &amp; false = false. An empty array folds to false. A true result maps to Visible. A
    /// false result gives Collapsed, or Hidden if the parameter text is "hidden" in any case.
    /// </summary>
    private Visibility GetBoolToVisibility(object[] values, Func<bool, bool, bool> comparator, object parameter, bool invertResult)
    {
      Visibility returnResult = Visibility.Collapsed;
      if (values != null && comparator != null)
      {
        bool boolResult = false;
        if (values.Length > 0)
        {
          // Null or DependencyProperty.UnsetValue, as seen while bindings initialise, count as
          // false.
          if(values[0] is bool)
          {
            boolResult = (bool)values[0];
          }
          else if(values[0] is Visibility && (Visibility)values[0] == Visibility.Visible)
          {
            boolResult = true;
          }
        }
        for (int i = 1; i < values.Length; i++)
        {
          bool comparatorValue = false;
          if(values[i] is bool)
          {
            comparatorValue = (bool)values[i];
          }
          else if(values[i] is Visibility && (Visibility)values[i] == Visibility.Visible)
          {
            comparatorValue = true;
          }
          boolResult = comparator(boolResult, comparatorValue);
        }

        // Inversion applies once to the folded result, so NOR over false, false gives Visible.
        if (invertResult)
        {
          boolResult = !boolResult;
        }

        if (boolResult)
        {
          returnResult = Visibility.Visible;
        }
        else if (parameter != null)
        {
          //Parameter kann Hidden oder Collapsed einnehmen.
          if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
          {
            returnResult = Visibility.Hidden;
          }
          //Wenn ein Parameterwert angegeben wurde, jedoch ein ungültiger, wird visibility standardmäßig auf collapsed gesetzt.
          else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
          {
            returnResult = Visibility.Collapsed;
          }
        }
      }
      return returnResult;
    }

    /// <summary>
    /// With three values, for example true, false, Visible, this gives (true &amp;&amp; false) |
    /// true = true, and so Visible.
    /// </summary>
    private Visibility GetBoolToVisibility(object[] values, Func<bool, bool, bool, bool> comparator, object parameter, bool invertResult)
    {
      Visibility returnResult = Visibility.Collapsed;
      if (values != null && comparator != null)
      {
        bool boolResult = false;
        if (values.Length > 0)
        {
          if (values[0] is bool)
          {
            boolResult = (bool)values[0];
          }
          else if (values[0] is Visibility && (Visibility)values[0] == Visibility.Visible)
          {
            boolResult = true;
          }
        }
        // Any other number of values skips the comparator, so only values[0] decides the result.
        if (values.Length == 3)
        {
          bool arg1;
          if(values[1] is bool)
          {
            arg1 = (bool)values[1];
          }
          else if(values[1] is Visibility && (Visibility)values[1] == Visibility.Visible)
          {
            arg1 = true;
          }
          else
          {
            arg1 = false;
          }

          bool arg2;
          if (values[2] is bool)
          {
            arg2 = (bool)values[2];
          }
          else if (values[2] is Visibility && (Visibility)values[2] == Visibility.Visible)
          {
            arg2 = true;
          }
          else
          {
            arg2 = false;
          }

          boolResult = comparator(boolResult, arg1, arg2);
        }

        if (boolResult)
        {
          returnResult = Visibility.Visible;
        }
        else if (parameter != null)
        {
          //Parameter kann Hidden oder Collapsed einnehmen.
          if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
          {
            returnResult = Visibility.Hidden;
          }
          //Wenn ein Parameterwert angegeben wurde, jedoch ein ungültiger, wird visibility standardmäßig auf collapsed gesetzt.
          else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
          {
            returnResult = Visibility.Collapsed;
          }
        }
      }
      return returnResult;
    }

    /// <summary>
    /// Reuses the Visibility computation and maps only Visible to true. Because the false branch
    /// never yields Visible, the parameter has no effect on the bool result.
    /// </summary>
    private bool GetVisibilityToBool(object[] values, Func<bool, bool, bool> comparator, object parameter, bool invertResult)
    {
      bool returnResult = false;
      Visibility visibility = GetBoolToVisibility(values, comparator, parameter, invertResult);
      if (visibility == Visibility.Visible)
      {
        returnResult = true;
      }
      return returnResult;
    }
    #endregion Methods

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    #endregion MarkupExtension

    #region IMultiValueConverter

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // A null values array, or a mode without a case, gives UnsetValue.
      object result = DependencyProperty.UnsetValue;
      if (values != null)
      {
        switch (CurrentVisibilityMultiConverterMode)
        {
          case VisibilityMultiConverterMode.BoolToVisibilityANDOR:
            result = GetBoolToVisibility(values, ANDORComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityOR:
            result = GetBoolToVisibility(values, ORComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityNOR:
            result = GetBoolToVisibility(values, ORComparator, parameter, true);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityXOR:
            result = GetBoolToVisibility(values, XORComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityXNOR:
            result = GetBoolToVisibility(values, XORComparator, parameter, true);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityAND:
            result = GetBoolToVisibility(values, ANDComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.BoolToVisibilityNAND:
            result = GetBoolToVisibility(values, ANDComparator, parameter, true);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolOR:
            result = GetVisibilityToBool(values, ORComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolNOR:
            result = GetVisibilityToBool(values, ORComparator, parameter, true);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolXOR:
            result = GetVisibilityToBool(values, XORComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolXNOR:
            result = GetVisibilityToBool(values, XORComparator, parameter, true);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolAND:
            result = GetVisibilityToBool(values, ANDComparator, parameter, false);
            break;

          case VisibilityMultiConverterMode.VisibilityToBoolNAND:
            result = GetVisibilityToBool(values, ANDComparator, parameter, true);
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
    #endregion IMultiValueConverter
  }
}
