using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Tool tip of the library's look, such as the description tool tips of data grid action cells.
    /// </summary>
    public class LanreLixToolTip : ToolTip
    {
        static LanreLixToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixToolTip), new FrameworkPropertyMetadata(typeof(LanreLixToolTip)));
        }
    }
}
