/*
 * Base contract for master-detail header items, holding only a read-only description.
 */
using System.Windows;

namespace FenraNo.CustomControls
{
    public interface SiIMasterDetailControlHeaderItem
    {
        string Description { get; }
    }
}
