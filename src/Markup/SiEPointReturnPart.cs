namespace FenraNo.Markup
{
    #region Enum

    /// <summary>
    /// The part of the transformed point that a point transform binding writes to its target.
    /// </summary>
    public enum SiEPointReturnPart
    {
        /// <summary>
        /// Resolved once from the target property: Point-typed properties take the point, others the part their name tells.
        /// </summary>
        Auto,
        /// <summary>
        /// The whole point.
        /// </summary>
        Point,
        /// <summary>
        /// The x-coordinate.
        /// </summary>
        X,
        /// <summary>
        /// The y-coordinate.
        /// </summary>
        Y,
        /// <summary>
        /// The x-coordinate as a width, never negative.
        /// </summary>
        Width,
        /// <summary>
        /// The y-coordinate as a height, never negative.
        /// </summary>
        Height
    }
    #endregion
}
