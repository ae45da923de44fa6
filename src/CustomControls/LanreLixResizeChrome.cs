using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Resize handles over an element: one thumb at each of the eight <see cref="SiEResizeThumbLocation"/>
    /// places, shown where the resize modes allow it. Dragging a thumb changes the element's Width and
    /// Height within its Min and Max sizes; the left and top thumbs also move the element by its Margin.
    /// </summary>
    public class LanreLixResizeChrome : FrameworkElement
    {
        #region Constants

        /// <summary>
        /// Size of every thumb in device-independent pixels; ArrangeOverride uses it too to inset
        /// the right and bottom thumbs.
        /// </summary>
        private const double ThumbSize = 7;

        #endregion

        #region Fields

        private readonly VisualCollection _thumbs;

        /// <summary>
        /// Identifiziert die HorizontalResizeModes Eigenschaft: which of the left and
        /// right edges can be dragged.
        /// </summary>
        public static readonly DependencyProperty HorizontalResizeModesProperty = DependencyProperty.Register(
            "HorizontalResizeModes", typeof(SiEHorizontalResizeModes), typeof(LanreLixResizeChrome),
            new FrameworkPropertyMetadata(SiEHorizontalResizeModes.None, OnResizeModesChanged));

        /// <summary>
        /// Identifiziert die VerticalResizeModes Eigenschaft: which of the top and
        /// bottom edges can be dragged.
        /// </summary>
        public static readonly DependencyProperty VerticalResizeModesProperty = DependencyProperty.Register(
            "VerticalResizeModes", typeof(SiEVerticalResizeModes), typeof(LanreLixResizeChrome),
            new FrameworkPropertyMetadata(SiEVerticalResizeModes.None, OnResizeModesChanged));

        /// <summary>
        /// Identifiziert die DiagonalResizeModes Eigenschaft: which corners can be
        /// dragged.
        /// </summary>
        public static readonly DependencyProperty DiagonalResizeModesProperty = DependencyProperty.Register(
            "DiagonalResizeModes", typeof(SiEDiagonalResizeModes), typeof(LanreLixResizeChrome),
            new FrameworkPropertyMetadata(SiEDiagonalResizeModes.None, OnResizeModesChanged));

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixResizeChrome"/> Klasse.
        /// </summary>
        public LanreLixResizeChrome()
        {
            // Parents the thumbs to this element; with VisualChildrenCount and GetVisualChild this
            // puts them in the visual tree for rendering and hit testing.
            _thumbs = new VisualCollection(this);

            // The location in Tag is what the cursor, visibility, drag and arrange code switch on;
            // a value beyond the eight places would fall to the default branches.
            foreach (SiEResizeThumbLocation location in Enum.GetValues(typeof(SiEResizeThumbLocation)))
            {
                Thumb thumb = new Thumb();
                thumb.Tag = location;
                thumb.Width = ThumbSize;
                thumb.Height = ThumbSize;
                thumb.Cursor = GetCursor(location);
                thumb.DragDelta += Thumb_DragDelta;
                _thumbs.Add(thumb);
            }

            // Needed for the defaults, because the property callback runs only when a mode
            // changes.
            UpdateThumbVisibility();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The element that the thumbs resize.
        /// </summary>
        public FrameworkElement ElementToResize { get; set; }

        protected override int VisualChildrenCount
        {
            get { return _thumbs.Count; }
        }

        #endregion

        #region Methods

        private static void OnResizeModesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixResizeChrome)sender).UpdateThumbVisibility();
        }

        private static Cursor GetCursor(SiEResizeThumbLocation location)
        {
            switch (location)
            {
                case SiEResizeThumbLocation.Left:
                case SiEResizeThumbLocation.Right:
                    return Cursors.SizeWE;
                case SiEResizeThumbLocation.Top:
                case SiEResizeThumbLocation.Bottom:
                    return Cursors.SizeNS;
                case SiEResizeThumbLocation.TopLeft:
                case SiEResizeThumbLocation.BottomRight:
                    return Cursors.SizeNWSE;
                // Covers TopRight and BottomLeft.
                default:
                    return Cursors.SizeNESW;
            }
        }

        private static bool IsLeft(SiEResizeThumbLocation location)
        {
            return location == SiEResizeThumbLocation.Left || location == SiEResizeThumbLocation.TopLeft || location == SiEResizeThumbLocation.BottomLeft;
        }

        private static bool IsRight(SiEResizeThumbLocation location)
        {
            return location == SiEResizeThumbLocation.Right || location == SiEResizeThumbLocation.TopRight || location == SiEResizeThumbLocation.BottomRight;
        }

        private static bool IsTop(SiEResizeThumbLocation location)
        {
            return location == SiEResizeThumbLocation.Top || location == SiEResizeThumbLocation.TopLeft || location == SiEResizeThumbLocation.TopRight;
        }

        private static bool IsBottom(SiEResizeThumbLocation location)
        {
            return location == SiEResizeThumbLocation.Bottom || location == SiEResizeThumbLocation.BottomLeft || location == SiEResizeThumbLocation.BottomRight;
        }

        /// <summary>
        /// Shows each thumb whose edge or corner is named in the resize modes.
        /// </summary>
        private void UpdateThumbVisibility()
        {
            SiEHorizontalResizeModes horizontal = (SiEHorizontalResizeModes)GetValue(HorizontalResizeModesProperty);
            SiEVerticalResizeModes vertical = (SiEVerticalResizeModes)GetValue(VerticalResizeModesProperty);
            SiEDiagonalResizeModes diagonal = (SiEDiagonalResizeModes)GetValue(DiagonalResizeModesProperty);

            foreach (Thumb thumb in _thumbs)
            {
                bool isAllowed;

                switch ((SiEResizeThumbLocation)thumb.Tag)
                {
                    case SiEResizeThumbLocation.Left:
                        isAllowed = (horizontal & SiEHorizontalResizeModes.Left) != 0;
                        break;
                    case SiEResizeThumbLocation.Right:
                        isAllowed = (horizontal & SiEHorizontalResizeModes.Right) != 0;
                        break;
                    case SiEResizeThumbLocation.Top:
                        isAllowed = (vertical & SiEVerticalResizeModes.Top) != 0;
                        break;
                    case SiEResizeThumbLocation.Bottom:
                        isAllowed = (vertical & SiEVerticalResizeModes.Bottom) != 0;
                        break;
                    case SiEResizeThumbLocation.TopLeft:
                        isAllowed = (diagonal & SiEDiagonalResizeModes.TopLeft) != 0;
                        break;
                    case SiEResizeThumbLocation.TopRight:
                        isAllowed = (diagonal & SiEDiagonalResizeModes.TopRight) != 0;
                        break;
                    case SiEResizeThumbLocation.BottomLeft:
                        isAllowed = (diagonal & SiEDiagonalResizeModes.BottomLeft) != 0;
                        break;
                    default:
                        isAllowed = (diagonal & SiEDiagonalResizeModes.BottomRight) != 0;
                        break;
                }

                // A collapsed thumb takes no input, so an edge not in the modes cannot be dragged.
                thumb.Visibility = isAllowed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Resizes the element by the drag; a left or top thumb moves the element's opposite edge
        /// back by as much as the size grew, so that the right or bottom edge stays in place.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement element = ElementToResize;

            // Thumbs drag nothing until ElementToResize is set.
            if (element == null)
            {
                return;
            }

            SiEResizeThumbLocation location = (SiEResizeThumbLocation)((Thumb)sender).Tag;
            // Thickness is a struct: both axes change this copy, and it is written back once at
            // the end.
            Thickness margin = element.Margin;

            if (IsLeft(location) || IsRight(location))
            {
                // Dragging the left thumb leftwards gives a negative change but must grow the
                // width, hence the sign flip.
                double change = IsLeft(location) ? -e.HorizontalChange : e.HorizontalChange;
                // Starts from ActualWidth, so it works while Width is unset; clamped to the
                // limits: ActualWidth 100, change 30 and MaxWidth 120 give 120.
                double width = Math.Max(element.MinWidth, Math.Min(element.MaxWidth, element.ActualWidth + change));

                if (IsLeft(location))
                {
                    // Shifts by the clamped growth rather than the raw drag, so at a size limit
                    // the left edge stops: a growth of 20 takes 20 off the left margin.
                    margin.Left -= width - element.ActualWidth;
                }

                element.Width = width;
            }

            if (IsTop(location) || IsBottom(location))
            {
                double change = IsTop(location) ? -e.VerticalChange : e.VerticalChange;
                // Clamped to MinHeight and MaxHeight in the same way as the width.
                double height = Math.Max(element.MinHeight, Math.Min(element.MaxHeight, element.ActualHeight + change));

                if (IsTop(location))
                {
                    // As for the left edge: the top margin shifts by the clamped growth, not by
                    // the raw drag.
                    margin.Top -= height - element.ActualHeight;
                }

                element.Height = height;
            }

            element.Margin = margin;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (Thumb thumb in _thumbs)
            {
                thumb.Measure(availableSize);
            }

            // Claims no size of its own; the parent sizes it and the thumbs are placed in
            // ArrangeOverride.
            return new Size();
        }

        /// <summary>
        /// Puts each thumb inside the area at its edge or corner.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (Thumb thumb in _thumbs)
            {
                SiEResizeThumbLocation location = (SiEResizeThumbLocation)thumb.Tag;

                // Left at 0, right flush with the edge, otherwise centred: a width of 100 gives x
                // 0, 93 or 46.5.
                double x = IsLeft(location) ? 0 : IsRight(location) ? finalSize.Width - ThumbSize : (finalSize.Width - ThumbSize) / 2;
                double y = IsTop(location) ? 0 : IsBottom(location) ? finalSize.Height - ThumbSize : (finalSize.Height - ThumbSize) / 2;

                thumb.Arrange(new Rect(x, y, ThumbSize, ThumbSize));
            }

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Index order is the enum order the thumbs were added in.
            return _thumbs[index];
        }

        #endregion
    }
}
