namespace FenraNo.CustomControls
{
    /// <summary>
    /// Defines the basic style of the segmented control.
    /// </summary>
    public enum SiEStylePatternSegmentedControl
    {
        /// <summary>The standard shape of the segmented control.</summary>
        Default,

        /// <summary>
        /// The shape of the segmented control with bevels.
        /// </summary>
        Bevel,

        /// <summary>
        /// The shape of the segmented control with a small bevel.
        /// </summary>
        BevelSmall
    }
}
