using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Graphics
{
    /// <summary>
    /// Draws a list of values into a rectangle, for example the value history of a <see cref="LanreLixValuesGraphControl"/>.
    /// </summary>
    /// <typeparam name="T">Type of the values.</typeparam>
    public interface SiIValueListDrawer<T>
    {
        /// <summary>
        /// Draws the values into the given rectangle.
        /// </summary>
        /// <param name="dc">The drawing context to draw into.</param>
        /// <param name="rc">The rectangle the graph fills.</param>
        /// <param name="values">The values to draw, oldest first.</param>
        /// <param name="maxValues">The number of value slots across the width.</param>
        /// <param name="minimum">The lower end of the value range; NaN when the caller gives none.</param>
        /// <param name="maximum">The upper end of the value range; NaN when the caller gives none.</param>
        void DrawList(DrawingContext dc, Rect rc, IList<T> values, int maxValues, double minimum, double maximum);
    }
}
