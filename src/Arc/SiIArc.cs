namespace FenraNo.Arc
{
    /// <summary>
    /// Implemented by items that take part in arc layout.
    /// </summary>
    public interface SiIArc
    {
        /// <summary>
        /// Specifies which collection will be used to collect a item's arc shapes by default.
        /// </summary>
        SiEArcPosition DefaultArcPosition { get; }

        /// <summary>
        /// Updates the actual arc segment of the item.
        /// </summary>
        void UpdateActualArcSegment();
    }
}
