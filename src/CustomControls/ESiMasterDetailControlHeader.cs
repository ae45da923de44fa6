/*
 * Header item style choices, implicitly 0 to 3, and a header contract exposing its items as a
 * typed collection view source.
 */
using System.Windows.Controls;
using FenraNo.Attached;
using System.Windows;

namespace FenraNo.CustomControls
{
    public enum SiEMasterDetailControlHeaderItemStylePattern
    {
        Default,
        Button,
        ToggleButton,
        TextBox
    }
    public interface SiIMasterDetailControlHeader
    {
        Collections.LanreLixTypedCollectionViewSource<SiIMasterDetailControlHeaderItem> Items { get; }
    }
}
