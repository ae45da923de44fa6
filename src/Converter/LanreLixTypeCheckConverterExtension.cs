using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertert Typen und gibt zurück ob diese Typen zu dem Zieltyp passen.
    /// </summary>
    public class LanreLixTypeCheckConverterExtension : MarkupExtension, IValueConverter
    {
        public Type CompareType { get; set; }
        public bool IsExactMatchRequired { get; set; }

        #region Constructors
        /// <summary>
        /// Erstellt eine neue Instanz der <see cref="LanreLixTypeCheckConverterExtension"/>-Klasse.
        /// </summary>
        public LanreLixTypeCheckConverterExtension()
        {
            IsExactMatchRequired = false;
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

            // Converting without CompareType throws instead of returning a value.
            if (CompareType == null)
            {
                throw new InvalidOperationException("The 'CompareType' property must be set!");
            }

            // Null has no runtime type and always maps to false.
            if (value == null)
            {
                convertedValue = false;
            }
            else
            {
                var valType = value.GetType();
                // True for the type itself, for derived types and for implemented interfaces. For
                // example, CompareType FrameworkElement gives true for a Button value. With
                // IsExactMatchRequired only the type itself gives true.
                convertedValue = IsExactMatchRequired ? valType == CompareType : CompareType.IsAssignableFrom(valType);
            }
            return convertedValue;
        }

        /// <summary>
        /// Konvertiert einen Wert zurück.<seealso cref="Convert"/>
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
