/*
 * Checks, through expected results only, which format strings ContainsPlaceholders accepts and
 * that the close-comparison extensions on double treat values a rounding error apart as equal.
 */
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// The text block's placeholder check and the tick bar's edge comparisons.
    /// The controls themselves need PresentationFramework and do not load under Mono.
    /// </summary>
    public class TextTests
    {
        /// <summary>
        /// True is expected only when an unescaped placeholder exists and every one uses index 0;
        /// doubled braces stay literal, and null gives false.
        /// </summary>
        [Theory]
        [InlineData("Value: {0}", true)]
        [InlineData("{0:N2} m", true)]
        [InlineData("[{0,5}]", true)]
        [InlineData("{{{0}}}", true)]
        [InlineData("{{0}} is literal", false)]
        [InlineData("{1} needs a second argument", false)]
        [InlineData("{0} of {1}", false)]
        [InlineData("no placeholder", false)]
        [InlineData(null, false)]
        public void StringFormatIsUsedOnlyForAPlaceholderThatOneArgumentFills(string format, bool expected)
        {
            Assert.Equal(expected, format.ContainsPlaceholders());
        }

        [Fact]
        public void TicksOnTheRangeEdgesCountDespiteRoundingButInnerTicksDoNot()
        {
            // In binary floating point 0.1 + 0.2 lands slightly above 0.3, so both close
            // comparisons must accept it.
            double tick = 0.1 + 0.2;
            Assert.True(tick.GreaterThanOrClose(0.3));
            Assert.True(tick.LessThanOrClose(0.3));
            Assert.True(LanreLixDoubleExtensions.GreaterThanOrClose(10, 10 - 1e-15));
            // A gap of 0.01 is far beyond rounding, so these stay false.
            Assert.False(0.29.GreaterThanOrClose(0.3));
            Assert.False(0.31.LessThanOrClose(0.3));
        }
    }
}
