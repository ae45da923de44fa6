using System.Text.RegularExpressions;

namespace FenraNo
{
    /// <summary>
    /// Extension methods for strings used by the text and input controls.
    /// </summary>
    public static class LanreLixStringExtensions
    {
        #region Fields

        /// <summary>
        /// A "{0}" format item, with optional alignment and format string ("{0,5}", "{0:N2}").
        /// Only index 0 counts: the callers pass exactly one argument to String.Format.
        /// </summary>
        private static readonly Regex placeholderPattern = new Regex(@"\{0\s*(,\s*-?\d+\s*)?(:[^{}]*)?\}");

        #endregion

        #region Methods

        /// <summary>
        /// Same as <see cref="string.IsNullOrEmpty(string)"/>, callable on the string itself.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True when the string holds a "{0}" placeholder that String.Format would fill. Escaped
        /// braces ("{{0}}") are literal text and do not count.
        /// </summary>
        public static bool ContainsPlaceholders(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string unescaped = value.Replace("{{", string.Empty).Replace("}}", string.Empty);
            return placeholderPattern.IsMatch(unescaped);
        }

        #endregion
    }
}
