using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// What a view model gets as the parameter of a column's sort command when the column is
    /// sorted by the view model: it reads Header and SortMemberPath, sorts its data, and writes
    /// SortDirection back to move the header's sort arrow.
    /// </summary>
    public interface SiISortedCommandParameter
    {
        object Header { get; }
        string SortMemberPath { get; }
        ListSortDirection? SortDirection { get; set; }
    }
}
