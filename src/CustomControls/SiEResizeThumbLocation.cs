/*
 * Eight thumb positions, four edges then four corners, numbered implicitly 0 to 7.
 */
using System.Windows;
using System.Windows.Controls;
using FenraNo.Collections;
using FenraNo.Attached;

namespace FenraNo.CustomControls
{
    public enum SiEResizeThumbLocation
    {
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
