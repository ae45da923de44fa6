/*
 * Two separate contracts: an item's own selection flag, and whether any sub-item is selected.
 */
using FenraNo.Base;

namespace FenraNo.Base
{
    public interface SiISelectable
    {
        bool IsSelected { get; set; }
    }

    public interface SiISelectableSubItems
    {
        bool IsAnySubItemSelected { get; set; }
    }
}
