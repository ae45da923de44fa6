using System;
using System.Windows;

namespace FenraNo.Converter
{
    /// <summary>
    /// Mode constant for LanreLixTimeConverter
    /// </summary>
    public enum UnitMode
    {
        /// <summary>
        /// Minutes to time.
        /// </summary>
        MinutesToTime,
        /// <summary>
        /// Minutes to 12 hours format.
        /// </summary>
        MinutesTo12Hours
    }
}
