/*
 * Internal contract giving a column's current comparer, a settable compare property name, and a
 * binding.
 */
using System.Collections.Generic;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    internal interface SiIColumnComparer
    {
        System.Collections.IComparer CurrentColumnComparer { get; }
        string ComparePropertyName { get; set; }
        BindingBase CompareBindingBase { get; }
    }
}
