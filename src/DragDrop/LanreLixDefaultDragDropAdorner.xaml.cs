/*
 * Builds the drag visual by rendering the dragged element's first visual child into a bitmap and
 * painting it into imageTarget. imageTarget2 is shown only when several items are dragged: the
 * drag helper passes multi as true when the sender is in a multiple-selection list of more than
 * one item. Otherwise, when no custom adorner is set, the helper passes false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// DefaultDragDropAdorner, zeigt das Item, was verschoben wird.
    /// </summary>
    public partial class LanreLixDefaultDragDropAdorner : LanreLixDragDropAdornerBase
    {
        /// <summary>
        /// Erstellt ein neues LanreLixDefaultDragDropAdorner
        /// </summary>
        /// <param name="element">Element, dessen Inhalt angezeigt wird.</param>
        public LanreLixDefaultDragDropAdorner(UIElement element, bool multi)
        {
            InitializeComponent();
            if (element != null)
            {
                // The snapshot is taken of this first child, not of the element itself.
                UIElement child = (UIElement)VisualTreeHelper.GetChild(element, 0);
                if (child != null)
                {
                    // Measuring with unbounded space lets the child report its natural size;
                    // arranging at the origin places its content at the bitmap's top-left corner.
                    child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    child.Arrange(new Rect(new Point(), element.DesiredSize));
                    child.UpdateLayout();

                    // The cast truncates, so a desired width of 120.7 gives a 120-pixel bitmap.
                    int width = (int)element.DesiredSize.Width;
                    if (width < 0) width = 1;
                    int height = (int)element.DesiredSize.Height;
                    if (height < 0) height = 1;

                    // At 96 dpi one pixel equals one device-independent unit, so the bitmap
                    // matches the layout size.
                    RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    bmp.Render(child);
                    if (bmp != null)
                    {
                        ImageBrush brush = new ImageBrush(bmp);
                        if (multi)
                            imageTarget2.Visibility = Visibility.Visible;
                        else
                            imageTarget2.Visibility = Visibility.Hidden;

                        imageTarget.Fill = brush;
                    }
                    // The adorner takes the element's unrounded size, so it covers the source
                    // exactly when placed at the source's canvas offset.
                    this.Height = element.DesiredSize.Height;
                    this.Width = element.DesiredSize.Width;
                }
            }
        }
    }
}
