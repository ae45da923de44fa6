/*
 * A multi-binding converter that joins its string inputs and puts the converter parameter between
 * entries. Inputs that are not strings contribute no text of their own.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   public class LanreLixStringConcatinationMultiConverterExtension : MarkupExtension, IMultiValueConverter
   {
      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         var sb = new StringBuilder();
         foreach (var x in values)
         {
            if (x is string)
            {
               sb.Append((string)x);
            }
            // The separator is skipped only when the current value is the same reference as the
            // last value. For {"a", "b", "c"} with parameter "-", the result is "a-b-c"; for {"a",
            // 5, "c"}, the 5 adds no text but its separator remains, giving "a--c".
            if (values[values.Length - 1] != x)
            {
               sb.Append(parameter);
            }
         }
         return sb.ToString();
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
