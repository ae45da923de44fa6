/*
 * Converts between bool and Visibility in one of four modes fixed at construction: plain or
 * inverted, with either bool or Visibility as the source. Convert and ConvertBack share the same
 * helpers. ConvertBack uses the helper of the opposite direction, so a two-way binding
 * round-trips. A value of the wrong type gives DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Enhältliche Konnvertierungsform.
  /// </summary>
  public class LanreLixUniversalVisibilityConverterExtension : MarkupExtension, IValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den aktuellen Konvertierungsmodus wieder.
    /// </summary>
    public VisibilityConverterMode CurrentVisibilityConverterMode
    { get; private set; }

    #endregion Properties

    #region Constructors
    public LanreLixUniversalVisibilityConverterExtension(VisibilityConverterMode currentVisibilityConverterMode)
    {
      CurrentVisibilityConverterMode = currentVisibilityConverterMode;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// True gives Visible. False gives Hidden if the parameter's text is "hidden" in any letter
    /// case, and Collapsed for any other parameter or none.
    /// </summary>
    private Visibility GetBoolToVisibility(bool value, object parameter)
    {
      Visibility retVal = Visibility.Collapsed;
      if (value)
      {
        retVal = Visibility.Visible;
      }
      else if (parameter != null)
      {
        if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
        {
          retVal = Visibility.Hidden;
        }
        else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
        {
          retVal = Visibility.Collapsed;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Same rules as GetBoolToVisibility with the input negated. False gives Visible; true gives
    /// Collapsed, or Hidden with parameter "hidden".
    /// </summary>
    private Visibility GetBoolToVisibilityInverter(bool value, object parameter)
    {
      Visibility retVal = Visibility.Collapsed;
      if (!value)
      {
        retVal = Visibility.Visible;
      }
      else if (parameter != null)
      {
        if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
        {
          retVal = Visibility.Hidden;
        }
        else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
        {
          retVal = Visibility.Collapsed;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Only Visible maps to true; Hidden and Collapsed both give false.
    /// </summary>
    private bool GetVisibilityToBool(Visibility value)
    {
      bool retVal = false;
      if (value == Visibility.Visible)
      {
        retVal = true;
      }
      return retVal;
    }

    #endregion Methods

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    #endregion MarkupExtension

    #region IValueConverter

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object retVal = DependencyProperty.UnsetValue;

      switch (CurrentVisibilityConverterMode)
      {
        //BoolToVisibility
        case VisibilityConverterMode.BoolToVisibility:
          if (value is bool)
          {
            retVal = GetBoolToVisibility((bool)value, parameter);
          }
          break;

        //VisibilityToBool
        case VisibilityConverterMode.VisibilityToBool:
          if(value is Visibility)
          {
            retVal = GetVisibilityToBool((Visibility)value);
          }
          break;

        //BoolToVisibilityInverter
        case VisibilityConverterMode.BoolToVisibilityInverter:
          if (value is bool)
          {
            retVal = GetBoolToVisibilityInverter((bool)value, parameter);
          }
          break;

        //VisibilityToBoolInverter
        case VisibilityConverterMode.VisibilityToBoolInverter:
          if (value is Visibility)
          {
            // Negated after mapping, so Hidden and Collapsed give true and Visible gives false.
            retVal = !GetVisibilityToBool((Visibility)value);
          }
          break;
      }
      return retVal;
    }

    /// <summary>
    /// Each mode uses the reverse of its Convert mapping. For example, in BoolToVisibility mode a
    /// target value of Hidden returns false.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object retVal = DependencyProperty.UnsetValue;

      switch (CurrentVisibilityConverterMode)
      {
        //BoolToVisibility
        case VisibilityConverterMode.BoolToVisibility:
          if (value is Visibility)
          {
            retVal = GetVisibilityToBool((Visibility)value);
          }
          break;

        //VisibilityToBool
        case VisibilityConverterMode.VisibilityToBool:
          // The parameter is passed on so that a false value can map back to Hidden.
          if (value is bool)
          {
            retVal = GetBoolToVisibility((bool)value, parameter);
          }
          break;

        //BoolToVisibilityInverter
        case VisibilityConverterMode.BoolToVisibilityInverter:
          // Visible returns false, matching the inverted forward mapping.
          if (value is Visibility)
          {
            retVal = !GetVisibilityToBool((Visibility)value);
          }
          break;

        //VisibilityToBoolInverter
        case VisibilityConverterMode.VisibilityToBoolInverter:
          if (value is bool)
          {
            retVal = GetBoolToVisibilityInverter((bool)value, parameter);
          }
          break;
      }
      return retVal;
    }

    #endregion IvalueConverter
  }
}
