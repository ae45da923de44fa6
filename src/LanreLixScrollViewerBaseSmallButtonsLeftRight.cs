/*
 * Gives this scroll viewer variant its own default style key, so WPF looks up a theme style keyed
 * by this type instead of the base class's style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo
{
    public class LanreLixScrollViewerBaseSmallButtonsLeftRight : LanreLixScrollViewerBase
    {
        static LanreLixScrollViewerBaseSmallButtonsLeftRight()
        {
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(LanreLixScrollViewerBaseSmallButtonsLeftRight), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerBaseSmallButtonsLeftRight)));
        }
    }
}
