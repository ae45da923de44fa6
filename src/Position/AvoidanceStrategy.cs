namespace FenraNo.Position
{
    /// <summary>
    /// How an element of an avoidance group of <see cref="LanreLixOverlapAvoidingPositioner"/> gets out of the way.
    /// </summary>
    public enum AvoidanceStrategy
    {
        /// <summary>
        /// The element does not move; it is an obstacle for the others.
        /// </summary>
        None,

        /// <summary>
        /// The element moves by growing its margin on the side given by its <see cref="AvoidanceDirection"/>.
        /// </summary>
        Margin
    }
}
