using System;
using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// An element whose region can turn dirty, e.g. one that influences the visibility of a
    /// floating window beneath or above it.
    /// </summary>
    public interface SiIObservableRegion
    {
        /// <summary>
        /// Raised when the region has changed; the data is the region's bounds on the screen.
        /// </summary>
        event EventHandler<LanreLixEventArgs<Rect>> Dirty;
    }
}
