/*
 * Lays out its single child at the child's own desired size, draws it stretched by ScaleX and
 * ScaleY, and reports the scaled size to its parent. Measure passes the unscaled constraint to the
 * child and multiplies the result. Arrange places a ScaleTransform on the visual that holds the
 * child and arranges the child at its unscaled size. Negative scale values are coerced to zero.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
    /// <summary>
    /// Skaliert sein Kindelement um die Faktoren <see cref="ScaleX"/> und <see cref="ScaleY"/>.
    /// </summary>
    public class LanreLixScaler : Viewbox
    {
        /// <summary>
        /// Identifiziert die <see cref="ScaleX"/>-Abhängigkeitseigenschaft
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register("ScaleX", typeof(double), typeof(LanreLixScaler), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, ScaleCoerceValueCallback));

        /// <summary>
        /// Identifiziert die <see cref="ScaleY"/>-Abhängigkeitseigenschaft
        /// </summary>
        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register("ScaleY", typeof(double), typeof(LanreLixScaler), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, ScaleCoerceValueCallback));

        [Category("Layout")]
        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        [Category("Layout")]
        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        /// <summary>
        /// Clamps only negative values: -0.5 becomes 0, so the element measures to zero size along
        /// that axis, while 2.0 passes through unchanged.
        /// </summary>
        public static object ScaleCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if ((double)baseValue < 0)
                return 0d;
            return baseValue;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var child = Child;
            if (child != null)
            {
                // The child sees the full constraint, not one divided by the scale. With a
                // constraint of 100, ScaleX of 2 and a child that wants 100, this element reports
                // 200.
                child.Measure(constraint);
                var mreasured = child.DesiredSize;
                return new Size(mreasured.Width * ScaleX, mreasured.Height * ScaleY);
            }

            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var child = Child;
            if (child != null)
            {
                // Relies on the child's visual parent being a ContainerVisual. The transform
                // placed on it scales how the child is drawn without changing the child's layout
                // size.
                var container = (ContainerVisual)VisualTreeHelper.GetParent(child);
                var mreasured = child.DesiredSize;
                var scaleX = this.ScaleX;
                var scaleY = this.ScaleY;
                container.Transform = new ScaleTransform(scaleX, scaleY);
                child.Arrange(new Rect(mreasured));
                return new Size(mreasured.Width * scaleX, mreasured.Height * scaleY);
            }

            // With no child, the full offered size is kept, whereas measure reports zero.
            return arrangeSize;
        }
    }
}
