/*
 * Draws the ticks of a slider-style bar. OnRender first derives a start and end point, a
 * pixels-per-unit scale and a signed tick direction from Placement and ReservedSpace. It then
 * draws optional start and end ticks, one of three tick sources, the selection-range triangles,
 * and finally the snapping guidelines. TextTicks win when DrawOnlyTextTicks is on and the list is
 * non-empty; explicit Ticks come next, and TickFrequency steps come last. The three added
 * properties reuse LanreLixSlider's identifiers via AddOwner and carry AffectsRender, so changing
 * any of them redraws the bar.
 */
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
            // Defaults to true through the AddOwner metadata, so the start and end ticks are drawn
            // unless switched off.
            get { return (bool)GetValue(DrawStartEndTickProperty); }
            set { SetValue(DrawStartEndTickProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt ein Liste mit <see cref="double"/>-Werten als an denen ein Text angezeigt werden soll.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt ein Liste mit double-Werten als an denen ein Text angezeigt werden soll.")]
        public DoubleCollection TextTicks
        {
            // Null by default; OnRender reads it only when its value comes from a non-default
            // source.
            get { return (DoubleCollection)GetValue(TextTicksProperty); }
            set { SetValue(TextTicksProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den <see cref="TextTicks"/> gezeichnet werden sollen.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den TextTicks gezeichnet werden sollen.")]
        public bool DrawOnlyTextTicks
        {
            // Has an effect only while TextTicks holds at least one value; otherwise Ticks or
            // TickFrequency decide as usual.
            get { return (bool)GetValue(DrawOnlyTextTicksProperty); }
            set { SetValue(DrawOnlyTextTicksProperty, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Points the default style key at this type, so the theme style for LanreLixTickBar is
        /// used instead of the TickBar one.
        /// </summary>
        static LanreLixTickBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixTickBar),
                new FrameworkPropertyMetadata(typeof(LanreLixTickBar)));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Draws ticks along the bar and keeps ReservedSpace free, half of it at each end. A value
        /// maps to a pixel position as (value - Minimum) * pixelsPerUnit + start point, where
        /// pixelsPerUnit is pixels per unit along the axis.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            // A working copy whose length along the axis is reduced by ReservedSpace below;
            // ActualWidth and ActualHeight stay untouched for the final guidelines.
            Size tickBarSize = new Size(ActualWidth, ActualHeight);
            // Value range of the bar. When Maximum equals Minimum, d is 0, pixelsPerUnit becomes
            // infinite, and the TickFrequency loop, bounded by a step below d, draws nothing.
            double d = Maximum - Minimum;
            // Full tick length across the bar, signed so that ticks point away from the edge they
            // start at; the start and end ticks use it unscaled.
            double x = 0;
            double tickLength;
            // Stays 1 only if Placement matches none of the four cases.
            double pixelsPerUnit = 1;
            // Sign along the axis in which the start selection triangle extends; the end triangle
            // uses the opposite sign.
            double markerDirection = 1;
            Point startPoint = new Point(0, 0);
            Point endPoint = new Point(0, 0);
            double halfReservedSpace = ReservedSpace * 0.5;
            switch (Placement)
            {
                case TickBarPlacement.Top:
                    // Returns without drawing when the helper finds ReservedSpace not smaller than
                    // the width, so the reduced track length used as a divisor below is positive.
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Width))
                    {
                        return;
                    }
                    // Ticks start at the bottom edge, and the negative x makes them point upward.
                    // Example: width 110, ReservedSpace 10 and range 0..50 give pixelsPerUnit =
                    // 100 / 50 = 2 pixels per unit.
                    tickBarSize.Width -= ReservedSpace;
                    x = -tickBarSize.Height;
                    startPoint = new Point(halfReservedSpace, tickBarSize.Height);
                    endPoint = new Point(halfReservedSpace + tickBarSize.Width, tickBarSize.Height);
                    pixelsPerUnit = tickBarSize.Width / d;
                    markerDirection = 1;
                    break;

                // Ticks start at the top edge, and the positive x makes them point downward.
                case TickBarPlacement.Bottom:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Width))
                    {
                        return;
                    }
                    tickBarSize.Width -= ReservedSpace;
                    x = tickBarSize.Height;
                    startPoint = new Point(halfReservedSpace, 0);
                    endPoint = new Point(halfReservedSpace + tickBarSize.Width, 0);
                    pixelsPerUnit = tickBarSize.Width / d;
                    markerDirection = 1;
                    break;

                // Ticks start at the right edge, and the negative x makes them point left.
                case TickBarPlacement.Left:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Height))
                    {
                        return;
                    }
                    // In vertical placement the start point sits at the bottom and pixelsPerUnit
                    // is negative. Larger values therefore get smaller Y and are drawn higher up.
                    tickBarSize.Height -= ReservedSpace;
                    x = -tickBarSize.Width;
                    startPoint = new Point(tickBarSize.Width, tickBarSize.Height + halfReservedSpace);
                    endPoint = new Point(tickBarSize.Width, halfReservedSpace);
                    pixelsPerUnit = (tickBarSize.Height / d) * -1.0;
                    markerDirection = -1;
                    break;

                // Ticks start at the left edge and point right. Example: height 210, ReservedSpace
                // 10 and range 0..100 give a track of 200, startPoint.Y 205 and pixelsPerUnit -2.
                case TickBarPlacement.Right:
                    if (LanreLixDoubleExtensions.GreaterThanOrClose(ReservedSpace, tickBarSize.Height))
                    {
                        return;
                    }
                    tickBarSize.Height -= ReservedSpace;
                    x = tickBarSize.Width;
                    startPoint = new Point(0, tickBarSize.Height + halfReservedSpace);
                    endPoint = new Point(0, halfReservedSpace);
                    pixelsPerUnit = (tickBarSize.Height / d) * -1.0;
                    markerDirection = -1;
                    break;
            }
            // Regular ticks are three quarters as long as the start and end ticks, e.g. x 20 gives
            // 15; the sign of x carries over.
            tickLength = x * 0.75;
            // Swapping the end points and flipping both signs maps Minimum to the far end.
            // markerDirection flips too, so the selection markers keep facing inward.
            if (IsDirectionReversed)
            {
                markerDirection = -markerDirection;
                pixelsPerUnit *= -1;
                Point oldStartPoint = startPoint;
                startPoint = endPoint;
                endPoint = oldStartPoint;
            }
            // One pen of width 1 in the Fill brush serves for all lines and for the outlines of
            // the selection triangles.
            var pen = new Pen(Fill, 1);
            bool snapsToDevicePixels = SnapsToDevicePixels;
            // Guideline lists exist only when snapping is on. They stay null otherwise, and every
            // Add below sits behind the same flag.
            DoubleCollection xcoords = snapsToDevicePixels ? new DoubleCollection() : null;
            DoubleCollection ycoords = snapsToDevicePixels ? new DoubleCollection() : null;
            // Vertical placements: positions along the axis are Y values. The else branch mirrors
            // this with X values.
            if (Placement == TickBarPlacement.Left || Placement == TickBarPlacement.Right)
            {
                double tickFrequency = TickFrequency;
                if (tickFrequency > 0.0)
                {
                    // Raises the step to at least one pixel's worth of value. For example, range
                    // 0..1000 over 200 pixels gives 5 per pixel, so a TickFrequency of 1 becomes 5
                    // and the loop draws 199 ticks.
                    double valuePerPixel = (Maximum - Minimum) / tickBarSize.Height;
                    if (tickFrequency < valuePerPixel)
                    {
                        tickFrequency = valuePerPixel;
                    }
                }
                if (DrawStartEndTick)
                {
                    dc.DrawLine(pen, startPoint, new Point(startPoint.X + x, startPoint.Y));
                    // End tick at the far end of the axis; X stays at startPoint.X because both
                    // ends lie on the same vertical line.
                    dc.DrawLine(pen, new Point(startPoint.X, endPoint.Y), new Point(startPoint.X + x, endPoint.Y));
                }
                if (snapsToDevicePixels)
                {
                    // Snapping guidelines for the start edge, the end-tick tip and the regular
                    // tick tips; Y values are shifted by 0.5, half the pen width.
                    xcoords.Add(startPoint.X);
                    ycoords.Add(startPoint.Y - 0.5);
                    xcoords.Add(startPoint.X + x);
                    ycoords.Add(endPoint.Y - 0.5);
                    xcoords.Add(startPoint.X + tickLength);
                }
                DoubleCollection ticks = null;
                // Only a Ticks value from a non-default source, such as a local or style value, is
                // used; the default value is ignored.
                if (DependencyPropertyHelper.GetValueSource(this, TickBar.TicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    ticks = Ticks;
                }
                DoubleCollection textticks = null;
                if (DependencyPropertyHelper.GetValueSource(this, TextTicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    textticks = TextTicks;
                }

                // Text ticks replace all other ticks only when DrawOnlyTextTicks is on and the
                // list has entries; an empty list falls through to Ticks.
                if (DrawOnlyTextTicks && textticks != null && textticks.Count > 0)
                {
                    for (int i = 0; i < textticks.Count; i++)
                    {
                        // Values the helpers judge to be at or outside Minimum and Maximum are
                        // skipped; the ends are drawn by the start and end ticks when those are
                        // enabled.
                        if (textticks[i].LessThanOrClose(Minimum) || textticks[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = textticks[i] - Minimum;
                        // Offset from Minimum scaled onto the axis. With the Right-case example,
                        // value 25 maps to 25 * -2 + 205 = 155, above the bottom start.
                        var tickDelta = (tickDistance * pixelsPerUnit) + startPoint.Y;
                        dc.DrawLine(pen, new Point(startPoint.X, tickDelta), new Point(startPoint.X + tickLength, tickDelta));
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
                        var tickDelta = (tickDistance * pixelsPerUnit) + startPoint.Y;
                        dc.DrawLine(pen, new Point(startPoint.X, tickDelta), new Point(startPoint.X + tickLength, tickDelta));
                        if (snapsToDevicePixels)
                        {
                            ycoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (tickFrequency > 0.0)
                {
                    // Steps begin one step past Minimum and stop before d, which leaves the ends
                    // to the start and end ticks. For example, range 10..30 with step 5 gives
                    // offsets 5, 10 and 15, that is, values 15, 20 and 25.
                    for (double j = tickFrequency; j < d; j += tickFrequency)
                    {
                        double tickPosition = (j * pixelsPerUnit) + startPoint.Y;
                        dc.DrawLine(pen, new Point(startPoint.X, tickPosition), new Point(startPoint.X + tickLength, tickPosition));
                        if (snapsToDevicePixels)
                        {
                            ycoords.Add(tickPosition - 0.5);
                        }
                    }
                }
                // Each selection marker is a closed triangle with sides of |tickLength|. The start
                // triangle extends in markerDirection and the end triangle the opposite way, so
                // both lie inside the selected span.
                if (IsSelectionRangeEnabled)
                {
                    // Position of SelectionStart on the axis, computed the same way as a tick
                    // position.
                    double selectionPosition = ((SelectionStart - Minimum) * pixelsPerUnit) + startPoint.Y;
                    Point axisCorner = new Point(startPoint.X, selectionPosition);
                    Point outerCorner = new Point(startPoint.X + tickLength, selectionPosition);
                    Point tipCorner = new Point(startPoint.X + tickLength, selectionPosition + (Math.Abs(tickLength) * markerDirection));
                    // The right angle of the triangle sits at outerCorner.
                    PathSegment[] segmentArray = new PathSegment[] { new LineSegment(tipCorner, true), new LineSegment(axisCorner, true) };
                    var geometry = new PathGeometry(new PathFigure[] { new PathFigure(outerCorner, segmentArray, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                    selectionPosition = ((SelectionEnd - Minimum) * pixelsPerUnit) + startPoint.Y;
                    axisCorner = new Point(startPoint.X, selectionPosition);
                    outerCorner = new Point(startPoint.X + tickLength, selectionPosition);
                    tipCorner = new Point(startPoint.X + tickLength, selectionPosition - (Math.Abs(tickLength) * markerDirection));
                    segmentArray = new PathSegment[] { new LineSegment(tipCorner, true), new LineSegment(axisCorner, true) };
                    geometry = new PathGeometry(new PathFigure[] { new PathFigure(outerCorner, segmentArray, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                }
            }
            else
            {
                double tickFrequency = TickFrequency;
                if (tickFrequency > 0.0)
                {
                    // Same clamp as in the vertical branch, measured against the reduced width.
                    double valuePerPixel = (Maximum - Minimum) / tickBarSize.Width;
                    if (tickFrequency < valuePerPixel)
                    {
                        tickFrequency = valuePerPixel;
                    }
                }
                if (DrawStartEndTick)
                {
                    // Start tick at startPoint and end tick at endPoint.X, both of full length x
                    // on the same horizontal line.
                    dc.DrawLine(pen, startPoint, new Point(startPoint.X, startPoint.Y + x));
                    dc.DrawLine(pen, new Point(endPoint.X, startPoint.Y), new Point(endPoint.X, startPoint.Y + x));
                }
                if (snapsToDevicePixels)
                {
                    // X guidelines at the start edge; Y guidelines at the bar edge, the end-tick
                    // tip and the regular tick tips.
                    xcoords.Add(startPoint.X - 0.5);
                    ycoords.Add(startPoint.Y);
                    xcoords.Add(startPoint.X - 0.5);
                    ycoords.Add(endPoint.Y + x);
                    ycoords.Add(endPoint.Y + tickLength);
                }
                DoubleCollection ticks = null;
                if (DependencyPropertyHelper.GetValueSource(this, TickBar.TicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    ticks = Ticks;
                }
                DoubleCollection textticks = null;
                if (DependencyPropertyHelper.GetValueSource(this, TextTicksProperty).BaseValueSource != BaseValueSource.Default)
                {
                    textticks = TextTicks;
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
                        // Example for Bottom: width 110, ReservedSpace 10 and range 0..50 give
                        // pixelsPerUnit 2 and startPoint.X 5, so value 20 lands at 20 * 2 + 5 =
                        // 45.
                        var tickDelta = (tickDistance * pixelsPerUnit) + startPoint.X;
                        dc.DrawLine(pen, new Point(tickDelta, startPoint.Y), new Point(tickDelta, startPoint.Y + tickLength));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (ticks != null && ticks.Count > 0)
                {
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        // Same skip rule as in the vertical branch.
                        if (ticks[i].LessThanOrClose(Minimum) || ticks[i].GreaterThanOrClose(Maximum))
                        {
                            // Abbruch
                            continue;
                        }

                        var tickDistance = ticks[i] - Minimum;
                        var tickDelta = (tickDistance * pixelsPerUnit) + startPoint.X;
                        dc.DrawLine(pen, new Point(tickDelta, startPoint.Y), new Point(tickDelta, startPoint.Y + tickLength));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(tickDelta - 0.5);
                        }
                    }
                }
                else if (tickFrequency > 0.0)
                {
                    for (double k = tickFrequency; k < d; k += tickFrequency)
                    {
                        // Same stepping as the vertical loop; pixelsPerUnit is positive here
                        // unless the direction is reversed.
                        double tickPosition = (k * pixelsPerUnit) + startPoint.X;
                        dc.DrawLine(pen, new Point(tickPosition, startPoint.Y), new Point(tickPosition, startPoint.Y + tickLength));
                        if (snapsToDevicePixels)
                        {
                            xcoords.Add(tickPosition - 0.5);
                        }
                    }
                }
                if (IsSelectionRangeEnabled)
                {
                    // With IsDirectionReversed, the start point is the right end and pixelsPerUnit
                    // is negative. For example, width 110 with ReservedSpace 10, range 0..50 and
                    // SelectionStart 10 gives 10 * -2 + 105 = 85.
                    double selectionPosition = ((SelectionStart - Minimum) * pixelsPerUnit) + startPoint.X;
                    var axisCorner = new Point(selectionPosition, startPoint.Y);
                    var outerCorner = new Point(selectionPosition, startPoint.Y + tickLength);
                    var tipCorner = new Point(selectionPosition + (Math.Abs(tickLength) * markerDirection), startPoint.Y + tickLength);
                    PathSegment[] segments = new PathSegment[] { new LineSegment(tipCorner, true), new LineSegment(axisCorner, true) };
                    var geometry = new PathGeometry(new PathFigure[] { new PathFigure(outerCorner, segments, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                    selectionPosition = ((SelectionEnd - Minimum) * pixelsPerUnit) + startPoint.X;
                    axisCorner = new Point(selectionPosition, startPoint.Y);
                    outerCorner = new Point(selectionPosition, startPoint.Y + tickLength);
                    tipCorner = new Point(selectionPosition - (Math.Abs(tickLength) * markerDirection), startPoint.Y + tickLength);
                    segments = new PathSegment[] { new LineSegment(tipCorner, true), new LineSegment(axisCorner, true) };
                    geometry = new PathGeometry(new PathFigure[] { new PathFigure(outerCorner, segments, true) });
                    dc.DrawGeometry(Fill, pen, geometry);
                }
            }
            if (snapsToDevicePixels)
            {
                // The full actual size closes both guideline lists before they are assigned, so
                // rendering of this visual snaps to them.
                xcoords.Add(ActualWidth);
                ycoords.Add(ActualHeight);
                VisualXSnappingGuidelines = xcoords;
                VisualYSnappingGuidelines = ycoords;
            }
        }
        #endregion
    }
}
