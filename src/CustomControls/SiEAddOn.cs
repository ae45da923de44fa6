using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Image or indicator shown with a message box.
    /// </summary>
    public enum SiEAddOn
    {
        /// <summary>
        /// AddOn isn't visible, no image is used
        /// </summary>
        None,

        Error,
        Question,
        Exclamation,
        Information,
        Count,
        Progress,
        ErrorProgress,
        OK,
        Downloading,
        Working,
        Busy
    }
}
