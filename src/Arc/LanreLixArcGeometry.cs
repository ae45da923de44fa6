/*
 * Turns a SiSArcSegment into WPF geometry and lays out child arcs inside a base segment. Angles
 * are in degrees, and RotateTransform turns positive angles clockwise on screen. InlineSize and
 * OutlineSize are diameters that are halved into radii. The public CreateSegmentGeometry overloads
 * normalize the angles with PrepareAngles before building a path with
 * CreateSegmentGeometryInternal. CalcArcSegment resolves a child's values against a panel's
 * segment, and Transform gives the rotation and edge points at a segment's mid-angle.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Arc
{
  public static class LanreLixArcGeometry
  {
    public static Geometry CreateSegmentGeometry(Point centerPoint, double startAngle, double sweepAngle, double inlineRadius, double outlineRadius)
    {
      SiSArcSegment segment = new SiSArcSegment(outlineRadius, inlineRadius, startAngle, sweepAngle);
      PrepareAngles(ref segment);
      return CreateSegmentGeometryInternal(centerPoint, segment);
    }

    public static Geometry CreateSegmentGeometry(Point centerPoint, SiSArcSegment segment)
    {
      PrepareAngles(ref segment);
      return CreateSegmentGeometryInternal(centerPoint, segment);
    }

    /// <summary>
    /// Works in place through ref: a NaN start becomes 0, a NaN sweep or one above 360 becomes 360,
    /// and a sweep below -360 becomes -360.
    /// </summary>
    internal static void PrepareAngles(ref SiSArcSegment segment)
    {
      if (double.IsNaN(segment.StartAngle))
      {
        segment.StartAngle = 0.0;
      }

      double sweepAngle = segment.SweepAngle;
      if (double.IsNaN(sweepAngle) || sweepAngle > 360.0)
      {
        segment.SweepAngle = 360.0;
      }
      else if (sweepAngle < -360.0)
      {
        segment.SweepAngle = -360.0;
      }
    }

    /// <summary>
    /// The result stays null for an empty segment or when neither size is usable; LanreLixArc
    /// replaces null with Geometry.Empty.
    /// </summary>
    internal static Geometry CreateSegmentGeometryInternal(Point centerPoint, SiSArcSegment segment)
    {
      PathGeometry result = null;
      if (!segment.IsEmpty)
      {
        bool useOutline = IsUseable(segment.OutlineSize);
        bool useInline = false;
        // If the outline size is unusable, the inline size becomes the outer edge and no inner
        // edge is drawn, which gives a filled shape.
        if (!useOutline)
        {
          segment.OutlineSize = segment.InlineSize;
          useOutline = true;
        }
        else
        {
          useInline = IsUseable(segment.InlineSize);
        }

        if (useInline || useOutline)
        {
          double inW, inH, outW, outH;
          inW = segment.InlineSize.Width / 2;
          inH = segment.InlineSize.Height / 2;
          outW = segment.OutlineSize.Width / 2;
          outH = segment.OutlineSize.Height / 2;


          result = new PathGeometry();

          // PathGeometry fills with EvenOdd by default, so for a full circle the inner ellipse
          // cuts a hole in the outer one.
          if (Math.Abs(segment.SweepAngle) == 360)
          {
            if (useOutline)
            {
              result.AddGeometry(new EllipseGeometry(centerPoint, outW, outH));
            }
            if (useInline)
            {
              result.AddGeometry(new EllipseGeometry(centerPoint, inW, inH));
            }
          }
          else
          {
            if (!useOutline)
            {
              outW = inW;
              outH = inH;
              useOutline = useInline;
              inW = 0.0;
              inH = 0.0;
              useInline = false;
            }
            // This is the large-arc flag; without it, ArcSegment would take the short way round
            // for sweeps beyond 180 degrees.
            bool isBigSweep = Math.Abs(segment.SweepAngle) > 180.0;
            // Each edge point lies on the x axis at its radius from the center and is rotated to
            // the start angle; a second rotation by the sweep gives the end points.
            Transform t = new RotateTransform(segment.StartAngle, centerPoint.X, centerPoint.Y);

            Point pIn1 = t.Transform(new Point(centerPoint.X + inW, centerPoint.Y));
            Point pOut1 = t.Transform(new Point(centerPoint.X + outW, centerPoint.Y));

            t = new RotateTransform(segment.SweepAngle, centerPoint.X, centerPoint.Y);

            Point pIn2 = t.Transform(pIn1);
            Point pOut2 = t.Transform(pOut1);

            // Y coordinates are multiplied by the height-to-width ratio, which falls back to 1
            // when the width is 0 to avoid dividing by zero.
            double h = inW != 0.0 ? (inH / inW) : 1.0;
            pIn1.Y *= h;
            pIn2.Y *= h;

            h = outW != 0 ? outH / outW : 1.0;
            pOut1.Y *= h;
            pOut2.Y *= h;

            if (!useInline)
            {
              // Without an inner edge, the figure starts at the center and becomes a pie wedge.
              pIn1 = centerPoint;
            }

            // This is false only when the inner start matches the outer start and the outer arc's
            // ends match; the connecting lines are then left out and the figure starts at pOut2.
            bool useFullArc = pIn1 != pOut1 || pOut1 != pOut2;

            PathFigure p = new PathFigure();
            p.StartPoint = pIn1;
            if (useInline)
            {
              // The inner edge runs forward in the sweep direction; the outer arc below runs back
              // in the opposite direction, which closes the ring outline.
              p.Segments.Add(new ArcSegment(pIn2,
                                            new Size(inW, inH),
                                            0,  // rotationAngle
                                            isBigSweep,
                                            segment.SweepAngle > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                            true));  // isStroked
            }
            if (useFullArc)
            {
              p.Segments.Add(new LineSegment(pOut2, true));   // isStroked
            }
            else
            {
              p.StartPoint = pOut2;
            }

            p.Segments.Add(new ArcSegment(pOut1,
                                          new Size(outW, outH),
                                          0,  // rotationAngle
                                          isBigSweep,
                                          segment.SweepAngle < 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                          true));   // isStroked
            if (useFullArc)
            {
              p.Segments.Add(new LineSegment(pIn1, true));   // isStroked
            }
            result.Figures.Add(p);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Unlike double.IsNaN, this is also true for infinities.
    /// </summary>
    internal static bool IsNaN(double value)
    {
      return double.IsNaN(value) || double.IsInfinity(value);
    }

    /// <summary>
    /// Checks only for NaN, while IsUseable also rejects infinity.
    /// </summary>
    public static bool IsInvalid(Size size)
    {
      return double.IsNaN(size.Width) || double.IsNaN(size.Height);
    }

    internal static bool IsUseable(Size size)
    {
      return !IsNaN(size.Width) && !IsNaN(size.Height);
    }
    static bool IsPositive(double value)
    {
      return !double.IsNaN(value) && value > 0;
    }

    /// <summary>
    /// Works on a clone of the geometry's current value so the input stays unchanged. The existing
    /// transform is applied first, then the parent-to-child transform; without a parent, or when
    /// TransformToVisual gives no Transform, the unchanged clone is returned.
    /// </summary>
    public static Geometry TransformToChild(Geometry geo, UIElement parent, UIElement child)
    {
      if (geo == null)
      {
        return null;
      }

      geo = geo.CloneCurrentValue();
      Transform t = null;

      if (parent != null)
      {
        t = parent.TransformToVisual(child) as Transform;
      }
      if (t == null)
      {
        return geo;
      }
      geo.Transform = new MatrixTransform(geo.Transform.Value * t.Value);
      return geo;
    }

    /// <summary>
    /// Example: a panel segment with start 30 and sweep 120, and a merged child with start 0, sweep
    /// 60 and Center alignment, give an offset of 30 + (120 - 60) / 2 = 60, so the child covers
    /// 60..120, centered in 30..150.
    /// </summary>
    internal static SiSArcSegment CalcArcSegment(SiSArcSegment arcSeg, Size renderSize, double outlineRadius, double ringWidth, double startAngle, double sweepAngle, double scaleAngle, HorizontalAlignment alignment)
    {
      SiSArcSegment segBase = arcSeg;
      bool empty = arcSeg.IsEmpty;
      Size layoutSize = renderSize;

      double outline = outlineRadius;
      if (double.IsNaN(outline))
      {
        outline = Math.Min(layoutSize.Width, layoutSize.Height) / 2.0;
      }

      double inline = Math.Max(outline - ringWidth, 0.0);

      // The sweep is the child's own value, else the base sweep when the base is not empty, else
      // 360. It is then multiplied by the scale.
      arcSeg.Merge(outline, inline, startAngle, GetDefinedValue(sweepAngle, (empty ? 360.0 : arcSeg.SweepAngle), 360.0) * GetDefinedValue(scaleAngle, 1.0, 1.0));

      if (LanreLixArcGeometry.IsNaN(startAngle))
        arcSeg.StartAngle = 0;

      // Clamp the sweep angles to -360..360
      SiSArcSegment baseArc = segBase;

      PrepareAngles(ref arcSeg);
      PrepareAngles(ref baseArc);

      double sweep = baseArc.SweepAngle;

      // These are the lower and upper angles of the base arc, whatever its direction: start 90 and
      // sweep -60 give 30 and 90.
      double startBase = sweep > 0 ? baseArc.StartAngle : baseArc.StartAngle + sweep;
      double rangeBase = sweep > 0 ? baseArc.StartAngle + sweep : baseArc.StartAngle;

      if (sweep < 0)
      {
        sweep = -sweep;
      }

      switch (alignment)
      {
        case HorizontalAlignment.Center:
          arcSeg.StartAngle += startBase + (sweep - arcSeg.SweepAngle) / 2.0;
          break;
        case HorizontalAlignment.Left:
          // A negative sweep runs backwards, so the start is moved by its size to keep the low end
          // at startBase: with startBase 30 and sweep -40 the offset is 70, and the arc runs from
          // 70 back to 30.
          arcSeg.StartAngle += arcSeg.SweepAngle < 0.0 ? startBase - arcSeg.SweepAngle : startBase;
          break;
        case HorizontalAlignment.Right:
          // A positive sweep must end at rangeBase, so its start is moved back by the sweep.
          arcSeg.StartAngle += arcSeg.SweepAngle < 0.0 ? rangeBase : rangeBase - arcSeg.SweepAngle;
          break;
        // The arc takes the base's size but keeps its own direction; if the base is empty, only
        // the earlier merge and clamp apply.
        case HorizontalAlignment.Stretch:
          if (!baseArc.IsEmpty)
          {
            if (arcSeg.SweepAngle < 0.0)
            {
              arcSeg.SweepAngle = -sweep;
              arcSeg.StartAngle += rangeBase;
            }
            else
            {
              arcSeg.SweepAngle = sweep;
              arcSeg.StartAngle += startBase;
            }
          }
          break;
      }
      return arcSeg;
    }

    /// <summary>
    /// Returns the first of the three values that is not NaN; the third is returned even if it is
    /// NaN.
    /// </summary>
    static double GetDefinedValue(double val1, double val2, double val3)
    {
      if (!double.IsNaN(val1))
      {
        return val1;
      }
      if (!double.IsNaN(val2))
      {
        return val2;
      }
      return val3;
    }

    /// <summary>
    /// The rotation is about the origin, to the segment's mid-angle: start 0 and sweep 90 rotate by
    /// 45. The points are relative to the origin; an empty or unusable segment gives Identity and
    /// zero points.
    /// </summary>
    internal static Transform Transform(SiSArcSegment segment, out Point pIn, out Point pOut)
    {
      if (!segment.IsEmpty)
      {
        bool useOutline = LanreLixArcGeometry.IsUseable(segment.OutlineSize);
        bool useInline = LanreLixArcGeometry.IsUseable(segment.InlineSize);

        if (useInline || useOutline)
        {
          double inW, inH, outW, outH;
          inW = useInline ? (segment.InlineSize.Width / 2) : 0.0;
          inH = useInline ? (segment.InlineSize.Height / 2) : 0.0;
          outW = useOutline ? (segment.OutlineSize.Width / 2) : 0.0;
          outH = useOutline ? (segment.OutlineSize.Height / 2) : 0.0;

          RotateTransform t = new RotateTransform(segment.StartAngle + segment.SweepAngle / 2.0);

          Point pIn1 = t.Transform(new Point(inW, 0.0));
          Point pOut1 = t.Transform(new Point(outW, 0.0));


          // The same height-to-width scaling used in the path builder is applied here.
          pIn1.Y *= inW != 0.0 ? (inH / inW) : 1.0;
          pOut1.Y *= outW != 0.0 ? outH / outW : 1.0;

          pIn = pIn1;
          pOut = pOut1;

          return t;
        }
      }
      pOut = new Point();
      pIn = new Point();
      return System.Windows.Media.Transform.Identity;
    }
  }
}
