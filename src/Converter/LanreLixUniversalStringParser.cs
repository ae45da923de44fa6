/*
 * Turns a bound value into its text form and parses that text into the binding's target type.
 * Strings pass through unchanged, the listed numeric types and char go through ChangeType, enums
 * go through Enum.Parse, and Color or Brush go through ColorConverter. Any other target type
 * throws. ConvertBack hands back the value as a string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows;

namespace FenraNo.Converter
{
    public class LanreLixUniversalStringParser : IValueConverter
    {
        /// <summary>
        /// Matched by exact type, so nullable targets such as int? fall through to the exception.
        /// </summary>
        private readonly List<Type> _nativeConversions = new List<Type>
        {
            typeof(int),
            typeof(short),
            typeof(byte),
            typeof(long),
            typeof(float),
            typeof(decimal),
            typeof(double),
            typeof(char)
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every branch parses this text, so a null value yields the binding's fallback instead.
            if (value == null)
                return DependencyProperty.UnsetValue;
            var val = value.ToString();
            if (targetType == typeof (string))
                return val;

            if (_nativeConversions.Contains(targetType))
            {
                // Without a culture the invariant one is used, so "1.5" reads as one and a half.
                return System.Convert.ChangeType(val, targetType, culture ?? CultureInfo.InvariantCulture);
            }

            if (targetType.IsEnum)
            {
                return Enum.Parse(targetType, val);
            }

            if (targetType == typeof (Color))
            {
                return (Color)ColorConverter.ConvertFromString(val);
            }

            // Only the exact Brush type matches, so a SolidColorBrush target falls through to the
            // exception.
            if (targetType == typeof (Brush))
            {
                var color = (Color) ColorConverter.ConvertFromString(val);
                var brush = new SolidColorBrush();
                brush.Color = color;
                return brush;
            }

            throw new InvalidCastException(string.Format("Cannot cast {0} from {1} to {2}", value, value.GetType(), targetType));

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return value;
            }
            return value.ToString();
        }
    }
}
