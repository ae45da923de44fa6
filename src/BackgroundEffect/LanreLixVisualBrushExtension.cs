/*
 * Produces a VisualBrush for the visual that the base binding extension resolves, but only while
 * the extension has a target object. When the visual is a FrameworkElement, the viewport of the
 * extension's Result brush is set in absolute units to the element's render size and is set again
 * on each SizeChanged.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.BackgroundEffect
{
    public class LanreLixVisualBrushExtension : LanreLixVisualBindingExtensionBase<VisualBrush>
    {
        public LanreLixVisualBrushExtension()
        {

        }

        public LanreLixVisualBrushExtension(string name) : base(name)
        {
        }

        /// <summary>
        /// Diese Methode übergibt ein geeigneten VisualBrush
        /// </summary>
        /// <param name="visual"></param>
        /// <returns></returns>
        protected override VisualBrush ProccessVisual(Visual visual)
        {
            VisualBrush brush = null;
            // Without a target object or a visual, no brush is produced and null is returned.
            DependencyObject toptarget = TargetObject;
            if (toptarget != null && visual != null)
            {
                brush = new VisualBrush(visual);
                FrameworkElement fe = visual as FrameworkElement;
                if (fe != null)
                {
                    SetViewRect(fe);
                    // Every processed FrameworkElement gets its own subscription, so later resizes
                    // keep updating the viewport.
                    fe.SizeChanged += new SizeChangedEventHandler(fe_SizeChanged);
                }
            }
            return brush;
        }

        /// <summary>
        /// Setzt Viewport auf das FrameworkElement.
        /// </summary>
        /// <param name="fe"></param>
        private void SetViewRect(FrameworkElement fe)
        {
            // Works on the base class's Result rather than on a brush passed in; when Result is
            // null nothing changes.
            var visualBrush = this.Result;
            if (visualBrush != null)
            {
                var renderSize = fe.RenderSize;
                // In absolute units the viewport is a pixel rectangle, so a 200 by 100 element
                // gives Rect(0, 0, 200, 100).
                visualBrush.ViewportUnits = BrushMappingMode.Absolute;
                visualBrush.Viewport = new Rect(renderSize);
            }
        }

        void fe_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetViewRect((FrameworkElement)sender);
        }

    }
}
