/*
 * Inverts a boolean for bindings in both directions; ProvideValue returns the instance itself, so
 * it can be used inline in XAML.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertiert die Werte von <see cref="bool"/>-Werten auf ihr Gegenteil.
    /// </summary>
    public class LanreLixBoolInverterConverter : MarkupExtension, IValueConverter
    {
        public LanreLixBoolInverterConverter()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-boolean input, including null, leaves UnsetValue as the result.
            object convertedValue = DependencyProperty.UnsetValue;

            // Accepts target types that a bool fits into, such as bool, bool? or object; any other
            // target type throws instead of returning a value.
            if (targetType.IsAssignableFrom(typeof(bool)) == false)
            {
                throw new InvalidOperationException("The target must be a boolean");
            }
            if (value is bool)
            {
                convertedValue = !(bool)value;
            }
            else if (value is bool?)
            {
                convertedValue = !((bool?)value).GetValueOrDefault();
            }
            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverting is its own inverse, so ConvertBack reuses Convert with the same checks.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
