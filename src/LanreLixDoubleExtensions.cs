using System;

namespace FenraNo
{
    /// <summary>
    /// Comparisons of doubles that treat values within a few rounding steps of each other as equal.
    /// </summary>
    public static class LanreLixDoubleExtensions
    {
        #region Fields

        /// <summary>
        /// Smallest epsilon such that 1.0 + epsilon != 1.0.
        /// </summary>
        private const double DoubleEpsilon = 2.2204460492503131e-16;

        #endregion

        #region Methods

        /// <summary>
        /// True when value1 is greater than value2 or close to it.
        /// </summary>
        public static bool GreaterThanOrClose(this double value1, double value2)
        {
            return value1 > value2 || AreClose(value1, value2);
        }

        /// <summary>
        /// True when value1 is less than value2 or close to it.
        /// </summary>
        public static bool LessThanOrClose(this double value1, double value2)
        {
            return value1 < value2 || AreClose(value1, value2);
        }

        /// <summary>
        /// Equal, or apart by less than an epsilon scaled to the size of both values.
        /// </summary>
        private static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DoubleEpsilon;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        #endregion
    }
}
