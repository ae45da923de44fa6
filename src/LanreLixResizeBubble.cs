/*
 * A content control whose template puts the content in a grid column that a GridSplitter resizes,
 * with a header, a footer and an optional image beside it. In FixedAspect mode the column's
 * MaxWidth is recomputed on splitter drags, on size changes of the container and the content
 * panel, and once on load. It scales the container's desired width by the height that is
 * available; when that width would fall under MinBubbleWidth, the content height is capped
 * instead. In Snapping mode the column starts at StartWidth, and a click on the splitter without a
 * drag toggles between StartWidth and a remembered or fallback width. Template parts are fetched
 * in OnApplyTemplate, but the size handlers are attached only on Loaded, so both must have run
 * before resizing reacts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;


namespace FenraNo
{
    [TemplatePart(Name = "PART_ResizableContainer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_SplitterColumn", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridSplitter", Type = typeof(GridSplitter))]
    [TemplatePart(Name = "PART_Footer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ContentPanel", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_ContentBubble", Type = typeof(ContentPresenter))]
    public class LanreLixResizeBubble : ContentControl
    {

        #region propertys & depedency properties

        #region public property IsDragged
        /// <summary>
        /// Gets a value indicating whether the <see cref="LanreLixResizeBubble"/> is dragged.
        /// </summary>
        /// <value><c>true</c> if the <see cref="LanreLixResizeBubble"/> is dragged; otherwise, <c>false</c>.</value>
        public bool IsDragged { get; private set; }
        #endregion

        #region public depedency property Header
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="Header"/>.
        /// </summary>
        [Category("Appearance"), Browsable(true),
     Description("Gibt zurück oder setzt den Header der Bubble.")]
        public Object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(Object), typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(null));
        #endregion

        #region public depedency property Footer
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="Footer"/>.
        /// </summary>
        [Category("Appearance"), Browsable(true), Description("Gibt zurück oder setzt den Footer der Bubble.")]
        public Object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(Object), typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(null));
        #endregion

        #region public depedency property RightImage
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="RightImage"/>.
        /// </summary>
        [Category("Appearance"), Browsable(true), Description("Gibt zurück oder setzt ein Bild rechts von dem Bubble.")]
        public ImageSource RightImage
        {
            get { return (ImageSource)GetValue(RightImageProperty); }
            set { SetValue(RightImageProperty, value); }
        }

        public static readonly DependencyProperty RightImageProperty = DependencyProperty.Register("RightImage", typeof(ImageSource), typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(null));
        #endregion

        #region public depedency property BubbleRealSizeGrid
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="BubbleRealSizeGrid"/>.
        /// </summary>
        [Category("Appearance"), Browsable(false), Description("Gibt die linke Bubble zurück")]
        public Grid BubbleRealSizeGrid
        {
            get { return (Grid)GetValue(BubbleRealSizeGridProperty); }
            set { SetValue(BubbleRealSizeGridProperty, value); }
        }

        public static readonly DependencyProperty BubbleRealSizeGridProperty = DependencyProperty.Register("BubbleRealSizeGrid", typeof(Grid), typeof(LanreLixResizeBubble));
        #endregion

        #region public depedency property MinBubbleWidth
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="MinBubbleWidth"/>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Minimale Bubble Breite")]
        public double MinBubbleWidth
        {
           get { return (double)GetValue(MinBubbleWidthProperty); }
           set { SetValue(MinBubbleWidthProperty, value); }
        }

        /// <summary>
        /// Default 350. InvalidateMaxWidth and Footers_SizeChanged use it as the width below which
        /// no aspect scaling is applied, and as the width kept when the content overflows.
        /// </summary>
        public static readonly DependencyProperty MinBubbleWidthProperty = DependencyProperty.Register("MinBubbleWidth", typeof(double), typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(350.0));
        #endregion

        #region public depedency property HeaderVisibility
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="HeaderVisibility"/>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Visibility fuer den Bubble-Header")]
        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(Visibility.Visible));
        #endregion
        
        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="StartWidth"/>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Die Breite der Bubble beim Öffnen.")]
        public double StartWidth
        {
           get { return (double)GetValue(StartWidthProperty); }
           set { SetValue(StartWidthProperty, value); }
        }

        /// <summary>
        /// In Snapping mode this is the collapsed column width. It is applied on the first
        /// InvalidateMaxWidth call and again whenever a click collapses the column; the default is
        /// 0.
        /// </summary>
        public static readonly DependencyProperty StartWidthProperty =
            DependencyProperty.Register("StartWidth", typeof (double), typeof (LanreLixResizeBubble),
                                        new FrameworkPropertyMetadata(0.0));

        public enum ResizeModes
        {
            FixedAspect,
            Snapping
        }

        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="ResizeMode"/>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Legt das Verhalten der Bubble bei Größenänderungen fest.")]
        public ResizeModes ResizeMode
        {
           get { return (ResizeModes)GetValue(ResizeModeProperty); }
           set { SetValue(ResizeModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DependencyProperty for <see cref="StartContentWidth"/>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Die Breite des Inhalts beim Öffnen der ResizeBubble")]
        public double StartContentWidth
        {
           get { return (double)GetValue(StartContentWidthProperty); }
           set { SetValue(StartContentWidthProperty, value); }
        }

        /// <summary>
        /// When expanding from StartWidth, this width is used if no cached width is at least this
        /// large; 0 means a fixed 250 is used instead.
        /// </summary>
        public static readonly DependencyProperty StartContentWidthProperty =
            DependencyProperty.Register("StartContentWidth", typeof(double), typeof(LanreLixResizeBubble),
                                        new FrameworkPropertyMetadata(0.0));
        
        /// <summary>
        /// Default FixedAspect. It is registered without a change callback, so switching modes
        /// triggers no recalculation by itself; the mode is only read when the handlers run.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty =
            DependencyProperty.Register("ResizeMode", typeof (ResizeModes), typeof (LanreLixResizeBubble),
                                        new FrameworkPropertyMetadata(ResizeModes.FixedAspect));

        #endregion

        #region private fields

        /// <summary>
        /// DragDelta sets this, and mouse down and mouse up clear it, so PreviewMouseLeftButtonUp
        /// can tell a plain click from a drag.
        /// </summary>
        private bool _splitterMoved = false;

        private Grid _resizableContainer;
        /// <summary>
        /// Column width saved when a click collapses the column in Snapping mode. Until then it
        /// holds the default GridLength, whose unit type is Auto, and the expand code treats that
        /// as nothing cached.
        /// </summary>
        private GridLength _cachedColumnWidth;
        private ColumnDefinition _splitterColumn;
        private GridSplitter _gridSplitter;
        private Grid _footerContent;
        private StackPanel _panelContent;
        private ContentPresenter _InnerContent;

        /// <summary>
        /// Makes the Snapping branch of InvalidateMaxWidth apply StartWidth only once per instance,
        /// so later calls leave the user's chosen width alone.
        /// </summary>
        private bool isFirstStart = true;

        #endregion

        #region ctor

        public LanreLixResizeBubble()
        {
            // Template-part size events can't be hooked here because the parts only exist after
            // OnApplyTemplate; the Loaded handler attaches them.
            Loaded += LanreLixResizeBubble_Loaded;
            Unloaded += LanreLixResizeBubble_Unloaded;
        }

        static LanreLixResizeBubble()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            // This style is defined in themes\generic.xaml
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixResizeBubble), new FrameworkPropertyMetadata(typeof(LanreLixResizeBubble)));
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sets the splitter column's MaxWidth so the bubble keeps its proportions relative to the
        /// control height. If the content panel fits within ActualHeight, the scale is ActualHeight
        /// divided by the container's desired height. If the panel is taller, the scale is
        /// ActualHeight divided by the panel height.
        /// </summary>
        private void InvalidateMaxWidth()
        {
            if (ResizeMode == ResizeModes.FixedAspect)
            {
                if (_resizableContainer != null && _panelContent != null && _splitterColumn != null)
                {
                    var mySize = _resizableContainer.DesiredSize;
                    double zf = 0.0;
                    // Example: desired size 500 x 400, ActualHeight 300 and a panel 250 high, so
                    // the panel fits. zf is 0.75 and MaxWidth becomes 375.
                    if (_panelContent.ActualHeight <= ActualHeight)
                    {
                        if (_InnerContent != null)
                        {
                            _InnerContent.MaxHeight = Double.PositiveInfinity;
                        }

                        // A zero desired height would divide by zero, and a desired width below
                        // MinBubbleWidth is left unscaled. In both cases zf stays 0, breite is 0,
                        // and the check below leaves MaxWidth as it was.
                        if (mySize.Height != 0.0 && mySize.Width >= MinBubbleWidth)
                        {
                            zf = ActualHeight / mySize.Height;
                        }

                        var breiteS = mySize.Width * zf;
                        var breite = Math.Floor(breiteS);

                        if (breite != _splitterColumn.MaxWidth)
                        {
                            if (breite > 0)
                            {
                                    _splitterColumn.MaxWidth = breite;
                            }
                        }
                    }
                    else
                    {
                        // A control that has no height yet would give zf 0, so nothing changes
                        // until it has been laid out.
                        if (ActualHeight > 0.0)
                        {
                            // Example: ActualHeight 300, panel 600 high and desired width 800 give
                            // zf 0.5 and breite 400. That is at least 350, so MaxWidth becomes 400
                            // and any cap on the content height is lifted.
                            zf = ActualHeight / _panelContent.ActualHeight;

                            var breiteS = mySize.Width * zf;
                            var breite = Math.Floor(breiteS);

                            if (breite >= MinBubbleWidth || zf >= 1.0)
                            {
                                if (_InnerContent != null)
                                {
                                    _InnerContent.MaxHeight = Double.PositiveInfinity;
                                }

                                if (breite != _splitterColumn.MaxWidth)
                                {
                                    _splitterColumn.MaxWidth = breite;
                                }
                            }
                            else if (breite < MinBubbleWidth && zf < 1.0)
                            {
                               // Here the bubble keeps MinBubbleWidth and limits the content
                               // height instead. The footer height and a fixed 49 are taken off
                               // the control height, and the limit never goes below 0.
                               _splitterColumn.MaxWidth = MinBubbleWidth;
                               if (_InnerContent != null && _footerContent != null)
                               {
                                   _InnerContent.MaxHeight = Math.Max(0.0, this.ActualHeight - _footerContent.ActualHeight - 49);
                               }
                            }
                        }
                    }
                }
            }
            else if (ResizeMode == ResizeModes.Snapping)
            {
                // Snapping mode never limits MaxWidth; it only sets the starting column width
                // once.
                if (isFirstStart)
                {
                    _splitterColumn.Width = new GridLength(StartWidth);
                    isFirstStart = false;
                }
            }
        }

        /// <summary>
        /// Sets the column width from outside. SetCurrentValue leaves any binding or style on Width
        /// in place, and the call does nothing until the template has supplied the column.
        /// </summary>
        public void SetRealSize(Size currentSize)
        {
            if (_splitterColumn != null)
            {
                _splitterColumn.SetCurrentValue(ColumnDefinition.WidthProperty, new GridLength(currentSize.Width)); 
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Caches the template parts. Each lookup yields null if the part is missing or of another
        /// type. The size handlers are attached in Loaded, not here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _resizableContainer = GetTemplateChild("PART_ResizableContainer") as Grid;
            if (_resizableContainer != null)
            {
                // SetCurrentValue exposes the container through BubbleRealSizeGrid without
                // replacing a binding set on that property.
                this.SetCurrentValue(BubbleRealSizeGridProperty, _resizableContainer);
            }
            _gridSplitter = GetTemplateChild("PART_GridSplitter") as GridSplitter;
            if (_gridSplitter != null)
            {
                // The three splitter handlers work together: mouse down clears the drag flag,
                // DragDelta sets it and recomputes MaxWidth, and mouse up toggles the width only
                // if no drag happened.
                _gridSplitter.DragDelta += _gridSplitter_DragDelta;
                _gridSplitter.PreviewMouseLeftButtonDown += _gridSplitter_PreviewMouseLeftButtonDown;
                _gridSplitter.PreviewMouseLeftButtonUp += _gridSplitter_PreviewMouseLeftButtonUp;
            }
            _splitterColumn = GetTemplateChild("PART_SplitterColumn") as ColumnDefinition;
            _footerContent = GetTemplateChild("PART_Footer") as Grid;
            _panelContent = GetTemplateChild("PART_ContentPanel") as StackPanel;
            _InnerContent = GetTemplateChild("PART_ContentBubble") as ContentPresenter;
        }

        #endregion

        #region eventsubscriper that infom you if your splitter has been moved

        /// <summary>
        /// Recomputing on every drag step keeps the MaxWidth limit current while the column
        /// changes, and the flag marks the gesture as a drag rather than a click.
        /// </summary>
        private void _gridSplitter_DragDelta(Object sender, DragDeltaEventArgs e)
        {
            InvalidateMaxWidth();
            _splitterMoved = true;
        }

        private void _gridSplitter_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            _splitterMoved = false;
        }

        /// <summary>
        /// Snapping toggle on a click without a drag. Example: with StartWidth 40 and a current
        /// width of 300, 300 is cached and the column collapses to 40. On the next click the width
        /// equals 40 and the cached 300 is at least StartContentWidth 200, so 300 is restored. Had
        /// 120 been cached, 200 would be used instead, or 250 if StartContentWidth were 0.
        /// </summary>
        private void _gridSplitter_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (ResizeMode == ResizeModes.Snapping && _splitterMoved == false)
            {
                if (_splitterColumn.Width.Equals(new GridLength(StartWidth)))
                {
                    if (!_cachedColumnWidth.IsAuto)
                    {
                        if (_cachedColumnWidth.Value >= StartContentWidth)
                        {
                            _splitterColumn.Width = _cachedColumnWidth;
                        }
                        else
                        {
                            if (StartContentWidth != 0.0)
                            {
                                _splitterColumn.Width = new GridLength(StartContentWidth);
                            }
                            else
                            {
                                _splitterColumn.Width = new GridLength(250.0);
                            }
                        }
                    }
                    else
                    {
                        if (StartContentWidth != 0.0)
                        {
                            _splitterColumn.Width = new GridLength(StartContentWidth);
                        }
                        else
                        {
                            _splitterColumn.Width = new GridLength(250.0);
                        }
                    }
                }
                else
                {
                    if (!_splitterColumn.Width.Equals(new GridLength(StartWidth)))
                    {
                        _cachedColumnWidth = _splitterColumn.Width;
                        _splitterColumn.Width = new GridLength(StartWidth);
                    }
                }
            }

            // Reset after every release, in any mode, so the next click starts from a clean state.
            _splitterMoved = false;
        }

        #endregion

        #region eventsubscriper that infom you if your resizable container size has changed

        /// <summary>
        /// Shared by the container and the content panel, so a size change in either one recomputes
        /// MaxWidth.
        /// </summary>
        private void ResizableContainer_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            InvalidateMaxWidth();
        }

        #endregion

        #region eventsubscriper that infom you if your resizable Header ore Footer size has changed

        /// <summary>
        /// Handles only a growing footer, and only while the container's desired height equals
        /// ActualHeight. MaxWidth is then reduced by the share of height left to the container
        /// after the growth; a shrinking footer changes nothing here.
        /// </summary>
        private void Footers_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Height > e.PreviousSize.Height)
            {
                if (_resizableContainer != null)
                {
                    var mySize = _resizableContainer.DesiredSize;
                    if (ActualHeight.Equals(mySize.Height))
                    {
                        var zu = e.NewSize.Height - e.PreviousSize.Height;

                        double zf = 0.0;
                        var neuesZu = mySize.Height - zu;

                        // Example: desired size 500 x 400, ActualHeight 400, footer grows by 40.
                        // That gives neuesZu 360, zf 0.9 and MaxWidth 450. If neuesZu is not
                        // positive or the width is under MinBubbleWidth, zf stays zero and, as in
                        // InvalidateMaxWidth, the old MaxWidth is kept.
                        if (neuesZu > 0.0 && mySize.Width >= MinBubbleWidth)
                        {
                            zf = (neuesZu) / ActualHeight;
                        }

                        var breiteS = mySize.Width * zf;
                        var breite = Math.Floor(breiteS);

                        if (breite != _splitterColumn.MaxWidth && breite > 0)
                        {
                            _splitterColumn.MaxWidth = breite;
                        }
                    }
                }
            }
        }

        #endregion

        #region Loading and unloading subscriber


        /// <summary>
        /// Attaches the size handlers only once the template parts exist, then runs a first
        /// MaxWidth pass so the column is limited before any resize. The panel handler is hooked
        /// even if the container or footer is missing.
        /// </summary>
        private void LanreLixResizeBubble_Loaded(Object sender, RoutedEventArgs e)
        {
            if (_resizableContainer != null && _footerContent != null)
            {
                _resizableContainer.SizeChanged += ResizableContainer_SizeChanged;
                _footerContent.SizeChanged += Footers_SizeChanged;

                InvalidateMaxWidth();
            }

            if (_panelContent != null)
            {
                _panelContent.SizeChanged += ResizableContainer_SizeChanged;
            }
        }

        /// <summary>
        /// Detaches the container and panel size handlers. The panel handler is removed only when
        /// the container exists as well.
        /// </summary>
        private void LanreLixResizeBubble_Unloaded(Object sender, RoutedEventArgs e)
        {
            if (_resizableContainer != null)
            {
                _resizableContainer.SizeChanged -= ResizableContainer_SizeChanged;
                if (_panelContent != null)
                {
                    _panelContent.SizeChanged -= ResizableContainer_SizeChanged;
                }
            }
        }

        #endregion
    }
}
