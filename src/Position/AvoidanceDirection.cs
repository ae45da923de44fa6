namespace FenraNo.Position
{
    /// <summary>
    /// The side of its margin that an avoiding element of <see cref="LanreLixOverlapAvoidingPositioner"/> grows.
    /// </summary>
    public enum AvoidanceDirection
    {
        None,
        Left,
        Right,
        Top,
        Bottom
    }
}
