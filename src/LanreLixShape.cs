/*
 * Serves as the base for elements that draw a geometry supplied by a subclass, filling it with
 * Fill and outlining it with a pen built from Stroke and StrokeThickness. The geometry lives in a
 * read-only dependency property. CreateGeometry creates it when rendering finds it missing, or on
 * every render when IsSizeDepended is true. OnGeomertyParameterChanged, usable as a
 * property-changed callback, rebuilds the geometry and invalidates the visual. The pen is cached
 * and discarded whenever Stroke or StrokeThickness changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo
{
    /// <summary>
    /// Stellt die grundlegende Infrastruktur zum Zeichnen geometrischer Objekte (Shapes) sowie Pfaden und Gruppen von Formen bereit.
    /// </summary>
    public abstract class LanreLixShape : FrameworkElement
    {
        #region private fields

        /// <summary>
        /// Cached pen. OnPenChanged resets it to null, and GetPen rebuilds it on its next use.
        /// </summary>
        private Pen _pen;

        #endregion private fields

        #region creation/destruction

        #endregion creation/destruction

        #region properties

        #region Geometry

        /// <summary>
        /// The default, Geometry.Empty, marks the geometry as not yet created.
        /// </summary>
        private static readonly DependencyPropertyKey GeometryPropertyKey =
            DependencyProperty.RegisterReadOnly("Geometry", typeof(Geometry), typeof(LanreLixShape),
                                                new FrameworkPropertyMetadata(Geometry.Empty));

        public static readonly DependencyProperty GeometryProperty = GeometryPropertyKey.DependencyProperty;

        protected abstract Geometry CreateGeometry();

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryPropertyKey.DependencyProperty); }
            private set { SetValue(GeometryPropertyKey, value); }
        }

        /// <summary>
        /// Redraws only when a geometry was actually created: with force false and a geometry
        /// already present, nothing happens.
        /// </summary>
        protected void EnsureGeometry(bool force)
        {
            if (EnsureGeometryInternal(force))
                InvalidateVisual();
        }

        private bool EnsureGeometryInternal(bool force)
        {
            Geometry geo = Geometry;

            // Compares by reference with the shared Geometry.Empty instance, so any other empty
            // geometry counts as already created.
            if (force || geo == null || geo == Geometry.Empty)
            {
                Geometry = CreateGeometry();
                return true;
            }
            else
                return false;
        }

        protected static void OnGeomertyParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixShape)d).EnsureGeometry(true);
        }

        #endregion Geometry

        #region Fill

        /// <summary>
        /// Reuses Shape's Fill property identity with AffectsRender, so assigning a new brush
        /// redraws; the pen is not involved.
        /// </summary>
        public static readonly DependencyProperty FillProperty = Shape.FillProperty.AddOwner(typeof(LanreLixShape),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> that specifies how the shape's interior is painted.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        #endregion Fill

        #region Stroke

        /// <summary>
        /// Replacing the brush redraws and discards the cached pen. Because of
        /// SubPropertiesDoNotAffectRender, changes inside the brush do not invalidate rendering
        /// through this property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
            typeof(LanreLixShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnPenChanged));

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> that specifies how the shape's outline is painted.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        #endregion Stroke

        #region StrokeThickness

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(LanreLixShape),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender, OnPenChanged));

        /// <summary>
        /// Gets or sets a <see cref="double"/> value that specifies the stroke's thickness.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        #endregion StrokeThickness

        private static void OnPenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixShape)d)._pen = null;
        }

        /// <summary>
        /// True when nothing should be stroked: no Stroke brush, a NaN thickness, or a thickness
        /// below 2.220446049250313E-15 in magnitude. A thickness of -3 is not a no-op.
        /// </summary>
        protected bool IsPenNoOp
        {
            get
            {
                double thickness = StrokeThickness;

                if (Stroke != null && !Double.IsNaN(thickness))
                {
                    return (Math.Abs(thickness) < (2.220446049250313E-15));
                }

                return (true);
            }
        }

        protected Pen GetPen()
        {
            if (IsPenNoOp)
            {
                return null;
            }
            else
            {
                if (_pen == null)
                {
                    // Create stroke
                    double thickness = 0;

                    // A negative thickness is used as its absolute value, so -3 and 3 give the
                    // same 3-unit pen.
                    thickness = Math.Abs(StrokeThickness);

                    _pen = new Pen();

                    _pen.Thickness = thickness;
                    _pen.Brush = Stroke;
                }

                return _pen;
            }
        }

        /// <summary>
        /// Ist die die <see cref="Geometry"/> abhängig von der Größe des Shapes?
        /// </summary>
        public virtual bool IsSizeDepended
        {
            // A subclass that overrides this to true gets its geometry rebuilt on every render.
            get { return false; }
        }

        #endregion properties

        #region methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Passing IsSizeDepended as force rebuilds a size-dependent geometry on each render;
            // otherwise the geometry is built only the first time. The internal method is called
            // so that no InvalidateVisual is requested from inside rendering.
            EnsureGeometryInternal(IsSizeDepended);
            var geo = Geometry;
            if (geo != null && geo != Geometry.Empty)
            {
                // When GetPen returns null, only the fill is drawn.
                drawingContext.DrawGeometry(Fill, GetPen(), geo);
            }
        }

        #endregion methods
    }
}
