namespace FenraNo
{
    using System.Windows;

    /// <summary>
    /// ScrollViewer with its own default style without buttons
    /// </summary>
    public class LanreLixScrollViewerBaseNoButtons : LanreLixScrollViewerBase
    {
        static LanreLixScrollViewerBaseNoButtons()
        {
            // Without this style key the viewer would use the base viewer's style instead of the
            // button-less one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixScrollViewerBaseNoButtons), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerBaseNoButtons)));
        }
    }
}
