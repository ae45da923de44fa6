using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Image shown in the cells of a data grid icon column.
    /// </summary>
    public class LanreLixImage : Image
    {
    }
}
