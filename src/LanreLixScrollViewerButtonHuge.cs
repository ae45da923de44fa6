/*
 * Gives the huge arrow button its own default style key, so its theme style is looked up by this
 * type.
 */
using System.Windows;

namespace FenraNo
{
    public class LanreLixScrollViewerButtonHuge : LanreLixScrollViewerButtonBase
    {
        static LanreLixScrollViewerButtonHuge()
        {
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(LanreLixScrollViewerButtonHuge), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerButtonHuge)));
        }
    }
}
