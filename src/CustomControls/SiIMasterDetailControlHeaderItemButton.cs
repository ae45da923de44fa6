/*
 * Button header item: adds a command and a content geometry to the description.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    public interface SiIMasterDetailControlHeaderItemButton : SiIMasterDetailControlHeaderItem
    {
        ICommand Command { get; }
        Geometry ContentGeometry { get; }
    }
}
