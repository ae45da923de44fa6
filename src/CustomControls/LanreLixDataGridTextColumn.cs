using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Eine LanreLix-Designverbesserte DataGridTextColumn.
    /// </summary>
    public class LanreLixDataGridTextColumn : DataGridTextColumn, SiIColumnComparer, SiISortedCommandParameter, SiIDataGridColumn
    {
        #region [Properties]

        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(LanreLixDataGridTextColumn), new FrameworkPropertyMetadata(true));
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

        public static readonly DependencyProperty CurrentColumnComparerProperty = DependencyProperty.Register("CurrentColumnComparer", typeof(IComparer), typeof(LanreLixDataGridTextColumn));
        /// <summary>
        /// Gets or sets the current compare method for the sorting.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen entsprecheneden IComparer mit dem eine Spalte individuell sortiert werden kann.")]
        public IComparer CurrentColumnComparer
        {
            get { return (IComparer)GetValue(CurrentColumnComparerProperty); }
            set { SetValue(CurrentColumnComparerProperty, value); }
        }

        public static readonly DependencyProperty ComparePropertyNameProperty = DependencyProperty.Register("ComparePropertyName", typeof(string), typeof(LanreLixDataGridTextColumn));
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
        /// Returns the column's display binding, so comparison can follow the same path that the
        /// cell shows.
        /// </summary>
        public BindingBase CompareBindingBase
        {
            get { return Binding; }
        }

        #endregion

        #region [Ctor]

        /// <summary>
        /// Erstellt eine neue Instanz der LanreLixDataGridTextColumn class.
        /// </summary>
        public LanreLixDataGridTextColumn()
            : base()
        {
        }

        /// <summary>
        /// Statische Initialisierung der LanreLixDataGridTextColumn Klasse.
        /// </summary>
        static LanreLixDataGridTextColumn()
        {
        }

        #endregion

        #region [Base Overrides]

        /// <summary>
        /// Synchronisiert die Properties des Elements welches gezogen wird.
        /// </summary>
        /// <param name="element">Das zu ziehende Element.</param>
        private void SyncProperties(FrameworkElement element)
        {
            // Copies the column's font and foreground settings onto the generated element; the
            // display and editing elements both call this.
            LanreLixDataGridHelper.SyncColumnProperty(this, element, TextBlock.FontFamilyProperty, DataGridTextColumn.FontFamilyProperty);
            LanreLixDataGridHelper.SyncColumnProperty(this, element, TextBlock.FontSizeProperty, DataGridTextColumn.FontSizeProperty);
            LanreLixDataGridHelper.SyncColumnProperty(this, element, TextBlock.FontStyleProperty, DataGridTextColumn.FontStyleProperty);
            LanreLixDataGridHelper.SyncColumnProperty(this, element, TextBlock.FontWeightProperty, DataGridTextColumn.FontWeightProperty);
            LanreLixDataGridHelper.SyncColumnProperty(this, element, TextBlock.ForegroundProperty, DataGridTextColumn.ForegroundProperty);
        }
        
        /// <summary>
        /// Zieht ein Framework-Element ab welches den Text in der Zelle angezeigt.
        /// </summary>
        /// <param name="cell">Ist die Zelle in welcher das Framework-Element gezogen wird.</param>
        /// <param name="dataItem">Ist der Datensatz mit dem das Element verbunden ist.</param>
        /// <returns>Ein LanreLixTextBlock.</returns>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Create TextBlock
            LanreLixTextBlock textBlock = new LanreLixTextBlock();
            // Set before the style is applied, so the style can override the property if it needs
            // to.
            textBlock.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            SyncProperties(textBlock);

            // Apply Styles
            LanreLixDataGridHelper.ApplyStyle(false, false, textBlock, this.EditingElementStyle, this.ElementStyle);

            // The text is bound after the styles are applied, so the column's Binding takes
            // precedence over any Text setter in the style.
            LanreLixDataGridHelper.ApplyBinding(textBlock, TextBlock.TextProperty, this.Binding);

            // This replaces the foreground synchronised from the column: the text follows the
            // cell's foreground instead, for example under selection.
            Binding foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            foregroundBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            LanreLixDataGridHelper.ApplyBinding(textBlock, TextBlock.ForegroundProperty, foregroundBinding);

            return textBlock;
        }

        /// <summary>
        /// Zieht ein Framework-Element ab welches in der Zelle verwendet wird um den entsprechenden Wert zu bearbeiten.
        /// </summary>
        /// <param name="cell">Ist die Zelle in welcher das Framework-Element gezogen wird.</param>
        /// <param name="dataItem">Ist der Datensatz mit dem das Element verbunden ist.</param>
        /// <returns>Eine LanreLixTextBox.</returns>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Erstelle TextBox
            LanreLixTextBox textBox = new LanreLixTextBox();
            textBox.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            // The editing box gets a fixed style pattern and a 5-pixel left and right margin
            // before the column styles are applied, so an EditingElementStyle can still override
            // them.
            textBox.StylePattern = SiEStylePatternTextBox.BevelSmall;
            textBox.Margin = new Thickness(5, 0, 5, 0);
            SyncProperties(textBox);

            LanreLixDataGridHelper.ApplyStyle(true, false, textBox, this.EditingElementStyle, this.ElementStyle);

            // Binds TextBox.Text with the column's own binding, so its update behaviour depends on
            // that binding's settings.
            LanreLixDataGridHelper.ApplyBinding(textBox, TextBox.TextProperty, this.Binding);
            
            return textBox;
        }

        #endregion

        #region [ISortedCommandParameter Implementierung]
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
            set { this.SortDirection = value; }
        }
        #endregion
    }
}
