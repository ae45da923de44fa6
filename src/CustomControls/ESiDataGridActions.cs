using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using FenraNo.Attached;


namespace FenraNo.CustomControls
{
    /// <summary>
    /// Describes an action button shown in a data grid.
    /// </summary>
    public interface SiIDataGridAction
    {
        /// <summary>
        /// Triggered when action button is clicked.
        /// </summary>
        ICommand Command { get; }
        /// <summary>
        /// Only actions with IsVisible true are meant to be shown.
        /// </summary>
        bool IsVisible { get; }
        Geometry ContentGeometry { get; }
        string Description { get; }
        /// <summary>
        /// True when another action button follows on the right.
        /// </summary>
        bool HasAdditionalActionOnTheRight { get; }
    }

    /// <summary>
    /// Action button with a checked state and its own geometry for that state.
    /// </summary>
    public interface SiIDataGridActionToggleButton : SiIDataGridAction
    {
        Geometry CheckedContentGeometry { get; }
        bool IsChecked { get; set; }
    }

    /// <summary>
    /// Action shown as a plain button; the data grid makes a button column for such a property.
    /// </summary>
    public interface SiIDataGridActionButton : SiIDataGridAction
    {
    }
}
