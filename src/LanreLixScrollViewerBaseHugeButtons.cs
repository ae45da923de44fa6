/*
 * A scroll viewer that uses its own default style and defaults its Padding to 0,1,0,-1.
 */
namespace FenraNo
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ScrollViewer with its own default style for huge buttons
    /// </summary>
    public class LanreLixScrollViewerBaseHugeButtons : LanreLixScrollViewerBase
    {
        static LanreLixScrollViewerBaseHugeButtons()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixScrollViewerBaseHugeButtons), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerBaseHugeButtons)));
            // Top 1 and bottom -1 shift the content down one pixel while the total vertical
            // padding stays zero.
            Control.PaddingProperty.OverrideMetadata(typeof(LanreLixScrollViewerBaseHugeButtons), new FrameworkPropertyMetadata(new Thickness(0, 1, 0, -1)));

        }
    }
}
