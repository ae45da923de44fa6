using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Kombiniert mehrere Konverter miteinander.
    /// </summary>
    [ContentProperty("Converters")]
    public class LanreLixConverterChainExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        #region Properteis

        /// <summary>
        /// Gibt die Konvertierungsliste zurück.
        /// </summary>
        public List<object> Converters { get; private set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Erstellt eine neue Instanz der <see cref="LanreLixConverterChainExtension"/>-Klasse.
        /// </summary>
        public LanreLixConverterChainExtension()
        {
            // The list is never replaced. XAML content fills this instance because Converters is
            // the content property.
            Converters = new List<object>();
        }
        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Konvertiert einen Wert. 
        /// </summary>
        /// <returns>
        /// Ein konvertierter Wert. Wenn die Methode <see langword="null"/> zurückgibt, wird der gültige <see langword="null"/>-Wert verwendet.
        /// </returns>
        /// <param name="value">Der von der Bindungsquelle erzeugte Wert.</param>
        /// <param name="targetType">Der Typ der Bindungsdestination.</param>
        /// <param name="parameter">Der zu verwendende Konverterparameter.</param>
        /// <param name="culture">Die im Konverter zu verwendende Kultur.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            if (Converters != null)
            {
                convertedValue = value;

                // Converters run in list order, each receiving the previous result. Entries that
                // are not IValueConverter are skipped, and every step gets the same targetType and
                // parameter. An empty list returns the value unchanged.
                foreach (var c in Converters)
                {
                    var vc = c as IValueConverter;
                    if (vc == null) continue;

                    convertedValue = vc.Convert(convertedValue, targetType, parameter, culture);
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Konvertiert einen Wert zurück.<seealso cref="Convert"/>
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue means nothing is written back to the source.
            return DependencyProperty.UnsetValue;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;
            // Only the first entry may combine the values. Its result then goes through the whole
            // list, so a first entry implementing both interfaces runs twice. Without a
            // multi-value first entry the result is UnsetValue.
            if (Converters != null && Converters.Count > 0)
            {
                var multiConverter = Converters[0] as IMultiValueConverter;
                if (multiConverter != null)
                {
                    convertedValue = multiConverter.Convert(values, targetType, parameter, culture);
                    convertedValue = Convert(convertedValue, targetType, parameter, culture);
                }
            }

            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
