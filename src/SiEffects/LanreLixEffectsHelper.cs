using System;
using System.Windows;

namespace SiEffects
{
    /// <summary>
    /// Helpers shared by the effect layers and the windows that place them on the screen.
    /// </summary>
    public static class LanreLixEffectsHelper
    {
        #region Fields

        private static Vector? _systemDpiFactors;

        #endregion

        #region Properties

        /// <summary>
        /// The system DPI divided by 96, for X and Y: 1.0 at 96 DPI, 1.5 at 144 DPI. Dividing a
        /// device-pixel position (for example from PointToScreen) by these factors gives
        /// device-independent units. Read once and then kept, as the system DPI only changes with a
        /// new logon.
        /// </summary>
        public static Vector SystemDpiFactors
        {
            get
            {
                if (_systemDpiFactors == null)
                {
                    using (System.Drawing.Graphics screen = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    {
                        _systemDpiFactors = new Vector(screen.DpiX / 96.0, screen.DpiY / 96.0);
                    }
                }

                return _systemDpiFactors.Value;
            }
        }

        #endregion
    }
}
