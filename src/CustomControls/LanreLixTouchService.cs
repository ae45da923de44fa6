/*
 * Checks once per process whether the machine reports touch input, and uses the result as the
 * inherited default of IsTouchable. On touch hardware every element gets true unless it or an
 * ancestor sets another value.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace FenraNo.CustomControls
{
    public static class LanreLixTouchService
    {
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// This is the Win32 metric index for the maximum number of simultaneous touch points.
        /// GetSystemMetrics returns 0 for it when no touch digitizer is present.
        /// </summary>
        private const int SM_MAXIMUMTOUCHES = 95;

        /// <summary>
        /// This is evaluated once, in the static initializer, so hardware changes after startup are
        /// not seen.
        /// </summary>
        private static readonly bool isTouchAttached = GetSystemMetrics(SM_MAXIMUMTOUCHES) > 0;
        
        public static readonly DependencyProperty IsTouchableProperty =
            DependencyProperty.RegisterAttached(
                "IsTouchable",
                typeof(bool),
                typeof(LanreLixTouchService),
                new FrameworkPropertyMetadata(
                isTouchAttached,
                FrameworkPropertyMetadataOptions.Inherits));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob das jeweilige Element einen größeren Interaktionsbereich für Touch-Displays haben soll.")]
        public static bool GetIsTouchable(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IsTouchableProperty);
        }

        public static void SetIsTouchable(FrameworkElement obj, bool value)
        {
            obj.SetValue(IsTouchableProperty, value);
        }
    }
}
