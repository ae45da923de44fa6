/*
 * Slider phases with Unknown fixed at -1, so Started, ValueChanged and Completed take 0, 1 and 2.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FenraNo.Attached;
using FenraNo.CustomControls;

namespace FenraNo.CustomControls
{
    public enum SiESliderState
    {
        Unknown=-1,
        Started,
        ValueChanged,
        Completed
    }
}
