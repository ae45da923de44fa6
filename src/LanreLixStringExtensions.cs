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
        /// A format item with its index, optional alignment and format string ("{0,5}", "{1:N2}").
        /// </summary>
        private static readonly Regex placeholderPattern = new Regex(@"\{(\d+)\s*(,\s*-?\d+\s*)?(:[^{}]*)?\}");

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
        /// True when the string holds placeholders and all of them are "{0}", so that String.Format
        /// fills them with the one argument the callers pass. Escaped braces ("{{0}}") are literal
        /// text and do not count.
        /// </summary>
        public static bool ContainsPlaceholders(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string unescaped = value.Replace("{{", string.Empty).Replace("}}", string.Empty);
            MatchCollection placeholders = placeholderPattern.Matches(unescaped);
            foreach (Match placeholder in placeholders)
            {
                if (placeholder.Groups[1].Value.Trim('0').Length > 0)
                {
                    return false;
                }
            }
            return placeholders.Count > 0;
        }

        #endregion
    }
}
