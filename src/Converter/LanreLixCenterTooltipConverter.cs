using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Centers the tooltip that is shown above a tooltip-provider.
  /// </summary>
  public class LanreLixCenterTooltipConverter : MarkupExtension, IMultiValueConverter
  {
    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
    #endregion MarkupExtension

    #region IMultiValueConverter

    /// <summary>
    /// Expects exactly [controlWidth, tooltipWidth], both boxed doubles. Any other count, or an
    /// unset binding, returns NaN.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values.Length != 2 || values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) != null)
      {
        return double.NaN;
      }

      // the horizontal offset is determined by half of the width of the control minus half of the width of the tooltip
      double controlWidth = (double)values[0];
      double tooltipWidth = (double)values[1];
      // Example: a control 200 wide and a tooltip 80 wide give 100 − 40 = 60.
      return (controlWidth / 2) - (tooltipWidth / 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion IMultiValueConverter

  }
}
