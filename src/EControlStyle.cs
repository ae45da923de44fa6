namespace FenraNo
{
    /// <summary>
    /// Defines the style of the controls.
    /// </summary>
    public enum EControlStyle
    {
        /// <summary>
        /// Default is zero, so an unset style value reads as Default.
        /// </summary>
        Default,
        Flat,
        Condensed
    }
}
