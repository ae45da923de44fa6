namespace FenraNo
{
    /// <summary>
    /// Defines the size of the spinning wheel.
    /// </summary>
    public enum SiESpinningWheelSize
    {
        /// <summary>The default size of the spinning wheel.</summary>
        Default,

        /// <summary>A big size of the spinning wheel</summary>
        Big,

        /// <summary>A small size which can only have an active and passive state</summary>
        Badge
    }
}
