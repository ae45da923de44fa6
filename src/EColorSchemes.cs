namespace FenraNo
{
    /// <summary>
    /// Describes the different color schemes available in the FenraNo.
    /// </summary>
    public enum EColorSchemes
    {
        /// <summary>
        /// The default color scheme which is light.
        /// </summary>
        Default,

        /// <summary>
        /// The dark color scheme.
        /// </summary>
        Dark,

        /// <summary>
        /// The mint color scheme.
        /// </summary>
        Mint
    }
}
