using System;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// LanreLixDragDropEventArgs, übergibt die dragged Daten und die Quelle und das Ziel
    /// </summary>
    public class LanreLixDragDropEventArgs : EventArgs
    {
        public object DragData = null; // Drag Data
        public object DragSource = null; // drag source - das kann eine Listbox sein, etc.
        public object DragTarget = null; // there can be null if not dropped on target or if not drop was prevented
        public LanreLixDragDropEventArgs() { }
        /// <summary>
        /// The fields are public and writable; ItemDropped handlers get the data, source and target
        /// the helper held when the drop happened.
        /// </summary>
        public LanreLixDragDropEventArgs(object data, object source, object target)
        {
            DragData = data;
            DragSource = source;
            DragTarget = target;
        }
    }
}
