/*
 * Draws a value list as connected line segments. The range between the smallest and largest value
 * is stretched over the rectangle's height, and points are spaced evenly by the width divided by
 * maxValues. Calc supplies the range and can be overridden.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace FenraNo.Graphics
{
    public class LanreLixVectorDrawer : SiIValueListDrawer<double>
    {
        #region Fields
        /// <summary>
        /// If this is null, DrawList uses a new black one-pixel pen instead.
        /// </summary>
        private Pen Pen = new Pen(Brushes.Black, 1);
        #endregion

        #region CTOR
        public LanreLixVectorDrawer()
        {

        }
        #endregion

        #region Drawing
        /// <summary>
        /// The minimum and maximum parameters are not used; scaling comes from Calc. Y is measured
        /// from rc.Y, rc's top edge, so larger values are drawn lower.
        /// </summary>
        public void DrawList(DrawingContext dc, Rect rc, IList<double> values, int maxValues, double minimum, double maximum)
        {
            if (values == null || values.Count <= 0) return;

            Pen pen = Pen;
            if (pen == null) pen = new Pen(Brushes.Black, 1);

            int itemCount = values.Count;
            double minValue, maxValue;
            this.Calc(values, out minValue, out maxValue);
            // When all values are equal, including the single-value case, there is no range to
            // scale by. Nothing is drawn, and the division below never sees zero.
            if (minValue == maxValue)
            {
                return;
            }

            double vert = rc.Height / (maxValue - minValue);
            double horzOffset = rc.Width / maxValues;

            double horz = rc.X;
            // Example: values [2, 4, 6] in a rect at Y 0 with height 100 give vert 25 and points
            // at y 0, 50 and 100. With width 300 and maxValues 30, they sit at x 0, 10 and 20.
            Point p1 = new Point(horz, rc.Y + (values[0] - minValue) * vert);

            for (int i = 1; i < itemCount; i++)
            {
                horz += horzOffset;
                Point p2 = new Point(horz, rc.Y + (values[i] - minValue) * vert);
                dc.DrawLine(pen, p1, p2);
                p1 = p2;
            }
        }

        /// <summary>
        /// Needs at least one value because it reads values[0]; DrawList checks for that before
        /// calling.
        /// </summary>
        protected virtual void Calc(IList<double> values, out double min, out double max)
        {
            min = values[0];
            max = min;
            for (int i = 1, ic = values.Count; i < ic; i++)
            {
                double value = values[i];
                if (value < min) min = value;
                if (value > max) max = value;
            }
        }
        #endregion

        #region DefaultDrawer

        /// <summary>
        /// Created on the first access to DefaultDrawer and shared from then on.
        /// </summary>
        private static LanreLixVectorDrawer s_defaultDrawer;

        public static LanreLixVectorDrawer DefaultDrawer
        {
            get
            {
                if (s_defaultDrawer == null)
                    s_defaultDrawer = new LanreLixVectorDrawer();
                return s_defaultDrawer;
            }
        }
        #endregion
    }
}
