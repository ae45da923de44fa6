/*
 * Extends the standard template column with the members required by SiIColumnComparer,
 * SiISortedCommandParameter and SiIDataGridColumn. These are a gripper hit-test flag, an optional
 * custom IComparer with the name of the property to compare, and the sort parameters. The sort
 * interface members forward directly to the inherited Header, SortMemberPath and SortDirection, so
 * reading or writing through the interface acts on the column itself. Cell content still comes
 * from the inherited templates, because no element generation is overridden.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Für LanreLixDataGrid angepasste DataGridTemplateColumn.
    /// </summary>
    public class LanreLixDataGridTemplateColumn : DataGridTemplateColumn, SiIColumnComparer, SiISortedCommandParameter, SiIDataGridColumn
    {
        #region [Properties]
        /// <summary>
        /// Defaults to true. It is registered with this class as owner, so each column type in this
        /// library carries its own property of the same name.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(LanreLixDataGridTemplateColumn), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gets or sets a value indicating whether the Gripper might be hit-testable or not.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible
        {
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it is null until a comparer is assigned.
        /// </summary>
        public static readonly DependencyProperty CurrentColumnComparerProperty = DependencyProperty.Register("CurrentColumnComparer", typeof(IComparer), typeof(LanreLixDataGridTemplateColumn));
        /// <summary>
        /// Die für die sortierung verwendete Methode.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen entsprecheneden IComparer mit dem eine Spalte individuell sortiert werden kann.")]
        public IComparer CurrentColumnComparer
        {
            get { return (IComparer)GetValue(CurrentColumnComparerProperty); }
            set { SetValue(CurrentColumnComparerProperty, value); }
        }

        /// <summary>
        /// Also null by default; it names the property that the comparer is meant to compare.
        /// </summary>
        public static readonly DependencyProperty ComparePropertyNameProperty = DependencyProperty.Register("ComparePropertyName", typeof(string), typeof(LanreLixDataGridTemplateColumn));
        /// <summary>
        /// Gets or sets the name of the property which should be compared.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den Namen der Property auf deren Basis sortiert werden soll.")]
        public string ComparePropertyName
        {
            get { return (string)GetValue(ComparePropertyNameProperty); }
            set { SetValue(ComparePropertyNameProperty, value); }
        }

        /// <summary>
        /// Always null, because a template column has no single cell binding, whereas the text
        /// column returns its Binding here.
        /// </summary>
        public BindingBase CompareBindingBase
        {
            get { return null; }
        }
        #endregion

        #region [Ctor]

        /// <summary>
        /// Erstellt eine neue Instanz der LanreLixDataGridTemplateColumn class.
        /// </summary>
        public LanreLixDataGridTemplateColumn()
            : base()
        {
        }
        #endregion

        #region [ISortedCommandParameter Implementation]
        /// <summary>
        /// Explicit implementations can be reached only through the interface, and each one simply
        /// returns the inherited value.
        /// </summary>
        object SiISortedCommandParameter.Header
        {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath
        {
            get { return this.SortMemberPath; }
        }

        Nullable<System.ComponentModel.ListSortDirection> SiISortedCommandParameter.SortDirection
        {
            get { return this.SortDirection; }
            // Writes the inherited SortDirection, so the sort glyph shown in the column header
            // follows it.
            set { this.SortDirection = value; }
        }
        #endregion

    }
}
