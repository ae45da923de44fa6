using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using FenraNo.Converter;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Action column for SiIDataGridActionToggleButton properties: each cell holds a toggle button
    /// bound to the action's IsChecked that shows CheckedContentGeometry while checked and
    /// ContentGeometry otherwise.
    /// </summary>
    public class LanreLixDataGridToggleButtonColumn : LanreLixDataGridButtonColumn
    {
        #region Bindings

        /// <summary>
        /// Geometry shown while the toggle button is checked. Like the other bindings it is read
        /// when a cell is generated.
        /// </summary>
        public virtual BindingBase CheckedContentGeometryBinding { get; set; }

        /// <summary>
        /// Bound to the toggle button's IsChecked.
        /// </summary>
        public virtual BindingBase IsCheckedBinding { get; set; }

        #endregion

        #region Create engine

        /// <summary>
        /// Same layout as the button column: the action panel's separators, then the toggle button
        /// filling the remaining space.
        /// </summary>
        protected override FrameworkElement GenerateActionControl()
        {
            DockPanel panel = CreateActionPanel();

            ToggleButton toggleButton = new ToggleButton();
            toggleButton.IsTabStop = false;
            toggleButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            toggleButton.VerticalAlignment = VerticalAlignment.Stretch;
            toggleButton.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            LanreLixDataGridHelper.ApplyBinding(toggleButton, ButtonBase.CommandProperty, CommandBinding);
            LanreLixDataGridHelper.ApplyBinding(toggleButton, ButtonBase.CommandParameterProperty, CommandParameterBinding);
            LanreLixDataGridHelper.ApplyBinding(toggleButton, ToggleButton.IsCheckedProperty, IsCheckedBinding);

            Binding foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            foregroundBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            LanreLixDataGridHelper.ApplyBinding(toggleButton, Control.ForegroundProperty, foregroundBinding);

            // One path per state; the checked state decides which of the two is visible.
            Grid content = new Grid();
            Path path = CreatePath(toggleButton, VisibilityConverterMode.BoolToVisibilityInverter);
            if (ContentGeometryBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(path, Path.DataProperty, ContentGeometryBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, path, Path.DataProperty, ContentGeometryProperty);
            }
            content.Children.Add(path);
            Path checkedPath = CreatePath(toggleButton, VisibilityConverterMode.BoolToVisibility);
            LanreLixDataGridHelper.ApplyBinding(checkedPath, Path.DataProperty, CheckedContentGeometryBinding);
            content.Children.Add(checkedPath);
            toggleButton.Content = content;

            LanreLixToolTip toolTip = new LanreLixToolTip();
            LanreLixTextBlock toolTipText = new LanreLixTextBlock();
            toolTip.Content = toolTipText;
            toggleButton.ToolTip = toolTip;
            if (DescriptionBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(toolTipText, TextBlock.TextProperty, DescriptionBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, toolTipText, TextBlock.TextProperty, DescriptionProperty);
            }

            toggleButton.SetValue(DockPanel.DockProperty, Dock.Left);
            panel.Children.Add(toggleButton);

            return panel;
        }

        /// <summary>
        /// A path filled with the toggle button's foreground, visible by its checked state.
        /// </summary>
        private static Path CreatePath(ToggleButton toggleButton, VisibilityConverterMode mode)
        {
            Path path = new Path();
            path.Stretch = Stretch.Uniform;
            path.SnapsToDevicePixels = true;
            LanreLixDataGridHelper.ApplyBinding(path, Shape.FillProperty, new Binding(Control.ForegroundProperty.Name) { Source = toggleButton });
            LanreLixDataGridHelper.ApplyBinding(path, UIElement.VisibilityProperty, new Binding(ToggleButton.IsCheckedProperty.Name)
            {
                Source = toggleButton,
                Converter = new LanreLixUniversalVisibilityConverterExtension(mode),
                ConverterParameter = Visibility.Collapsed
            });
            return path;
        }

        #endregion
    }
}
