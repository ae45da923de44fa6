namespace FenraNo.Arc
{
    /// <summary>
    /// Specifies which collection will be used to collect a item's arc shapes by default.
    /// </summary>
    public enum SiEArcPosition
    {
        /// <summary>
        /// The default arc position.
        /// </summary>
        Default,

        /// <summary>
        /// Specifies that an item collects its arc shapes into the Arc collection by default.
        /// </summary>
        Arc,

        /// <summary>
        /// Specifies that an item collects its arc shapes into the Center collection by default.
        /// </summary>
        Center,

        /// <summary>
        /// Specifies that an item ignores its arc.
        /// </summary>
        Ignore
    }
}
