/*
 * Builds the content of each cell in a button action column: a DockPanel whose height follows the
 * row, a vertical separator docked left, an optional one docked right, and a LanreLixButton added
 * last so it fills the space between them. The base class sends both GenerateElement and
 * GenerateEditingElement to GenerateActionControl, so display and editing cells get the same
 * freshly built tree. A binding property set on the column takes precedence; when it is null, the
 * matching column property is synced to the cell instead, or the target stays unset. Loaded and
 * Unloaded attach and detach mouse handlers that swallow left presses not coming from the button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using FenraNo.Converter;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Documents;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Dieses Control representiert eine moderne Spalte für ein DataGrid für einen Button.
    /// </summary>
    /// <example>Beispielcode zur Verwendung dieses Controls:
    /// <code>
    /// &lt;sicc:LanreLixDataGridButtonColumn Header="Test"&gt;
    /// </code>
    /// </example>
    public class LanreLixDataGridButtonColumn : LanreLixDataGridActionColumn
    {

        #region StylePattern

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser LanreLixButton annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser LanreLixButton annehmen soll.")]
        public SiEStylePatternButton StylePattern
        {
            get { return (SiEStylePatternButton)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Definiert eine DependencyProperty fuer das Style Pattern des LanreLixButton.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register(
                                                                                                    "StylePattern",
                                                                                                    typeof(SiEStylePatternButton),
                                                                                                    typeof(LanreLixDataGridButtonColumn),
                                                                                                    new FrameworkPropertyMetadata(SiEStylePatternButton.Default)
                                                                                                    );

        #endregion

        #region ctor

        /// <summary>
        /// Defaultkonstruktor dieser Klasse.
        /// </summary>
        public LanreLixDataGridButtonColumn()
        {
        }
        #endregion

        /// <summary>
        /// The panel of an action cell, with its left separator and its optional right separator; the
        /// control that the caller adds last, docked left, fills the space between them.
        /// </summary>
        protected DockPanel CreateActionPanel()
        {
            // GenerateActionControl calls this first and must add its button after it returns,
            // because DockPanel, with its default LastChildFill, lets only the last child fill the
            // remaining space.
            DockPanel panel = new DockPanel();
            // Without an IsVisibleBinding the panel keeps its default visibility.
            if (IsVisibleBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(panel, UIElement.VisibilityProperty, IsVisibleBinding);
            }

            // Height is bound to ActualHeight of the nearest LanreLixDataGridRow ancestor, so it
            // resolves only once the panel sits inside such a row.
            Binding heightBinding = new Binding(FrameworkElement.ActualHeightProperty.Name);
            heightBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(LanreLixDataGridRow), 1);
            LanreLixDataGridHelper.ApplyBinding(panel, FrameworkElement.HeightProperty, heightBinding);

            LanreLixHighPerformanceSeparator leftSeparator = new LanreLixHighPerformanceSeparator();
            leftSeparator.CurrentOrientation = Orientation.Vertical;
            // Added before anything else, so it claims its strip at the left edge first.
            leftSeparator.SetValue(DockPanel.DockProperty, Dock.Left);
            panel.Children.Add(leftSeparator);

            LanreLixHighPerformanceSeparator rightSeparator = new LanreLixHighPerformanceSeparator();
            // A HasAdditionalActionOnTheRightBinding wins; otherwise the separator follows this
            // column's own HasAdditionalActionOnTheRight.
            if (HasAdditionalActionOnTheRightBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(rightSeparator, UIElement.VisibilityProperty, HasAdditionalActionOnTheRightBinding);
            }
            else
            {
                // OneWay binding with this column as Source, so setting the internal
                // HasAdditionalActionOnTheRight later updates the separator in every cell already
                // generated; the converter receives Collapsed as its parameter.
                Binding visBinding = new Binding(LanreLixDataGridActionColumn.HasAdditionalActionOnTheRightProperty.Name);
                visBinding.Mode = BindingMode.OneWay;
                visBinding.Source = this;
                visBinding.Converter = new LanreLixUniversalVisibilityConverterExtension(VisibilityConverterMode.BoolToVisibilityInverter);
                visBinding.ConverterParameter = Visibility.Collapsed;

                LanreLixDataGridHelper.ApplyBinding(rightSeparator, UIElement.VisibilityProperty, visBinding);
            }
            rightSeparator.CurrentOrientation = Orientation.Vertical;
            rightSeparator.SetValue(DockPanel.DockProperty, Dock.Right);
            // The right separator must be a child before the button; if the button were added
            // earlier, the separator would become the last child and take the fill space.
            panel.Children.Add(rightSeparator);
            return panel;
        }

        protected override FrameworkElement GenerateActionControl()
        {   
            DockPanel panel = CreateActionPanel();
            // The mouse handlers are attached per panel when it loads and removed when it unloads.
            panel.Loaded += new RoutedEventHandler(newDockPanelPanel_Loaded);
            panel.Unloaded += new RoutedEventHandler(newDockPanelPanel_Unloaded);

            LanreLixButton newButton = new LanreLixButton();
            // The button is kept out of keyboard tab navigation.
            newButton.IsTabStop = false;
            newButton.IsContentQuadratic = false;
            newButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            newButton.VerticalAlignment = VerticalAlignment.Stretch;
            newButton.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);

            // Command and parameter are optional; with a null binding the button's property is
            // left unset.
            if (CommandBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(newButton, ButtonBase.CommandProperty, CommandBinding);
            }

            if (CommandParameterBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(newButton, ButtonBase.CommandParameterProperty, CommandParameterBinding);
            }

            // The binding overrides the column's ContentGeometry; without it, the column value is
            // synced to the button, so every cell of the column shows the same shape.
            if (ContentGeometryBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(newButton, LanreLixButton.ContentGeometryProperty, ContentGeometryBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, newButton, LanreLixButton.ContentGeometryProperty, LanreLixDataGridActionColumn.ContentGeometryProperty);
            }

            // StylePattern has no binding alternative and is always synced from the column, whose
            // default is SiEStylePatternButton.Default.
            LanreLixDataGridHelper.SyncColumnProperty(this, newButton, LanreLixButton.StylePatternProperty, StylePatternProperty);

            Binding foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            // Foreground follows TextElement.Foreground of the nearest DataGridCell ancestor, so
            // the button takes on the colour of the cell it sits in.
            foregroundBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            LanreLixDataGridHelper.ApplyBinding(newButton, Control.ForegroundProperty, foregroundBinding);

            LanreLixToolTip toolTip = new LanreLixToolTip();
            newButton.ToolTip = toolTip;
            // Docked left and added last, the button fills the area between the two separators.
            newButton.SetValue(DockPanel.DockProperty, Dock.Left);
            panel.Children.Add(newButton);

            LanreLixTextBlock content = new LanreLixTextBlock();
            toolTip.Content = content;

            // The tooltip text takes its foreground from the button by direct Source, because
            // tooltip content is shown in a separate popup where an ancestor search from the text
            // block would not reach the cell.
            foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            foregroundBinding.Source = newButton;
            LanreLixDataGridHelper.ApplyBinding(content, TextBlock.ForegroundProperty, foregroundBinding);

            // DescriptionBinding overrides the column's Description, following the same rule as
            // the geometry above.
            if (DescriptionBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(content, TextBlock.TextProperty, DescriptionBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, content, TextBlock.TextProperty, LanreLixDataGridActionColumn.DescriptionProperty);
            }

            return panel;

        }

        /// <summary>
        /// Removes both handlers; the freshly created delegates match the attached ones because
        /// delegate equality compares target and method.
        /// </summary>
        void newDockPanelPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            DockPanel panel = sender as DockPanel;
            if (panel != null)
            {
                panel.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);
                panel.MouseLeftButtonDown -= new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);
            }
        }

        /// <summary>
        /// One handler is attached to both the tunneling and the bubbling left-press event of the
        /// panel.
        /// </summary>
        void newDockPanelPanel_Loaded(object sender, RoutedEventArgs e)
        {
            DockPanel panel = sender as DockPanel;
            if (panel != null)
            {
                panel.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);
                panel.MouseLeftButtonDown += new MouseButtonEventHandler(newDockPanelPanel_PreviewMouseLeftButtonDown);
            }
        }
        /// <summary>
        /// Presses whose Source isn't the LanreLixButton, such as those on the separators or the
        /// empty panel, are marked handled, so later handlers on the route that don't ask for
        /// handled events skip them; presses reported from the button pass on untouched.
        /// </summary>
        void newDockPanelPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.Source is LanreLixButton))
            {
                e.Handled = true;
            }
        }
    }
}
