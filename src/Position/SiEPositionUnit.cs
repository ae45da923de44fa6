namespace FenraNo.Position
{
    /// <summary>
    /// Unit of the X and Y coordinates of a <see cref="LanreLixPositionAnchor"/>.
    /// </summary>
    public enum SiEPositionUnit
    {
        /// <summary>
        /// The coordinate is a fraction of the element's width or height; NaN means the centre.
        /// </summary>
        Relative,

        /// <summary>
        /// The coordinate is an offset from the element's left or top edge; NaN means 0.
        /// </summary>
        Absolute
    }
}
