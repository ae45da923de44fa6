using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Snapshot of a data grid column's position, width and sort, saved with the grid's settings
    /// through XmlSerializer and matched to the column again by its ColumnName.
    /// </summary>
    public class ColumnInfo
    {
        #region Ctor

        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        public ColumnInfo()
        {
        }

        public ColumnInfo(DataGridColumn column)
        {
            Name = (string)column.GetValue(LanreLixDataGrid.ColumnNameProperty);
            Index = column.DisplayIndex;
            SortDirection = column.SortDirection;
            WidthValue = column.Width.Value;
            WidthType = column.Width.UnitType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The column's LanreLixDataGrid.ColumnName.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The column's DisplayIndex.
        /// </summary>
        public int Index { get; set; }

        public ListSortDirection? SortDirection { get; set; }

        /// <summary>
        /// The value of the column's Width; DataGridLength itself does not serialize.
        /// </summary>
        public double WidthValue { get; set; }

        /// <summary>
        /// The unit of the column's Width.
        /// </summary>
        public DataGridLengthUnitType WidthType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Restores the width and the position; the position is kept below count, so restored
        /// columns stay left of the columns that count leaves out. The sort is restored apart.
        /// </summary>
        public void Apply(DataGridColumn column, int count)
        {
            column.Width = new DataGridLength(WidthValue, WidthType);
            int index = Math.Min(Index, count - 1);
            if (index >= 0 && column.DisplayIndex != index)
            {
                column.DisplayIndex = index;
            }
        }

        #endregion
    }
}
