using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
    // The purpose of the Viewbox is to scale its content to fit the available space.
    public class LanreLixViewFrame : Viewbox
    {
        // Using a DependencyProperty as the backing store for Ratio.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RatioProperty =
            DependencyProperty.Register("Ratio", typeof(System.Windows.Size), typeof(LanreLixViewFrame), new FrameworkPropertyMetadata(System.Windows.Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public System.Windows.Size Ratio
        {
            get { return (Size)GetValue(RatioProperty); }
            set { SetValue(RatioProperty, value); }
        }

        private Size _desiredSize;

        /// <summary>
        /// Measures the child unconstrained, widens or heightens that size to the requested Ratio,
        /// then scales it like a Viewbox.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = this.Child;
            Size size = new Size();

            if (child != null)
            {
                // First get the size that the child would like to be.  To do that, call Measure with a size of PositiveInfinity in both
                // directions.  Remember this so that we can use this during the arrange operation.
                Size childConstraint = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                child.Measure(childConstraint);
                // Cached for ArrangeOverride, which scales with the same adjusted size instead of
                // measuring again.
                _desiredSize = child.DesiredSize;

                Size ratio = Ratio;
                // An empty or non-positive Ratio leaves the child's own size; Size.Empty has
                // infinite negative dimensions and therefore fails this check.
                if (ratio.Width > 0 && ratio.Height > 0)
                {
                    // Example: child 200x50 with Ratio 4:3 gives desired height 150, so the size
                    // becomes 200x150; a child 200x200 instead becomes about 266.7x200. Only the
                    // dimension that grows changes.
                    double desiredHeight = _desiredSize.Width * ratio.Height / ratio.Width;
                    if (_desiredSize.Height < desiredHeight)
                    {
                        _desiredSize.Height = desiredHeight;
                    }
                    else
                    {
                        _desiredSize.Width = _desiredSize.Height * ratio.Width / ratio.Height;
                    }

                }

                // Ok, now figure out the ratio used to scale the child.
                Size scaleFactor = ComputeScaleFactor(constraint, _desiredSize, this.Stretch, this.StretchDirection);

                // Return the size of the scaled child.
                size.Width = scaleFactor.Width * _desiredSize.Width;
                size.Height = scaleFactor.Height * _desiredSize.Height;
            }
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElement child = this.Child;
            if (child != null)
            {
                // Figure out the ratio used to scale the child
                Size scaleFactor = ComputeScaleFactor(arrangeSize, _desiredSize, this.Stretch, this.StretchDirection);

                // Return the final size of the scaled child.
                arrangeSize.Width = scaleFactor.Width * _desiredSize.Width;
                arrangeSize.Height = scaleFactor.Height * _desiredSize.Height;
                // Unlike Viewbox, the child is arranged at the scaled size itself rather than
                // through a scale transform.
                child.Arrange(new Rect(arrangeSize));
            }
            return arrangeSize;
        }

        #region Copied from Viewbox.cs

        internal static bool IsZero(double value)
        {
            // Treats tiny sizes as zero, so empty content gets scale 0 instead of dividing by
            // almost nothing.
            return Math.Abs(value) < 2.220446049250313e-15;
        }

        internal static Size ComputeScaleFactor(Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection)
        {
            double scaleX = 1.0;
            double scaleY = 1.0;

            bool isConstrainedWidth = !double.IsPositiveInfinity(availableSize.Width);
            bool isConstrainedHeight = !double.IsPositiveInfinity(availableSize.Height);

            // Stretch.None, or no constraint on either axis, keeps scale 1.
            if (
                ((stretch == Stretch.Uniform) || (stretch == Stretch.UniformToFill) || (stretch == Stretch.Fill))
                &&
                (isConstrainedWidth || isConstrainedHeight)
            )
            {
                // Compute scaling factors for both axes
                scaleX = IsZero(contentSize.Width) ? 0.0 : availableSize.Width / contentSize.Width;
                scaleY = IsZero(contentSize.Height) ? 0.0 : availableSize.Height / contentSize.Height;

                // When only one axis is constrained, the other copies its scale so the content
                // stays proportional.
                if (!isConstrainedWidth)
                {
                    scaleX = scaleY;
                }
                else if (!isConstrainedHeight)
                {
                    scaleY = scaleX;
                }
                else
                {
                    // Stretch.Fill leaves the two independent scales, which can distort the
                    // content.
                    switch (stretch)
                    {
                        case Stretch.Uniform:
                            // Find minimum scale that we use for both axes
                            double minscale = scaleX < scaleY ? scaleX : scaleY;
                            scaleX = scaleY = minscale;
                            break;

                        case Stretch.UniformToFill:
                            // Find maximum scale that we use for both axes
                            double maxscale = scaleX > scaleY ? scaleX : scaleY;
                            scaleX = scaleY = maxscale;
                            break;
                    }
                }

                switch (stretchDirection)
                {
                    case StretchDirection.UpOnly:
                        // Don't scale down
                        if (scaleX < 1.0)
                        {
                            scaleX = 1.0;
                        }
                        if (scaleY < 1.0)
                        {
                            scaleY = 1.0;
                        }
                        break;

                    case StretchDirection.DownOnly:
                        // Don't scale up
                        if (scaleX > 1.0)
                        {
                            scaleX = 1.0;
                        }
                        if (scaleY > 1.0)
                        {
                            scaleY = 1.0;
                        }
                        break;

                    default:
                        break;
                }
            }

            return new Size(scaleX, scaleY);

        }

        #endregion

    }
}
