namespace FenraNo.DragDrop
{
    /// <summary>
    /// Control that <see cref="LanreLixDragDropHelper"/> can drop dragged data on.
    /// </summary>
    public interface SiIDragDropTarget
    {
        /// <summary>
        /// Tells whether the dragged data may be dropped here.
        /// </summary>
        bool CanDrop(object dragData);

        /// <summary>
        /// Called on every move of the dragged data over this target.
        /// </summary>
        void OnDragEnter();

        /// <summary>
        /// Called when the dragged data left this target, or was released.
        /// </summary>
        void OnDragLeave();
    }
}
