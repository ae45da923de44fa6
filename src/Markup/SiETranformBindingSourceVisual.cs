namespace FenraNo.Markup
{
    #region Enum

    /// <summary>
    /// From which visual a point transform binding measures the source point.
    /// </summary>
    public enum SiETranformBindingSourceVisual
    {
        /// <summary>
        /// The transform goes from the source element to the target.
        /// </summary>
        Default,
        /// <summary>
        /// The transform goes from the target's root visual to the target (the source point is already in root coordinates).
        /// </summary>
        RootVisual
    }
    #endregion
}
