using System.Windows;
using Xunit;
using RECT = FenraNo.Helpers.LanreLixWin32Helper.Types.RECT;

namespace FenraNo.Tests
{
    public class WindowsTests
    {
        [Fact]
        public void MovingRectangleRoundTripsToWholePixels()
        {
            // WM_MOVING: the floating window reads the RECT, moves the Rect into bounds and writes it back.
            RECT rect = RECT.FromSystemWindowsRect(new Rect(10.4, 20.6, 100, 50));
            Assert.Equal(new[] { 10, 21, 110, 71 }, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
            Assert.Equal(new Rect(10, 21, 100, 50), rect.ToSystemWindowsRect());
        }
    }
}
