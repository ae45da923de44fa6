using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FenraNo.Manager;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A hint that explains a feature next to its element (<see cref="PlacementTarget"/>): a header, an image and a
    /// text in a popup of its own, with a connector that points at the element. <see cref="LanreLixFeatureHintManager"/>
    /// creates and fills it; it shows while <see cref="IsActive"/> is true.
    /// </summary>
    public class LanreLixFeatureHint : ContentControl
    {
        #region Fields

        /// <summary>
        /// Length of the connector's sides.
        /// </summary>
        private const double ConnectorSize = 10;

        private readonly Popup _popup;
        private readonly Polygon _connector;
        private readonly Rectangle _image;

        #endregion

        #region CTOR

        public LanreLixFeatureHint()
        {
            _connector = new Polygon { Fill = SystemColors.InfoBrush, Stroke = SystemColors.ActiveBorderBrush };

            var closeButton = new Button { Content = "\u2715", Padding = new Thickness(4, 0, 4, 0), Margin = new Thickness(8, 0, 0, 0) };
            closeButton.Click += (s, e) => CloseHint();
            DockPanel.SetDock(closeButton, Dock.Right);

            var header = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
            header.SetBinding(TextBlock.TextProperty, new Binding("Header") { Source = this });

            // Collapsed until an image is set.
            _image = new Rectangle { Margin = new Thickness(0, 4, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, Visibility = Visibility.Collapsed };
            _image.SetBinding(Shape.FillProperty, new Binding("Image") { Source = this });
            _image.SetBinding(WidthProperty, new Binding("ImageWidth") { Source = this });
            _image.SetBinding(HeightProperty, new Binding("ImageHeight") { Source = this });

            var text = new TextBlock { Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });

            var headerLine = new DockPanel();
            headerLine.Children.Add(closeButton);
            headerLine.Children.Add(header);

            var body = new StackPanel();
            body.Children.Add(headerLine);
            body.Children.Add(_image);
            body.Children.Add(text);

            var root = new DockPanel();
            root.Children.Add(_connector);
            root.Children.Add(new Border
            {
                Background = SystemColors.InfoBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(8),
                Child = body
            });
            Content = root;
            Foreground = SystemColors.InfoTextBrush;

            _popup = new Popup { AllowsTransparency = true, StaysOpen = true, Child = this };
            UpdateConnector();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the id of the hint; the manager keeps its hints by this id.
        /// </summary>
        public string ID { get; set; }

        #region PlacementTarget
        /// <summary>
        /// Identifies the <see cref="PlacementTarget"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));

        /// <summary>
        /// Gets or sets the element the hint is shown next to; without one the hint is not shown.
        /// </summary>
        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        private static void OnPlacementTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var hint = (LanreLixFeatureHint)sender;
            var oldTarget = e.OldValue as FrameworkElement;
            if (oldTarget != null) oldTarget.Loaded -= hint.PlacementTarget_Loaded;

            hint._popup.PlacementTarget = (UIElement)e.NewValue;
            hint.UpdatePopup();
        }
        #endregion

        #region IsActive
        /// <summary>
        /// Identifies the <see cref="IsActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// Gets or sets whether the hint is shown.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixFeatureHint)sender).UpdatePopup();
        }
        #endregion

        #region ConnectorDirection
        /// <summary>
        /// Identifies the <see cref="ConnectorDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorDirectionProperty =
            DependencyProperty.Register("ConnectorDirection", typeof(SiEConnectorDirection), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(SiEConnectorDirection.Left, OnConnectorChanged));

        /// <summary>
        /// Gets or sets the side of the hint that the connector is attached to; the hint lies on the opposite side
        /// of its element. Auto uses the left side, None draws no connector.
        /// </summary>
        public SiEConnectorDirection ConnectorDirection
        {
            get { return (SiEConnectorDirection)GetValue(ConnectorDirectionProperty); }
            set { SetValue(ConnectorDirectionProperty, value); }
        }
        #endregion

        #region ConnectorOffset
        /// <summary>
        /// Identifies the <see cref="ConnectorOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorOffsetProperty =
            DependencyProperty.Register("ConnectorOffset", typeof(double), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(0D, OnConnectorChanged));

        /// <summary>
        /// Gets or sets the distance of the connector from the start (top or left) of its side.
        /// </summary>
        public double ConnectorOffset
        {
            get { return (double)GetValue(ConnectorOffsetProperty); }
            set { SetValue(ConnectorOffsetProperty, value); }
        }
        #endregion

        #region PopupOffset
        /// <summary>
        /// Identifies the <see cref="PopupOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupOffsetProperty =
            DependencyProperty.Register("PopupOffset", typeof(double), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(0D, OnConnectorChanged));

        /// <summary>
        /// Gets or sets the gap between the element and the hint.
        /// </summary>
        public double PopupOffset
        {
            get { return (double)GetValue(PopupOffsetProperty); }
            set { SetValue(PopupOffsetProperty, value); }
        }
        #endregion

        #region ImageWidth
        /// <summary>
        /// Identifies the <see cref="ImageWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(120D));

        /// <summary>
        /// Gets or sets the width of the <see cref="Image"/>.
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        #endregion

        #region ImageHeight
        /// <summary>
        /// Identifies the <see cref="ImageHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(120D));

        /// <summary>
        /// Gets or sets the height of the <see cref="Image"/>.
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        #endregion

        #region StylePattern
        /// <summary>
        /// Identifies the <see cref="StylePattern"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.Register("StylePattern", typeof(SiEFeatureHintStylePattern), typeof(LanreLixFeatureHint),
                new FrameworkPropertyMetadata(SiEFeatureHintStylePattern.Default));

        /// <summary>
        /// Gets or sets the look of the hint.
        /// </summary>
        public SiEFeatureHintStylePattern StylePattern
        {
            get { return (SiEFeatureHintStylePattern)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }
        #endregion

        #region Header
        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(LanreLixFeatureHint), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the header of the hint.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        #endregion

        #region Text
        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LanreLixFeatureHint), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the text of the hint.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region Image
        /// <summary>
        /// Identifies the <see cref="Image"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageBrush), typeof(LanreLixFeatureHint), new FrameworkPropertyMetadata(null, OnImageChanged));

        /// <summary>
        /// Gets or sets the image shown between header and text; none when null.
        /// </summary>
        public ImageBrush Image
        {
            get { return (ImageBrush)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        private static void OnImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixFeatureHint)sender)._image.Visibility = e.NewValue == null ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the hint was closed.
        /// </summary>
        public event EventHandler Close;

        #endregion

        #region Methods

        /// <summary>
        /// Hides the hint and raises <see cref="Close"/>.
        /// </summary>
        public void CloseHint()
        {
            IsActive = false;
            Close?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells whether this hint and <paramref name="hint"/> are both shown and overlap on the screen.
        /// </summary>
        public bool IntersectsWith(LanreLixFeatureHint hint)
        {
            if (hint == null || !IsVisible || !hint.IsVisible) return false;

            return GetScreenBounds().IntersectsWith(hint.GetScreenBounds());
        }

        /// <summary>
        /// Shows an open hint again, which puts it above the hints opened after it.
        /// </summary>
        public void ResetPopupVisibility()
        {
            if (_popup.IsOpen)
            {
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }

        /// <summary>
        /// A click on the hint, but not on its close button, brings it to the front of the hints that overlap it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            LanreLixFeatureHintManager.Instance.BringHintToFront(this);
        }

        private Rect GetScreenBounds()
        {
            return new Rect(PointToScreen(new Point()), PointToScreen(new Point(ActualWidth, ActualHeight)));
        }

        /// <summary>
        /// Opens the popup while the hint is active and has a target; a target that is not loaded yet opens it when it is.
        /// </summary>
        private void UpdatePopup()
        {
            var target = PlacementTarget as FrameworkElement;
            if (IsActive && target != null && !target.IsLoaded)
            {
                target.Loaded -= PlacementTarget_Loaded;
                target.Loaded += PlacementTarget_Loaded;
                return;
            }

            _popup.IsOpen = IsActive && PlacementTarget != null;
        }

        private void PlacementTarget_Loaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= PlacementTarget_Loaded;
            UpdatePopup();
        }

        private static void OnConnectorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((LanreLixFeatureHint)sender).UpdateConnector();
        }

        /// <summary>
        /// Places the connector on its side and the popup on the other side of the element.
        /// </summary>
        private void UpdateConnector()
        {
            double s = ConnectorSize;
            double offset = ConnectorOffset;
            _connector.Visibility = ConnectorDirection == SiEConnectorDirection.None ? Visibility.Collapsed : Visibility.Visible;
            _popup.HorizontalOffset = 0;
            _popup.VerticalOffset = 0;

            switch (ConnectorDirection)
            {
                case SiEConnectorDirection.Right:
                    SetConnector(Dock.Right, new Thickness(0, offset, 0, 0), new Point(0, 0), new Point(s, s / 2), new Point(0, s));
                    _popup.Placement = PlacementMode.Left;
                    _popup.HorizontalOffset = -PopupOffset;
                    break;
                case SiEConnectorDirection.Up:
                    SetConnector(Dock.Top, new Thickness(offset, 0, 0, 0), new Point(0, s), new Point(s / 2, 0), new Point(s, s));
                    _popup.Placement = PlacementMode.Bottom;
                    _popup.VerticalOffset = PopupOffset;
                    break;
                case SiEConnectorDirection.Down:
                    SetConnector(Dock.Bottom, new Thickness(offset, 0, 0, 0), new Point(0, 0), new Point(s / 2, s), new Point(s, 0));
                    _popup.Placement = PlacementMode.Top;
                    _popup.VerticalOffset = -PopupOffset;
                    break;
                default:
                    SetConnector(Dock.Left, new Thickness(0, offset, 0, 0), new Point(s, 0), new Point(0, s / 2), new Point(s, s));
                    _popup.Placement = PlacementMode.Right;
                    _popup.HorizontalOffset = PopupOffset;
                    break;
            }
        }

        private void SetConnector(Dock dock, Thickness margin, Point p1, Point p2, Point p3)
        {
            DockPanel.SetDock(_connector, dock);
            _connector.Margin = margin;
            _connector.HorizontalAlignment = HorizontalAlignment.Left;
            _connector.VerticalAlignment = VerticalAlignment.Top;
            _connector.Points = new PointCollection { p1, p2, p3 };
        }

        #endregion
    }
}
