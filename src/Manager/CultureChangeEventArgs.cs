/*
 * Holds the culture before and after a change for CultureChanged handlers.
 */
using System.Globalization;

namespace FenraNo.Manager
{
    public class CultureChangeEventArgs
    {
        public CultureInfo OldCultureInfo { get; set; }
        public CultureInfo NewCultureInfo { get; set; }
    }
}
