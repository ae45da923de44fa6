using System.Windows;
using System.Windows.Media;

namespace FenraNo.Arc
{
    /// <summary>
    /// Struktur welche ein Kreisbogensegment beschreibt.
    /// </summary>
    public struct SiSArcSegment
    {
        #region MemberVariables

        private Size _outlineSize;
        private Size _inlineSize;
        private double _startAngle;
        private double _sweepAngle;

        #endregion

        /// <summary>
        /// Gibt bzw. Setzt die Größe den äußeren Bogens.
        /// </summary>
        public Size OutlineSize { get { return _outlineSize; } set { _outlineSize = value; } }

        /// <summary>
        /// Gibt bzw. Setzt die Größe den inneren Bogens.
        /// </summary>
        public Size InlineSize { get { return _inlineSize; } set { _inlineSize = value; } }

        /// <summary>
        /// Gibt bzw. Setzt den Startwinkel.
        /// </summary>
        public double StartAngle { get { return _startAngle; } set { _startAngle = value; } }

        /// <summary>
        /// Gibt bzw. Setzt den abzudeckenden Winkel.
        /// </summary>
        public double SweepAngle { get { return _sweepAngle; } set { _sweepAngle = value; } }

        #region Constructor

        /// <summary>
        /// Setzt Wert
        /// </summary>
        /// <param name="outlineSize">Größe zum erstellen des äußeren Bogens.</param>
        /// <param name="inlineSize">Größe des inneren Bogens.</param>
        /// <param name="startAngle">Startwinkel des Bogens.</param>
        /// <param name="sweepAngle">Angabe der Länge des Bogens.</param>
        public SiSArcSegment(Size outlineSize, Size inlineSize, double startAngle, double sweepAngle)
        {
            _outlineSize = outlineSize;
            _inlineSize = inlineSize;
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
        }

        /// <summary>
        /// Setzt Wert
        /// </summary>
        /// <param name="outlineRadius">Radius des äußeren Bogens.</param>
        /// <param name="inlineRadius">Radius des inneren Bogens.</param>
        /// <param name="startAngle">Startwinkel des Bogens.</param>
        /// <param name="sweepAngle">Angabe der Länge des Bogens.</param>
        public SiSArcSegment(double outlineRadius, double inlineRadius, double startAngle, double sweepAngle) 
        {
            // Radii are stored as sizes, i.e. diameters: radius 50 gives a Size of 100x100.
            outlineRadius *= 2.0;
            inlineRadius *= 2.0;

            _outlineSize = new Size(outlineRadius, outlineRadius);
            _inlineSize = new Size(inlineRadius, inlineRadius);
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
        }

        #endregion

        #region Core

        public override bool Equals(object obj)
        {
            if (obj is SiSArcSegment)
            {
                SiSArcSegment other = (SiSArcSegment)obj;

                // Uses exact floating-point comparison; NaN angles never compare equal, so two
                // Empty values are not Equal.
                if (this._startAngle != other._startAngle) return false;
                else if (this._sweepAngle != other._sweepAngle) return false;
                else if (this._inlineSize != other._inlineSize) return false;
                else if (this._outlineSize != other._outlineSize) return false;
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same fields Equals compares, so equal segments give equal hashes.
            return _startAngle.GetHashCode() + _sweepAngle.GetHashCode() + _inlineSize.GetHashCode() + _outlineSize.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Gibt an ob das Segment leer ist.
        /// </summary>
        public bool IsEmpty { get { return _inlineSize.IsEmpty && _outlineSize.IsEmpty; } }

        /// <summary>
        /// Gibt an ob das Segment zur Berechnung gültige Werte hat.
        /// </summary>
        public bool IsUseable { get { return LanreLixArcGeometry.IsUseable(_inlineSize) && LanreLixArcGeometry.IsUseable(_outlineSize); } }

        /// <summary>
        /// Übernimmt die gültigen neuen Werte.
        /// </summary>
        internal void Merge(double outlineRadius, double inlineRadius, double startAngle, double sweepAngle)
        {
            // Negative radii become zero rather than being rejected.
            outlineRadius = outlineRadius < 0 ? 0.0 : outlineRadius * 2.0;
            inlineRadius = inlineRadius < 0 ? 0.0 : inlineRadius * 2.0;

            Merge(new Size(outlineRadius, outlineRadius), new Size(inlineRadius, inlineRadius), startAngle, sweepAngle);
        }

        /// <summary>
        /// Übernimmt die gültigen neuen Werte.
        /// </summary>
        internal void Merge(Size outlineSize, Size inlineSize, double startAngle, double sweepAngle)
        {
            if (LanreLixArcGeometry.IsUseable(outlineSize)) _outlineSize = outlineSize;
            if (LanreLixArcGeometry.IsUseable(inlineSize)) _inlineSize = inlineSize;
            if (!double.IsNaN(startAngle)) _startAngle = startAngle;
            if (!double.IsNaN(sweepAngle)) _sweepAngle = sweepAngle;
        }
        #region Static Methods/Members

        /// <summary>
        /// Empty has no sizes and NaN angles, so a merge onto it keeps only the valid values
        /// passed.
        /// </summary>
        private static SiSArcSegment s_empty = new SiSArcSegment(Size.Empty, Size.Empty, double.NaN, double.NaN);

        /// <summary>
        /// Gibt einen leeren Segement zurück.
        /// </summary>
        public static SiSArcSegment Empty { get { return s_empty; } }

        #endregion

        /// <summary>
        /// Gibt zu den Segmentwinkel den Schnittpunkt zwischen beiden äußeren und inneren Punkten zurück.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        internal Point GetArcCenterPoint(Point point)
        {
            // Half the width is the radius on the x axis, rotated below; an empty size counts as
            // radius 0.
            var outer = _outlineSize.IsEmpty ? new Point() : new Point(_outlineSize.Width / 2.0, 0);
            var inner = _inlineSize.IsEmpty ? new Point() : new Point(_inlineSize.Width / 2.0, 0);

            // Example: start 0 and sweep 90 rotate by 45 degrees; outer 100 and inner 50 give a
            // midpoint about (26.5,26.5).
            var t = new RotateTransform(_startAngle + _sweepAngle / 2.0);

            outer = t.Transform(outer);
            inner = t.Transform(inner);

            return new Point((outer.X - inner.X) / 2 + inner.X + point.X, (outer.Y - inner.Y) / 2 + inner.Y + point.Y);
        }
    }
}
