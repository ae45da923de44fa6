/*
 * Resize modes used by the resize adorner. Horizontal and vertical are flags whose both-sides
 * member is 3, that is 1|2. The diagonal enum gives each corner one bit, and its group members are
 * ORs, for example RightCorners 10 = TopRight 2 | BottomRight 8, and All 15.
 */
using System;

namespace FenraNo.CustomControls
{
    [Flags]
    public enum SiEHorizontalResizeModes
    {
        None = 0,
        Left = 1,
        Right = 2,
        LeftAndRight = 3
    }

    [Flags]
    public enum SiEVerticalResizeModes
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        TopAndBottom = 3
    }

    public enum SiEDiagonalResizeModes
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        TopCorners = 3,
        BottomCorners = 12,
        LeftCorners = 5,
        RightCorners = 10,
        All = 15
    }
}
