using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using FenraNo.ContextFx;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo.Position
{
    /// <summary>
    /// Type converter for <see cref="LanreLixPositionAnchor"/>.
    /// </summary>
    public class LanreLixPositionAnchorConverter : TypeConverter
    {
        /// <summary>
        /// Determines whether this converter can convert an object of the given source type to the native type of the converter using the context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String)
                || typeof(SiIPositionKey).IsAssignableFrom(sourceType)) return true;
            else
            {
                // Any type whose converter can produce a position key is accepted as well.
                TypeConverter tc = TypeDescriptor.GetConverter(sourceType);
                if (tc != null && tc.CanConvertTo(context, typeof(SiIPositionKey))) return true;
                else return base.CanConvertFrom(context, sourceType);
            }
        }

        /// <summary>
        /// Converts from the specified value.
        /// </summary>
        /// <param name="context">The format context.</param>
        /// <param name="culture">The culture info.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// A converted value or the input value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Anchors and instance descriptors are returned unchanged.
            if (value is LanreLixPositionAnchor || value is InstanceDescriptor) return value;
            else if (value is String)
            {
                // A string becomes the key object of a new position key, without parsing.
                return new LanreLixPositionAnchor(new LanreLixPositionKey(value));
            }
            else
            {
                TypeConverter tc = TypeDescriptor.GetConverter(value);
                if (tc != null && tc.CanConvertTo(context, typeof(SiIPositionKey)))
                    value = tc.ConvertTo(context, culture, value, typeof(SiIPositionKey));
                if (value is SiIPositionKey)
                    return new LanreLixPositionAnchor((SiIPositionKey)value);
                else return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
