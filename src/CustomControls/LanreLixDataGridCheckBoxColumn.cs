/*
 * DataGrid checkbox column that shows a LanreLixCheckBox in both display and editing cells,
 * reusing the one already in the cell when there is one, and binds its IsChecked to the column's
 * Binding. Sort information is exposed through SiISortedCommandParameter by forwarding to the
 * inherited DataGridColumn members.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Repräsentiert eine CheckBox-Column
    /// </summary>
    public class LanreLixDataGridCheckBoxColumn : DataGridCheckBoxColumn, SiISortedCommandParameter, SiIDataGridColumn 
    {
        #region Einstellungen

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der fesltegt, ob der Gripper für die Spalte HitTestVisible sein darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible
        {
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty für die IsGripperHitTestVisible.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register(
                "IsGripperHitTestVisible",
                typeof(bool),
                typeof(LanreLixDataGridCheckBoxColumn),
                new FrameworkPropertyMetadata(true)
                );

        #endregion

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public LanreLixDataGridCheckBoxColumn()
        {
        }

        #region erstellen der Elemente

        /// <summary>
        /// Reused or new, the checkbox gets every setting again on each call, so a changed
        /// IsThreeState reaches existing cells the next time they are generated. A null cell, or
        /// cell content of another type, yields a new checkbox.
        /// </summary>
        private LanreLixCheckBox GenerateCheckBox(bool isEditing, DataGridCell cell)
        {
            LanreLixCheckBox checkBox;

            if (cell != null && cell.Content is LanreLixCheckBox)
            {
                checkBox = (LanreLixCheckBox)cell.Content;
            }
            else
            {
                checkBox = new LanreLixCheckBox();
            }

            checkBox.IsThreeState = IsThreeState;
            checkBox.IsContentQuadratic = true;
            checkBox.StylePattern = SiEStylePatternCheckBox.BevelSmall;
            checkBox.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);

            #region StyleApplay

            // The editing flag goes to the helper together with both EditingElementStyle and
            // ElementStyle, so the same method serves display and editing.
            LanreLixDataGridHelper.ApplyStyle(isEditing, true, checkBox, EditingElementStyle, ElementStyle);

            #endregion

            #region Bindings
            // Binding is the column's own bound-column binding, applied to IsChecked.
            LanreLixDataGridHelper.ApplyBinding(checkBox, CheckBox.IsCheckedProperty, Binding);
            #endregion

            return checkBox;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return GenerateCheckBox(false, cell);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateCheckBox(true, cell);
        }

        #endregion

        #region Implementierung für Sortier- und Filter-Optionen

        /// <summary>
        /// Gibt den Header der Spalte zurück.
        /// </summary>
        object SiISortedCommandParameter.Header
        {
            get { return Header; }
        }

        /// <summary>
        /// Gibt den SortMemberPath der Spalte zurück.
        /// </summary>
        string SiISortedCommandParameter.SortMemberPath
        {
            get { return SortMemberPath; }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Sortierung.
        /// </summary>
        Nullable<ListSortDirection> SiISortedCommandParameter.SortDirection
        {
            get
            {

                return SortDirection;
            }
            set
            {
                // Writing SortDirection only changes the column's sort indicator state on
                // DataGridColumn; this setter doesn't reorder the items.
                SortDirection = value;
            }
        }

        #endregion

    }

}
