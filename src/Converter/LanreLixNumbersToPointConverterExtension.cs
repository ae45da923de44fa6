using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertert zwei Zahlen in einen <see cref="Point"/>-Wert.
    /// </summary>
    public class LanreLixNumbersToPointConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public LanreLixNumbersToPointConverterExtension()
        {

        }

        /// <summary>
        /// Gibt ein Objekt zurück, das für die Eigenschaft für das festgelegte Ziel bereitgestellt werden soll.
        /// </summary>
        /// <param name="serviceProvider">Ein Dienstanbieter-Hilfsprogramm, der Dienste bereitstellen kann, die von der Implementierung von
        ///             <see cref="MarkupExtension"/> erteilt werden.</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Konvertiert einen <see cref="double"/>-Wert in einen <see cref="Point"/>-Wert.
        /// </summary>
        /// <returns>
        /// Ein konvertierter Wert. Wenn die Methode <see langword="null"/> zurückgibt, wird der gültige <see langword="null"/>-Wert verwendet.
        /// </returns>
        /// <param name="values">Der von der Bindungsquelle erzeugte Wert.</param>
        /// <param name="targetType">Der Typ der Bindungsdestination.</param>
        /// <param name="parameter">Der Zu verwendende Konverterparameter.</param>
        /// <param name="culture">Die im Konverter zu verwendende Kultur.</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            // Fewer than two values give UnsetValue, and values after the second are ignored.
            if (values.Length >= 2)
            {
                object xValue = values[0];
                object yValue = values[1];

                // Values that cannot be converted become 0. For example, { "3", null } gives
                // Point(3, 0).
                double x = ConvertToDouble(xValue);
                double y = ConvertToDouble(yValue);

                convertedValue = new Point(x, y);
            }

            return convertedValue;
        }

        /// <summary>
        /// Konvertiert einen Wert zurück.<seealso cref="Convert"/>
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // A value that is not a Point returns UnsetValue for both parts, so neither source is
            // updated.
            object doubleX = DependencyProperty.UnsetValue;
            object doubleY = DependencyProperty.UnsetValue;

            if (value is Point)
            {
                var point = (Point)value;
                doubleX = point.X;
                doubleY = point.Y;
            }

            return new object[] { doubleX, doubleY };
        }

        #region Methods

        /// <summary>
        /// Any conversion exception is swallowed and 0 is returned. System.Convert also returns 0
        /// for null.
        /// </summary>
        private static double ConvertToDouble(object obj)
        {
            double valDouble = 0;

            try
            {
                valDouble = System.Convert.ToDouble(obj);
            }
            catch
            {
            }

            return valDouble;
        }
        #endregion
    }
}
