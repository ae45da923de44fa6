/*
 * Lays out child elements along circular arcs: it computes one arc segment for the whole panel and
 * then divides its sweep among the children. Arc property changes, size changes, child changes and
 * the Loaded event all lead to UpdateActualArcSegment. That method derives the total sweep from
 * SweepAngle or from the children's DesiredSweepAngle values, builds ActualArcSegment through
 * LanreLixArcGeometry.CalcArcSegment and invalidates arrange. ArrangeOverride then gives each
 * child a slice, starting at ActualArcSegment.StartAngle, writes the slice into the child's
 * attached ArcSegment and positions the child with ArrangChild. The _sweepAuto flag is written by
 * UpdateSweepAngle and read later by arrange.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace FenraNo.Arc
{
    /// <summary>
    /// Panel welches seine Elemente auf Kreisbögen anordnet.
    /// </summary>
    public class LanreLixArcPanel : Panel, SiIArc
    {
        #region bool _sweepAuto

        /// <summary>
        /// Gibt an ob automatisch der Sweep-Winkel berechnet wird.
        /// </summary>
        private bool _sweepAuto = true;

        #endregion

        #region Construcotr

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public LanreLixArcPanel()
        {
            // UpdateActualArcSegment returns early while IsLoaded is false, so changes made before
            // loading compute nothing; this handler performs the first real computation once the
            // panel is loaded.
            Loaded += delegate { UpdateActualArcSegment(); };
        }

        #endregion

        #region CuctomProperties

        #region Background

        private static object BackgroundCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue == null) return Brushes.Transparent;
            else return baseValue;
        }

        #endregion

        #region StartAngle

        /// <summary>
        /// Membervariable zu Eigenschaft StartAngle
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty
            .Register(
                "StartAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt Startwinkel des Arc an.
        /// </summary>
        [Category("Layout"), Description("Definiert den Startwinkel des Arcs."),
            TypeConverter(typeof(LengthConverter))]
        public double StartAngle
        {
            get
            {
                // NaN by default; UpdateActualArcSegment passes the value straight to
                // CalcArcSegment as the requested start angle.
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                // Setting it fires OnArcPropertyChanged, so a loaded panel rebuilds its segment at
                // once.
                SetValue(StartAngleProperty, value);
            }
        }

        #endregion

        #region SegmentAngle

        /// <summary>
        /// Membervariable zu Eigenschaft SegmentAngle
        /// </summary>
        public static readonly DependencyProperty SegmentAngleProperty = DependencyProperty
            .Register(
                "SegmentAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt an die Größe des Segments an.
        /// </summary>
        [Category("Layout"), Description("Definiert den Winkel eines Segments."),
            TypeConverter(typeof(LengthConverter))]
        public double SegmentAngle
        {
            get
            {
                return (double)GetValue(SegmentAngleProperty);
            }
            set
            {
                SetValue(SegmentAngleProperty, value);
            }
        }

        #endregion

        #region SweepAngle

        /// <summary>
        /// Membervariable zu Eigenschaft SweepAngle
        /// </summary>
        public static readonly DependencyProperty SweepAngleProperty = DependencyProperty
            .Register(
                "SweepAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt den gesamten Arcwinkel an für alle Kinder inkludiert Segmente.
        /// </summary>
        [Category("Layout"), Description("Definiert den Winkel über alle Segmente. Dieser hat vorrang zu SegmentAngle."),
            TypeConverter(typeof(LengthConverter))]
        public double SweepAngle
        {
            get
            {
                // NaN, the default, makes UpdateSweepAngle derive the sweep from the children
                // instead. A finite value is clamped there to the range -360 to 360 and negated
                // for Counterclockwise.
                return (double)GetValue(SweepAngleProperty);
            }
            set
            {
                SetValue(SweepAngleProperty, value);
            }
        }

        #endregion

        #region SweepScale

        /// <summary>
        /// Membervariable zu Eigenschaft SweepScale
        /// </summary>
        public static readonly DependencyProperty SweepScaleProperty = DependencyProperty
            .Register(
                "SweepScale",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    1.0,
                    new PropertyChangedCallback(OnArcPropertyChanged),
                    new CoerceValueCallback(SweepScaleCoerceValue)));

        /// <summary>
        /// Gibt den Arcwinkel-Faktor an.
        /// </summary>
        [Category("Layout"), Description("Definiert die Scallierung der Winkel. Ist zur Animierung vorgesehen.")]
        public double SweepScale
        {
            get
            {
                // Read in two places: ArrangeOverride multiplies every explicit child angle by it,
                // and UpdateActualArcSegment passes it on to CalcArcSegment.
                return (double)GetValue(SweepScaleProperty);
            }
            set
            {
                SetValue(SweepScaleProperty, value);
            }
        }

        private static object SweepScaleCoerceValue(DependencyObject d, object value)
        {
            double dValue = (double)value;
            // NaN coerces to 1.0 and negative values to 0.0. For example, -0.5 becomes 0.0, which
            // collapses every explicit child angle to zero in ArrangeOverride. Positive values
            // pass through with no upper bound.
            if (LanreLixArcGeometry.IsNaN(dValue)) return 1.0;
            else if (dValue < 0) return 0.0;
            else return value;
        }

        #endregion

        #region SweepDirection

        /// <summary>
        /// Membervariable zu Eigenschaft SweepDirection
        /// </summary>
        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty
            .Register(
                "SweepDirection",
                typeof(SweepDirection),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(SweepDirection.Clockwise, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt die Drehrichtung der Arcs (analog wie in SweepDirection des ArcSegment).
        /// </summary>
        [Category("Layout"), Description("Definiert die Richtung des Bogens.")]
        public SweepDirection SweepDirection
        {
            // Applied only in UpdateSweepAngle, where Counterclockwise negates the already clamped
            // sweep, so 120 becomes -120.
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        #endregion

        #region ArcAlignment

        /// <summary>
        /// Propertiy-Verweiss fuer ArcAlignment.
        /// </summary>
        public static readonly DependencyProperty ArcAlignmentProperty = DependencyProperty
            .Register(
                "ArcAlignment",
                typeof(HorizontalAlignment),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    HorizontalAlignment.Stretch,
                    new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt bzw Setzt ob sich die Arcs auf einer Seite ausdehnen. Hat keine Auswirkung auf den Arcparameter.
        /// </summary>
        [Category("Layout"), Description("Definiert den Bezug des Startwinkels.")]
        public HorizontalAlignment ArcAlignment
        {
            // Passed unchanged to CalcArcSegment as its alignment argument; the panel itself does
            // not interpret it.
            get { return (HorizontalAlignment)GetValue(ArcAlignmentProperty); }
            set { SetValue(ArcAlignmentProperty, value); }
        }

        #endregion

        #region OutlineRadius

        /// <summary>
        /// Membervariable zu Eigenschaft OutlineRadius
        /// </summary>
        public static readonly DependencyProperty OutlineRadiusProperty = DependencyProperty
            .Register(
                "OutlineRadius",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt den äusseren Radius des Arcs an.
        /// </summary>
        [Category("Layout"), Description("Definiert den äußeren Radius des Arcs."),
            TypeConverter(typeof(LengthConverter))]
        public double OutlineRadius
        {
            get
            {
                // NaN by default and passed as-is to CalcArcSegment, together with RingWidth.
                return (double)GetValue(OutlineRadiusProperty);
            }
            set
            {
                SetValue(OutlineRadiusProperty, value);
            }
        }

        #endregion

        #region RingWidth

        /// <summary>
        /// Membervariable zu Eigenschaft RingWidth
        /// </summary>
        public static readonly DependencyProperty RingWidthProperty = DependencyProperty
            .Register(
                "RingWidth",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt bzw. Setzt die Dicke des Arc-Rings.
        /// </summary>
        [Category("Layout"), Description("Definiert die Breite des Arc-Rings."),
            TypeConverter(typeof(LengthConverter))]
        public double RingWidth
        {
            // Like OutlineRadius, this is NaN by default and goes unchanged into CalcArcSegment.
            get { return (double)GetValue(RingWidthProperty); }
            set { SetValue(RingWidthProperty, value); }
        }

        #endregion

        #region ActualArcSegment

        /// <summary>
        /// Membervariable zu Eigenschaft ActualArcSegment
        /// </summary>
        private static readonly DependencyPropertyKey ActualArcSegmentPropertyKey = DependencyProperty
            .RegisterReadOnly(
                "ActualArcSegment",
                typeof(SiSArcSegment),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    SiSArcSegment.Empty,
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Eigenschaft-Verweiss fuer ActualArcSegment.
        /// </summary>
        public static readonly DependencyProperty ActualArcSegmentProperty = ActualArcSegmentPropertyKey.DependencyProperty;

        /// <summary>
        /// Gibt den aktuellen ArcSegment Wert zurück.
        /// </summary>
        [Category("Layout"), Description("Gibt aktuelles Arc-Segment zurück.")]
        public SiSArcSegment ActualArcSegment
        {
            get
            {
                // Outside the class this property is read-only. UpdateActualArcSegment is its only
                // writer, and because the property is registered with AffectsArrange, a new value
                // also invalidates arrange.
                return (SiSArcSegment)GetValue(ActualArcSegmentPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(ActualArcSegmentPropertyKey, value);
            }
        }
        #endregion

        #region *IsSubElement

        /// <summary>
        /// Interface-Eigenschaft
        /// </summary>
        public bool IsSubElement(DependencyObject child)
        {
            // Delegates to LanreLixVisualTreeTools.IsChildOf, with this panel passed as the first
            // argument.
            return LanreLixVisualTreeTools.IsChildOf(this, child);
        }

        #endregion

        #region *ChildrenDefaultArcPosition

        /// <summary>
        /// Membervariable zu Eigenschaft ChildrenDefaultArcPosition
        /// </summary>
        public static readonly DependencyProperty ChildrenDefaultArcPositionProperty = DependencyProperty
            .Register(
                "ChildrenDefaultArcPosition",
                typeof(SiEArcPosition),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    SiEArcPosition.Default,
                    new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt bzw. Setzt die Position der Kinder auf dem Kreisbogen.
        /// </summary>
        [Category("Layout"), Description("Die Standard-Positionierung der Kind-Elemente auf den Kreisbogen radial.")]
        public SiEArcPosition ChildrenDefaultArcPosition
        {
            get
            {
                // GetArcPositionInternal consults this last, and only when neither the child's
                // attached ArcPosition nor its own DefaultArcPosition gives anything other than
                // Default.
                return (SiEArcPosition)GetValue(ChildrenDefaultArcPositionProperty);
            }
            set
            {
                SetValue(ChildrenDefaultArcPositionProperty, value);
            }
        }

        #endregion

        #region ArcSegment

        /// <summary>
        /// Attached Property-Reference für ArcSegment.
        /// </summary>
        public static readonly DependencyProperty ArcSegmentProperty = DependencyProperty
            .RegisterAttached(
                "ArcSegment",
                typeof(SiSArcSegment),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    SiSArcSegment.Empty,
                    new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt den Wert für die angehängten Eigenschaft <see cref="ArcSegment"/> zurück.
        /// </summary>
        [Browsable(false)]
        [AttachedPropertyBrowsableForChildren]
        [DisplayName("ArcSegment"), Category("Layout")]
        [Description("Layoutinformationen bezogen auf den ArcPanel.")]
        public static SiSArcSegment GetArcSegment(UIElement control)
        {
            // The panel also reads this value on itself, in UpdateActualArcSegment and
            // UpdateSweepAngle. A panel nested in another one therefore takes its base segment
            // from the slice that the outer ArrangeOverride wrote here.
            return (SiSArcSegment)control.GetValue(ArcSegmentProperty);
        }

        /// <summary>
        /// Setzt den Wert für die angehängten Eigenschaft <see cref="ArcSegment"/>.
        /// </summary>
        public static void SetArcSegment(UIElement control, SiSArcSegment segment)
        {
            // Each change runs OnArcPropertyChanged on the target, so writing a slice to a child
            // that implements SiIArc makes that child recompute its own geometry.
            control.SetValue(ArcSegmentProperty, segment);
        }

        #endregion

        #region ArcPosition

        /// <summary>
        /// Attached Property-Reference für ArcPosition.
        /// </summary>
        public static readonly DependencyProperty ArcPositionProperty = DependencyProperty
            .RegisterAttached(
                "ArcPosition",
                typeof(SiEArcPosition),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    SiEArcPosition.Default,
                    FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Gibt den Wert für die angehängten Eigenschaft <see cref="ArcPosition"/> zurück.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [DisplayName("ArcPosition"), Category("Layout")]
        [Description("Gibt an ob der Mittelpunkt des Children im Mittelpunkt oder auf dem Kreisbogen des Parent ist.")]
        public static SiEArcPosition GetArcPosition(DependencyObject obj)
        {
            // ArcPosition has no change callback; only AffectsParentArrange makes the parent run
            // ArrangeOverride again.
            return (SiEArcPosition)obj.GetValue(ArcPositionProperty);
        }

        /// <summary>
        /// Setzt den Wert für die angehängten Eigenschaft <see cref="ArcPosition"/>.
        /// </summary>
        public static void SetArcPosition(DependencyObject obj, SiEArcPosition value)
        {
            obj.SetValue(ArcPositionProperty, value);
        }
        #endregion

        #region DesiredSweepAngle

        /// <summary>
        /// Attached Property-Reference für DesiredSweepAngle.
        /// </summary>
        public static readonly DependencyProperty DesiredSweepAngleProperty = DependencyProperty
            .RegisterAttached(
                "DesiredSweepAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(DesiredSweepAnglePropertyChanged)));

        /// <summary>
        /// Gibt den Wert für die angehängten Eigenschaft <see cref="DesiredSweepAngle"/> zurück.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [DisplayName("DesiredSweepAngle"), Category("Layout"), Description("Gibt den gewünschten Sweep-Winkel an.")]
        [TypeConverter(typeof(LengthConverter))]
        public static double GetDesiredSweepAngle(DependencyObject obj)
        {
            // NaN means unset. Such children either fall back to DefaultChildSweepAngle or share
            // the sweep that remains in ArrangeOverride.
            return (double)obj.GetValue(DesiredSweepAngleProperty);
        }

        /// <summary>
        /// Setzt den Wert für die angehängten Eigenschaft <see cref="DesiredSweepAngle"/>.
        /// </summary>
        public static void SetDesiredSweepAngle(DependencyObject obj, double value)
        {
            obj.SetValue(DesiredSweepAngleProperty, value);
        }

        private static void DesiredSweepAnglePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The change is reported to the visual parent rather than to the element itself,
            // because the parent panel owns the sweep computation. Elements whose parent is not an
            // SiIArc are ignored.
            SiIArc parent = VisualTreeHelper.GetParent(sender) as SiIArc;
            if (parent != null)
            {
                parent.UpdateActualArcSegment();
            }
        }

        #endregion

        #region DefaultChildSweepWinkle

        /// <summary>
        /// Membervariable zu Eigenschaft DefaultChildSweepWinkle
        /// </summary>
        public static readonly DependencyProperty DefaultChildSweepAngleProperty = DependencyProperty
            .Register(
                "DefaultChildSweepAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnArcPropertyChanged)));

        /// <summary>
        /// Gibt bzw. Setzt den Standard-Sweep-Winkel der Kinder an.
        /// </summary>
        [Category("Layout"), Description("Gibt den gewünschten Default-Sweep-Winkel an."),
            TypeConverter(typeof(LengthConverter))]
        public double DefaultChildSweepAngle
        {
            get
            {
                // GetDesiredSweepAngleInternal uses this as the fallback for children whose
                // DesiredSweepAngle is NaN, when its caller asks for defaults.
                return (double)GetValue(DefaultChildSweepAngleProperty);
            }
            set
            {
                SetValue(DefaultChildSweepAngleProperty, value);
            }
        }

        #endregion

        #region CurrentSweepAngle

        /// <summary>
        /// Membervariable zu Eigenschaft CurrentSweepAngle
        /// </summary>
        private static readonly DependencyPropertyKey CurrentSweepAnglePropertyKey = DependencyProperty
            .RegisterReadOnly(
                "CurrentSweepAngle",
                typeof(double),
                typeof(LanreLixArcPanel),
                new PropertyMetadata(360.0));

        /// <summary>
        /// Eigenschaft-Verweiss fuer CurrentSweepAngle.
        /// </summary>
        public static readonly DependencyProperty CurrentSweepAngleProperty = CurrentSweepAnglePropertyKey.DependencyProperty;

        /// <summary>
        /// Gibt bzw Setzt den aktuellen SweepAngle.
        /// </summary>
        public double CurrentSweepAngle
        {
            get
            {
                // Starts at 360 and afterwards holds the SweepAngle of the segment that
                // UpdateActualArcSegment built last.
                return (double)GetValue(CurrentSweepAnglePropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(CurrentSweepAnglePropertyKey, value);
            }
        }
        #endregion

        private static void OnArcPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Shared callback for the arc properties. The as-cast lets the attached ArcSegment sit
            // on any element while only SiIArc implementers recompute.
            SiIArc arc = sender as SiIArc;
            if (arc != null) arc.UpdateActualArcSegment();
        }

        #endregion

        #region Implemenations

        /// <summary>
        /// Überschriebene Event-Methode sobald sich die Geometrie ändert
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // RenderSize is an input to CalcArcSegment, so every resize must rebuild the segment.
            UpdateActualArcSegment();
        }

        /// <summary>
        /// Überschriebene Event-Methode sobald sich Visual-Childs ändern.
        /// </summary>
        /// <param name="visualAdded"></param>
        /// <param name="visualRemoved"></param>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            // Adding or removing a child changes the summed desired sweep and the number of
            // slices.
            UpdateActualArcSegment();
        }

        /// <summary>
        /// Geometrie neu berechnen und aktualisieren
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection children = InternalChildren;
            // With no children nothing is arranged and the panel reports a zero size.
            if (children.Count == 0) return new Size();

            var childCount = children.Count;

            var sweepAngle = .0;
            // Counts children that have no usable desired angle; they later split the remaining
            // sweep evenly.
            int autoSweepCount = 0;

            SiSArcSegment actualSeg = this.ActualArcSegment;

            // Gesamtwinkel berechnen
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        // In this first pass only an ArcPosition attached explicitly as Ignore
                        // excludes a child from the total; the second pass resolves the position
                        // through GetArcPositionInternal.
                        if (GetArcPosition(child) != SiEArcPosition.Ignore)
                        {
                            SiIArc childArc = child as SiIArc;

                            // _sweepAuto, as left by the last UpdateSweepAngle, decides whether
                            // DefaultChildSweepAngle stands in for unset child angles. A NaN
                            // result counts the child as auto-sized.
                            double desiredSweepAngle = GetDesiredSweepAngleInternal(child, this._sweepAuto);
                            if (!LanreLixArcGeometry.IsNaN(desiredSweepAngle))
                            {
                                sweepAngle += desiredSweepAngle;
                            }
                            else
                                autoSweepCount++;
                        }
                    }
                }
            }

            // ggf. skalieren
            double k = this.SweepScale;
            // Only the explicit angles are scaled here; the shares of auto-sized children are
            // derived afterwards from what is left.
            sweepAngle *= k;

            var parentSweepAngle = actualSeg.SweepAngle;
            // The remainder is split evenly. A parent sweep of 180, explicit angles of 30 and 60
            // at scale 1 and two auto children give (180 - 90) / 2 = 45 each. If the explicit
            // angles exceed the parent sweep, each share is negative.
            var childSweepAngle = autoSweepCount > 0 ? (parentSweepAngle - sweepAngle) / autoSweepCount : 0.0;

            if (autoSweepCount > 0) sweepAngle = parentSweepAngle;

            // Running start angle: each laid-out child begins where the previous one ended.
            double currentSweepAngle = actualSeg.StartAngle;

            for (int i = 0; i < childCount; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    SiIArc childArc = child as SiIArc;

                    // SiSArcSegment is a struct, so this is a copy of the panel's segment. The
                    // radii are inherited and only the angles are overwritten per child. Collapsed
                    // or ignored children keep the panel's full segment.
                    SiSArcSegment seg = actualSeg;

                    if ((child.Visibility != Visibility.Collapsed) && (GetArcPositionInternal(this, child) != SiEArcPosition.Ignore))
                    {
                        
                        // NaN stays NaN after scaling, so unset children reach the fallback on the
                        // next line and get the unscaled equal share.
                        double desiredSweepAngle = GetDesiredSweepAngleInternal(child, this._sweepAuto) * k;
                        if (LanreLixArcGeometry.IsNaN(desiredSweepAngle)) desiredSweepAngle = childSweepAngle;

                        seg.StartAngle = currentSweepAngle;
                        seg.SweepAngle = desiredSweepAngle;
                        // For example, a start of 0 with slices of 30 and 45 gives the first child
                        // 0 to 30 and the second 30 to 75, and the cursor ends at 75.
                        currentSweepAngle += desiredSweepAngle;

                        // Writing the slice fires OnArcPropertyChanged on SiIArc children, which
                        // then rebuild their own geometry from it.
                        SetArcSegment(child, seg);
                    }
                    
                    // Every non-null child is arranged here, collapsed and ignored ones included;
                    // those receive the panel's whole segment.
                    ArrangChild(this, finalSize, child, seg);
                }
            }

            // The panel always claims the full final size, whatever its children need.
            return finalSize;
        }

        /// <summary>
        /// Gibt die ermittelte Arc-Position des Children an
        /// </summary>
        private static SiEArcPosition GetArcPositionInternal(FrameworkElement parent, UIElement uie)
        {
            // Resolution order: first the child's attached value, then the child's own
            // DefaultArcPosition if it implements SiIArc, then the parent panel's
            // ChildrenDefaultArcPosition. The result can still be Default.
            var ap = GetArcPosition(uie);
            if (ap == SiEArcPosition.Default)
            {
                var iarc = uie as SiIArc;
                if (iarc != null) ap = iarc.DefaultArcPosition;
            }

            if (ap == SiEArcPosition.Default)
            {
                var parc = parent as LanreLixArcPanel;
                if (parc != null) ap = parc.ChildrenDefaultArcPosition;
            }

            return ap;
        }

        /// <summary>
        /// Positioniert ein Child
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="finalSize"></param>
        /// <param name="child"></param>
        /// <param name="childSeg"></param>
        internal static void ArrangChild(FrameworkElement parent, Size finalSize, UIElement child, SiSArcSegment childSeg)
        {
            // Each child starts from a rect that covers the whole parent at the origin.
            var finalArcRect = new Rect(finalSize);

            var childAP = GetArcPositionInternal(parent, child);

            var childArc = child as SiIArc;

            // Default is handled like Arc here. Center and Ignore leave the rect unshifted, so the
            // child is laid out over the whole parent.
            if (childAP == SiEArcPosition.Arc || childAP == SiEArcPosition.Default)
            {
                var fe = child as FrameworkElement;
                // Elements that are not FrameworkElements have no alignment and are treated as
                // centred on both axes.
                bool horzCenter = true, vertCenter = true;
                if (fe != null)
                {
                    horzCenter = fe.HorizontalAlignment == HorizontalAlignment.Center;
                    vertCenter = fe.VerticalAlignment == VerticalAlignment.Center;
                }

                if (horzCenter | vertCenter)
                {
                    // GetArcCenterPoint rotates the points at the outer and inner radius by start
                    // + sweep / 2 and returns their midpoint, measured from the circle centre.
                    // Radii of 100 and 50 with start 0 and sweep 90 give roughly (53, 53).
                    var midPt = childSeg.GetArcCenterPoint(new Point());
                    if (horzCenter) finalArcRect.X = midPt.X;
                    // Only the rect's origin moves, not its size. A centred child therefore sits
                    // at the middle of finalSize plus this offset, and an axis that is not centred
                    // keeps its normal alignment.
                    if (vertCenter) finalArcRect.Y = midPt.Y;
                }
            }

            child.Arrange(finalArcRect);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gibt an ob die Position des Children auf dem Kreisbogen liegt (entlang Radius) oder im Mittelpunkt.
        /// </summary>
        public SiEArcPosition DefaultArcPosition { get { return SiEArcPosition.Center; } }

        /// <summary>
        /// Geometrie neu berechnen und aktualisieren
        /// </summary>
        public void UpdateActualArcSegment()
        {
            // Before loading nothing is computed or invalidated, and ActualArcSegment keeps its
            // SiSArcSegment.Empty default.
            if (!IsLoaded)
                return;

            // This must run first, because it updates _sweepAuto, which the next line and
            // ArrangeOverride both read.
            double sweepAngle = UpdateSweepAngle();

            // The base is the panel's own attached ArcSegment, either written by an enclosing
            // panel or left Empty. In auto mode NaN is passed as the sweep instead of the computed
            // value.
            SiSArcSegment seg = LanreLixArcGeometry.CalcArcSegment(GetArcSegment(this), RenderSize, OutlineRadius, RingWidth, StartAngle, _sweepAuto ? double.NaN : sweepAngle, SweepScale, ArcAlignment);

            CurrentSweepAngle = seg.SweepAngle;
            ActualArcSegment = seg;

            // Makes ArrangeOverride recompute the child slices even when the rebuilt segment
            // equals the previous one, for example when only a child's DesiredSweepAngle changed.
            InvalidateArrange();
        }

        /// <summary>
        /// Berechnet den SweepAngle aus den Kindern
        /// </summary>
        /// <returns></returns>
        private double UpdateSweepAngle()
        {
            // An explicit SweepAngle wins; only when it is NaN are the children's desired angles
            // summed.
            double sweepWinkle = SweepAngle;

            if (double.IsNaN(sweepWinkle))
            {
                sweepWinkle = .0;
                UIElementCollection children = InternalChildren;
                // Sums every child, whatever its visibility or ArcPosition, unlike the passes in
                // ArrangeOverride.
                for (int i = 0; i < children.Count; i++)
                {
                    UIElement child = children[i];
                    if (child != null)
                    {
                        sweepWinkle += GetDesiredSweepAngleInternal(child, true);
                        // Once one child contributes NaN the sum stays NaN, so the loop stops
                        // early.
                        if (double.IsNaN(sweepWinkle))
                        {
                            break;
                        }
                    }
                }

                // This assigns inside the condition. _sweepAuto becomes true when the sum is NaN,
                // and in that case the sweep handed down through the panel's own attached
                // ArcSegment is used.
                if (_sweepAuto = double.IsNaN(sweepWinkle))
                {
                    sweepWinkle = GetArcSegment(this).SweepAngle;
                }
            }

            bool isSweepNaN = double.IsNaN(sweepWinkle);

            // NaN and positive infinity become 360 and negative infinity becomes -360. These paths
            // leave _sweepAuto as it was; only a finite sweep clears it.
            if (isSweepNaN || double.IsPositiveInfinity(sweepWinkle))
            {
                sweepWinkle = 360.0;
            }
            else if (double.IsNegativeInfinity(sweepWinkle))
            {
                sweepWinkle = -360.0;
            }
            else
            {
                _sweepAuto = false;
            }

            // Clamp to one full turn: children summing to 150 + 150 + 100 = 400 give 360.
            if (sweepWinkle > 360.0)
            {
                sweepWinkle = 360.0;
            }
            else if (sweepWinkle < -360.0)
            {
                sweepWinkle = -360.0;
            }

            if (SweepDirection == SweepDirection.Counterclockwise) sweepWinkle = -sweepWinkle;

            // A NaN input comes back as NaN rather than as the 360 substitute; finite and infinite
            // inputs come back clamped and signed.
            return isSweepNaN ? double.NaN : sweepWinkle;
        }

        /// <summary>
        /// Gibt Sweepangle von Child an.
        /// </summary>
        private double GetDesiredSweepAngleInternal(UIElement uie, bool useDefault)
        {
            SiIArc arc = uie as SiIArc;
            // Only the attached DesiredSweepAngle is read, so any UIElement can take part, not
            // just SiIArc implementers.
            double desiredSweepAngle = GetDesiredSweepAngle(uie);
            if (useDefault && double.IsNaN(desiredSweepAngle))
            {
                // This can itself be NaN, in which case the child still counts as unset.
                desiredSweepAngle = DefaultChildSweepAngle;
            }
            return desiredSweepAngle;
        }

        #endregion

    }
}
