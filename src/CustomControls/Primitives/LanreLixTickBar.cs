using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FenraNo.CustomControls.Primitives
{
    /// <summary>
    /// Stellt ein benutzerdefiniertes Tickelement bereit, welches z. B. bei <see cref="T:System.Windows.Controls.Slider"/> verwendet wird.
    /// </summary>
    public class LanreLixTickBar : System.Windows.Controls.Primitives.TickBar
    {
        #region DependencyProperty

        /// <summary>
        /// Identifiziert die <see cref="DrawStartEndTick"/>-Dependency-Property.
        /// </summary>
        public static readonly DependencyProperty DrawStartEndTickProperty =
            LanreLixSlider.DrawStartEndTickProperty.AddOwner(typeof(LanreLixTickBar),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifiziert die <see cref="TextTicks"/>-Dependency-Property.
        /// </summary>
        public static readonly DependencyProperty TextTicksProperty =
            LanreLixSlider.TextTicksProperty.AddOwner(typeof(LanreLixTickBar),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifiziert die <see cref="DrawOnlyTextTicks"/>-Dependency-Property.
        /// </summary>
        public static readonly DependencyProperty DrawOnlyTextTicksProperty =
            LanreLixSlider.DrawOnlyTextTicksProperty.AddOwner(typeof(LanreLixTickBar),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender));
        #endregion

        #region Properties

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt ob der Anfangs- und der Endpunkt in der <see cref="LanreLixTickBar"/> gezeichnet werden soll.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Anfangs- und der Endpunkt in der Tickbar gezeichnet werden soll.")]
        public bool DrawStartEndTick
        {
            get { return (bool)GetValue(DrawStartEndTickProperty); }
            set { SetValue(DrawStartEndTickProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt ein Liste mit <see cref="double"/>-Werten als an denen ein Text angezeigt werden soll.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt ein Liste mit double-Werten als an denen ein Text angezeigt werden soll.")]
        public DoubleCollection TextTicks
        {
            get { return (DoubleCollection)GetValue(TextTicksProperty); }
            set { SetValue(TextTicksProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den <see cref="TextTicks"/> gezeichnet werden sollen.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den TextTicks gezeichnet werden sollen.")]
        public bool DrawOnlyTextTicks
        {
            get { return (bool)GetValue(DrawOnlyTextTicksProperty); }
            set { SetValue(DrawOnlyTextTicksProperty, value); }
        }
        #endregion

        #region Constructors

        static LanreLixTickBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixTickBar),
                new FrameworkPropertyMetadata(typeof(LanreLixTickBar)));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Draws ticks along the bar and keeps ReservedSpace free, half of it at each end. A value
        /// maps to a pixel position as (value - Minimum) * num3 + start point, where num3 is pixels
        /// per unit along the axis.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Size tickBarSize = new Size(ActualWidth, ActualHeight);
            // d is the value range. It divides the usable length in every placement, so each pixel
            // scale depends on Maximum being above Minimum.
            double d = Maximum - Minimum;
            double x = 0;
            double num2;
            double num3 = 1;
            double num4 = 1;
            Point point = new Point(0, 0);
            Point point2 = new Point(0, 0);
            // Half the reserved space offsets each end. For example, ReservedSpace 10 puts the
            // first tick at 5 and the last at 5 plus the usable length.
            double num8 = ReservedSpace * 0.5;
            switch (Placement)
            {
                case TickBarPlacement.Top:
                    // Nothing is drawn when the reserved space takes up the whole length.
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Width))
                    {
                        return;
                    }
                    // Ticks start at the bottom edge, and the negative x makes them point upward.
                    // Example: width 110, ReservedSpace 10 and range 0..50 give num3 = 100 / 50 =
                    // 2 pixels per unit.
                    tickBarSize.Width -= ReservedSpace;
                    x = -tickBarSize.Height;
                    point = new Point(num8, tickBarSize.Height);
                    point2 = new Point(num8 + tickBarSize.Width, tickBarSize.Height);
                    num3 = tickBarSize.Width / d;
                    num4 = 1;
                    break;

                case TickBarPlacement.Bottom:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Width))
                    {
                        return;
                    }
                    tickBarSize.Width -= ReservedSpace;
                    // Ticks start at the top edge and extend downward.
                    x = tickBarSize.Height;
                    point = new Point(num8, 0);
                    point2 = new Point(num8 + tickBarSize.Width, 0);
                    num3 = tickBarSize.Width / d;
                    num4 = 1;
                    break;

                case TickBarPlacement.Left:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Height))
                    {
                        return;
                    }
                    // In vertical placement the start point sits at the bottom and num3 is
                    // negative. Larger values therefore get smaller Y and are drawn higher up.
                    tickBarSize.Height -= ReservedSpace;
                    x = -tickBarSize.Width;
                    point = new Point(tickBarSize.Width, tickBarSize.Height + num8);
                    point2 = new Point(tickBarSize.Width, num8);
                    num3 = (tickBarSize.Height / d) * -1.0;
                    num4 = -1;
                    break;

                case TickBarPlacement.Right:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Height))
                    {
                        return;
                    }
                    tickBarSize.Height -= ReservedSpace;
                    // Ticks start at the left edge and point right. The axis runs bottom to top,
                    // as it does for Left.
                    x = tickBarSize.Width;
                    point = new Point(0, tickBarSize.Height + num8);
                    point2 = new Point(0, num8);
                    num3 = (tickBarSize.Height / d) * -1.0;
                    num4 = -1;
                    break;
            }
            // Ordinary ticks are three quarters of the bar thickness; only the start and end ticks
            // use the full length x. For example, height 8 gives ticks 6 long.
            num2 = x * 0.75;
            // Swapping the end points and flipping both signs maps Minimum to the far end. num4
            // flips too, so the selection markers keep facing inward.
            if (IsDirectionReversed)
            {
                num4 = -num4;
                num3 *= -1;
                Point point3 = point;
                point = point2;
                point2 = point3;
            }
            // Ticks and selection markers share a 1-pixel pen made from Fill.
            var pen = new Pen(Fill, 1);
            bool snapsToDevicePixels = SnapsToDevicePixels;
            // The guideline lists exist only when snapping is on, and every later Add is guarded
            // by the same flag.
            DoubleCollection xcoords = (DoubleCollection)(snapsToDevicePixels ? new DoubleCollection() : null);
            DoubleCollection ycoords = (DoubleCollection)(snapsToDevicePixels ? new DoubleCollection() : null);
            if (Placement == TickBarPlacement.Left || Placement == TickBarPlacement.Right)
            {
                double tickFrequency = TickFrequency;
                // The frequency is raised to at least one pixel's worth of value, so no more than
                // one tick falls on each pixel. For example, range 100 over 50 pixels turns a
                // frequency of 1 into 2.
                if (tickFrequency > 0.0)
                {
                    double num14 = (Maximum - Minimum) / tickBarSize.Height;
                    if (tickFrequency < num14)
                    {
                        tickFrequency = num14;
                    }
                }
                if (DrawStartEndTick)
                {
                    dc.DrawLine(pen, point, new Point(point.X + x, point.Y));
                    dc.DrawLine(pen, new Point(point.X, point2.Y), new Point(point.X + x, point2.Y));
                }
                if (snapsToDevicePixels)
                {
                    xcoords.Add(point.X);
                    ycoords.Add(point.Y - 0.5);
                    xcoords.Add(point.X + x);
                    ycoords.Add(point2.Y - 0.5);
                    xcoords.Add(point.X + num2);
                }
                DoubleCollection ticks = null;
                // Ticks is used only when it was set explicitly. Left at its default, it stays
                // null here and the frequency-based ticks are drawn instead.
                if (DependencyPropertyHelper.GetValueSource(this, TickBar.TicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    ticks = Ticks;
                }
                DoubleCollection textticks = null;
                if (DependencyPropertyHelper.GetValueSource(this, TextTicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    textticks = TextTicks;
                }

                // Only one source is drawn. TextTicks wins when DrawOnlyTextTicks is set and the
                // list is non-empty, then explicit Ticks, then evenly spaced ticks.
                if (DrawOnlyTextTicks && textticks != null && textticks.Count > 0)
                {
                    for (int i = 0; i < textticks.Count; i++)
                    {
                        // Values at or close to Minimum or Maximum are skipped because the start
                        // and end ticks take those positions. Values outside the range are skipped
                        // too.
                        if (textticks[i].LessThanOrClose(Minimum) || textticks[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = textticks[i] - Minimum;
                        var tickDelta = (tickDistance * num3) + point.Y;
                        dc.DrawLine(pen, new Point(point.X, tickDelta), new Point(point.X + num2, tickDelta));
                        if (snapsToDevicePixels)
                        {
                            ycoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (ticks != null && ticks.Count > 0)
                {
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        if (ticks[i].LessThanOrClose(Minimum) || ticks[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = ticks[i] - Minimum;
                        var tickDelta = (tickDistance * num3) + point.Y;
                        dc.DrawLine(pen, new Point(point.X, tickDelta), new Point(point.X + num2, tickDelta));
                        if (snapsToDevicePixels)
                        {
                            ycoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (tickFrequency > 0.0)
                {
                    // j is an offset from Minimum. It starts one step in and stops before the
                    // range end, leaving both ends to the start and end ticks. Frequency 10 over
                    // range 50 draws at 10, 20, 30 and 40.
                    for (double j = tickFrequency; j < d; j += tickFrequency)
                    {
                        double num16 = (j * num3) + point.Y;
                        dc.DrawLine(pen, new Point(point.X, num16), new Point(point.X + num2, num16));
                        if (snapsToDevicePixels)
                        {
                            ycoords.Add(num16 - 0.5);
                        }
                    }
                }
                // Each selection marker is a closed triangle with sides of |num2|. The start
                // triangle extends in num4's direction and the end triangle the opposite way, so
                // both lie inside the selected span.
                if (IsSelectionRangeEnabled)
                {
                    double num17 = ((SelectionStart - Minimum) * num3) + point.Y;
                    Point point4 = new Point(point.X, num17);
                    Point point5 = new Point(point.X + num2, num17);
                    Point point6 = new Point(point.X + num2, num17 + (Math.Abs(num2) * num4));
                    PathSegment[] segmentArray = new PathSegment[] { new LineSegment(point6, true), new LineSegment(point4, true) };
                    var geometry = new PathGeometry(new PathFigure[] { new PathFigure(point5, segmentArray, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                    num17 = ((SelectionEnd - Minimum) * num3) + point.Y;
                    point4 = new Point(point.X, num17);
                    point5 = new Point(point.X + num2, num17);
                    point6 = new Point(point.X + num2, num17 - (Math.Abs(num2) * num4));
                    segmentArray = new PathSegment[] { new LineSegment(point6, true), new LineSegment(point4, true) };
                    geometry = new PathGeometry(new PathFigure[] { new PathFigure(point5, segmentArray, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                }
            }
            else
            {
                // Same frequency limit as the vertical branch, measured against the usable width.
                double num18 = TickFrequency;
                if (num18 > 0.0)
                {
                    double num20 = (Maximum - Minimum) / tickBarSize.Width;
                    if (num18 < num20)
                    {
                        num18 = num20;
                    }
                }
                if (DrawStartEndTick)
                {
                    dc.DrawLine(pen, point, new Point(point.X, point.Y + x));
                    dc.DrawLine(pen, new Point(point2.X, point.Y), new Point(point2.X, point.Y + x));
                }
                if (snapsToDevicePixels)
                {
                    xcoords.Add(point.X - 0.5);
                    ycoords.Add(point.Y);
                    xcoords.Add(point.X - 0.5);
                    ycoords.Add(point2.Y + x);
                    ycoords.Add(point2.Y + num2);
                }
                DoubleCollection ticks2 = null;
                if (DependencyPropertyHelper.GetValueSource(this, TickBar.TicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    ticks2 = Ticks;
                }
                DoubleCollection textticks = null;
                if (DependencyPropertyHelper.GetValueSource(this, TextTicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    textticks = TextTicks; ;
                }
                if (DrawOnlyTextTicks && textticks != null && textticks.Count > 0)
                {
                    for (int i = 0; i < textticks.Count; i++)
                    {
                        if (textticks[i].LessThanOrClose(Minimum) || textticks[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = textticks[i] - Minimum;
                        var tickDelta = (tickDistance * num3) + point.X;
                        dc.DrawLine(pen, new Point(tickDelta, point.Y), new Point(tickDelta, point.Y + num2));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (ticks2 != null && ticks2.Count > 0)
                {
                    for (int i = 0; i < ticks2.Count; i++)
                    {
                        if (ticks2[i].LessThanOrClose(Minimum) || ticks2[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = ticks2[i] - Minimum;
                        var tickDelta = (tickDistance * num3) + point.X;
                        dc.DrawLine(pen, new Point(tickDelta, point.Y), new Point(tickDelta, point.Y + num2));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (num18 > 0.0)
                {
                    for (double k = num18; k < d; k += num18)
                    {
                        double num22 = (k * num3) + point.X;
                        dc.DrawLine(pen, new Point(num22, point.Y), new Point(num22, point.Y + num2));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(num22 - 0.5);
                        }
                    }
                }
                if (IsSelectionRangeEnabled)
                {
                    double num23 = ((SelectionStart - Minimum) * num3) + point.X;
                    var point7 = new Point(num23, point.Y);
                    var point8 = new Point(num23, point.Y + num2);
                    var point9 = new Point(num23 + (Math.Abs(num2) * num4), point.Y + num2);
                    PathSegment[] segments = new PathSegment[] { new LineSegment(point9, true), new LineSegment(point7, true) };
                    var geometry = new PathGeometry(new PathFigure[] { new PathFigure(point8, segments, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                    num23 = ((SelectionEnd - Minimum) * num3) + point.X;
                    point7 = new Point(num23, point.Y);
                    point8 = new Point(num23, point.Y + num2);
                    point9 = new Point(num23 - (Math.Abs(num2) * num4), point.Y + num2);
                    segments = new PathSegment[] { new LineSegment(point9, true), new LineSegment(point7, true) };
                    geometry = new PathGeometry(new PathFigure[] { new PathFigure(point8, segments, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                }
            }
            // The full actual size is added as a final guideline before both lists are handed to
            // the visual.
            if (snapsToDevicePixels)
            {
                xcoords.Add(ActualWidth);
                ycoords.Add(ActualHeight);
                VisualXSnappingGuidelines = xcoords;
                VisualYSnappingGuidelines = ycoords;
            }
        }
        #endregion
    }
}
