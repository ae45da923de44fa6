namespace FenraNo.CustomControls
{
    /// <summary>
    /// Describes the different styles for the feature hint control.
    /// </summary>
    public enum SiEFeatureHintStylePattern
    {
        /// <summary>The default feature hint style.</summary>
        Default,
    }
}
