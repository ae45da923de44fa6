using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Konverter und Markupextension for Converting a key of dictionary in a value of the dictionary  
    /// </summary>
    /// <typeparam name="TKey">type of key</typeparam>
    /// <typeparam name="TValue">type if value</typeparam>
    public class LanreLixKeyToValueExtension<TKey, TValue> : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The contained IDictionary. If not set, the convert function returns the <see cref="DefaultValue"/>.
        /// </summary>
        [ConstructorArgument("dictionary")]
        public IDictionary Dictionary
        {
            get;
            set;
        }

        /// <summary>
        /// Returned when there is no dictionary or the key maps to null.
        /// </summary>
        public TValue DefaultValue
        {
            get;
            set;
        }

        public LanreLixKeyToValueExtension()
        {
        }

        public LanreLixKeyToValueExtension(IDictionary dictionary)
        {
            Dictionary = dictionary;
        }

        /// <summary>
        /// The extension is itself the converter, so markup gets this instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Member

        /// <summary>
        /// Get value of key.
        /// </summary>
        /// <param name="value">key</param>
        /// <param name="targetType">irrelevant</param>
        /// <param name="parameter">null, a converter of the same type or an ObjectDataProvider wrapping one.</param>
        /// <param name="culture">irrelevant</param>
        /// <returns>The value of the key or the <see cref="DefaultValue"/>.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // targetType is not used further, but a null is still rejected.
            if (targetType == null) throw new ArgumentNullException("targetType");

            // The parameter is only checked for type; the lookup always uses this instance's
            // Dictionary and DefaultValue.
            if (parameter == null) parameter = this;
            if (parameter is ObjectDataProvider) parameter = ((ObjectDataProvider)parameter).ObjectInstance;

            var converter = parameter as LanreLixKeyToValueExtension<TKey, TValue>;
            if (converter == null) throw new ArgumentException("Wrong Type", "parameter");

            object rtvalue = null;
            var dict = Dictionary;
            // A Hashtable returns null for a missing key, but some IDictionary types throw; a null
            // value from the binding throws for any IDictionary.
            if (dict != null) rtvalue = dict[value];

            // A stored null and a missing key both give the DefaultValue.
            return (rtvalue == null) ? DefaultValue : rtvalue;
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="value">-</param>
        /// <param name="targetType">-</param>
        /// <param name="parameter">-</param>
        /// <param name="culture">-</param>
        /// <returns>-</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// A non generic converter class as a shortcut. This will not work for example with enums
    /// as keys because of its unknown type.
    /// </summary>
    public class LanreLixKeyToValueExtension : LanreLixKeyToValueExtension<object, object>
    {

        public LanreLixKeyToValueExtension()
            : base()
        {
        }

        public LanreLixKeyToValueExtension(IDictionary dictionary)
            : base(dictionary)
        {
        }
    }
}
