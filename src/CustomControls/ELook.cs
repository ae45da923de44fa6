namespace FenraNo.CustomControls
{
    /// <summary>
    /// Target that a connector is drawn to, with a direction and an end point.
    /// </summary>
    public interface SiIConnectorTarget
    {
        SiEConnectorDirection ConnectorDirection { get; set; }
        System.Windows.Point ConnectorPoint { get; set; }
    }

    /// <summary>
    /// Defines the direction in which a connector is drawn.
    /// </summary>
    public enum SiEConnectorDirection
    {
        /// <summary>
        /// The direction will be detected automatically.
        /// </summary>
        Auto,
        /// <summary>
        /// No connector will be drawn.
        /// </summary>
        None,
        /// <summary>
        /// A connector element will be attached at the left side.
        /// </summary>
        Left,
        /// <summary>
        /// A connector element will be attached at the right side.
        /// </summary>
        Right,
        /// <summary>
        /// A connector element will be attached at the up side.
        /// </summary>
        Up,
        /// <summary>
        /// A connector element will be attached at the down side.
        /// </summary>
        Down
    }
}
