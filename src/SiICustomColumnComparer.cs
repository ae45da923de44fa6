/*
 * A non-generic comparer that also carries a sort direction, a sort member path and a new-element
 * flag.
 */
using System.Collections;
using System.ComponentModel;

namespace FenraNo
{
    public interface SiICustomColumnComparer : IComparer
    {
        ListSortDirection SortDirection { get; set; }
        string SortMemberPath { get; set; }
        bool IsNewElement { get; set; }
    }
}
