/*
 * Keeps a separate floating window in step with an invisible element in the tree, so the window
 * can be driven by bindings on that element. Setting IsWindowOpen to true builds and configures a
 * LanreLixFloatingWindow, then shows it on a later dispatcher pass after copying the proxy's
 * location, size, Header and Content onto it; setting it to false closes it. While the window
 * exists, property callbacks push proxy values into the window, and window
 * LocationChanged/SizeChanged events write the window's values back. Two ignore flags stop a
 * proxy-to-window write from echoing straight back. Unloading closes the window, and loading
 * reopens it if IsWindowOpen is still true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Collapsed placeholder in the tree that owns one floating LanreLixFloatingWindow: IsWindowOpen
    /// opens and closes it, and FloatingLocation and FloatingSize are kept in sync both ways
    /// between proxy and window.
    /// </summary>
    public class LanreLixFloatingWindowProxy : FrameworkElement
    {
        #region Fields

        /// <summary>
        /// The window this proxy currently owns, or null when none is open. Every callback checks
        /// it before touching the window, so values set while it is null are only stored on the
        /// proxy and applied by OpenWindow later.
        /// </summary>
        private LanreLixFloatingWindow _currentWindow;

        /// <summary>
        /// True only while FloatingLocationPropertyChanged is assigning Left and Top, so that
        /// LocationChanged events raised during those assignments are not written back into
        /// FloatingLocation.
        /// </summary>
        private bool _ignoreLocationChanged;
        /// <summary>
        /// True only while FloatingSizePropertyChanged is setting Width and Height. It suppresses
        /// only the SizeChanged events raised while those two calls run.
        /// </summary>
        private bool _ignoreSizeChanged;
        /// <summary>
        /// Guards against subscribing the window handlers twice and against unsubscribing handlers
        /// that were never added.
        /// </summary>
        private bool _isWindowEventRegistered;

        #endregion //Fields

        #region FloatingSize

        /// <summary>
        /// Null by default. OpenWindow treats null as "let the window size itself to its content"
        /// instead of applying a fixed size.
        /// </summary>
        public static readonly DependencyProperty FloatingSizeProperty =
                                                                        DependencyProperty.Register("FloatingSize",
                                                                                                    typeof (
                                                                                                    Nullable<Size>),
                                                                                                    typeof (
                                                                                                    LanreLixFloatingWindowProxy),
                                                                                                    new
                                                                                                    FrameworkPropertyMetadata
                                                                                                    (null,
                                                                                                     FloatingSizePropertyChanged));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die Groesse des Fensters.")]
        public Nullable<Size> FloatingSize
        {
            get
            {
                return (Nullable<Size>) GetValue(FloatingSizeProperty);
            }
            set
            {
                SetValue(FloatingSizeProperty, value);
            }
        }

        /// <summary>
        /// Pushes a new size from the proxy into an open window. A null value or an empty Nullable
        /// leaves the window at its current size rather than resetting it.
        /// </summary>
        private static void FloatingSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixFloatingWindowProxy owner = sender as LanreLixFloatingWindowProxy;
            if (owner != null)
            {
                if (args.NewValue != null)
                {
                    Nullable<Size> value = (Nullable<Size>) args.NewValue;

                    if (value.HasValue)
                    {
                        //  nur wenn window noch da ist
                        if (owner._currentWindow != null)
                        {
                            owner._ignoreSizeChanged = true;
                            // SetCurrentValue changes the window's width and height without
                            // replacing any binding or local value source already set on those
                            // properties.
                            owner._currentWindow.SetCurrentValue(WidthProperty,
                                                                 value.Value.Width);
                            owner._currentWindow.SetCurrentValue(HeightProperty,
                                                                 value.Value.Height);
                            owner._ignoreSizeChanged = false;
                        }
                    }
                }
            }
        }

        #endregion //FloatingSize

        #region FloatingLocation

        /// <summary>
        /// Null by default, in which case OpenWindow leaves the window's Left and Top alone.
        /// </summary>
        public static readonly DependencyProperty FloatingLocationProperty =
                                                                            DependencyProperty.Register(
                                                                                                         "FloatingLocation",
                                                                                                         typeof (
                                                                                                         Nullable<Point>),
                                                                                                         typeof (
                                                                                                         LanreLixFloatingWindowProxy),
                                                                                                         new
                                                                                                         FrameworkPropertyMetadata
                                                                                                         (null,
                                                                                                          FloatingLocationPropertyChanged));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die Position des Fensters")]
        public Nullable<Point> FloatingLocation
        {
            get
            {
                return (Nullable<Point>) GetValue(FloatingLocationProperty);
            }
            set
            {
                SetValue(FloatingLocationProperty, value);
            }
        }

        /// <summary>
        /// Moves an open window to a new proxy location. Example: the value (120, 80) sets Left =
        /// 120 and Top = 80. Null values leave the window where it is.
        /// </summary>
        private static void FloatingLocationPropertyChanged(DependencyObject sender,
                                                            DependencyPropertyChangedEventArgs args)
        {
            LanreLixFloatingWindowProxy owner = sender as LanreLixFloatingWindowProxy;
            if (owner != null)
            {
                if (args.NewValue != null)
                {
                    Nullable<Point> value = (Nullable<Point>) args.NewValue;

                    if (value.HasValue)
                    {
                        //  nur wenn window noch da ist
                        if (owner._currentWindow != null)
                        {
                            // Raise the flag first, because setting Left or Top can raise
                            // LocationChanged, and the write-back handler must not overwrite
                            // FloatingLocation with a half-updated position such as the new X with
                            // the old Y.
                            owner._ignoreLocationChanged = true;
                            owner._currentWindow.Left = value.Value.X;
                            owner._currentWindow.Top = value.Value.Y;
                            owner._ignoreLocationChanged = false;
                        }
                    }
                }
            }
        }

        #endregion //FloatingLocation

        #region IsWindowOpen

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das zugehörige Fenster offen ist oder nicht")]
        public bool IsWindowOpen
        {
            get
            {
                return (bool) GetValue(IsWindowOpenProperty);
            }
            set
            {
                SetValue(IsWindowOpenProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false, so no window is created until something sets this to true.
        /// </summary>
        public static readonly DependencyProperty IsWindowOpenProperty =
                                                                        DependencyProperty.Register("IsWindowOpen",
                                                                                                    typeof (bool),
                                                                                                    typeof (
                                                                                                    LanreLixFloatingWindowProxy),
                                                                                                    new
                                                                                                    FrameworkPropertyMetadata
                                                                                                    (false,
                                                                                                     IsWindowOpenPropertyChanged));

        /// <summary>
        /// Opens or closes the window to match the new value. The null checks on _currentWindow
        /// make repeated sets harmless: setting true while a window exists, or false while none
        /// exists, does nothing.
        /// </summary>
        private static void IsWindowOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixFloatingWindowProxy owner = sender as LanreLixFloatingWindowProxy;
            if (owner != null)
            {
                if (args.NewValue != null)
                {
                    bool newIsOpen = (bool) args.NewValue;
                    if (newIsOpen)
                    {
                        //  aufmachen
                        if (owner._currentWindow == null)
                        {
                            owner.OpenWindow();
                        }
                    }
                    else
                    {
                        if (owner._currentWindow != null)
                        {
                            owner.CloseWindow();
                        }
                    }
                }
            }
        }

        #endregion //IsWindowOpen

        #region Header

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Header des darzustellenden Fensters")]
        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Forwarded to the window's Header while a window exists, and copied once in OpenWindow
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
                                                                       DependencyProperty.Register("Header",
                                                                                                   typeof (object),
                                                                                                   typeof (
                                                                                                   LanreLixFloatingWindowProxy),
                                                                                                   new
                                                                                                   FrameworkPropertyMetadata
                                                                                                   (null,
                                                                                                    HeaderPropertyChanged));

        /// <summary>
        /// Only non-null values are forwarded, so clearing Header on the proxy leaves the window
        /// showing its previous header.
        /// </summary>
        private static void HeaderPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixFloatingWindowProxy owner = sender as LanreLixFloatingWindowProxy;
            if (owner != null)
            {
                if (args.NewValue != null)
                {
                    #region check new value

                    object value = args.NewValue;

                    #endregion //check new value

                    //  nur wenn window noch da ist
                    if (owner._currentWindow != null && value != null)
                    {
                        owner._currentWindow.Header = value;
                    }
                }
            }
        }

        #endregion //Header

        #region Content

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Inhalt des Fensters.")]
        public object Content
        {
            get
            {
                return GetValue(ContentProperty);
            }
            set
            {
                SetValue(ContentProperty, value);
            }
        }

        /// <summary>
        /// Forwarded to the window's Content while a window exists, and copied once in OpenWindow
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
                                                                        DependencyProperty.Register("Content",
                                                                                                    typeof (object),
                                                                                                    typeof (
                                                                                                    LanreLixFloatingWindowProxy),
                                                                                                    new
                                                                                                    FrameworkPropertyMetadata
                                                                                                    (null,
                                                                                                     ContentPropertyChanged));

        /// <summary>
        /// As with Header, a null value is not forwarded, so the window keeps its old content when
        /// the proxy's Content is cleared.
        /// </summary>
        private static void ContentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixFloatingWindowProxy owner = sender as LanreLixFloatingWindowProxy;
            if (owner != null)
            {
                if (args.NewValue != null)
                {
                    #region check new value

                    object value = args.NewValue;

                    #endregion //check new value

                    //  nur wenn window noch da ist
                    if (owner._currentWindow != null && value != null)
                    {
                        owner._currentWindow.Content = value;
                    }
                }
            }
        }

        #endregion //Content

        #region .ctor

        /// <summary>
        /// Collapsed so the proxy takes no space in the layout. SetCurrentValue leaves room for
        /// styles or bindings on Visibility to be applied as usual.
        /// </summary>
        public LanreLixFloatingWindowProxy()
        {
            SetCurrentValue(VisibilityProperty, Visibility.Collapsed);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion //.ctor

        #region methods

        #region OpenWindow()

        /// <summary>
        /// Assigns _currentWindow right away, so later IsWindowOpen changes see a window.
        /// Placement, sizing, content and Show are deferred to a dispatcher callback, which may
        /// find the window already closed or replaced.
        /// </summary>
        private void OpenWindow()
        {
            _currentWindow = new LanreLixFloatingWindow();

            //  Suppress damit kein Lock kommt
            _currentWindow.SetValue(LanreLixWindowService.SuppressesLockProperty, true);

            //  Zuweisen des DataContext vom Proxy über ein Binding
            Binding myBinding = new Binding("DataContext");
            // One-way from the proxy, so the window follows later DataContext changes of the proxy
            // but never pushes a DataContext back.
            myBinding.Source = this;
            myBinding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(_currentWindow, DataContextProperty, myBinding);

            //  Owner zuweisen
            Window myOwner = Window.GetWindow(this);
            // Window.GetWindow returns null when the proxy is not yet inside a window. The
            // floating window then has no owner.
            _currentWindow.Owner = myOwner;

            //  MinSize setzen
            _currentWindow.SetCurrentValue(MinWidthProperty, MinWidth);
            // Min sizes are copied once here. OnPropertyChanged forwards later changes while the
            // window is open.
            _currentWindow.SetCurrentValue(MinHeightProperty, MinHeight);

            _currentWindow.SetCurrentValue(MaxWidthProperty, MaxWidth);
            // Same for max sizes. WPF's defaults (0 for min, infinity for max) impose no limit.
            _currentWindow.SetCurrentValue(MaxHeightProperty, MaxHeight);

            //===============================================================
            //  Style muss Transparent sein!
            _currentWindow.WindowState = WindowState.Normal;
            _currentWindow.WindowStyle = WindowStyle.None;
            _currentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // WPF only allows AllowsTransparency to be changed before the window is first shown,
            // so it must be set here, ahead of the deferred Show.
            _currentWindow.AllowsTransparency = true;
            _currentWindow.Background = Brushes.Transparent;
            _currentWindow.HasBlurredBackground = false;

            // Keeps the floating window from getting its own taskbar entry.
            _currentWindow.ShowInTaskbar = false;

            //  Resizemode zulassen
            _currentWindow.ResizeMode = ResizeMode.CanResize;

            //  DeviceSnapping 
            _currentWindow.SnapsToDevicePixels = true;

            //  Zunächst Location und Größe zuweisen, dann aufmachen
            Dispatcher.BeginInvoke(new Action(() =>
                                       {
                                           // The window may have been closed by CloseWindow or by
                                           // the user between BeginInvoke and this callback
                                           // running. In that case nothing is shown.
                                           if (_currentWindow != null && !_currentWindow.HasBeenClosed)
                                           {
                                               //  Location
                                               if (FloatingLocation != null)
                                               {
                                                   // Reads the proxy's current values at callback time,
                                                   // so a location or size set after OpenWindow but
                                                   // before this pass still wins.
                                                   _currentWindow.Left = FloatingLocation.Value.X;
                                                   _currentWindow.Top = FloatingLocation.Value.Y;
                                               }

                                               //  Size
                                               if (FloatingSize != null)
                                               {
                                                   // An explicit size overrides content sizing.
                                                   // Example: FloatingSize 400x300 gives a 400x300
                                                   // window. With no size, SizeToContent picks one
                                                   // after layout, and the SizeChanged handler then
                                                   // stores that size in FloatingSize.
                                                   _currentWindow.Width = FloatingSize.Value.Width;
                                                   _currentWindow.Height = FloatingSize.Value.Height;
                                               }
                                               else
                                               {
                                                   //  Größe des Fensters entsprechend des Contents einstellen
                                                   _currentWindow.SizeToContent = SizeToContent.WidthAndHeight;
                                               }


                                               if (Header != null)
                                               {
                                                   // Header and Content set before the window existed
                                                   // were never forwarded by their callbacks, so they
                                                   // are applied here.
                                                   _currentWindow.Header = Header;
                                               }
                                               if (Content != null)
                                               {
                                                   _currentWindow.Content = Content;
                                               }

                                               //  Fenster events registrieren
                                               RegisterWindowEvents();

                                               _currentWindow.Show();
                                           }
                                       }), DispatcherPriority.Render);
        }

        #endregion //OpenWindow()

        #region CloseWindow()

        //  ChildWindow schließen
        private void CloseWindow()
        {
            // Unsubscribes before closing so OnWindowClosed does not run. IsWindowOpen therefore
            // keeps its value, which lets OnLoaded reopen a window that was closed only because
            // the proxy was unloaded.
            if (_currentWindow != null)
            {
                //  Event handling kappen
                UnregisterWindowEvents();

                // Close is skipped for a window that has already closed.
                if (!_currentWindow.HasBeenClosed)
                {
                    _currentWindow.Close();
                }

                _currentWindow = null;
            }
        }

        #endregion //CloseWindow()

        #region RegisterWindowEvents()

        /// <summary>
        /// Must run while _currentWindow is the window that the handlers should observe, because
        /// UnregisterWindowEvents removes them from whatever _currentWindow holds at that time.
        /// </summary>
        private void RegisterWindowEvents()
        {
            if (_currentWindow != null)
            {
                if (!_isWindowEventRegistered)
                {
                    _isWindowEventRegistered = true;
                    _currentWindow.SizeChanged += OnWindowSizeChanged;
                    _currentWindow.LocationChanged += OnWindowLocationChanged;
                    _currentWindow.Closed += OnWindowClosed;
                }
            }
        }

        #endregion //RegisterWindowEvents()

        #region UnregisterWindowEvents()

        /// <summary>
        /// Must run before _currentWindow is set to null, or the handlers cannot be removed from
        /// the old window.
        /// </summary>
        private void UnregisterWindowEvents()
        {
            if (_currentWindow != null)
            {
                if (_isWindowEventRegistered)
                {
                    _isWindowEventRegistered = false;
                    _currentWindow.SizeChanged -= OnWindowSizeChanged;
                    _currentWindow.LocationChanged -= OnWindowLocationChanged;
                    _currentWindow.Closed -= OnWindowClosed;
                }
            }
        }

        #endregion //UnregisterWindowEvents()

        #region OnPropertyChanged

        /// <summary>
        /// Forwards min and max size changes of the proxy to an open window. Other properties pass
        /// through to the base class only.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            //  Wir behandeln nur bestimmte Properties
            //  wenn window NICHT null ist!

            if (_currentWindow != null)
            {
                if (e.Property == MinWidthProperty)
                {
                    _currentWindow.SetCurrentValue(MinWidthProperty, MinWidth);
                }
                else if (e.Property == MinHeightProperty)
                {
                    _currentWindow.SetCurrentValue(MinHeightProperty, MinHeight);
                }
                if (e.Property == MaxWidthProperty)
                {
                    _currentWindow.SetCurrentValue(MaxWidthProperty, MaxWidth);
                }
                else if (e.Property == MaxHeightProperty)
                {
                    _currentWindow.SetCurrentValue(MaxHeightProperty, MaxHeight);
                }
            }
        }

        #endregion //OnPropertyChanged

        #endregion //methods

        /// <summary>
        /// Closes the window when the proxy leaves the tree but leaves IsWindowOpen as it was.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// Creates the window on load if IsWindowOpen is true and no window exists yet. Once
        /// loaded, Window.GetWindow can find the window that contains the proxy.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //  falls fenster bei Creation schon open ist, müssen wir es hier erst aufmachen 
            //  weil dann das window wirklich zur verfügung steht.
            if (IsWindowOpen)
            {
                if (_currentWindow == null)
                {
                    OpenWindow();
                }
            }
        }

        #region Window Events

        /// <summary>
        /// Writes the window's new position back into FloatingLocation after the user or the system
        /// moves it, unless the move came from FloatingLocationPropertyChanged.
        /// </summary>
        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            if (!_ignoreLocationChanged)
            {
                Window window = sender as Window;
                if (window != null)
                {
                    // SetCurrentValue keeps any binding on FloatingLocation, so a two-way binding
                    // passes the new point on to its source.
                    SetCurrentValue(FloatingLocationProperty, new Point(window.Left, window.Top));
                }
            }
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_ignoreSizeChanged)
            {
                Window window = sender as Window;
                if (window != null)
                {
                    // Uses the window's rendered size, the size after layout. With SizeToContent,
                    // this is the first explicit size the proxy learns.
                    SetCurrentValue(FloatingSizeProperty, window.RenderSize);
                }
            }
        }

        /// <summary>
        /// Runs when the window is closed by the user; the proxy forgets it and resets IsWindowOpen
        /// to false.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            UnregisterWindowEvents();
            _currentWindow = null;
            // Because CloseWindow unsubscribes first, this only runs for closes the proxy did not
            // start. Resetting IsWindowOpen to false keeps the property in line with the window
            // being gone.
            SetCurrentValue(IsWindowOpenProperty, false);
        }

        #endregion //Window Events
    }
}
