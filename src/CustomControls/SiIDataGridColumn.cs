/*
 * Contract exposing whether a column's gripper takes part in hit testing.
 */
using System.Windows;
using FenraNo.Attached;


namespace FenraNo.CustomControls
{
    public interface SiIDataGridColumn
    {
        bool IsGripperHitTestVisible { get; }
    }
}
