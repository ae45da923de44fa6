/*
 * Keeps a read-only attached flag that says whether a LanreLixTextBlock's text is currently cut
 * off by its TextTrimming. A class-level SizeChanged handler sends each resize to
 * OnTextBlockSizeChanged. That method either clears the flag at once or asks
 * CalculateIsTextTrimmed. CalculateIsTextTrimmed lifts the block's size limits, re-measures the
 * text with unlimited room in one direction, and compares the desired size with the current actual
 * size plus margins. It then puts the limits back.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Attached service that keeps the read-only IsTextTrimmed flag of every LanreLixTextBlock up to
    /// date, recomputed on each size change.
    /// </summary>
    public class LanreLixTextBlockService
    {
        /// <summary>
        /// Because the property is registered read-only, SetValue with IsTextTrimmedProperty alone
        /// is rejected, and writes need this key, which SetIsTextTrimmed uses.
        /// </summary>
        public static readonly DependencyPropertyKey IsTextTrimmedKey = DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed", typeof(bool), typeof(LanreLixTextBlockService), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTextTrimmedProperty = IsTextTrimmedKey.DependencyProperty;

        [AttachedPropertyBrowsableForType(typeof(LanreLixTextBlock))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der angibt ob der Text des gegebenen TextBlocks getrimmt ist.")]
        public static bool GetIsTextTrimmed(LanreLixTextBlock target)
        {
            return (bool)target.GetValue(IsTextTrimmedProperty);
        }

        private static void SetIsTextTrimmed(LanreLixTextBlock target, bool value)
        {
            target.SetValue(IsTextTrimmedKey, value);
        }

        /// <summary>
        /// This runs once, on first use of this type, such as touching IsTextTrimmedProperty or
        /// calling GetIsTextTrimmed. A block resized before then keeps the default false.
        /// </summary>
        static LanreLixTextBlockService()
        {
            // Class-level handler for all LanreLixTextBlock instances; the final true means it also
            // runs when SizeChanged was already marked handled.
            EventManager.RegisterClassHandler(
                typeof(LanreLixTextBlock),
                FrameworkElement.SizeChangedEvent,
                new SizeChangedEventHandler(OnTextBlockSizeChanged),
                true);
        }

        public static void OnTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var senderAsTextBlock = sender as LanreLixTextBlock;
            if (senderAsTextBlock != null)
            {
                // With no trimming mode, or with null or blank text, nothing can be cut off, so no
                // measuring is done. This also keeps the later Split away from null Text.
                if (senderAsTextBlock.TextTrimming == TextTrimming.None
                    || string.IsNullOrWhiteSpace(senderAsTextBlock.Text))
                {
                    SetIsTextTrimmed(senderAsTextBlock, false);
                }
                else
                {
                    SetIsTextTrimmed(senderAsTextBlock, CalculateIsTextTrimmed(senderAsTextBlock));
                }
            }
        }

        private static bool CalculateIsTextTrimmed(LanreLixTextBlock textBlock)
        {
            bool isTrimmed;
            var originalWrapping = textBlock.TextWrapping;

            // Explicit sizes and limits are cached so the block can be measured unconstrained and
            // then restored. SetCurrentValue changes the effective value without replacing the
            // owner's bindings or local values.
            var cachedWidth = textBlock.Width;
            var cachedMaxWidth = textBlock.MaxWidth;
            var cachedHeight = textBlock.Height;
            var cachedMaxHeight = textBlock.MaxHeight;

            textBlock.SetCurrentValue(FrameworkElement.MaxHeightProperty, double.PositiveInfinity);
            textBlock.SetCurrentValue(FrameworkElement.MaxWidthProperty, double.PositiveInfinity);
            textBlock.SetCurrentValue(FrameworkElement.HeightProperty, double.NaN);
            textBlock.SetCurrentValue(FrameworkElement.WidthProperty, double.NaN);

            switch (textBlock.TextWrapping)
            {
                case TextWrapping.NoWrap:
                    {
                        // Unbounded width lets the single line report its full length. DesiredSize
                        // includes margins, so they are added back for the comparison. Example:
                        // ActualWidth 100, margins 5 and 5, desired width 140 gives 140 > 110, so
                        // the text is trimmed.
                        textBlock.Measure(
                            new Size(
                                double.MaxValue,
                                textBlock.ActualHeight + (textBlock.Margin.Top + textBlock.Margin.Bottom) + 1));

                        isTrimmed = textBlock.DesiredSize.Width > (textBlock.ActualWidth + (textBlock.Margin.Left + textBlock.Margin.Right));
                        break;
                    }
                case TextWrapping.Wrap:
                case TextWrapping.WrapWithOverflow:
                    {
                        // WrapWithOverflow is measured as Wrap first, with the width fixed to
                        // current width plus margins plus one and the height unbounded. If the
                        // lines need more height than the block has, the desired height exceeds
                        // it.
                        textBlock.SetCurrentValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
                        textBlock.Measure(
                            new Size(
                                textBlock.ActualWidth + (textBlock.Margin.Left + textBlock.Margin.Right) + 1,
                                double.MaxValue));

                        isTrimmed = textBlock.DesiredSize.Height > (textBlock.ActualHeight + (textBlock.Margin.Top + textBlock.Margin.Bottom));

                        if (originalWrapping == TextWrapping.WrapWithOverflow)
                        {
                            textBlock.SetCurrentValue(TextBlock.TextWrappingProperty, TextWrapping.WrapWithOverflow);
                            if (!isTrimmed)
                            {
                                // Under WrapWithOverflow a word wider than the line is not broken,
                                // so the longest word may still overflow even when the lines fit.
                                // Splitting on spaces and hyphens finds that word, with the first
                                // one winning ties, and the recursive call measures it alone as
                                // NoWrap.
                                var words = textBlock.Text.Split(new[] { ' ', '-' });
                                if (words.Length > 1)
                                {
                                    var longestWord = words[0];
                                    for (int i = 0; i < words.Length; i++)
                                    {
                                        if (words[i].Length > longestWord.Length) longestWord = words[i];
                                    }

                                    var cachedText = textBlock.Text;
                                    textBlock.SetCurrentValue(TextBlock.TextProperty, longestWord);
                                    textBlock.SetCurrentValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
                                    // The recursive call caches and restores the sizes that are
                                    // already unconstrained, so the outer restore below still
                                    // brings back the originals.
                                    isTrimmed = CalculateIsTextTrimmed(textBlock);
                                    textBlock.SetCurrentValue(TextBlock.TextWrappingProperty, TextWrapping.WrapWithOverflow);
                                    textBlock.SetCurrentValue(TextBlock.TextProperty, cachedText);
                                }
                            }
                        }

                        textBlock.SetCurrentValue(TextBlock.TextWrappingProperty, originalWrapping);
                        break;
                    }
                default:
                    {
                        isTrimmed = false;
                        break;
                    }
            }

            // Every branch reaches these restores, so the block ends with its original size and
            // limits.
            textBlock.SetCurrentValue(FrameworkElement.MaxHeightProperty, cachedMaxHeight);
            textBlock.SetCurrentValue(FrameworkElement.MaxWidthProperty, cachedMaxWidth);
            textBlock.SetCurrentValue(FrameworkElement.HeightProperty, cachedHeight);
            textBlock.SetCurrentValue(FrameworkElement.WidthProperty, cachedWidth);

            return isTrimmed;
        }
    }
}
