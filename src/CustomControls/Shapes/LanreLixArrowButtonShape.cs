/*
 * Builds a WPF Shape outline: a horizontal bar with an optional inward V notch on its left edge,
 * an optional outward point on its right edge, and optionally rounded corners. Dependency
 * properties hold the sizes and flags, and each of their change callbacks clears the cached
 * ShapeGeometry and invalidates measure. The next layout then reads DefiningGeometry, which calls
 * CreateGeometry once and stores the result. A coerce callback attached to Margin in the static
 * constructor shifts the shape left under Shrink, and every property that callback reads
 * re-coerces Margin when it changes.
 */
namespace FenraNo.CustomControls.Shapes {
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Outside the thickness-indicator case, the figure spans y from 0 to ArrowHeight and x from 0
    /// to about ArrowWidth, and an end arrow reaches innerArrowOffset beyond the right edge.
    /// </summary>
    public class LanreLixArrowButtonShape : Shape {
        /// <summary>
        /// The default is 4.0 while ArrowHeight defaults to 0, so a fresh shape has
        /// innerArrowHeight 0 - 4 = -4 and an offset of -2 until ArrowHeight is set above
        /// ArrowThickness.
        /// </summary>
        public static readonly DependencyProperty ArrowThicknessProperty =
            DependencyProperty.Register("ArrowThickness", typeof(double), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(4.0, ArrowThicknessPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public double ArrowThickness {
            get { return (double)GetValue(ArrowThicknessProperty); }
            set { SetValue(ArrowThicknessProperty, value); }
        }

        /// <summary>
        /// Clearing ShapeGeometry marks the cached path stale so DefiningGeometry rebuilds it, and
        /// InvalidateMeasure makes layout read it again; the other property callbacks below do the
        /// same.
        /// </summary>
        private static void ArrowThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
            }
        }

