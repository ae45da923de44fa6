using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertiert eine <see cref="Thickness"/> je nach festgelegten Einstellungen.
    /// </summary>
    public class LanreLixSelectiveThicknessConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        #region Properties

        /// <summary>
        /// Gibt zurück ob setzt wie der obere Wert verwendet werden soll.
        /// </summary>
        public SiEThicknessValue Top { get; set; }

        /// <summary>
        /// Gibt zurück oder setzt wie der untere Wert verwendet werden soll.
        /// </summary>
        public SiEThicknessValue Bottom { get; set; }

        /// <summary>
        /// Gibt zurück oder setzt wie der linke Wert verwendet werden soll.
        /// </summary>
        public SiEThicknessValue Left { get; set; }

        /// <summary>
        /// Gibt zurück oder setzt wie der rechte Wert verwendet werden soll.
        /// </summary>
        public SiEThicknessValue Right { get; set; }

        /// <summary>
        /// Gibt zurück oder setzt wie die Werte konvertiert werden sollen wenn mehr als 
        /// ein Wert angegeben wurde.
        /// </summary>
        public SiEMathOperator MathOperator { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Erstellt eine neue Instanz der <see cref="LanreLixSelectiveThicknessConverterExtension"/>-Klasse.
        /// </summary>
        public LanreLixSelectiveThicknessConverterExtension()
        {

        }
        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// A side selector copies that side of the input, so Top = Left moves the left value to the
        /// top. Zero and unknown selectors give 0.
        /// </summary>
        private double GetThicknessValue(Thickness inputThickness, SiEThicknessValue thicknessValue)
        {
            switch (thicknessValue)
            {
                case SiEThicknessValue.Top:
                    return inputThickness.Top;
                case SiEThicknessValue.Bottom:
                    return inputThickness.Bottom;
                case SiEThicknessValue.Left:
                    return inputThickness.Left;
                case SiEThicknessValue.Right:
                    return inputThickness.Right;
                case SiEThicknessValue.Zero:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Folds one side over several thicknesses from left to right: the first supplies the start
        /// value and each later one is combined by MathOperator. With Subtraction, tops 10, 3, 2
        /// give 5. Division skips zero divisors, so 10, 0, 2 gives 5. An unknown operator keeps the
        /// first value, and an empty sequence gives 0.
        /// </summary>
        private double GetThicknessValue(IEnumerable<Thickness> inputThicknesses, SiEThicknessValue thicknessValue, SiEMathOperator mathOperator)
        {
            bool isFirst = true;
            double result = 0;

            foreach (var inputThickness in inputThicknesses)
            {
                if (isFirst)
                {
                    result = GetThicknessValue(inputThickness, thicknessValue);
                }
                else
                {
                    var currentValue = GetThicknessValue(inputThickness, thicknessValue);
                    switch (mathOperator)
                    {
                        case SiEMathOperator.Addition:
                            result += currentValue;
                            break;
                        case SiEMathOperator.Subtraction:
                            result -= currentValue;
                            break;
                        case SiEMathOperator.Multiplication:
                            result *= currentValue;
                            break;
                        case SiEMathOperator.Division:
                            if (currentValue != 0)
                                result /= currentValue;
                            break;
                        default:
                            break;
                    }
                }
                isFirst = false;
            }
            return result;
        }

        /// <summary>
        /// Konvertiert einen Wert. 
        /// </summary>
        /// <returns>
        /// Ein konvertierter Wert. Wenn die Methode <see langword="null"/> zurückgibt, wird der gültige <see langword="null"/>-Wert verwendet.
        /// </returns>
        /// <param name="value">Der von der Bindungsquelle erzeugte Wert.</param>
        /// <param name="targetType">Der Typ der Bindungsdestination.</param>
        /// <param name="parameter">Der Zu verwendende Konverterparameter.</param>
        /// <param name="culture">Die im Konverter zu verwendende Kultur.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            // Input that is not a Thickness yields UnsetValue.
            if (value is Thickness)
            {
                var currentThickness = (Thickness)value;

                convertedValue = new Thickness()
                {
                    Top = GetThicknessValue(currentThickness, Top),
                    Bottom = GetThicknessValue(currentThickness, Bottom),
                    Left = GetThicknessValue(currentThickness, Left),
                    Right = GetThicknessValue(currentThickness, Right)
                };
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

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            if (values != null)
            {
                // Entries that are not a Thickness, such as UnsetValue, are dropped before
                // combining. The order of the remaining ones decides the result for Subtraction
                // and Division. If none remain, UnsetValue is returned.
                var currentThicknesses = values.OfType<Thickness>();
                // The filtered sequence is lazy, so Count and each of the four sides enumerate
                // values again.
                if (currentThicknesses != null && currentThicknesses.Count() > 0)
                {
                    convertedValue = new Thickness()
                    {
                        Top = GetThicknessValue(currentThicknesses, Top, MathOperator),
                        Bottom = GetThicknessValue(currentThicknesses, Bottom, MathOperator),
                        Left = GetThicknessValue(currentThicknesses, Left, MathOperator),
                        Right = GetThicknessValue(currentThicknesses, Right, MathOperator)
                    };
                }
            }
            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
