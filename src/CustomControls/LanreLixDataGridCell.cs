using System.Windows.Controls;
using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Repräsentiert eine Zelle im DataGrid
    /// </summary>
    public class LanreLixDataGridCell : DataGridCell
    {
        #region Constructor

        /// <summary>
        /// Points the default style key at this type, so a theme style for LanreLixDataGridCell is
        /// needed or the cell renders with no template.
        /// </summary>
        static LanreLixDataGridCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LanreLixDataGridCell), new FrameworkPropertyMetadata(typeof(LanreLixDataGridCell)));
        }

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public LanreLixDataGridCell()
        {

        }
        #endregion
    }
}
