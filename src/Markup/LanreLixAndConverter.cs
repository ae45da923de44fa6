/*
 * Combines bound values with logical AND, optionally passes the result through a second converter,
 * and returns itself as its own markup extension value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class LanreLixAndConverter : MarkupExtension, IMultiValueConverter
    {
        public IValueConverter ResultConverter { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;
            foreach (var o in values)
            {
                // Anything that is not a boxed true makes the result false, including null or a
                // value of another type, while an empty array yields true.
                if (!(o is bool) || !(bool) o)
                {
                    result = false;
                    break;
                }
            }
            return ResultConverter != null ? ResultConverter.Convert(result, targetType, parameter, culture) : result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
