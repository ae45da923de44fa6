namespace FenraNo.Position
{
    /// <summary>
    /// The key of a <see cref="LanreLixPositionAnchor"/>, the entity the anchor stands for.
    /// </summary>
    public interface SiIPositionKey
    {
        /// <summary>
        /// Tests whether this key matches another key or key pattern.
        /// </summary>
        /// <param name="other">the key to compare with; null never matches</param>
        /// <param name="compareExact">if <b>true</b> both keys must be equal, otherwise they only have to match</param>
        bool IsMatchTo(SiIPositionKey other, bool compareExact);
    }
}
