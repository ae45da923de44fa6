using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Zeichnet eine geometrische Form eines festgelegten Typs.
    /// </summary>
    public abstract class LanreLixShape : System.Windows.Shapes.Shape
    {
        #region Methods

        /// <summary>
        /// Erstellt die Form.
        /// </summary>
        protected abstract System.Windows.Media.Geometry CreateGeometry();

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gibt zurück ob die Pen "no-ops" (ist), also ein Stroke "zeichnet" hat sowie ob die StrokeThickness NaN oder weniger ist.
        /// </summary>
        protected bool IsPenNoOp
        {
            // A missing brush, or a thickness that is zero, negative, NaN or infinite, all count
            // as no visible stroke, so callers can handle every such case the same way.
            get
            {
                // ein Stroke ist null, ist die StrokeThickness 0 oder NaN --> ein Stroke ist immer
                // oder wird nicht dargestellt
                var st = StrokeThickness;
                return Stroke == null || double.IsNaN(st) || double.IsInfinity(st) || (st <= 0.0f);
            }
        }

        /// <summary>
        /// Gibt die geometrische Form der Shape-Implementierung zurück.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            // This calls CreateGeometry on every read, so each access to DefiningGeometry builds a
            // new geometry.
            get { return CreateGeometry(); }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Erzeugt eine neue Instanz der <see cref="LanreLixShape"/>-Klasse.
        /// </summary>
        public LanreLixShape()
        {

        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns 0 whenever IsPenNoOp holds, so the result is never NaN, infinite or negative.
        /// </summary>
        protected double GetStrokeThickness()
        {
            if (IsPenNoOp)
            {
                return 0.0;
            }
            return Math.Abs(StrokeThickness);
        }

        /// <summary>
        /// The smallest size is one stroke thickness in each direction. For example,
        /// StrokeThickness 3 gives 3 x 3, and no stroke gives 0 x 0.
        /// </summary>
        protected virtual Size GetNaturalSize()
        {
            double strokeThickness = GetStrokeThickness();
            return new Size(strokeThickness, strokeThickness);
        }

        #endregion Methods
    }
}
