using System.Windows;
using System.Windows.Converters;
using System;

namespace FenraNo.Converter
{
    /// <summary>
    /// Mode constant for LanreLixVisibilityConverter
    /// </summary>
    public enum VisibilityConverterMode
    {
        /// <summary>
        /// Bool to visibility.
        /// </summary>
        BoolToVisibility,
        /// <summary>
        /// Visibility to bool.
        /// </summary>
        VisibilityToBool,
        /// <summary>
        /// Bool to visibility, inverted.
        /// </summary>
        BoolToVisibilityInverter,
        /// <summary>
        /// Visibility to bool, inverted.
        /// </summary>
        VisibilityToBoolInverter
    }

}
