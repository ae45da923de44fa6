/*
 * Builds a Thickness from a Point, Size or double by filling the sides of a comma-separated
 * pattern. Setting Pattern parses each side once into either a fixed length or a placeholder name.
 * Convert then puts the incoming value's components into the sides whose names match and keeps the
 * fixed lengths elsewhere.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class LanreLixToThicknessConverter : MarkupExtension, IValueConverter
    {
        private static LengthConverter _lengthConverter = new LengthConverter();
        private string _pattern;

        /// <summary>
        /// Four slots in Thickness order: left, top, right, bottom; a named slot holds NaN here and
        /// its name in _names.
        /// </summary>
        private double[] _lengths = new double[4];
        private string[] _names = new string[4];

        public LanreLixToThicknessConverter()
        {}
        public LanreLixToThicknessConverter(string pattern)
        {  Pattern = pattern; }

        public string Pattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                // The raw value is stored before an empty pattern defaults to zero, so the getter
                // returns exactly what was set.
                if (_pattern == value) return;
                _pattern = value;

                if (string.IsNullOrEmpty(value))
                {
                    value = "0";
                }
                string[] entries = value.Split(new char[] { ',' });
                int index = 0;
                while (true)
                {
                    if (index >= entries.Length)
                        break;
                    if (index < 4)
                    {
                        string entry = entries[index];

                        // An empty entry leaves its slot as it was, either from an earlier pattern
                        // or at its initial zero and null.
                        if (entry.Length != 0)
                        {
                            char ch = entry[0];
                            // Entries that start with a digit or a dot, or equal auto, go through
                            // LengthConverter, which also accepts unit suffixes; anything else
                            // becomes a placeholder name.
                            if ((ch == '.' || char.IsDigit(ch)) || entry.ToLowerInvariant() == "auto")
                            {
                                _lengths[index] = (double)_lengthConverter.ConvertFrom(null, CultureInfo.InvariantCulture, entry);
                            }
                            else
                            {
                                _names[index] = entry;
                                _lengths[index] = double.NaN;
                            }
                        }
                    }
                    else
                    {
                        // Forcing 5 and breaking before the increment sends five or more entries
                        // to the default case and its FormatException.
                        index = 5;
                        break;
                    }
                    
                    index++;
                }
                // Index now equals the entry count: one entry fills all sides, two mirror left and
                // top onto right and bottom, four are used as given, and three or more than four
                // fail; for example, X,0 gives lengths NaN,0,NaN,0 with X in the left and right
                // name slots.
                switch (index)
                {
                    case 1:
                        _lengths[3] = _lengths[2] = _lengths[1] = _lengths[0];
                        _names[3] = _names[2] = _names[1] = _names[0];
                        break;
                    case 2:
                        _lengths[2] = _lengths[0];
                        _lengths[3] = _lengths[1];
                        _names[2] = _names[0];
                        _names[3] = _names[1];
                        break;
                    case 4:
                        break;
                    default:
                        throw new FormatException(string.Format("Invalid String Thickness '{0}'", value));
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(System.Windows.Thickness)) throw new ArgumentException(string.Format("targetType must be Thickness and not '{0}'.", targetType));
            if(value == null) throw new ArgumentNullException("value");

            var type = value.GetType();
            if(type == typeof(Point)) {
                var p = (Point)value;
                // With pattern X,0 and Point 5,7, X fills left and right and Y matches nothing,
                // giving Thickness 5,0,5,0.
                return CreateThickness(new string[] { "X", "Y" }, new double[] { p.X, p.Y });
            } else if(type == typeof(Size)) {
                var s = (Size)value;
                return CreateThickness(new string[] { "Width", "Height" }, new double[] { s.Width, s.Height });
            } else if(type == typeof(double)) {
                return CreateThickness(new string[] { "Value" }, new double[] { (double)value });
            } else 
                throw new NotSupportedException(string.Format("Type {0} is not supported", type));
        }

        private object CreateThickness(string[] names, double[] values)
        {
            // Works on a copy so per-call substitutions never change the parsed pattern; named
            // slots that match none of the value's components stay NaN.
            var d = (double[])_lengths.Clone();

            for(int x = 0; x < names.Length; x++) {
                string name = names[x];
                for(int y = 0; y < 4; y++) {
                    if (name == _names[y]) d[y] = values[x];

                }
            }
            return new Thickness(d[0], d[1], d[2], d[3]);
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
