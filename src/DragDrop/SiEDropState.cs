namespace FenraNo.DragDrop
{
    /// <summary>
    /// Whether the dragged data can be dropped where the pointer is.
    /// </summary>
    public enum SiEDropState
    {
        CanDrop,
        CannotDrop
    }
}
