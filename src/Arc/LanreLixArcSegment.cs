/*
 * Wraps one child in an arc slice. It reads the ArcSegment that an enclosing LanreLixArcPanel
 * attached to it, clips itself to that slice if ClipToArcSegment is set, forwards the same segment
 * to its child and arranges the child through LanreLixArcPanel.ArrangChild. UpdateActualArcSegment
 * runs on render size changes and ClipToArcSegment changes, and also, through the panel's shared
 * callback, whenever the attached ArcSegment changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace FenraNo.Arc
{
    /// <summary>
    /// Because its DefaultArcPosition is Center, a parent panel lays it over the panel's whole area
    /// by default instead of shifting it to the arc midpoint.
    /// </summary>
    public class LanreLixArcSegment : Decorator, SiIArc
    {
        #region ClipToArcSegment

        /// <summary>
        /// Definiert ob das Elemente nach seiner Arc-Gestalt geclippt wird.
        /// </summary>
        [Category("Appearance"), Description("Clippt auf die Arc-Geometrie.")]
        public bool ClipToArcSegment
        {
            get
            {
                return (bool)this.GetValue(ClipToArcSegmentProperty);
            }
            set 
            {
                this.SetValue(ClipToArcSegmentProperty, value);
            }
        }

        public static readonly DependencyProperty ClipToArcSegmentProperty = DependencyProperty
            .Register(
                "ClipToArcSegment",
                typeof(bool),
                typeof(LanreLixArcSegment),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(ClipToArcSegmentPropertyChanged)));

        /// <summary>
        /// The property is registered on this class only, so the sender is an instance of it.
        /// </summary>
        private static void ClipToArcSegmentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixArcSegment)sender).UpdateActualArcSegment();
        }

        #endregion

        /// <summary>
        /// Gibt an ob die Position des Children auf dem Kreisbogen liegt (entlang Radius) oder im Mittelpunkt.
        /// </summary>
        public SiEArcPosition DefaultArcPosition { get { return SiEArcPosition.Center; } }

        /// <summary>
        /// Geometrie neu berechnen und aktualisieren
        /// </summary>
        public void UpdateActualArcSegment()
        {
            Size size = RenderSize;
            SiSArcSegment seg = LanreLixArcPanel.GetArcSegment(this);
            // The clip geometry is centred on the middle of the current render size. Turning
            // clipping off removes any earlier clip.
            if (ClipToArcSegment)
            {
                Clip = LanreLixArcGeometry.CreateSegmentGeometryInternal(new Point((size.Width / 2.0), (size.Height / 2.0)), seg);
            }
            else Clip = null;
            UIElement child = Child;
            // Passing the segment on lets a nested SiIArc child rebuild itself through its own
            // ArcSegment change callback.
            if (child != null)
                LanreLixArcPanel.SetArcSegment(child, seg);
            InvalidateArrange();
        }

        /// <summary>
        /// Berechnen und Arrangieren
        /// </summary>
        /// <param name="arrangeSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElement child = Child;
            if (child != null)
            {
                // The child is positioned against the decorator's attached segment, not against a
                // segment it computes itself.
                LanreLixArcPanel.ArrangChild(this, arrangeSize, child, LanreLixArcPanel.GetArcSegment(this));
            }
            return arrangeSize;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Unlike the panel's update, this one is not gated on IsLoaded, so the clip is
            // refreshed on every resize.
            UpdateActualArcSegment();
        }

    }
}
