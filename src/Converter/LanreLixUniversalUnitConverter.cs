/*
 * Formats a bound value as text. It either turns a minute count into a clock time or, when that
 * does not apply, joins the value's text with the parameter as a unit suffix. Null input gives an
 * empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Konvertiert Einheiten wie zum Beispiel Minuten in Stunden und Minuten.
  /// </summary>
  public class LanreLixUniversalUnitConverter : MarkupExtension, IValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den Einheitenmodus wieder.
    /// </summary>
    public UnitMode CurrentUnitMode
    { get; private set; }

    #endregion Properties

    #region Constructors

    public LanreLixUniversalUnitConverter(UnitMode currentUnitMode)
    {
      CurrentUnitMode = currentUnitMode;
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
      object retVal = string.Empty;

      if(value!=null)
      {
        if(parameter==null)
        {
          retVal = value.ToString();
        }
        else
        {
          // Fallback text; for example, value 5 and parameter " min" give "5 min". It is kept when
          // the value is not numeric or the mode has no case below.
          retVal = value.ToString() + parameter.ToString();
        }

        double parsedVal = 0;
        if (double.TryParse(value.ToString(), out parsedVal))
        {
          switch (CurrentUnitMode)
          {
            case UnitMode.MinutesToTime:
              // Adds the minutes to the default DateTime at midnight and shows the time of day in
              // the current culture's short format. For example, 90 gives 01:30 in a 24-hour
              // culture, and whole days roll over, so 1500 gives 01:00. A negative count would
              // fall before the minimum DateTime and throw.
              System.DateTime minDate = new System.DateTime();
              minDate = minDate.AddMinutes(parsedVal);
              retVal = minDate.ToShortTimeString();
              break;
            case UnitMode.MinutesTo12Hours:
              System.DateTime minDate12 = new System.DateTime();
              string appendix = string.Empty;
              // Below 780 minutes (13:00) the time is used as is, with a.m. below 720 and p.m.
              // from 12:00 to 12:59. From 780 on, 720 minutes are taken off; for example, 810
              // becomes 90 and is shown as 01:30 with " p.m.".
              if (parsedVal < 13 * 60)
              {
                minDate12 = minDate12.AddMinutes(parsedVal);
                if (parsedVal < 12 * 60)
                {
                  appendix = " a.m.";
                }
                else
                {
                  appendix = " p.m.";
                }
              }
              else
              {
                minDate12 = minDate12.AddMinutes(parsedVal - 720);
                appendix = " p.m.";
              }
              retVal = minDate12.ToShortTimeString() + appendix;
              break;
          }
        }
      }
      return retVal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }

    #endregion IValueConverter
  }
}
