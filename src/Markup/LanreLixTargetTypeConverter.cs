/*
 * Converts a value to a requested type with a type converter, falling back to Convert.ChangeType.
 * It exposes this both as a static helper and as a binding converter that can be written inline in
 * XAML.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class LanreLixTargetTypeConverter : MarkupExtension, IValueConverter
    {
        [ConstructorArgument("targetType")]
        public Type TargetType { get; set; }

        public LanreLixTargetTypeConverter()
        {
        }

        public LanreLixTargetTypeConverter(Type targetType)
        {
            TargetType = targetType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A TargetType set in markup overrides the type the binding asks for.
            if (TargetType != null)
                return Convert(value, TargetType);
            else
                return Convert(value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back ignores TargetType and uses the type the binding passes in.
            return Convert(value, targetType);
        }

        public static object Convert(object source, Type targetType, ITypeDescriptorContext typeDescriptorContext = null)
        {
            // Null becomes UnsetValue rather than null; a value already of the target type, or any
            // value when no type is given, passes through unchanged.
            if(source == null)
                return DependencyProperty.UnsetValue;

            if (targetType == null || targetType.IsInstanceOfType(source))
                return source;

            var converter = default(TypeConverter);
            // A converter attached to the property being set takes precedence over the converter
            // registered for the target type.
            if (typeDescriptorContext != null && typeDescriptorContext.PropertyDescriptor != null)
                converter = typeDescriptorContext.PropertyDescriptor.Converter;
            if (converter == null)
                converter = TypeDescriptor.GetConverter(targetType);
            if (converter == null)
                throw new InvalidCastException(string.Format("Cannot find a TypeConverter for {0}", targetType));

            // Both paths use the invariant culture, so a string such as 1.5 parses the same under
            // any UI culture.
            if (converter.CanConvertFrom(typeDescriptorContext, source.GetType()))
                return converter.ConvertFrom(typeDescriptorContext, CultureInfo.InvariantCulture, source);
            else
                return System.Convert.ChangeType(source, targetType, CultureInfo.InvariantCulture);
        }
    }
}
