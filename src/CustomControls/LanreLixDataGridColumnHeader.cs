/*
 * Column header that can suppress double clicks on its right resize gripper when it is the last
 * column. OnApplyTemplate looks up the gripper part and hooks its preview double-click event; the
 * handler marks the click handled only when IsLastItem is true and the
 * LanreLixDataGrid.PreventDoubleClickOnLastColumn value read from this header is the boolean true.
 * PreviousColumn, NextColumn, IsFirstItem and IsLastItem have internal setters, so code in this
 * assembly assigns them and templates can bind to them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FenraNo.CustomControls.Primitives;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Represents a header for a column in a DataGrid.
    /// </summary>
    [TemplatePart(Name = "PART_RightHeaderGripper", Type = typeof(LanreLixThumb))]
    public class LanreLixDataGridColumnHeader : DataGridColumnHeader
    {
        /// <summary>
        /// Must match the part name in the header template and in the TemplatePart attribute; a
        /// mismatch leaves the gripper unhooked without any error.
        /// </summary>
        private const string TemplatePartNameRightHeaderGripper = "PART_RightHeaderGripper";

        /// <summary>
        /// Set on template application; null when the template has no such part of type
        /// LanreLixThumb.
        /// </summary>
        private LanreLixThumb _rightHeaderGripper;

        #region DependencyProperties

        /// <summary>
        /// Neighbour column references are typed as SiIDataGridColumn, default to null and have no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty PreviousColumnProperty = DependencyProperty.Register(
                                                                                                    "PreviousColumn",
                                                                                                    typeof(SiIDataGridColumn),
                                                                                                    typeof(LanreLixDataGridColumnHeader),
                                                                                                    new FrameworkPropertyMetadata((PropertyChangedCallback)null)
                                                                                                    );

        public static readonly DependencyProperty NextColumnProperty = DependencyProperty.Register(
                                                                                                    "NextColumn",
                                                                                                    typeof(SiIDataGridColumn),
                                                                                                    typeof(LanreLixDataGridColumnHeader),
                                                                                                    new FrameworkPropertyMetadata((PropertyChangedCallback)null)
                                                                                                    );

        /// <summary>
        /// The position flags stay false until set internally; IsLastItem gates the double-click
        /// suppression.
        /// </summary>
        public static readonly DependencyProperty IsFirstItemProperty = DependencyProperty.Register(
                                                                                                    "IsFirstItem",
                                                                                                    typeof(bool),
                                                                                                    typeof(LanreLixDataGridColumnHeader),
                                                                                                    new FrameworkPropertyMetadata(false)
                                                                                                    );

        public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.Register(
                                                                                                    "IsLastItem",
                                                                                                    typeof(bool),
                                                                                                    typeof(LanreLixDataGridColumnHeader),
                                                                                                    new FrameworkPropertyMetadata(false)
                                                                                                    );
        #endregion

        #region Eigenschafte

        /// <summary>
        /// Gibt zurück oder setzt (internal) die vorherige Spalte.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt (internal) die vorherige Spalte.")]
        public SiIDataGridColumn PreviousColumn
        {
            get { return (SiIDataGridColumn)GetValue(LanreLixDataGridColumnHeader.PreviousColumnProperty); }
            internal set { SetValue(LanreLixDataGridColumnHeader.PreviousColumnProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt (internal) die nächste Spalte.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt (internal) die nächste Spalte.")]
        public SiIDataGridColumn NextColumn
        {
            get { return (SiIDataGridColumn)GetValue(LanreLixDataGridColumnHeader.NextColumnProperty); }
            internal set { SetValue(LanreLixDataGridColumnHeader.NextColumnProperty, value); }
        }

        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob diese Column die Erste in der Liste ist
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob diese Column die Erste in der Liste ist")]
        public bool IsFirstItem
        {
            get { return (bool)GetValue(LanreLixDataGridColumnHeader.IsFirstItemProperty); }
            internal set { SetValue(LanreLixDataGridColumnHeader.IsFirstItemProperty, value); }
        }

        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob diese Column die Letzte in der Liste ist
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob diese Column die Letzte in der Liste ist")]
        public bool IsLastItem
        {
            get { return (bool)GetValue(LanreLixDataGridColumnHeader.IsLastItemProperty); }
            internal set { SetValue(LanreLixDataGridColumnHeader.IsLastItemProperty, value); }
        }
        #endregion


        /// <summary>
        /// Statischer Konstruktor
        /// </summary>
        static LanreLixDataGridColumnHeader()
        {
            // Without a theme style keyed to this type the header has no template and therefore no
            // gripper.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixDataGridColumnHeader), new FrameworkPropertyMetadata(typeof(LanreLixDataGridColumnHeader)));
        }
        /// <summary>
        /// Der Standard Construktor
        /// </summary>
        public LanreLixDataGridColumnHeader()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast turns a missing or wrongly typed part into null, which just skips the
            // hook.
            _rightHeaderGripper = GetTemplateChild(TemplatePartNameRightHeaderGripper) as LanreLixThumb;
            if (_rightHeaderGripper != null)
            {
                _rightHeaderGripper.PreviewMouseDoubleClick += this.HeaderGripper_PreviewMouseDoubleClick;
            }
        }

        private void HeaderGripper_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // GetValue on this header reads LanreLixDataGrid's property as it resolves here; any
            // value that isn't a bool lets the double click through.
            object value = this.GetValue(LanreLixDataGrid.PreventDoubleClickOnLastColumnProperty);
            if (IsLastItem && value is bool && ((bool)value))
            {
                // Marking the click handled stops handlers that don't ask for handled events from
                // acting on it, so the last column's gripper ignores the double click while the
                // setting is on.
                e.Handled = true;
            }
        }
    }
}
