/*
 * Defines a grid column that shows an icon in each cell, built from an image and a vector path,
 * with separators on both sides and a tooltip. GenerateActionControl, which overrides the action
 * column's factory, assembles a DockPanel whose height follows the enclosing LanreLixDataGridRow.
 * For each part, a binding set on the column takes precedence; otherwise the matching column-wide
 * property is synced onto the element through LanreLixDataGridHelper. ContentImageSourceBinding is
 * a plain field that raises a property-changed notification through
 * OnContentImageSourceBindingChanged when a different binding object is assigned.
 */
using FenraNo.Converter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System;
using System.ComponentModel;
using System.Windows.Documents;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Repräsentiert eine Spalte mit Icon.
    /// </summary>
    public class LanreLixDataGridIconColumn : LanreLixDataGridActionColumn
    {
        #region [Properties]
        
        /// <summary>
        /// The name under which ContentImageSourceProperty is registered.
        /// </summary>
        public const string PropContentImageSource = "ContentImageSource";
        /// <summary>
        /// Registered without metadata, so the default is null and the image shows nothing unless a
        /// value or a binding is supplied.
        /// </summary>
        public static readonly DependencyProperty ContentImageSourceProperty = DependencyProperty.Register(PropContentImageSource, typeof(ImageSource), typeof(LanreLixDataGridIconColumn));
        /// <summary>
        /// Gets or sets the ContentImageSource property. This dependency property indicates a ImageSource which has to be shown as LanreLixImage for every cell of this column. This Geometry is only shown if the ContentGeometry-Property does not contain a Geometry and the ContendGeometryBinding does not contain a binding.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt eine ImageSource, welche als LanreLixImage für alle Zellen in der jeweiligen Spalte angezeigt werden soll. Diese Geometry wird nur angezeigt wenn die Property ContentGeometry bzw. ContentGeometryBinding leer ist. Wird von ContentImageSourceBinding überschrieben.")]
        public ImageSource ContentImageSource
        {
            get { return (ImageSource)GetValue(ContentImageSourceProperty); }
            set { SetValue(ContentImageSourceProperty, value); }
        }

        public const string PropContentImageSourceBinding = "ContentImageSourceBinding";
        /// <summary>
        /// Backing field of a CLR property, not a dependency property, so the property cannot
        /// itself be a binding target; changes are reported only through NotifyPropertyChanged.
        /// </summary>
        private BindingBase _contentImageSourceBinding;
        /// <summary>
        /// Gets or sets the binding used for the hosted image source.
        /// </summary>
        public virtual BindingBase ContentImageSourceBinding
        {
            get { return _contentImageSourceBinding; }

            set
            {
                // Compared by reference, so assigning the same instance again raises no
                // notification.
                if (_contentImageSourceBinding != value)
                {
                    BindingBase oldBinding = _contentImageSourceBinding;
                    _contentImageSourceBinding = value;

                    OnContentImageSourceBindingChanged(oldBinding, _contentImageSourceBinding);
                }
            }
        }
        #endregion

        #region [Ctor]

        /// <summary>
        /// Creates a new instance of the LanreLixDataGridIconColumn class.
        /// </summary>
        public LanreLixDataGridIconColumn()
            : base()
        {
        }

        /// <summary>
        /// Statische Initialisierung der LanreLixDataGridIconColumn Klasse.
        /// </summary>
        static LanreLixDataGridIconColumn()
        {
        }

        #endregion

        #region [Base Overrides]

        /// <summary>
        /// Creates a new ActionControl.
        /// </summary>
        /// <returns>A DockPanel holding the separators, the image and the path.</returns>
        protected override System.Windows.FrameworkElement GenerateActionControl()
        {
            // Builds a new element tree on every call; nothing is shared between calls.
            DockPanel actionControl = new DockPanel();
            
            // The visibility of the whole control comes from IsVisibleBinding only when one is
            // set; otherwise it keeps its default.
            if (IsVisibleBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(actionControl, UIElement.VisibilityProperty, IsVisibleBinding);
            }

            // Binde Höhe.
            Binding heightBinding = new Binding(FrameworkElement.ActualHeightProperty.Name);
            // Binds to ActualHeight on the nearest LanreLixDataGridRow ancestor, so the panel
            // takes the row's rendered height; outside such a row the binding finds no source.
            heightBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(LanreLixDataGridRow), 1);
            LanreLixDataGridHelper.ApplyBinding(actionControl, FrameworkElement.HeightProperty, heightBinding);

            // Left Separator
            LanreLixHighPerformanceSeparator leftSeparator = new LanreLixHighPerformanceSeparator();
            leftSeparator.CurrentOrientation = Orientation.Vertical;
            // The separators are added first so they claim the left and right edges. With
            // LastChildFill at its default, the path, which is added last, fills the space that
            // remains.
            leftSeparator.SetValue(DockPanel.DockProperty, Dock.Left);
            actionControl.Children.Add(leftSeparator);

            // Right Separator
            LanreLixHighPerformanceSeparator rightSeparator = new LanreLixHighPerformanceSeparator();

            // Behave depending on the HasActionOnTheRightBinding
            if (HasAdditionalActionOnTheRightBinding != null)
            {
                // A binding supplied on the column decides the right separator's visibility
                // directly.
                LanreLixDataGridHelper.ApplyBinding(rightSeparator, UIElement.VisibilityProperty, HasAdditionalActionOnTheRightBinding);
            }
            else
            {
                // Otherwise, the column's own HasAdditionalActionOnTheRight value is bound one-way
                // from this column. It passes through the converter in BoolToVisibilityInverter
                // mode, with Collapsed as the parameter.
                Binding boolBinding = new Binding(HasAdditionalActionOnTheRightProperty.Name);
                boolBinding.Mode = BindingMode.OneWay;
                boolBinding.Source = this;
                boolBinding.Converter = new LanreLixUniversalVisibilityConverterExtension(FenraNo.Converter.VisibilityConverterMode.BoolToVisibilityInverter);
                boolBinding.ConverterParameter = Visibility.Collapsed;
                LanreLixDataGridHelper.ApplyBinding(rightSeparator, UIElement.VisibilityProperty, boolBinding);
            }

            rightSeparator.CurrentOrientation = Orientation.Vertical;
            rightSeparator.SetValue(DockPanel.DockProperty, Dock.Right);
            actionControl.Children.Add(rightSeparator);

            // Image
            LanreLixImage image = new LanreLixImage();
            leftSeparator.SetValue(DockPanel.DockProperty, Dock.Left);
            // Uniform scales the image to the available space while keeping its aspect ratio.
            image.Stretch = Stretch.Uniform;           
            image.Name = "currentImage";
            image.SetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty, true);

            // A binding set on the column takes precedence; only without it is the column-wide
            // ContentImageSource synced onto the image.
            if (ContentImageSourceBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(image, Image.SourceProperty, ContentImageSourceBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, image, Image.SourceProperty, LanreLixDataGridIconColumn.ContentImageSourceProperty);
            }


            actionControl.Children.Add(image);

            // Path
            Path path = new Path();
            leftSeparator.SetValue(DockPanel.DockProperty, Dock.Left);
            path.Stretch = Stretch.Uniform;
            path.Name = "currentPath";
            path.UseLayoutRounding = false;
            path.SnapsToDevicePixels = true;

            // The same precedence applies to the geometry: ContentGeometryBinding first, then the
            // column's ContentGeometry.
            if (ContentGeometryBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(path, Path.DataProperty, ContentGeometryBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, path, Path.DataProperty, LanreLixDataGridActionColumn.ContentGeometryProperty);
            }

            // Bind Foreground
            Binding foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            // The fill follows the Foreground of the nearest DataGridCell ancestor, so the glyph
            // takes the cell's text colour.
            foregroundBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            LanreLixDataGridHelper.ApplyBinding(path, Shape.FillProperty, foregroundBinding);

            actionControl.Children.Add(path);

            // ToolTip
            LanreLixToolTip lanrelixToolTip = new LanreLixToolTip();

            // The tooltip is attached to the whole panel, so hovering over the separators or the
            // image shows it too.
            actionControl.ToolTip = lanrelixToolTip;
            LanreLixTextBlock textBlock = new LanreLixTextBlock();
            
            lanrelixToolTip.Content = textBlock;

            // Bind Foreground
            foregroundBinding = new Binding(TextElement.ForegroundProperty.Name);
            foregroundBinding.Mode = BindingMode.OneWay;
            // The tooltip content lives in its own popup tree, where FindAncestor cannot reach the
            // cell. The path element is therefore named as the direct Source, with the property
            // name Foreground.
            foregroundBinding.Source = path;
            LanreLixDataGridHelper.ApplyBinding(textBlock, TextBlock.ForegroundProperty, foregroundBinding);

            // A DescriptionBinding set on the column takes precedence over the column-wide
            // Description value.
            if (DescriptionBinding != null)
            {
                LanreLixDataGridHelper.ApplyBinding(textBlock, TextBlock.TextProperty, DescriptionBinding);
            }
            else
            {
                LanreLixDataGridHelper.SyncColumnProperty(this, textBlock, TextBlock.TextProperty, LanreLixDataGridActionColumn.DescriptionProperty);
            }

            return actionControl;
        }

        /// <summary>
        /// Wird wenn der ContentImageSourceBinding rückgesetzt wird gerufen.
        /// </summary>
        /// <param name="oldBinding">Ist der alte Wert.</param>
        /// <param name="newBinding">Ist der neue Wert.</param>
        protected virtual void OnContentImageSourceBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            // Raises the notification under the PropContentImageSourceBinding name. Both arguments
            // go unused here but are available to overrides.
            NotifyPropertyChanged(PropContentImageSourceBinding);
        }

        #endregion
    }
}
