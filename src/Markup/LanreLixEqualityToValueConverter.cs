using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using FenraNo.Diagnostics;

namespace FenraNo.Markup
{
    /// <summary>
    /// A value converter that converts the passed value into the specified true and
    /// false values based on whether it is equal to a specified compare value.
    /// </summary>
    public class LanreLixEqualityToValueConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the value to compare for equality to the
        /// value passed into the converter.
        /// </summary>
        [DefaultValue(null)]
        public object CompareValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value to return when the value passed to
        /// the converter is not equal to the CompareValue.
        /// </summary>
        [DefaultValue(false)]
        public object FalseValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value to return when the value passed to
        /// the converter is equal to the CompareValue.
        /// </summary>
        [DefaultValue(true)]
        public object TrueValue
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance for markup.
        /// </summary>
        internal LanreLixEqualityToValueConverter(LanreLixEqualityToValueExtension extension, ITypeDescriptorContext typeDescriptorContext)
        {
            CompareValue = extension.CompareValue;
            FalseValue = extension.FalseValue;
            TrueValue = extension.TrueValue;
            // Only the scalar comparison and the CompareValue array branch use this context; the
            // value array branch converts without it.
            this.typeDescriptorContext = typeDescriptorContext;
        }

        /// <summary>
        /// Initializes a new instance with default values.
        /// </summary>        
        public LanreLixEqualityToValueConverter()
        {
            FalseValue = false;
            TrueValue = true;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="compareValue">
        /// The <see cref="CompareValue"/>.
        /// </param>
        public LanreLixEqualityToValueConverter(object compareValue)
            : this()
        {
            CompareValue = compareValue;
        }

        private ITypeDescriptorContext typeDescriptorContext;

        /// <summary>
        /// Determines if the converted value should be inverted.
        /// </summary>
        /// <param name="value">The value passed to the method.</param>
        /// <param name="targetType">
        /// The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// The FalseValue value if the converted value was false, otherwise, TrueValue.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null input becomes UnsetValue, so it never equals a null CompareValue.
            object v = value;
            if (v == null)
            {
                v = DependencyProperty.UnsetValue;
            }

            if (targetType == null) throw new ArgumentNullException("targetType");
            if (parameter == null) parameter = this;
            if (parameter is ObjectDataProvider) parameter = ((ObjectDataProvider)parameter).ObjectInstance;


            // In the Blend designer the FalseValue is always returned unconverted.
            if (LanreLixDebugHelper.IsInBlend) return FalseValue;

            object cmpV = CompareValue;

            Type valueType = null;
            bool isArray = (v is Array);
            // v is never null here because of the substitution above, so valueType is always set.
            if (v != null)
            {
                valueType = v.GetType();
                if (isArray)
                {
                    isArray = true;
                    // For an array input the CompareValue is converted to the element type, so one
                    // item can be matched against each element.
                    valueType = valueType.GetElementType();
                }
            }

            // An array CompareValue means "true if the value equals any element"; for example
            // CompareValue {1,2} with value 2 gives TrueValue.
            if (cmpV is Array)
            {
                foreach (object o in ((Array)cmpV))
                {
                    // Elements are compared as they stand, without converting them to the type of
                    // the value.
                    if (Object.Equals(o, v)) return LanreLixTargetTypeConverter.Convert(TrueValue, targetType, typeDescriptorContext);
                }
                return LanreLixTargetTypeConverter.Convert(FalseValue, targetType, typeDescriptorContext);
            }

            // Converts the CompareValue to the type of the value so that, for example, the string
            // "3" from markup can equal an int 3.
            cmpV = LanreLixTargetTypeConverter.Convert(CompareValue, valueType, null);

            // An array input gives TrueValue when any element equals the CompareValue; an empty
            // array gives FalseValue.
            if (isArray)
            {
                foreach (object o in ((Array)v))
                {
                    if (Object.Equals(cmpV, o)) return LanreLixTargetTypeConverter.Convert(TrueValue, targetType, null);
                }
                return LanreLixTargetTypeConverter.Convert(FalseValue, targetType, null);
            }

            // see if the value is equal to the compare value
            return LanreLixTargetTypeConverter.Convert(Object.Equals(cmpV, v) ? TrueValue : FalseValue, targetType, typeDescriptorContext);
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="value">-</param>
        /// <param name="targetType">-</param>
        /// <param name="parameter">-</param>
        /// <param name="culture">-</param>
        /// <returns>-</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