        /// <summary>
        /// ArrowWidth sets where the right edge lands before Shrink or the 2-unit adjustments in
        /// CreateGeometry move it; an end arrow's point then extends innerArrowOffset further.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register("ArrowWidth", typeof(double), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(0.0, ArrowWidthPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public double ArrowWidth {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        private static void ArrowWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
                // CoerceValue reruns MarginCoerceValue with the margin the caller set as its base
                // value, so the offset follows the current flags.
                control.CoerceValue(FrameworkElement.MarginProperty);
            }
        }

        /// <summary>
        /// ArrowHeight is the full bar height; ArrowHeight minus ArrowThickness is the height
        /// spanned by the notch and the point, and half of that is how far each reaches along x.
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty =
            DependencyProperty.Register("ArrowHeight", typeof(double), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(0.0, ArrowHeightPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public double ArrowHeight {
            get { return (double)GetValue(ArrowHeightProperty); }
            set { SetValue(ArrowHeightProperty, value); }
        }

        private static void ArrowHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;
            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
            }
        }

        /// <summary>
        /// CreateGeometry caps both radii at ArrowWidth / 2, and a radius of 0 or less selects the
        /// sharp-cornered path segments.
        /// </summary>
        public static readonly DependencyProperty StartCornerRadiusProperty =
            DependencyProperty.Register("StartCornerRadius", typeof(double), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(0.0, StartCornerRadiusPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public double StartCornerRadius {
            get { return (double)GetValue(StartCornerRadiusProperty); }
            set { SetValue(StartCornerRadiusProperty, value); }
        }

        private static void StartCornerRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
            }
        }

        public static readonly DependencyProperty EndCornerRadiusProperty =
            DependencyProperty.Register("EndCornerRadius", typeof(double), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(0.0, EndCornerRadiusPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public double EndCornerRadius {
            get { return (double)GetValue(EndCornerRadiusProperty); }
            set { SetValue(EndCornerRadiusProperty, value); }
        }

        private static void EndCornerRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Adds an inward V on the left edge with its tip at (innerArrowOffset, innerArrowOffset),
        /// and under Shrink moves the margin left.
        /// </summary>
        public static readonly DependencyProperty HasStartArrowProperty =
            DependencyProperty.Register("HasStartArrow", typeof(bool), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(false, HasStartArrowPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public bool HasStartArrow {
            get { return (bool)GetValue(HasStartArrowProperty); }
            set { SetValue(HasStartArrowProperty, value); }
        }

        private static void HasStartArrowPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
                control.CoerceValue(FrameworkElement.MarginProperty);
            }
        }

        /// <summary>
        /// Adds an outward point on the right edge with its tip at (maxX + innerArrowOffset,
        /// innerArrowOffset).
        /// </summary>
        public static readonly DependencyProperty HasEndArrowProperty =
            DependencyProperty.Register("HasEndArrow", typeof(bool), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(false, HasEndArrowPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public bool HasEndArrow {
            get { return (bool)GetValue(HasEndArrowProperty); }
            set { SetValue(HasEndArrowProperty, value); }
        }

        private static void HasEndArrowPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
                control.CoerceValue(FrameworkElement.MarginProperty);
            }
        }

        /// <summary>
        /// When true, CreateGeometry skips the bar and radii and draws only a slanted band, and
        /// only if HasEndArrow is also true; otherwise the geometry is empty.
        /// </summary>
        public static readonly DependencyProperty IsArrowThicknessIndicatorProperty =
            DependencyProperty.Register("IsArrowThicknessIndicator", typeof(bool), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(false, IsArrowThicknessIndicatorPropertyChanged));

        [System.ComponentModel.Browsable(false)]
        public bool IsArrowThicknessIndicator {
            get { return (bool)GetValue(IsArrowThicknessIndicatorProperty); }
            set { SetValue(IsArrowThicknessIndicatorProperty, value); }
        }

        private static void IsArrowThicknessIndicatorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            LanreLixArrowButtonShape control = sender as LanreLixArrowButtonShape;

            if (control != null && args.NewValue != null) {
                control.ShapeGeometry = null;
                control.InvalidateMeasure();
                control.CoerceValue(FrameworkElement.MarginProperty);
            }
        }

        // Coerce callback for the margin, compensating the arrow offset when shrinking.
        private static object MarginCoerceValue(DependencyObject d, object baseValue) {
            // A returned Thickness replaces the whole margin, so only the left side is set and
            // top, right and bottom become 0 whatever the caller set.
            LanreLixArrowButtonShape ctrl = d as LanreLixArrowButtonShape;

            // Without Shrink, or without an arrow to compensate, the margin that was set is kept.
            if (ctrl != null && ctrl.Shrink) {
                // Example: ArrowHeight 20 and ArrowThickness 4 give an inner height of 16 and an
                // offset of 8, so the left margin becomes -8 with IsArrowThicknessIndicator and -9
                // without it.
                if (ctrl.HasStartArrow) {
                    if (ctrl.IsArrowThicknessIndicator) {
                        return new Thickness(-(ctrl.ArrowHeight - ctrl.ArrowThickness) / 2, 0, 0, 0);
                    }

                    return new Thickness(-1 - (ctrl.ArrowHeight - ctrl.ArrowThickness) / 2, 0, 0, 0);
                } else if (ctrl.HasEndArrow) {
                    // This branch runs only when there is no start arrow. With an end arrow alone,
                    // only the indicator case shifts the margin; the plain end-arrow shape keeps
                    // the base margin and is narrowed through maxX in CreateGeometry instead.
                    if (ctrl.IsArrowThicknessIndicator) {
                        return new Thickness(-(ctrl.ArrowHeight - ctrl.ArrowThickness) / 2, 0, 0, 0);
                    }
                }
            }

            // Also reached when d is not this shape.
            return baseValue;
        }

        /// <summary>
        /// The type-custom “Shrink” dependency property.
        /// </summary>
        public static readonly DependencyProperty ShrinkProperty =
            DependencyProperty.Register("Shrink", typeof(bool), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(false, ShrinkChangedCallback));

        /// <summary>
        /// Gets or sets a value indicating whether the shape has to be shrinked as much as the internal “optical effects”.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool Shrink {
            get { return (bool)GetValue(ShrinkProperty); }
            set { SetValue(ShrinkProperty, value); }
        }

        /// <summary>
        /// Shrink is not in the property list in OnPropertyChanged, so this callback is where its
        /// changes clear the geometry and re-coerce Margin.
        /// </summary>
        private static void ShrinkChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LanreLixArrowButtonShape ctrl = d as LanreLixArrowButtonShape;
            if (ctrl != null) {
                // CreateGeometry reads Shrink, so the cached path is cleared and rebuilt.
                ctrl.ShapeGeometry = null;
                ctrl.InvalidateMeasure();
                ctrl.CoerceValue(FrameworkElement.MarginProperty);
            }
        }

        /// <summary>
        /// The ShapeGeometry dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeGeometryProperty =
            DependencyProperty.Register("ShapeGeometry", typeof(Geometry), typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// Enthaelt die ShapeGeometry des Arrows, das abhaengig von den Shape-Parametern berechnet wird.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Enthaelt die ShapeGeometry des Arrows, die abhaengig von den Shape-Parametern berechnet wird.")]
        public Geometry ShapeGeometry {
            // ShapeGeometry also serves as the cache for DefiningGeometry, where null means stale.
            // The setter is private, so outside code can read the built path but only the property
            // changes here reset it.
            get { return (Geometry)GetValue(ShapeGeometryProperty); }
            private set { SetValue(ShapeGeometryProperty, value); }
        }
        /// <summary>Gets a geometric description of the created arrow.</summary>
        /// <returns>A geometry description of the arrow.</returns>
        /// <remarks>Zusätzlich zur Base-Implementierung des Shape-Verhaltens wird eine Property bereitgestellt.</remarks>
        protected override Geometry DefiningGeometry {
            get {
                // The first read after an invalidation runs CreateGeometry and stores the result,
                // and later reads reuse it until a property change sets it back to null.
                if (ShapeGeometry == null) {
                    ShapeGeometry = CreateGeometry();
                }

                return ShapeGeometry;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixArrowButtonShape"/> class.
        /// </summary>
        public LanreLixArrowButtonShape() {
        }

        /// <summary>
        /// Called when the property system detects that a dependency property has been changed.
        /// </summary>
        /// <param name="e">Event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);

            var property = e.Property;

            // After the base call, Margin is coerced for all eight listed properties. This covers
            // ArrowHeight and ArrowThickness, whose own callbacks only clear and invalidate.
            if (property == ArrowThicknessProperty || property == HasStartArrowProperty ||
                property == IsArrowThicknessIndicatorProperty || property == HasEndArrowProperty ||
                property == ArrowWidthProperty || property == ArrowHeightProperty ||
                property == StartCornerRadiusProperty || property == EndCornerRadiusProperty) {
                this.CoerceValue(FrameworkElement.MarginProperty);

                this.ShapeGeometry = null;
                this.InvalidateMeasure();
            }
        }

        static LanreLixArrowButtonShape() {
            // Gives this type a default margin of 0 and attaches MarginCoerceValue, once for the
            // type before any instance is created.
            FrameworkElement.MarginProperty.OverrideMetadata(typeof(LanreLixArrowButtonShape), new FrameworkPropertyMetadata(new Thickness(0), null, MarginCoerceValue));
        }

        /// <summary>Create the Geometry will be rendered inside this shape.</summary>
        /// <returns>The arrow Geometry.</returns>
        protected virtual Geometry CreateGeometry() {
            // An empty PathGeometry is returned when any size is NaN, and also when
            // IsArrowThicknessIndicator is true without HasEndArrow.
            var g = new PathGeometry();

            // NaN in any of the three sizes makes the sum NaN, so one test covers all of them.
            if (!double.IsNaN(this.ArrowHeight + this.ArrowThickness + this.ArrowWidth)) {
                var pathSegmentColl = new Collection<PathSegment>();
                double startRadius = this.StartCornerRadius;
                double endRadius = this.EndCornerRadius;

                // Each radius is capped at half the width, and the height is not used as a cap:
                // ArrowWidth 30 with StartCornerRadius 20 gives 15.
                if (startRadius > this.ArrowWidth / 2) {
                    startRadius = this.ArrowWidth / 2;
                }

                if (endRadius > this.ArrowWidth / 2) {
                    endRadius = this.ArrowWidth / 2;
                }
                
                // Example: ArrowHeight 20 and ArrowThickness 4 give innerArrowHeight 16 and
                // innerArrowOffset 8. The notch and the point then span y 0 to 16, with their tips
                // at y 8, and each reaches 8 units along x.
                double innerArrowHeight = this.ArrowHeight - this.ArrowThickness; // for creating a "normal" Arrow - without thickness considering
                double innerArrowOffset = innerArrowHeight / 2; // for creating a "normal" Arrow - without thickness considering

                Point figureStartPoint;
                if (this.IsArrowThicknessIndicator) {
                    if (this.HasEndArrow) {
                        // With ArrowHeight 20 and ArrowThickness 4 the band runs (8,8), (0,16),
                        // (0,24), (8,16) and closes, a slanted strip reaching below ArrowHeight;
                        // ArrowWidth and the radii are unused here.
                        figureStartPoint = new Point(innerArrowOffset, innerArrowOffset);
                        //// the start ARROW simulation segments
                        pathSegmentColl.Add(
                            new LineSegment(new Point(0, innerArrowHeight), true));
                        pathSegmentColl.Add(
                            new LineSegment(
                                new Point(0, innerArrowHeight + this.ArrowThickness * 2), true));
                        pathSegmentColl.Add(
                            new LineSegment(
                                new Point(innerArrowOffset, innerArrowOffset + this.ArrowThickness * 2), true));

                        var pathFigure = new PathFigure(figureStartPoint, pathSegmentColl, true);

                        g.Figures.Add(pathFigure);
                    }
                } else {
                    //// the start segments

                    // the start corner curve, or the start point
                    if (startRadius > 0) {
                        // The figure begins on the top edge at x = startRadius. The first curve
                        // either turns into the notch, ending at (startRadius, startRadius) on its
                        // upper slope, or rounds the top-left corner down to (0, startRadius).
                        figureStartPoint = new Point(startRadius, 0);
                        if (this.HasStartArrow) {
                            pathSegmentColl.Add(
                                new QuadraticBezierSegment(new Point(0, 0), new Point(startRadius, startRadius), true));
                        } else {
                            pathSegmentColl.Add(
                                new QuadraticBezierSegment(new Point(0, 0), new Point(0, startRadius), true));
                        }
                    } else {
                        figureStartPoint = new Point(0, 0);
                    }

                    // maxX is the x of the right edge, where the end corner or the point begins.
                    // Example with ArrowWidth 100 and offset 8 under Shrink: a start arrow alone
                    // gives 108, an end arrow alone gives 100 - 10 = 90, and both or neither leave
                    // 100.
                    double maxX = this.ArrowWidth;
                    if (this.Shrink) {
                        // for an better optical rendering result, the optical effect has to be compensated gui
                        if (this.HasStartArrow && !this.HasEndArrow) {
                            // in this case, the start arrow makes us shrink wider, so grow up as well
                            maxX += innerArrowOffset;
                        } else if (!this.HasStartArrow && this.HasEndArrow) {
                            // in this case, the end arrow make use shrink further, so shrink in another way
                            maxX -= innerArrowOffset + 2;
                        }
                    }

                    // the start arrow
                    if (startRadius > 0) {
                        // The notch corners are eased. The line stops startRadius short of the
                        // tip, a quadratic curve with the tip as control rounds it, and a cubic
                        // curve through (0, innerArrowHeight) and (0, ArrowHeight) rounds the
                        // lower-left corner onto the bottom edge at x = startRadius.
                        if (this.HasStartArrow) {
                            pathSegmentColl.Add(new LineSegment(
                                new Point(innerArrowOffset - startRadius, innerArrowOffset - startRadius), true));
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(innerArrowOffset, innerArrowOffset),
                                new Point(innerArrowOffset - startRadius, innerArrowOffset + startRadius), true));
                            pathSegmentColl.Add(new LineSegment(
                                new Point(startRadius, innerArrowHeight - startRadius), true));
                            pathSegmentColl.Add(new BezierSegment(
                                new Point(0, innerArrowHeight),
                                new Point(0, this.ArrowHeight),
                                new Point(startRadius, this.ArrowHeight), true));
                        } else {
                            // BugFix: Wenn kein Arrow am Start angezeigt wird, ist bei einer gesetzten CornerRadius ein wackliger Verlauf links

                            pathSegmentColl.Add(new LineSegment(
                                new Point(0, this.ArrowHeight - startRadius), true));
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(0, this.ArrowHeight),
                                new Point(startRadius, this.ArrowHeight), true));
                        }
                    } else {
                        // Without a radius the notch is plain lines from (0,0) to the tip and on
                        // to (0, innerArrowHeight). The line below then drops the last
                        // ArrowThickness to (0, ArrowHeight) whether or not a notch was drawn.
                        if (this.HasStartArrow) {
                            pathSegmentColl.Add(new LineSegment(
                                new Point(innerArrowOffset, innerArrowOffset), true));
                            pathSegmentColl.Add(new LineSegment(
                                new Point(0, innerArrowHeight), true));
                        }

                        pathSegmentColl.Add(new LineSegment(
                            new Point(0, this.ArrowHeight), true));
                    }

                    // the end arrow
                    if (endRadius > 0) {
                        // With an end radius and an end arrow, maxX moves 2 to the right before
                        // the bottom edge is drawn, so the edge and the whole arrowhead sit 2
                        // further out. Under Shrink with only an end arrow, 90 becomes 92.
                        if (this.HasEndArrow) {
                            maxX += 2;
                        }

                        pathSegmentColl.Add(new LineSegment(
                            new Point(maxX - endRadius, this.ArrowHeight), true));

                        // The point mirrors the notch. A cubic curve meets the lower slope at
                        // (maxX + endRadius, innerArrowHeight - endRadius), a quadratic curve with
                        // the tip as control rounds the tip, and the upper slope ends at (maxX +
                        // endRadius, endRadius) before the top-right corner curve.
                        if (this.HasEndArrow) {
                            pathSegmentColl.Add(new BezierSegment(
                                new Point(maxX, this.ArrowHeight),
                                new Point(maxX, innerArrowHeight),
                                new Point(maxX + endRadius, innerArrowHeight - endRadius), true));
                            pathSegmentColl.Add(new LineSegment(
                                new Point(maxX + innerArrowOffset - endRadius, innerArrowOffset + endRadius), true));
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(maxX + innerArrowOffset, innerArrowOffset),
                                new Point(maxX + innerArrowOffset - endRadius, innerArrowOffset - endRadius), true));
                            pathSegmentColl.Add(
                                new LineSegment(
                                    new Point(maxX + endRadius, endRadius), true));
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(maxX, 0),
                                new Point(maxX - endRadius, 0), true));
                        } else {
                            // Without an end arrow, the right edge runs straight from y =
                            // ArrowHeight - endRadius up to y = endRadius, with a quadratic curve
                            // at each corner that uses the corner itself as control point.
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(maxX, this.ArrowHeight),
                                new Point(maxX, this.ArrowHeight - endRadius), true));
                            pathSegmentColl.Add(new LineSegment(
                                new Point(maxX, endRadius), true));
                            pathSegmentColl.Add(new QuadraticBezierSegment(
                                new Point(maxX, 0),
                                new Point(maxX - endRadius, 0), true));
                        }
                    } else {
                        // Example: ArrowWidth 100 with a start radius and neither arrow draws the
                        // straight right edge at x = 98.
                        if (startRadius > 0 && !this.HasEndArrow && !this.HasStartArrow) {
                            // BugFix: Wenn kein Arrow am Start/Ende angezeigt wird, ist bei einer gesetzten CornerRadius der recht Arrow zu lang

                            maxX -= 2;
                        }

                        pathSegmentColl.Add(new LineSegment(
                            new Point(maxX, this.ArrowHeight), true));

                        // Example with ArrowHeight 20, ArrowThickness 4, ArrowWidth 100, no radii,
                        // no Shrink and both arrows: (0,0), (8,8), (0,16), (0,20), (100,20),
                        // (100,16), (108,8), (100,0), then it closes along the top.
                        if (this.HasEndArrow) {
                            pathSegmentColl.Add(new LineSegment(
                                new Point(maxX, innerArrowHeight), true));
                            pathSegmentColl.Add(
                                new LineSegment(
                                    new Point(maxX + innerArrowOffset, innerArrowOffset), true));
                        }

                        pathSegmentColl.Add(
                            new LineSegment(
                                new Point(maxX, 0), true));
                    }

                    // Closing the figure draws the top edge from the last point back to
                    // figureStartPoint, so no top segment is added explicitly.
                    var pathFigure = new PathFigure(figureStartPoint, pathSegmentColl, true);

                    g.Figures.Add(pathFigure);
                }
            }

            // A subclass that overrides this method still gets caching from DefiningGeometry and
            // invalidation from the property callbacks.
            return g;
        }
    }
}
