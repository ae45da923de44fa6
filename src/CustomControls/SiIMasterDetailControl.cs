/*
 * Master-detail contract: typed collection views of items and header items, a header string, an
 * item count, and whether that count is shown.
 */
using System.Windows;
using System.Windows.Controls;
using FenraNo.Attached;

namespace FenraNo.CustomControls
{
    public interface SiIMasterDetailControl
    {
        Collections.LanreLixTypedCollectionViewSource<SiIMasterDetailControlItem> Items { get; }

        Collections.LanreLixTypedCollectionViewSource<SiIMasterDetailControlHeaderItem> HeaderItems { get; }

        string Header { get; }

        int ItemsCount { get; }
        bool ShowItemsCount { get; }
    }
}
