/*
 * Draws a ring, arc or pie sector whose layout values come from attached properties it shares with
 * LanreLixArcPanel. A change to any of them triggers OnGeomertyParameterChanged. CreateGeometry
 * passes the segment that LanreLixArcPanel.GetArcSegment returns for this element, together with
 * the arc's own radius, width, angle, scale and alignment, to LanreLixArcGeometry.CalcArcSegment.
 * It then publishes the result as ActualArcSegment and builds the path around the middle of
 * RenderSize. The SiIArc members give a panel the arc's preferred position and its scaled sweep.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Arc
{
  /// <summary>
  /// Ring or arc shape whose geometry follows its own angle properties, aligned inside the segment
  /// of the parent LanreLixArcPanel.
  /// </summary>
  public class LanreLixArc : LanreLixShape, SiIArc
  {

    #region DependencyPropertys

    /// <summary>
    /// The angle and size properties are shared with LanreLixArcPanel through AddOwner, so any change
    /// rebuilds the geometry.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty = LanreLixArcPanel.StartAngleProperty.AddOwner(
                                                                             typeof(LanreLixArc),
                                                                             new FrameworkPropertyMetadata(OnGeomertyParameterChanged));

    /// <summary>
    /// Degrees; CalcArcSegment treats NaN or infinity as 0, then offsets the value by the panel
    /// segment according to ArcAlignment.
    /// </summary>
    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert den Startwinkel des Segments.")]
    [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
    public double StartAngle
    {
      get { return (double)GetValue(StartAngleProperty); }
      set { SetValue(StartAngleProperty, value); }
    }

    /// <summary>
    /// Degrees; when NaN, the panel segment's sweep is used, or 360 if that segment is empty. The
    /// result is then multiplied by SweepScale and clamped to -360..360.
    /// </summary>
    public static readonly DependencyProperty SweepAngleProperty = LanreLixArcPanel.SweepAngleProperty.AddOwner(
      typeof(LanreLixArc),
      new FrameworkPropertyMetadata(OnGeomertyParameterChanged));

    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert den Winkel über über das Segment.")]
    [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
    public double SweepAngle
    {
      get { return (double)GetValue(SweepAngleProperty); }
      set { SetValue(SweepAngleProperty, value); }
    }

    /// <summary>
    /// When NaN, the outer radius is half the smaller side of RenderSize, so a 200 x 120 render
    /// size gives 60.
    /// </summary>
    public static readonly DependencyProperty OutlineRadiusProperty = LanreLixArcPanel.OutlineRadiusProperty.AddOwner(
                                                                                         typeof(LanreLixArc),
                                                                                         new FrameworkPropertyMetadata(OnGeomertyParameterChanged));

    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert den äußeren Radius des Segments.")]
    [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
    public double OutlineRadius
    {
      get { return (double)GetValue(OutlineRadiusProperty); }
      set { SetValue(OutlineRadiusProperty, value); }
    }

    /// <summary>
    /// The inner radius is the outer radius minus this width, floored at 0: an outer radius of 50
    /// and a width of 10 give 40.
    /// </summary>
    public static readonly DependencyProperty RingWidthProperty = LanreLixArcPanel.RingWidthProperty.AddOwner(typeof(LanreLixArc),
                                                                                  new FrameworkPropertyMetadata(double.NaN,
                                                                                                                OnGeomertyParameterChanged));

    [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert die Breite des Segment-Rings.")]
    public double RingWidth
    {
      get { return (double)GetValue(RingWidthProperty); }
      set { SetValue(RingWidthProperty, value); }
    }


    /// <summary>
    /// Multiplies the sweep before clamping: a sweep of 270 with a scale of 0.5 gives 135. A NaN
    /// scale counts as 1.
    /// </summary>
    public static readonly DependencyProperty SweepScaleProperty = LanreLixArcPanel.SweepScaleProperty.AddOwner(
                                                                            typeof(LanreLixArc),
                                                                            new FrameworkPropertyMetadata(1.0,
                                                                                                          OnGeomertyParameterChanged));

    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert die Scallierung der Winkel. Ist zur Animierung vorgesehen.")]
    public double SweepScale
    {
      get { return (double)GetValue(SweepScaleProperty); }
      set { SetValue(SweepScaleProperty, value); }
    }


    /// <summary>
    /// Stretch by default; chooses whether the arc fills the panel segment or sits at its start,
    /// middle or end.
    /// </summary>
    public static readonly DependencyProperty ArcAlignmentProperty = LanreLixArcPanel.ArcAlignmentProperty.AddOwner(
                                                                              typeof(LanreLixArc),
                                                                              new FrameworkPropertyMetadata(HorizontalAlignment.Stretch,
                                                                                                            OnGeomertyParameterChanged));

    [System.ComponentModel.Category("Layout")]
    [System.ComponentModel.Description("Definiert den Bezug des Startwinkels.")]
    public HorizontalAlignment ArcAlignment
    {
      get { return (HorizontalAlignment)GetValue(ArcAlignmentProperty); }
      set { SetValue(ArcAlignmentProperty, value); }
    }

    /// <summary>
    /// Read-only: only CreateGeometry writes it, and it stays SiSArcSegment.Empty until a geometry
    /// has been built.
    /// </summary>
    private static readonly DependencyPropertyKey ActualArcSegmentPropertyKey =
      DependencyProperty.RegisterReadOnly("ActualArcSegment", typeof(SiSArcSegment), typeof(LanreLixArc), new PropertyMetadata(SiSArcSegment.Empty));

    public static readonly DependencyProperty ActualArcSegmentProperty = ActualArcSegmentPropertyKey.DependencyProperty;

    public SiSArcSegment ActualArcSegment
    {
      get { return (SiSArcSegment)GetValue(ActualArcSegmentPropertyKey.DependencyProperty); }
      private set { SetValue(ActualArcSegmentPropertyKey, value); }
    }

    #endregion  // DependencyPropertys

    /// <summary>
    /// True only while OutlineRadius is NaN, because the radius then comes from RenderSize.
    /// </summary>
    public override bool IsSizeDepended
    {
      get
      {
        return double.IsNaN(OutlineRadius);
      }
    }

    /// <summary>
    /// The center is the middle of RenderSize, so the shape stays centered in the space its layout
    /// gave it.
    /// </summary>
    protected override Geometry CreateGeometry()
    {
      SiSArcSegment arcSeg = LanreLixArcGeometry.CalcArcSegment(LanreLixArcPanel.GetArcSegment(this), RenderSize, OutlineRadius, RingWidth, StartAngle,
                                                            SweepAngle, SweepScale, ArcAlignment);

      // The segment is published before the path is built, so it is visible even when the path
      // comes back null.
      ActualArcSegment = arcSeg;
      Size size = RenderSize;
      Geometry g = LanreLixArcGeometry.CreateSegmentGeometryInternal(new Point(size.Width / 2.0, size.Height / 2.0), arcSeg);

      // CreateSegmentGeometryInternal returns null for an empty or unusable segment, so this line
      // returns Geometry.Empty instead.
      return g ?? Geometry.Empty;
    }

    #region SiIArc Members

    public SiEArcPosition DefaultArcPosition
    {
      get { return SiEArcPosition.Center; }
    }

    /// <summary>
    /// Comes from the raw properties, without the panel fallback or the clamp: 90 * 0.5 gives 45,
    /// and a NaN sweep gives NaN.
    /// </summary>
    public double DesiredSweepAngle
    {
      get { return SweepAngle * SweepScale; }
    }

    public void UpdateActualArcSegment()
    {
      EnsureGeometry(true);
    }

    #endregion

    #region  [rgn] Constructors (1)

    public LanreLixArc()
    {
    }


    #endregion

  }

}
