namespace FenraNo.Markup
{
    #region Enum

    /// <summary>
    /// Where a visual brush takes its viewbox or viewport rectangle from.
    /// </summary>
    public enum SiERectSource
    {
        /// <summary>
        /// The brush keeps its default relative rectangle.
        /// </summary>
        None,
        /// <summary>
        /// The rectangle follows the element's render size, in absolute units.
        /// </summary>
        RenderSize
    }
    #endregion
}
