using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace FenraNo.Helpers
{
    /// <summary>
    /// Window information that WPF does not give: the native window rectangle and the z-order.
    /// </summary>
    public static class LanreLixWin32Helper
    {
        #region Constants

        private const uint GW_HWNDNEXT = 2;

        #endregion

        #region Types

        /// <summary>
        /// Win32 structures.
        /// </summary>
        public static class Types
        {
            /// <summary>
            /// The Win32 RECT: the edges of a rectangle, in pixels. The conversions keep the numbers
            /// as they are; they do not scale between device pixels and device-independent units.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;

                /// <summary>
                /// The same rectangle as a <see cref="Rect"/>.
                /// </summary>
                public Rect ToSystemWindowsRect()
                {
                    return new Rect(Left, Top, Right - Left, Bottom - Top);
                }

                /// <summary>
                /// The rectangle with each edge rounded to the nearest whole pixel.
                /// </summary>
                public static RECT FromSystemWindowsRect(Rect rect)
                {
                    RECT result;
                    result.Left = (int)Math.Round(rect.Left);
                    result.Top = (int)Math.Round(rect.Top);
                    result.Right = (int)Math.Round(rect.Right);
                    result.Bottom = (int)Math.Round(rect.Bottom);
                    return result;
                }
            }
        }

        #endregion

        #region Native methods

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out Types.RECT lpRect);

        [DllImport("user32.dll")]
        private static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        #endregion

        #region Methods

        /// <summary>
        /// The window's native rectangle in device-independent units, so that it can be compared
        /// with Left, Top and ActualWidth; Rect.Empty when the window has no handle yet.
        /// </summary>
        public static Rect GetWindowRect(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            Types.RECT rect;

            if (handle == IntPtr.Zero || !GetWindowRect(handle, out rect))
            {
                return Rect.Empty;
            }

            Vector dpiFactors = SiEffects.LanreLixEffectsHelper.SystemDpiFactors;

            return new Rect(rect.Left / dpiFactors.X, rect.Top / dpiFactors.Y,
                            (rect.Right - rect.Left) / dpiFactors.X, (rect.Bottom - rect.Top) / dpiFactors.Y);
        }

        /// <summary>
        /// The given windows in z-order, topmost first. Windows without a handle (not shown yet or
        /// closed) are left out.
        /// </summary>
        public static List<Window> SortWindowsTopToBottom(IEnumerable<Window> windows)
        {
            Dictionary<IntPtr, Window> byHandle = new Dictionary<IntPtr, Window>();

            foreach (Window window in windows)
            {
                IntPtr handle = new WindowInteropHelper(window).Handle;

                if (handle != IntPtr.Zero)
                {
                    byHandle[handle] = window;
                }
            }

            List<Window> sorted = new List<Window>();

            // Walks the top-level windows of the desktop from the top down.
            for (IntPtr handle = GetTopWindow(IntPtr.Zero); handle != IntPtr.Zero && sorted.Count < byHandle.Count; handle = GetWindow(handle, GW_HWNDNEXT))
            {
                Window window;

                if (byHandle.TryGetValue(handle, out window))
                {
                    sorted.Add(window);
                }
            }

            return sorted;
        }

        #endregion
    }
}
