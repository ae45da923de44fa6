/*
 * Adorns a FrameworkElement with one resize chrome. The constructor gives the element to a new
 * LanreLixResizeChrome and binds the chrome's horizontal, vertical and diagonal mode properties to
 * the matching dependency properties here, so modes set on the adorner reach the chrome. It then
 * places the chrome in a VisualCollection as the only child. VisualChildrenCount and
 * GetVisualChild expose that collection to WPF, and ArrangeOverride gives the chrome the whole
 * arranged area. Left unset, the modes are Right, Bottom and BottomRight.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using FenraNo.CustomControls;
using FenraNo.Attached;

namespace FenraNo.Adorners
{
    public class LanreLixResizeAdorner : Adorner
    {
        #region Properties

        public SiEHorizontalResizeModes HorizontalResizeModes
        {
            get { return (SiEHorizontalResizeModes)GetValue(HorizontalResizeModesProperty); }
            set { SetValue(HorizontalResizeModesProperty, value); }
        }
        public SiEVerticalResizeModes VerticalResizeModes
        {
            get { return (SiEVerticalResizeModes)GetValue(VerticalResizeModesProperty); }
            set { SetValue(VerticalResizeModesProperty, value); }
        }
        public SiEDiagonalResizeModes DiagonalResizeModes
        {
            get { return (SiEDiagonalResizeModes)GetValue(DiagonalResizeModesProperty); }
            set { SetValue(DiagonalResizeModesProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        #endregion Properties

        #region Fields

        public static readonly DependencyProperty HorizontalResizeModesProperty =
            DependencyProperty.Register("HorizontalResizeModes", typeof(SiEHorizontalResizeModes), typeof(LanreLixResizeAdorner), new FrameworkPropertyMetadata(SiEHorizontalResizeModes.Right));
        public static readonly DependencyProperty VerticalResizeModesProperty =
            DependencyProperty.Register("VerticalResizeModes", typeof(SiEVerticalResizeModes), typeof(LanreLixResizeAdorner), new FrameworkPropertyMetadata(SiEVerticalResizeModes.Bottom));
        public static readonly DependencyProperty DiagonalResizeModesProperty =
            DependencyProperty.Register("DiagonalResizeModes", typeof(SiEDiagonalResizeModes), typeof(LanreLixResizeAdorner), new FrameworkPropertyMetadata(SiEDiagonalResizeModes.BottomRight));

        private VisualCollection visuals;
        private LanreLixResizeChrome chrome;

        #endregion Fields

        #region Constructors

        public LanreLixResizeAdorner(FrameworkElement elementToResize)
            : base(elementToResize)
        {
            // Snapping keeps the chrome's thin edges on device pixels so they render sharp.
            this.SnapsToDevicePixels = true;

            chrome = new LanreLixResizeChrome();
            chrome.ElementToResize = elementToResize;

            Binding bindingHorizontal = new Binding();
            // Because the source is this adorner, a later change to HorizontalResizeModes here
            // also updates the chrome; the two bindings below work the same way.
            bindingHorizontal.Source = this;
            bindingHorizontal.Path = new PropertyPath("HorizontalResizeModes");
            BindingOperations.SetBinding(chrome, LanreLixResizeChrome.HorizontalResizeModesProperty, bindingHorizontal);

            Binding bindingVertical = new Binding();
            bindingVertical.Source = this;
            bindingVertical.Path = new PropertyPath("VerticalResizeModes");
            BindingOperations.SetBinding(chrome, LanreLixResizeChrome.VerticalResizeModesProperty, bindingVertical);

            Binding bindingDiagonal = new Binding();
            bindingDiagonal.Source = this;
            bindingDiagonal.Path = new PropertyPath("DiagonalResizeModes");
            BindingOperations.SetBinding(chrome, LanreLixResizeChrome.DiagonalResizeModesProperty, bindingDiagonal);

            // Creating the collection with this as parent makes the chrome a visual child.
            // VisualChildrenCount and GetVisualChild must report this collection, or the chrome
            // neither renders nor receives input.
            visuals = new VisualCollection(this);
            visuals.Add(chrome);
        }

        #endregion Constructors

        #region Methods

        protected override System.Windows.Size ArrangeOverride(Size arrangeBounds)
        {
            // new Rect(size) starts at 0,0, so the chrome covers exactly the adorner's arranged
            // area.
            chrome.Arrange(new Rect(arrangeBounds));

            return arrangeBounds;
        }
        protected override Visual GetVisualChild(int index)
        {
            // An index outside 0 to Count-1 throws from the VisualCollection.
            return visuals[index];
        }

        #endregion Methods
    }
}
