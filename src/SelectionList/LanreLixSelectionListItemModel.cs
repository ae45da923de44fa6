/*
 * Bridges the SiISelectionListItem interface to subclasses: its explicit Update forwards to a
 * protected internal abstract Update that they implement.
 */
using FenraNo.Base;
using FenraNo.Data;

namespace FenraNo.SelectionList
{
    public abstract class LanreLixSelectionListItemModel : LanreLixSelectableItemNotifyObject, SiISelectionListItem
    {
        protected internal abstract void Update(object info);
        void SiISelectionListItem.Update(object info)
        {
            Update(info);
        }
    }
}
