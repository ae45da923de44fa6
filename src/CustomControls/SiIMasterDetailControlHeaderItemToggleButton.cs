/*
 * Toggle contract with command, content geometry and checked state; it does not extend
 * SiIMasterDetailControlHeaderItem.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    public interface SiIMasterDetailControlHeaderItemToggleButton
    {
        ICommand Command { get; }
        Geometry ContentGeometry { get; }
        bool IsChecked { get; set; }
    }
}
