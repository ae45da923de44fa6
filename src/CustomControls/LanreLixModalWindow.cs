/*
 * Provides a borderless, transparent, non-resizable window that always covers the full bounds of
 * its owner and follows it whenever the owner moves, resizes or changes WindowStyle. The
 * constructor takes the given owner or falls back to the application's main window. It shares a
 * blur/effect-layer id with that owner, clips the owner's first visual child, and subscribes to
 * the owner's events. The Unloaded handler reverses those subscriptions and the clipping. A
 * class-wide routed command, CloseWindow, closes any loaded instance. The parameterless
 * constructor also hides child windows while the overlay is visible and shows them again when it
 * is hidden. The remaining dependency properties only hold layout and appearance values for the
 * window's style.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Overlay window tied to a single owner window for its whole lifetime.
    /// </summary>
    public class LanreLixModalWindow : LanreLixWindow
    {
        /// <summary>
        /// Static, so all instances share one value, and each constructor call overwrites it with
        /// the id of the owner it was built for.
        /// </summary>
        private static string BlurId;

        /// <summary>
        /// The owner's original ClipToBounds value, saved in the constructor and restored on
        /// Unloaded.
        /// </summary>
        private bool _oldClipToBoundsCache;

        #region IsLockLayerAllowed

        /// <summary>
        /// Defaults to true. No code here reads it, so its effect depends on whatever consumes it,
        /// such as the style.
        /// </summary>
        public static readonly DependencyProperty IsLockLayerAllowedProperty =
                                                                               DependencyProperty.Register(
                                                                                                           "IsLockLayerAllowed",
                                                                                                           typeof (bool),
                                                                                                           typeof (
                                                                                                           LanreLixModalWindow),
                                                                                                           new
                                                                                                           FrameworkPropertyMetadata
                                                                                                           (true));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Gibt zurück oder setzt einen Wert, der festlegt, ob der LockLayer erlaubt ist. Der Default ist true")]
        public bool IsLockLayerAllowed
        {
            get
            {
                return (bool) GetValue(IsLockLayerAllowedProperty);
            }
            set
            {
                SetValue(IsLockLayerAllowedProperty, value);
            }
        }

        #endregion //IsLockLayerAllowed

        #region HasCloseButton

        /// <summary>
        /// Defaults to true. Only stored here, for the style or template to read.
        /// </summary>
        public static readonly DependencyProperty HasCloseButtonProperty =
                                                                           DependencyProperty.Register(
                                                                                                       "HasCloseButton",
                                                                                                       typeof (bool),
                                                                                                       typeof (
                                                                                                       LanreLixModalWindow),
                                                                                                       new
                                                                                                       FrameworkPropertyMetadata
                                                                                                       (true));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Gibt zurück oder setzt einen Wert, der festlegt, ob in der Bubble der Close-Button angezeigt werden soll. Der Default ist true")]
        public bool HasCloseButton
        {
            get
            {
                return (bool) GetValue(HasCloseButtonProperty);
            }
            set
            {
                SetValue(HasCloseButtonProperty, value);
            }
        }

        #endregion //HasCloseButton

        #region HasHeader

        /// <summary>
        /// Defaults to true. Only stored here, for the style or template to read.
        /// </summary>
        public static readonly DependencyProperty HasHeaderProperty =
                                                                      DependencyProperty.Register("HasHeader",
                                                                                                  typeof (bool),
                                                                                                  typeof (
                                                                                                  LanreLixModalWindow),
                                                                                                  new
                                                                                                  FrameworkPropertyMetadata
                                                                                                  (true));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Gibt zurück oder setzt einen Wert, der festlegt, ob das Fenster bzw. die Bubble einen Header hat. Der Default ist true")]
        public bool HasHeader
        {
            get
            {
                return (bool) GetValue(HasHeaderProperty);
            }
            set
            {
                SetValue(HasHeaderProperty, value);
            }
        }

        #endregion //HasHeader

        #region ShowOnlyContent

        /// <summary>
        /// Registered with a default of false. Only stored here, for the style or template to read.
        /// </summary>
        public static readonly DependencyProperty ShowOnlyContentProperty =
                                                                            DependencyProperty.Register(
                                                                                                        "ShowOnlyContent",
                                                                                                        typeof (bool),
                                                                                                        typeof (
                                                                                                        LanreLixModalWindow),
                                                                                                        new
                                                                                                        FrameworkPropertyMetadata
                                                                                                        (false));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Gibt zurück oder setzt einen Wert, der festlegt, ob die Bubble angezeigt werden soll. Der Default ist true")]
        public bool ShowOnlyContent
        {
            get
            {
                return (bool) GetValue(ShowOnlyContentProperty);
            }
            set
            {
                SetValue(ShowOnlyContentProperty, value);
            }
        }

        #endregion //ShowOnlyContent

        #region DimOpacity

        /// <summary>
        /// Defaults to 0.0. No dimming value is applied by this class itself.
        /// </summary>
        public static readonly DependencyProperty DimOpacityProperty =
                                                                       DependencyProperty.Register("DimOpacity",
                                                                                                   typeof (double),
                                                                                                   typeof (
                                                                                                   LanreLixModalWindow),
                                                                                                   new
                                                                                                   FrameworkPropertyMetadata
                                                                                                   (0.0));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Opacity zum Dimmen Hintergrundes. Der Default ist 0")]
        public double DimOpacity
        {
            get
            {
                return (double) GetValue(DimOpacityProperty);
            }
            set
            {
                SetValue(DimOpacityProperty, value);
            }
        }

        #endregion //DimOpacity

        #region ContentWidth

        /// <summary>
        /// NaN by default, which is the value WPF sizing uses for "not set". AffectsMeasure causes
        /// a new measure pass whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty =
                                                                         DependencyProperty.Register("ContentWidth",
                                                                                                     typeof (double),
                                                                                                     typeof (
                                                                                                     LanreLixModalWindow),
                                                                                                     new
                                                                                                     FrameworkPropertyMetadata
                                                                                                     (Double.NaN,
                                                                                                      FrameworkPropertyMetadataOptions
                                                                                                          .
                                                                                                          AffectsMeasure));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Breite des Contents, der angezeigt werden soll.")]
        public double ContentWidth
        {
            get
            {
                return (double) GetValue(ContentWidthProperty);
            }
            set
            {
                SetValue(ContentWidthProperty, value);
            }
        }

        #endregion //ContentWidth

        #region ContentHeight

        /// <summary>
        /// NaN by default. Like ContentWidth, a change invalidates measure.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty =
                                                                          DependencyProperty.Register("ContentHeight",
                                                                                                      typeof (double),
                                                                                                      typeof (
                                                                                                      LanreLixModalWindow),
                                                                                                      new
                                                                                                      FrameworkPropertyMetadata
                                                                                                      (Double.NaN,
                                                                                                       FrameworkPropertyMetadataOptions
                                                                                                           .
                                                                                                           AffectsMeasure));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Höhe des Contents, der angezeigt werden soll.")]
        public double ContentHeight
        {
            get
            {
                return (double) GetValue(ContentHeightProperty);
            }
            set
            {
                SetValue(ContentHeightProperty, value);
            }
        }

        #endregion //ContentHeight

        #region ContentMinWidth

        /// <summary>
        /// NaN by default. A change invalidates measure.
        /// </summary>
        public static readonly DependencyProperty ContentMinWidthProperty =
                                                                            DependencyProperty.Register(
                                                                                                        "ContentMinWidth",
                                                                                                        typeof (double),
                                                                                                        typeof (
                                                                                                        LanreLixModalWindow),
                                                                                                        new
                                                                                                        FrameworkPropertyMetadata
                                                                                                        (Double.NaN,
                                                                                                         FrameworkPropertyMetadataOptions
                                                                                                             .
                                                                                                             AffectsMeasure));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die minimale Breite des Contents, der angezeigt werden soll.")]
        public double ContentMinWidth
        {
            get
            {
                return (double) GetValue(ContentMinWidthProperty);
            }
            set
            {
                SetValue(ContentMinWidthProperty, value);
            }
        }

        #endregion //ContentMinWidth

        #region ContentMinHeight

        /// <summary>
        /// NaN by default. A change invalidates measure.
        /// </summary>
        public static readonly DependencyProperty ContentMinHeightProperty =
                                                                             DependencyProperty.Register(
                                                                                                         "ContentMinHeight",
                                                                                                         typeof (double),
                                                                                                         typeof (
                                                                                                         LanreLixModalWindow),
                                                                                                         new
                                                                                                         FrameworkPropertyMetadata
                                                                                                         (Double.NaN,
                                                                                                          FrameworkPropertyMetadataOptions
                                                                                                              .
                                                                                                              AffectsMeasure));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die minimale Höhe des Contents, der angezeigt werden soll.")]
        public double ContentMinHeight
        {
            get
            {
                return (double) GetValue(ContentMinHeightProperty);
            }
            set
            {
                SetValue(ContentMinHeightProperty, value);
            }
        }

        #endregion //ContentMinHeight

        #region ContentMargin

        /// <summary>
        /// A uniform 10 on all four sides by default. A change invalidates measure.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
                                                                           DependencyProperty.Register("ContentMargin",
                                                                                                       typeof (
                                                                                                       Thickness),
                                                                                                       typeof (
                                                                                                       LanreLixModalWindow),
                                                                                                       new
                                                                                                       FrameworkPropertyMetadata
                                                                                                       (new Thickness(
                                                                                                            10),
                                                                                                        FrameworkPropertyMetadataOptions
                                                                                                            .
                                                                                                            AffectsMeasure));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Margin des Contents, der angezeigt werden soll.")]
        public Thickness ContentMargin
        {
            get
            {
                return (Thickness) GetValue(ContentMarginProperty);
            }
            set
            {
                SetValue(ContentMarginProperty, value);
            }
        }

        #endregion //ContentMargin

        #region HeaderBackground

        /// <summary>
        /// Transparent by default, so the header shows whatever lies behind it unless a brush is
        /// set.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
                                                                             DependencyProperty.Register(
                                                                                                         "HeaderBackground",
                                                                                                         typeof (Brush),
                                                                                                         typeof (
                                                                                                         LanreLixModalWindow),
                                                                                                         new
                                                                                                         FrameworkPropertyMetadata
                                                                                                         (Brushes.
                                                                                                              Transparent));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Background des Headers.")]
        public Brush HeaderBackground
        {
            get
            {
                return (Brush) GetValue(HeaderBackgroundProperty);
            }
            set
            {
                SetValue(HeaderBackgroundProperty, value);
            }
        }

        #endregion //HeaderBackground

        #region .ctor

        /// <summary>
        /// Runs once per type: it points the default style lookup at this class, turns off Alt+F4
        /// closing for all instances by default, and binds CloseWindow for every instance.
        /// </summary>
        static LanreLixModalWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LanreLixModalWindow),
                                                     new FrameworkPropertyMetadata(typeof (LanreLixModalWindow)));

            // disable alt+F4
            AllowClosingWithAltF4Property.OverrideMetadata(
                                                           typeof (LanreLixModalWindow),
                                                           new FrameworkPropertyMetadata(false));

            // Created once here and exposed statically, so templates and buttons can target the
            // same command on any instance.
            CloseWindow = new RoutedCommand("CloseWindow", typeof (LanreLixModalWindow));

            // A class command binding applies to every LanreLixModalWindow, so instances need no
            // per-instance CommandBinding.
            CommandManager.RegisterClassCommandBinding(typeof (LanreLixModalWindow),
                                                       new CommandBinding(
                                                           CloseWindow,
                                                           OnCloseWindowCommand,
                                                           OnCanCloseWindowCommand));
        }

        //  WindowCommands
        public static RoutedCommand CloseWindow { get; private set; }

        /// <summary>
        /// Closes the window the command was routed to. Senders that are not a LanreLixModalWindow
        /// are ignored.
        /// </summary>
        private static void OnCloseWindowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LanreLixModalWindow modalWnd = sender as LanreLixModalWindow;
            if (modalWnd != null)
            {
                modalWnd.Close();
            }
        }

        /// <summary>
        /// The command is enabled only after the window has loaded. Any other sender reports false.
        /// </summary>
        private static void OnCanCloseWindowCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = false;

            LanreLixModalWindow modalWnd = sender as LanreLixModalWindow;
            if (modalWnd != null)
            {
                canExecute = modalWnd.IsLoaded;
            }

            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Always chains to the owner constructor with null, which selects
        /// Application.Current.MainWindow. The visibility handler below is attached only on this
        /// path, not when an owner is passed in.
        /// </summary>
        public LanreLixModalWindow()
            : this(null)
        {
            //  behaviour, dass Windows die über diesem Window aufgmacht sind (in einem einem anderen Thread, ausgeblendet werden
            IsVisibleChanged += (s, e) =>
                                    {
                                        // Visible hides the child windows and hidden shows them
                                        // again. The service decides which windows count as
                                        // children.
                                        if (IsVisible)
                                        {
                                            //  alle kind-Fenster ausblenden
                                            LanreLixWindowService.HideAllChildWindows(this);
                                        }
                                        else
                                        {
                                            //  alle kind-Fenster wieder einblenden
                                            LanreLixWindowService.UnhideAllChildWindows(this);
                                        }
                                    };
        }

        /// <summary>
        /// Throws ArgumentNullException when no owner is given and the application has no main
        /// window.
        /// </summary>
        public LanreLixModalWindow(Window owner)
        {
            if (owner == null)
            {
                //  wenn wir einen owner nehmen müssen, so ist das messebox das hauptfenster
                owner = Application.Current.MainWindow;
            }

            if (owner != null)
            {
                //  Window-Service diese Window überspringen lassen
                //  damit der Lock erstmal nicht aktiv wird
                SetValue(LanreLixWindowService.SuppressesLockProperty, true);

                //------------------------------------

                //  prüfen, ob am Owner bereits eine BlurID gesetzt ist
                string blurId = owner.GetValue(SiEffects.Behavior.LanreLixEffectLayerManager.EffectLayerSourceIDProperty) as string;

                if (string.IsNullOrWhiteSpace(blurId))
                {
                    BlurId = Guid.NewGuid().ToString();

                    owner.SetValue(SiEffects.Behavior.LanreLixEffectLayerManager.EffectLayerSourceIDProperty, BlurId);
                }
                else
                {
                    BlurId = blurId;
                }

                // Points this window's effect presenter at the owner's id, so it renders the
                // effect of that owner's layer.
                SetValue(SiEffects.Behavior.LanreLixManagedEffectLayerPresenter.EffectSourcesProperty, BlurId);

                // The owner's first visual child is clipped to its bounds while the overlay lives.
                // Its previous setting is kept for restoring later.
                FrameworkElement templateParent = VisualTreeHelper.GetChild(owner, 0) as FrameworkElement;
                if (templateParent != null)
                {
                    _oldClipToBoundsCache = templateParent.ClipToBounds;
                    templateParent.ClipToBounds = true;
                }

                //  wir binden uns an Owner und machen genauso groß
                Owner = owner;
                Owner.LocationChanged += Owner_LocationChanged;
                Owner.SizeChanged += Owner_SizeChanged;

                //  WindowStyle-Changed
                DependencyPropertyDescriptor dpdWindowStyle =
                    DependencyPropertyDescriptor.FromProperty(WindowStyleProperty, typeof (Window));
                // Window has no event for WindowStyle changes, so a property descriptor watches
                // it. The watch is removed again in the Unloaded handler.
                dpdWindowStyle.AddValueChanged(Owner, Owner_WindowStyleChanged);

                Owner.SetValue(SiEffects.Behavior.LanreLixEffectLayerManager.EffectLayerSourceIDProperty, BlurId);

                //  Style muss Transparent sein!
                WindowStyle = WindowStyle.None;
                // Must be set before the window is shown, because WPF rejects changes to
                // AllowsTransparency after that.
                AllowsTransparency = true;
                WindowStartupLocation = WindowStartupLocation.Manual;
                // NoResize and Manual placement, because the size and position always come from
                // the owner's bounds, not from the user or the system.
                ResizeMode = ResizeMode.NoResize;
                WindowState = WindowState.Normal;

                ShowInTaskbar = false;

                Unloaded += LanreLixModalWindow_Unloaded;

                // Gives the window the owner's bounds before it is first shown.
                RefreshBounds();
            }
            else
            {
                throw new ArgumentNullException("owner");
            }
        }

        /// <summary>
        /// Copies the rectangle returned by the owner's GetBounds onto this window. Example: bounds
        /// at (100, 50) with size 800x600 give Left 100, Top 50, Width 800 and Height 600.
        /// </summary>
        private void RefreshBounds()
        {
            Rect newBounds = Owner.GetBounds();
            Width = newBounds.Width;
            Height = newBounds.Height;
            Left = newBounds.Left;
            Top = newBounds.Top;
        }

        /// <summary>
        /// Undoes what the constructor set up: lock suppression, the owner event subscriptions, the
        /// WindowStyle watch and the clipping of the owner's first child.
        /// </summary>
        private void LanreLixModalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            SetValue(LanreLixWindowService.SuppressesLockProperty, false);

            if (Owner != null)
            {
                Owner.LocationChanged -= Owner_LocationChanged;
                Owner.SizeChanged -= Owner_SizeChanged;

                DependencyPropertyDescriptor dpdWindowStyle =
                    DependencyPropertyDescriptor.FromProperty(WindowStyleProperty, typeof (Window));
                dpdWindowStyle.RemoveValueChanged(Owner, Owner_WindowStyleChanged);

                FrameworkElement templateParent = VisualTreeHelper.GetChild(Owner, 0) as FrameworkElement;
                if (templateParent != null)
                {
                    templateParent.ClipToBounds = _oldClipToBoundsCache;
                }
            }
        }

        /// <summary>
        /// A style change can alter the owner's chrome and bounds, so the overlay is placed again.
        /// </summary>
        private void Owner_WindowStyleChanged(object sender, EventArgs args)
        {
            RefreshBounds();
        }

        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LanreLixModalWindow modalWnd = sender as LanreLixModalWindow;
            if (modalWnd != null)
            {
                //  Window mittels BringIntoView anzeigen!
                modalWnd.BringIntoView();
                if (modalWnd.Owner != null)
                {
                    modalWnd.Owner.BringIntoView();
                }
            }

            // Whatever the sender, the overlay takes on the owner's new bounds after each resize.
            RefreshBounds();
        }

        /// <summary>
        /// Keeps the overlay over the owner while it is dragged or moved.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            RefreshBounds();
        }

        #endregion //.ctor
    }
}
