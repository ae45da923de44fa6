using FenraNo.Base;

namespace FenraNo.SelectionList
{
    /// <summary>
    /// Item view-model of a selection list, filled from a data record.
    /// </summary>
    public interface SiISelectionListItem : SiIItemObject, SiIChildObject, SiISelectable
    {
        /// <summary>
        /// Copies the data record into the item; called after creation and on each update.
        /// </summary>
        void Update(object info);
    }
}
