/*
 * A no-buttons scroll viewer that adds an overridable hook mapping an item index to an Animatable.
 */
namespace FenraNo
{
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Derived ScrollViewer
    /// </summary>
    public class LanreLixScrollBarScrollViewer : LanreLixScrollViewerBaseNoButtons
    {
        #region overrides
        /// <summary>
        /// Returns null by default; subclasses override it to supply a representation.
        /// </summary>
        public virtual Animatable GetItemRepresentation(UInt32 item)
        {
            return null;
        }
        #endregion
    }
}
