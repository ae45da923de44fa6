/*
 * A multi-binding converter that returns the first input, in binding order, that is non-null and
 * an instance of the target type. If none qualifies it returns DependencyProperty.UnsetValue, so
 * the MultiBinding falls back to its own fallback value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   public class LanreLixFirstBindingWinsMultiConverter : MarkupExtension, IMultiValueConverter
   {
      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         foreach (var x in values)
         {
            // For values {null, "x", 3}, a string target gets "x" and an int target gets 3.
            if (x != null && targetType.IsInstanceOfType(x))
            {
               return x;
            }
         }
         return DependencyProperty.UnsetValue;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
