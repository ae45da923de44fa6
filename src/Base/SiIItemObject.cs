namespace FenraNo.Base
{
    /// <summary>
    /// An item of a hierarchical view-model that can be hidden.
    /// </summary>
    public interface SiIItemObject
    {
        bool IsVisible { get; }
    }
}
