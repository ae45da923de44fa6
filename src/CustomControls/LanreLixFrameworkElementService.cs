using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Attached flag that stops a disabled element from dimming again when its parent is already
    /// disabled, so parent and child dimming do not multiply. The elements read it themselves.
    /// </summary>
    public static class LanreLixFrameworkElementService
    {
        #region PreventVisualEnabledStacking

        public static readonly DependencyProperty PreventVisualEnabledStackingProperty =
            DependencyProperty.RegisterAttached(
                "PreventVisualEnabledStacking",
                typeof(bool),
                typeof(LanreLixFrameworkElementService),
                new PropertyMetadata(false));

        public static bool GetPreventVisualEnabledStacking(DependencyObject obj)
        {
            return (bool)obj.GetValue(PreventVisualEnabledStackingProperty);
        }

        public static void SetPreventVisualEnabledStacking(DependencyObject obj, bool value)
        {
            obj.SetValue(PreventVisualEnabledStackingProperty, value);
        }

        #endregion
    }
}
