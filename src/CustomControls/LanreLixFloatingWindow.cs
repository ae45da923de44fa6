using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media;
using FenraNo.Helpers;
using System.Windows.Threading;
using System.Windows.Threading;
using Screen = System.Windows.Forms.Screen;
using System.Timers;
using SiEffects;
using SiEffects.Behavior;
using System.Collections.ObjectModel;
using RECT = FenraNo.Helpers.LanreLixWin32Helper.Types.RECT;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Stellt ein Fenster auf dem Bildschirm dar.
    /// </summary>
    [TemplatePart(Name = "PART_TransparentContent", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_BlurLayer", Type = typeof(LanreLixManagedEffectLayerPresenterCrystalBlurEffect))]
    [TemplatePart(Name = "PART_Header", Type = typeof(FrameworkElement))]
    public class LanreLixFloatingWindow : LanreLixWindow
    {
        #region Constants

        /// <summary>
        /// Win32 message identifiers matched in WndProc: mouse capture change, the start and end of
        /// the modal move/size loop, and the move notification whose lParam points to the window
        /// rectangle that is about to be applied.
        /// </summary>
        private const int WM_CAPTURECHANGED = 0x0215;
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int WM_MOVING = 0x0216;

        /// <summary>
        /// Names of the template parts fetched in OnApplyTemplate; the eight resize thumbs are
        /// looked up there by literal names instead.
        /// </summary>
        private const string PART_Header = "PART_Header";
        private const string PART_TransparentContent = "PART_TransparentContent";
        private const string PART_BlurLayer = "PART_BlurLayer";

        #endregion

        #region Fields

        /// <summary>
        /// Resize thumbs from the template; ResizeThumb_DragDelta tells edges and corners apart by
        /// comparing the sender with these fields, so each must hold the instance that
        /// GetResizeThumbAndRegisterEvents subscribed.
        /// </summary>
        private Thumb _topLeftResizeThumb;
        private Thumb _topResizeThumb;
        private Thumb _topRightResizeThumb;
        private Thumb _leftResizeThumb;
        private Thumb _rightResizeThumb;
        private Thumb _bottomLeftResizeThumb;
        private Thumb _bottomResizeThumb;
        private Thumb _bottomRightResizeThumb;

        /// <summary>
        /// Set by a double-click on a thumb; the next DragDelta then returns without resizing and
        /// clears the flag again.
        /// </summary>
        private bool _isSizeReset;
        /// <summary>
        /// Prevents HeaderElement_MouseMove from being attached to the header more than once.
        /// </summary>
        private bool _isHeaderHandlerRegistered;
        /// <summary>
        /// HasBlurredBackground value switched off for a drag move; null means blurring is not
        /// suspended, which lets DisableBlurring and ResetBlurring work as a pair.
        /// </summary>
        private bool? _hasBlurredBackgroundCached;

        private FrameworkElement _headerElement;
        private Grid _partTransparentContent;
        private LanreLixManagedEffectLayerPresenterCrystalBlurEffect _partBlurLayer;

        /// <summary>
        /// Ends a fade-out after FadedOutDuration milliseconds; a System.Timers.Timer raises
        /// Elapsed on a thread-pool thread, hence the dispatcher hop in OnFadedOutTimerElapsed.
        /// </summary>
        private System.Timers.Timer _fadedOutTimer;
        /// <summary>
        /// Static and therefore shared by all floating windows; EndFadeOut recomputes it from
        /// scratch each time before reading it.
        /// </summary>
        private static bool _isMouseCaptureWithinAnyFloatingWindow;

        /// <summary>
        /// Owner's top-left corner at the last check, used by Owner_LocationChanged to compute how
        /// far the owner has moved.
        /// </summary>
        private Point _lastOwnerLocation;
        /// <summary>
        /// ResizeMode saved by OnDragMoveBegin and put back by OnDragMoveEnded.
        /// </summary>
        private ResizeMode _oldResizeMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine Instanz der <see cref="LanreLixFloatingWindow"/> Klasse.
        /// </summary>
        static LanreLixFloatingWindow()
        {
            // Directs the default style lookup to this type, so a theme style keyed on
            // LanreLixFloatingWindow supplies the template and its named parts.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(typeof(LanreLixFloatingWindow)));

            // Changes the base defaults for this type: Alt+F4 does not close a floating window by
            // default, and ClosesMainWindowOnAltF4 defaults to true; what these flags do is
            // decided in LanreLixWindow.
            LanreLixWindow.AllowClosingWithAltF4Property.OverrideMetadata(typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(false));

            LanreLixWindow.ClosesMainWindowOnAltF4Property.OverrideMetadata(typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixFloatingWindow"/> Klasse.
        /// </summary>
        public LanreLixFloatingWindow()
        {
            // Loaded performs the first placement and hooks the owner, Unloaded undoes that,
            // SizeChanged keeps the window on screen and over the owner, and Activated refreshes
            // blurring.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            SizeChanged += OnSizeChanged;
            Activated += OnActivated;

            // The timer gets the FadedOutDuration value present while the constructor runs, at
            // that moment usually the 250 ms default; StartFadeOut re-reads the property before
            // every start, so later changes still apply.
            _fadedOutTimer = new System.Timers.Timer(this.FadedOutDuration);
            _fadedOutTimer.Elapsed += OnFadedOutTimerElapsed;

            // Chrome-less transparent window whose template draws frame, header and thumbs; WPF
            // requires WindowStyle None for AllowsTransparency, and both have to be set before the
            // window is shown, which is why they are fixed here.
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowState = WindowState.Normal;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.AllowsTransparency = true;
            this.Background = System.Windows.Media.Brushes.Transparent;
            this.ShowInTaskbar = false;
            // CanResize is only the starting value: OnPropertyChanged switches to NoResize when
            // the size limits pin both dimensions, and a header drag sets NoResize for its
            // duration.
            this.ResizeMode = System.Windows.ResizeMode.CanResize;
            this.SnapsToDevicePixels = true;
        }

        #endregion


        #region Attached Properties

        /// <summary>
        /// Identifiziert die <see cref="IsMoving"/> abhängige Eigenschaft.
        /// </summary>
        private static readonly DependencyPropertyKey _IsMovingPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsMoving", typeof(bool), typeof(LanreLixFloatingWindow),
                                              new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnIsMovingPropertyChanged)));

        /// <summary>
        /// Public read-only identifier; only this class can write the value through the private
        /// key, and because the metadata inherits, template and content elements can read it on
        /// themselves with GetIsMoving.
        /// </summary>
        public static readonly DependencyProperty IsMovingProperty = _IsMovingPropertyKey.DependencyProperty;

        /// <summary>
        /// <c>true</c>, wenn das Fenster gerade verschoben wird; sonst <c>false</c>.
        /// </summary>
        public bool IsMoving
        {
            // Written only from WndProc while Windows runs its move/size loop for this window.
            get { return LanreLixFloatingWindow.GetIsMoving(this); }
            private set { LanreLixFloatingWindow.SetIsMoving(this, value); }
        }

        /// <summary>
        /// <c>true</c>, wenn das Fenster gerade verschoben wird; sonst <c>false</c>.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsMoving(DependencyObject obj)
        {
            return (bool)obj.GetValue(LanreLixFloatingWindow.IsMovingProperty);
        }

        /// <summary>
        /// Private, so IsMoving can only be changed by this class.
        /// </summary>
        private static void SetIsMoving(DependencyObject obj, bool value)
        {
            obj.SetValue(_IsMovingPropertyKey, value);
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich die <see langword="IsMoving"/> Eigenschaft geändert hat.
        /// </summary>
        private static void OnIsMovingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback can run for any element carrying the value; only a
            // LanreLixFloatingWindow forwards it to the virtual hook.
            LanreLixFloatingWindow fw = d as LanreLixFloatingWindow;

            if (fw != null)
            {
                fw.OnIsMovingChanged();
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich die <see langword="IsMoving"/> Eigenschaft geändert hat.
        /// </summary>
        protected virtual void OnIsMovingChanged()
        {
        }

        /// <summary>
        /// Identifiziert den attached ReadOnlyProperty-Schlüssel IsOverOwnerWindow.
        /// </summary>
        private static readonly DependencyPropertyKey _IsOverOwnerWindowPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsOverOwnerWindow", typeof(bool), typeof(LanreLixFloatingWindow),
                                              new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifiziert die IsOverOwnerWindow abhängige Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsOverOwnerWindowProperty = _IsOverOwnerWindowPropertyKey.DependencyProperty;

        /// <summary>
        /// Gibt zurück, ob das Fenster vollständig über seinem Besitzer liegt.
        /// </summary>
        public static bool GetIsOverOwnerWindow(DependencyObject obj)
        {
            // Read by EnsureOverOwnerWindow right after UpdateIsOverOwnerWindow has refreshed it;
            // the default of true applies until the first refresh.
            return (bool)obj.GetValue(LanreLixFloatingWindow.IsOverOwnerWindowProperty);
        }

        /// <summary>
        /// Setzt, ob das Fenster vollständig über seinem Besitzer liegt.
        /// </summary>
        protected static void SetIsOverOwnerWindow(DependencyObject obj, bool value)
        {
            // Protected so subclasses that override UpdateIsOverOwnerWindow can still publish
            // their own result.
            obj.SetValue(_IsOverOwnerWindowPropertyKey, value);
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifiziert die <see cref="Header"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Der Inhalt für Header des Fensters.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Inhalt für Header des Fensters.")]
        public Object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="CanBeMoved"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty CanBeMovedProperty = DependencyProperty.Register(
            "CanBeMoved", typeof (bool), typeof (LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt zurück oder setzt, ob dieses Fenster verschoben werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt, ob dieses Fenster verschoben werden kann.")]
        public bool CanBeMoved
        {
            // Checked when a header drag would start and again in WndProc while the system moves
            // the window, where false pins the proposed rectangle to the current bounds.
            get { return (bool) GetValue(CanBeMovedProperty); }
            set { SetValue(CanBeMovedProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="CanBeMovedOutsideOwnerWindow"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty CanBeMovedOutsideOwnerWindowProperty = DependencyProperty.Register(
            "CanBeMovedOutsideOwnerWindow", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt zurück oder setzt, ob dieses Fenster außerhalb des Hauptfensters verschoben werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt, ob dieses Fenster außerhalb des Hauptfensters verschoben werden darf.")]
        public bool CanBeMovedOutsideOwnerWindow
        {
            // When false, owner moves and resizes, own location, size and state changes, and
            // WM_MOVING all keep the window inside the owner's bounds.
            get { return (bool)GetValue(CanBeMovedOutsideOwnerWindowProperty); }
            set { SetValue(CanBeMovedOutsideOwnerWindowProperty, value); }
        }

        /// <summary>
        /// Die aktuellen Grenzen für dieses Fenster.
        /// </summary>
        public Rect Bounds
        {
            // Recomputed by LanreLixWindowService on every read; every placement, screen and
            // intersection check in this class compares against this rectangle.
            get { return LanreLixWindowService.GetBounds(this); }
        }

        /// <summary>
        /// Identifiziert die <see cref="HasBlurredBackground"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty HasBlurredBackgroundProperty = DependencyProperty.Register(
            "HasBlurredBackground", typeof(bool), typeof(LanreLixFloatingWindow),
            new FrameworkPropertyMetadata(LanreLixManagedEffectLayerPresenterCrystalBlurEffect.IsCrystalBlurEffectEnabled == true, null, HasBlurredBackgroundCoerceValue));

        /// <summary>
        /// Bestimmt, ob das  Fenster seinen Hintergrund weichzeichnen soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Bestimmt, ob das  Fenster seinen Hintergrund weichzeichnen soll oder nicht.")]
        public bool HasBlurredBackground
        {
            get { return (bool)GetValue(HasBlurredBackgroundProperty); }
            set { SetValue(HasBlurredBackgroundProperty, value); }
        }

        /// <summary>
        /// Coercion makes the effective value false whenever the crystal blur effect is globally
        /// switched off, so setting the property to true has no effect then; with the effect on,
        /// the requested value passes through, e.g. requested true and effect off gives false.
        /// </summary>
        private static object HasBlurredBackgroundCoerceValue(DependencyObject sender, object baseValue)
        {
            bool? coercedValue = true;

            if (baseValue != null)
            {
                // Both the requested value and the global effect switch have to be true; comparing
                // the switch with true treats any other value as disabled.
                coercedValue = (bool)baseValue == true && LanreLixManagedEffectLayerPresenterCrystalBlurEffect.IsCrystalBlurEffectEnabled == true;
            }

            return coercedValue;
        }

        /// <summary>
        /// Identifiziert die <see cref="IsAutomaticOnScreenPlacementEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsAutomaticOnScreenPlacementEnabledProperty = DependencyProperty.Register(
            "IsAutomaticOnScreenPlacementEnabled", typeof(bool), typeof(LanreLixFloatingWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt an, ob das Fenster bei Bewegungen/Größenänderungen selbst dafür sorgen soll, dass es vollständig auf dem Bildschirm ist oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das Fenster bei Bewegungen/Größenänderungen selbst dafür sorgen soll, dass es vollständig auf dem Bildschirm ist oder nicht.")]
        public bool IsAutomaticOnScreenPlacementEnabled
        {
            // When false, EnsureCompletelyOnOneScreen and EnsureOverOwnerWindow leave the window
            // where it is; the WM_MOVING adjustment in WndProc does not consult this property.
            get { return (bool)GetValue(IsAutomaticOnScreenPlacementEnabledProperty); }
            set { SetValue(IsAutomaticOnScreenPlacementEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsFadedOut"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsFadedOutProperty = DependencyProperty.Register(
            "IsFadedOut", typeof(bool), typeof(LanreLixFloatingWindow),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Bestimmt, ob das Fenster nur als Rahmen angezeigt werden soll oder der komplette Inhalt gezeigt wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Bestimmt, ob das Fenster nur als Rahmen angezeigt werden soll oder der komplette Inhalt gezeigt wird.")]
        public bool IsFadedOut
        {
            // Set to true by StartFadeOut and back to false by EndFadeOut, both via
            // SetCurrentValue so bindings on the property survive; how a faded-out window looks is
            // up to the template.
            get { return (bool)GetValue(IsFadedOutProperty); }
            set { SetValue(IsFadedOutProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsFadeOutEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsFadeOutEnabledProperty = DependencyProperty.Register(
            "IsFadeOutEnabled", typeof(bool), typeof(LanreLixFloatingWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Bestimmt, ob dieses Fenster bei Änderungen am Hintergrund (siehe Attached DP InfluencesVisibility) ausgeblendet werden soll oder nicht. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Bestimmt, ob dieses Fenster bei Änderungen am Hintergrund (siehe Attached DP InfluencesVisibility) ausgeblendet werden soll oder nicht. ")]
        public bool IsFadeOutEnabled
        {
            // Only takes effect together with HasBlurredBackground; the Dirty handler skips any
            // window where either is false.
            get { return (bool)GetValue(IsFadeOutEnabledProperty); }
            set { SetValue(IsFadeOutEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert den InfluencesVisibility(Attached DP) Schlüssel.
        /// </summary>
        public static readonly DependencyProperty InfluencesVisibilityProperty =
            DependencyProperty.RegisterAttached("InfluencesVisibility", typeof(bool), typeof(LanreLixFloatingWindow),
                new FrameworkPropertyMetadata(false, InfluencesVisibilityPropertyChanged)); 

        public static bool GetInfluencesVisibility(DependencyObject obj)
        {
            return (bool)obj.GetValue(InfluencesVisibilityProperty);
        }

        /// <summary>
        /// Setting true on an element that is both a FrameworkElement and an SiIObservableRegion
        /// links it to the shared fade-out logic; on any other element the value is stored but
        /// nothing is subscribed.
        /// </summary>
        public static void SetInfluencesVisibility(DependencyObject obj, bool value)
        {
            obj.SetValue(InfluencesVisibilityProperty, value);
        }

        private static void InfluencesVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The handlers are static, so a subscription ties the element to no particular window;
            // every floating window intersecting the rectangle of a Dirty event can react.
            SiIObservableRegion observableRegion = sender as SiIObservableRegion;
            bool newValue = (bool)args.NewValue;

            if (observableRegion != null && args.NewValue != null && sender is FrameworkElement)
            {
                // On true, subscribe to Dirty and to Unloaded; the Unloaded handler removes both
                // subscriptions again when the element leaves the tree.
                if (newValue == true)
                {
                    observableRegion.Dirty += OnElementInfluencingFloatingWindowVisibilityDirty;
                    (sender as FrameworkElement).Unloaded += OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
                }
                else if ((bool)args.OldValue == true)
                {
                    // Handlers exist only after a previous true value, so they are removed only in
                    // that case.
                    observableRegion.Dirty -= OnElementInfluencingFloatingWindowVisibilityDirty;
                    (sender as FrameworkElement).Unloaded -= OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
                }
            }
        }

        /// <summary>
        /// Identifiziert die <see cref="FadedOutDuration"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty FadedOutDurationProperty = DependencyProperty.Register(
            "FadedOutDuration", typeof(double), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(250.0));

        /// <summary>
        /// Dauer in ms, für die das Fenster ausgeblendet werden soll, wenn an einem sich Überschneidenden SiIObservableRegion das Dirty-Event ausgelöst wird. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Dauer in ms, für die das Fenster ausgeblendet werden soll, wenn an einem sich Überschneidenden SiIObservableRegion das Dirty-Event ausgelöst wird. ")]
        public double FadedOutDuration
        {
            // Read by StartFadeOut every time a fade-out begins or is extended; it must stay
            // positive, since System.Timers.Timer rejects a zero or negative interval.
            get { return (double)GetValue(FadedOutDurationProperty); }
            set { SetValue(FadedOutDurationProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsAutoHidingEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsAutoHidingEnabledProperty = DependencyProperty.Register(
            "IsAutoHidingEnabled", typeof(bool), typeof(LanreLixFloatingWindow), 
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt zurück oder setzt, ob für dieses Fenster das automatische Ausblenden aktiviert ist (z.B. wenn die Glasscheibe sichtbar wird).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt, ob für dieses Fenster das automatische Ausblenden aktiviert ist (z.B. wenn die Glasscheibe sichtbar wird).")]
        public bool IsAutoHidingEnabled
        {
            get { return (bool)GetValue(IsAutoHidingEnabledProperty); }
            set { SetValue(IsAutoHidingEnabledProperty, value); }
        }

        /// <summary>
        /// Gibt an ob sich die Maus über dem Header des Fenster befindet.
        /// </summary>
        public bool IsMouseOverHeader
        {
            // False when the template has no header part or before OnApplyTemplate has run.
            get
            {
                if (_headerElement != null)
                {
                    return _headerElement.IsMouseOver;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsTopResizingEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsTopResizingEnabledProperty = DependencyProperty.Register(
            "IsTopResizingEnabled", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt an, ob das Fenster am oberen Rand vergrößert/verkleinert werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das Fenster am oberen Rand vergrößert/verkleinert werden darf.")]
        public bool IsTopResizingEnabled
        {
            get { return (bool)GetValue(IsTopResizingEnabledProperty); }
            set { SetValue(IsTopResizingEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsBottomResizingEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsBottomResizingEnabledProperty = DependencyProperty.Register(
            "IsBottomResizingEnabled", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt an, ob das Fenster am unteren Rand vergrößert/verkleindert werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das Fenster am unteren Rand vergrößert/verkleindert werden darf.")]
        public bool IsBottomResizingEnabled
        {
            get { return (bool)GetValue(IsBottomResizingEnabledProperty); }
            set { SetValue(IsBottomResizingEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsLeftResizingEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsLeftResizingEnabledProperty = DependencyProperty.Register(
            "IsLeftResizingEnabled", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt an, ob das Fenster am linken Rand vergrößert/verkleinert werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das Fenster am linken Rand vergrößert/verkleinert werden darf.")]
        public bool IsLeftResizingEnabled
        {
            get { return (bool)GetValue(IsLeftResizingEnabledProperty); }
            set { SetValue(IsLeftResizingEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsRightResizingEnabled"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsRightResizingEnabledProperty = DependencyProperty.Register(
            "IsRightResizingEnabled", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt an, ob das Fenster am rechten Rand vergrößert/verkleinert werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das Fenster am rechten Rand vergrößert/verkleinert werden darf.")]
        public bool IsRightResizingEnabled
        {
            get { return (bool)GetValue(IsRightResizingEnabledProperty); }
            set { SetValue(IsRightResizingEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsInDragMove"/> Eigenschaft.
        /// </summary>
        private static readonly DependencyPropertyKey IsInDragMovePropertyKey = DependencyProperty.RegisterReadOnly(
            "IsInDragMove", typeof(bool), typeof(LanreLixFloatingWindow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifiziert die <see cref="IsInDragMove"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsInDragMoveProperty = IsInDragMovePropertyKey.DependencyProperty;

        /// <summary>
        /// True from OnDragMoveBegin until OnDragMoveEnded; WndProc uses it to skip the on-screen
        /// correction at WM_EXITSIZEMOVE because OnDragMoveEnded performs it for header drags.
        /// </summary>
        public bool IsInDragMove
        {
            get { return (bool)GetValue(IsInDragMoveProperty); }
            private set { this.SetValue(IsInDragMovePropertyKey, value); }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Ein Element hat das Dirty-Event ausgelöst. Wenn die Bounds des SiIObservableRegions mit den Bounds
        /// der FloatingWindows überlappen und das FW die IsFadeOutEnabled-Eigenschaft auf true gesetzt hat, soll
        /// das FW ausgeblendet werden. 
        /// </summary>
        private static void OnElementInfluencingFloatingWindowVisibilityDirty(object sender, LanreLixEventArgs<Rect> e)
        {
            // e.Data is the rectangle carried by the Dirty event; every application window is
            // checked, so a single event can fade several floating windows at once.
            List<LanreLixFloatingWindow> windows = FindFloatingWindowsIntersectingWithRect(e.Data, Application.Current.Windows.Cast<Window>());
            foreach (LanreLixFloatingWindow window in windows)
            {
                // StartFadeOut restarts the countdown when a fade is already running, so repeated
                // Dirty events extend the faded-out period instead of stacking.
                if(window.HasBlurredBackground && window.IsFadeOutEnabled)
                {
                    window.StartFadeOut();
                }
            }
        }

        /// <summary>
        /// Removes both static subscriptions once the element leaves the tree; the
        /// InfluencesVisibility value itself remains set on the element.
        /// </summary>
        private static void OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement && sender is SiIObservableRegion)
            {
                (sender as FrameworkElement).Unloaded -= OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
                (sender as SiIObservableRegion).Dirty -= OnElementInfluencingFloatingWindowVisibilityDirty;
            }
        }

        /// <summary>
        /// Überführt das <paramref name="rect"/> in die <paramref name="validBounds"/>, wenn das <paramref name="rect"/> außerhalb liegt.
        /// </summary>
        protected static void MoveRectIntoValidBounds(ref Rect rect, Rect validBounds)
        {
            // An empty bounds rectangle, as returned by GetOwnerBounds without an owner, leaves
            // rect unchanged.
            if (!validBounds.IsEmpty)
            {
                // Each axis is corrected once and the left edge takes priority, so a rect wider
                // than the bounds ends up left-aligned; the size never changes. Example: bounds X
                // 0..1000 and rect X 950 width 200 gives X 800, while rect X -30 gives X 0.
                if (rect.Left < validBounds.Left)
                {
                    rect.X = validBounds.Left;
                }
                else if (rect.Right > validBounds.Right)
                {
                    rect.X = validBounds.Right - rect.Width;
                }

                // The same rule on the vertical axis: a rect taller than the bounds ends up
                // aligned to the top.
                if (rect.Top < validBounds.Top)
                {
                    rect.Y = validBounds.Top;
                }
                else if (rect.Bottom > validBounds.Bottom)
                {
                    rect.Y = validBounds.Bottom - rect.Height;
                }
            }
        }

        /// <summary>
        /// Skaliert das <paramref name="rect"/> so, dass das <paramref name="rect"/> innerhalb des <paramref name="validBounds"/> liegt.
        /// </summary>
        protected static void ResizeRectIntoValidBounds(ref Rect rect, Rect validBounds)
        {
            // Unlike MoveRectIntoValidBounds, this keeps the opposite edge in place and trims the
            // overflowing side, skipping any trim that would leave no positive size.
            if (!validBounds.IsEmpty)
            {
                // Left overflow: move the left edge in and shrink the width by the same amount.
                // Example: bounds left 0 and rect X -50 width 300 (right 250) becomes X 0 width
                // 250.
                if (rect.Left < validBounds.Left)
                {
                    double newWidth = rect.Right - validBounds.Left;

                    if (newWidth > 0)
                    {
                        rect.X = validBounds.Left;
                        rect.Width = newWidth;
                    }
                }

                // Checked after the left correction, so a rect overflowing both sides is trimmed
                // on both. Example: bounds right 1000 and rect X 900 width 300 becomes width 100.
                if (rect.Right > validBounds.Right)
                {
                    double newWidth = validBounds.Right - rect.Left;

                    if (newWidth > 0)
                    {
                        rect.Width = newWidth;
                    }
                }

                // Top overflow is trimmed the same way as the left side, moving the top edge down
                // and reducing the height.
                if (rect.Top < validBounds.Top)
                {
                    double newHeight = rect.Bottom - validBounds.Top;

                    if (newHeight > 0)
                    {
                        rect.Y = validBounds.Top;
                        rect.Height = newHeight;
                    }
                }

                // Bottom overflow is trimmed like the right side; a rect lying entirely beyond a
                // bound would need a non-positive size and is left as it is on that side.
                if (rect.Bottom > validBounds.Bottom)
                {
                    double newHeight = validBounds.Bottom - rect.Top;

                    if (newHeight > 0)
                    {
                        rect.Height = newHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Elapsed arrives on a timer thread; BeginInvoke queues EndFadeOut on the window's
        /// dispatcher, because dependency properties may only be changed on that thread.
        /// </summary>
        private void OnFadedOutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                (Action)delegate()
                {
                    EndFadeOut();
                });
        }

        private void EndFadeOut()
        {
            // If the window is no longer faded out there is nothing to end.
            if (IsFadedOut)
            {
                // Searches every application window for a floating window that holds mouse
                // capture, such as one whose thumb is being dragged; while one exists the fade-out
                // starts again for another full interval instead of ending.
                _isMouseCaptureWithinAnyFloatingWindow = false;

                foreach (Window win in Application.Current.Windows)
                {
                    if (win is LanreLixFloatingWindow && win.IsMouseCaptureWithin)
                    {
                        _isMouseCaptureWithinAnyFloatingWindow = win.IsMouseCaptureWithin;
                        break;
                    }
                }

                // Capture still held: stay faded out and check again after another
                // FadedOutDuration.
                if (_isMouseCaptureWithinAnyFloatingWindow)
                {
                    StartFadeOut();
                }
                else
                {
                    SetCurrentValue(IsFadedOutProperty, false);
                }
            }
        }

        /// <summary>
        /// Stopping a running timer first makes the countdown start over, so the fade always ends
        /// FadedOutDuration after the most recent call.
        /// </summary>
        private void StartFadeOut()
        {
            if (_fadedOutTimer.Enabled)
            {
                _fadedOutTimer.Stop();
            }

            // The interval is taken from the property right before Start, so changes made since
            // construction or since the last fade apply.
            _fadedOutTimer.Interval = FadedOutDuration;
            SetCurrentValue(IsFadedOutProperty, true);
            _fadedOutTimer.Start();
        }

        /// <summary>
        /// A faded-out window is activated as soon as the mouse enters it; the fade-out timer keeps
        /// running independently.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (IsFadedOut)
            {
                Activate();
            }
        }

        /// <summary>
        /// First placement after layout: onto a single screen, then into the owner if confined,
        /// both with Move so the window keeps its size.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);

            if (!CanBeMovedOutsideOwnerWindow)
            {
                EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
            }

            UpdateIsOverOwnerWindow();

            // Set through a property defined by LanreLixWindowService; its effect is decided
            // there.
            SetValue(LanreLixWindowService.SuppressesLockProperty, true);

            // The owner's handlers are attached once at load, so the owner must be set before the
            // window loads for owner tracking and the copied bindings to apply.
            if (Owner != null)
            {
                Owner.LocationChanged += Owner_LocationChanged;
                Owner.SizeChanged += Owner_SizeChanged;

                // Baseline for the offset computed in Owner_LocationChanged.
                _lastOwnerLocation = GetOwnerBounds().TopLeft;

                // Copies the owner's command and input bindings at this moment, so the owner's
                // commands and shortcuts also work while this window has focus; entries added to
                // the owner later are not copied.
                this.CommandBindings.AddRange(Owner.CommandBindings);
                this.InputBindings.AddRange(Owner.InputBindings);
            }
        }

        /// <summary>
        /// Mirrors OnLoaded by detaching the owner handlers, detaches the fade-out timer handler,
        /// and lets all blurring floating windows recompute their sources.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.LocationChanged -= Owner_LocationChanged;
                Owner.SizeChanged -= Owner_SizeChanged;
            }

            // From here on the timer can no longer end a pending fade-out of this window.
            _fadedOutTimer.Elapsed -= OnFadedOutTimerElapsed;

            RefreshAllBackgroundBlurring();
        }

        /// <summary>
        /// Owner resized: re-clamp a confined window into the new owner bounds, then republish
        /// IsOverOwnerWindow.
        /// </summary>
        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!CanBeMovedOutsideOwnerWindow)
            {
                EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
            }

            UpdateIsOverOwnerWindow();
        }

        /// <summary>
        /// Confined windows follow the owner by the same offset. Example: owner moves from
        /// (100,100) to (130,90), offset (30,-10), so Left grows by 30 and Top shrinks by 10; each
        /// assignment raises OnLocationChanged, which clamps again.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            if (!CanBeMovedOutsideOwnerWindow)
            {
                Point ownerLocation = GetOwnerBounds().TopLeft;
                Vector offset = ownerLocation - _lastOwnerLocation;

                // Zero squared length means the owner did not actually move, so nothing is
                // shifted.
                if (offset.LengthSquared > 0)
                {
                    if (offset.X != 0)
                    {
                        this.Left += offset.X;
                    }
                    if (offset.Y != 0)
                    {
                        this.Top += offset.Y;
                    }
                }

                // Advanced after the shift so the next event measures from the owner's current
                // position.
                _lastOwnerLocation = ownerLocation;
            }

            UpdateIsOverOwnerWindow();
        }

        /// <summary>
        /// A window whose size changes is trimmed (Resize), but the first real size, reached from
        /// 0x0, is treated as initial placement and moved instead so it keeps its full size.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SiEValidBoundsStrategy strategy = SiEValidBoundsStrategy.Resize;

            if (e.PreviousSize.Equals(new Size(0, 0)))
            {
                strategy = SiEValidBoundsStrategy.Move;
            }

            // The owner clamp runs before the screen clamp, so when both apply the screen decides
            // the final position.
            if (!CanBeMovedOutsideOwnerWindow)
            {
                EnsureOverOwnerWindow(strategy);
            }

            EnsureCompletelyOnOneScreen(strategy);
            UpdateIsOverOwnerWindow();
        }

        /// <summary>
        /// Überschreibt den Drag-Move des Headers, sodass verhindert werden kann, dass das Fenster verschoben wird.
        /// </summary>
        private void HeaderElement_MouseMove(object sender, MouseEventArgs e)
        {
            // A move with the left button pressed over the header starts a drag; DragMove blocks
            // until the button is released while Windows runs the move loop that WndProc observes.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (CanBeMoved)
                {
                    // Subclasses can veto the drag by returning false; the base implementation
                    // suspends blurring, sets IsInDragMove and disables resizing before the move
                    // starts.
                    if (OnDragMoveBegin())
                    {
                        // A maximized window is restored before dragging so the move operates on a
                        // normal window.
                        if (this.WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }

                        DragMove();
                    }
                }
            }

            // DragMove has returned by now with the button released, so a header drag is normally
            // finished in this same call; the check also catches a later mouse move if
            // IsInDragMove is still set.
            if(IsInDragMove && System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                OnDragMoveEnded();
            }
        }

        /// <summary>
        /// Activation changes the z-order, and each window's blur sources depend on which floating
        /// windows lie beneath it, so all blurring windows are recomputed.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            if (HasBlurredBackground)
            {
                RefreshAllBackgroundBlurring();
            }
        }

        /// <summary>
        /// Move keeps the size and shifts the window into the target area; Resize keeps the
        /// position of edges that fit and trims the ones that overflow.
        /// </summary>
        private enum SiEValidBoundsStrategy
        {
            /// <summary>
            /// Position des Fensters anpassen, wenn er außerhalb der Grenzen ist.
            /// </summary>
            Move,

            /// <summary>
            /// Größe des Fensters anpassen, wenn er außerhalb der Grenzen ist.
            /// </summary>
            Resize,
        }

        #endregion

        #region Methods

        /// <summary>
        /// Bestimmt die Bounds der Header.
        /// </summary>
        public Rect GetHeaderBounds()
        {
            // Stays Rect.Empty when there is no header or it is not visible, which callers can
            // detect with IsEmpty.
            Rect rect = Rect.Empty;

            if (_headerElement != null && _headerElement.IsVisible == true)
            {
                // PointToScreen returns device pixels, so the position is divided by
                // LanreLixEffectsHelper.SystemDpiFactors while the actual size is used as it is;
                // e.g. with a factor of 1.5 a header at screen X 300 yields X 200.
                Point headerLocation = _headerElement.PointToScreen(new Point(0, 0));
                rect = new Rect(headerLocation.X / LanreLixEffectsHelper.SystemDpiFactors.X, headerLocation.Y / LanreLixEffectsHelper.SystemDpiFactors.Y, _headerElement.ActualWidth, _headerElement.ActualHeight);
            }

            return rect;
        }

        /// <summary>
        /// Hook in den Win32-Nachrichtenstrom.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Windows sends this when its modal move/size loop starts, e.g. for DragMove.
            if (msg == WM_ENTERSIZEMOVE)
            {
                this.IsMoving = true;
            }
            else if (msg == WM_EXITSIZEMOVE)
            {
                // During a header drag OnDragMoveEnded performs the same screen correction, so it
                // is skipped here; after any other system move the window is pulled onto one
                // screen when the loop ends.
                if(this.IsInDragMove == false)
                {
                    EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);
                }

                this.IsMoving = false;
            }
            else if (this.IsMoving && msg == WM_CAPTURECHANGED)
            {
                this.IsMoving = false;
            }
            else if (msg == WM_MOVING)
            {
                #region Adjust the location with CanBeMoved and CanBeMovedOutsideOwnerWindow
                // lParam points to the screen rectangle Windows is about to apply; writing a
                // changed RECT back into it makes Windows use the changed rectangle, and nothing
                // is touched when moving is unrestricted.
                if (!CanBeMoved || !CanBeMovedOutsideOwnerWindow)
                {
                    RECT msgRect = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                    Rect movingRect = msgRect.ToSystemWindowsRect();

                    if (!CanBeMoved)
                    {
                        // Not movable: replace the proposed rectangle with the current bounds so
                        // the window stays where it is.
                        movingRect = Bounds;
                    }
                    else if (!CanBeMovedOutsideOwnerWindow)
                    {
                        // Confined: clamp the proposed rectangle into the owner's bounds; without
                        // an owner the bounds are empty and the rectangle passes unchanged.
                        Rect owner = GetOwnerBounds();
                        MoveRectIntoValidBounds(ref movingRect, owner);
                    }

                    msgRect = RECT.FromSystemWindowsRect(movingRect);
                    // Writes the adjusted rectangle back into the message buffer.
                    Marshal.StructureToPtr(msgRect, lParam, false);
                }
                #endregion Adjust the location with CanBeMoved and CanBeMovedOutsideOwnerWindow
            }
            // handled is never set, so WPF still processes every message normally after this hook.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Bestimmt die Bounds des Besitzer-Fensters.
        /// </summary>
        private Rect GetOwnerBounds()
        {
            // Rect.Empty without an owner: the clamp helpers treat it as no constraint, and
            // UpdateIsOverOwnerWindow gets false because Rect.Empty.Contains returns false.
            Rect owner = Rect.Empty;

            Window ownerWin = this.Owner;

            if (ownerWin != null)
            {
                owner = LanreLixWindowService.GetBounds(ownerWin);
            }

            return owner;
        }

        /// <summary>
        /// Refreshes IsOverOwnerWindow first so the decision below uses the current bounds.
        /// </summary>
        private void EnsureOverOwnerWindow(SiEValidBoundsStrategy strategy)
        {
            UpdateIsOverOwnerWindow();

            if (this.IsAutomaticOnScreenPlacementEnabled)
            {
                bool isOverOwnerWindow = LanreLixFloatingWindow.GetIsOverOwnerWindow(this);

                if (!isOverOwnerWindow)
                {
                    MoveOverOwnerWindow(strategy);
                }
            }
        }

        /// <summary>
        /// Without an owner the target rectangle is empty, so nothing moves.
        /// </summary>
        private void MoveOverOwnerWindow(SiEValidBoundsStrategy strategy)
        {
            Rect owner = GetOwnerBounds();

            MoveWithinScreenRect(owner, strategy);
        }

        /// <summary>
        /// Nothing happens while the window already fits entirely on some screen.
        /// </summary>
        private void EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy strategy)
        {
            if (this.IsAutomaticOnScreenPlacementEnabled && !IsCompletelyOnOneScreen(this.Bounds))
            {
                MoveCompletelyOnOneScreen(strategy);
            }
        }

        private void MoveCompletelyOnOneScreen(SiEValidBoundsStrategy strategy)
        {
            // The target is the screen chosen by GetBoundsOfClosestScreen; an empty result leaves
            // the window unchanged.
            MoveWithinScreenRect(GetBoundsOfClosestScreen(), strategy);
        }

        /// <summary>
        /// Verschiebt bzw. skaliert das Fenster so, dass es innerhalb von <paramref name="targetRect"/> liegt.
        /// </summary>
        /// <param name="targetRect">Zielbereich</param>
        /// <param name="strategy">Art der Anpassung</param>
        private void MoveWithinScreenRect(Rect targetRect, SiEValidBoundsStrategy strategy = SiEValidBoundsStrategy.Move)
        {
            // Works on a copy of Bounds and assigns only the window properties that changed; each
            // assignment raises its own location or size change, which re-enters the placement
            // handlers of this class.
            Rect rect = this.Bounds;
            Rect oldRect = rect;

            switch (strategy)
            {
                case SiEValidBoundsStrategy.Move:
                    MoveRectIntoValidBounds(ref rect, targetRect);
                    break;

                case SiEValidBoundsStrategy.Resize:
                    ResizeRectIntoValidBounds(ref rect, targetRect);
                    break;
            }

            if (rect.Left != oldRect.Left)
            {
                this.Left = rect.Left;
            }

            if (rect.Top != oldRect.Top)
            {
                this.Top = rect.Top;
            }

            if (rect.Width != oldRect.Width)
            {
                this.Width = rect.Width;
            }

            if (rect.Height != oldRect.Height)
            {
                this.Height = rect.Height;
            }
        }

        /// <summary>
        /// Screen bounds are System.Drawing rectangles and are converted to Rect before being
        /// compared with Bounds.
        /// </summary>
        private IEnumerable<Screen> FindIntersectingScreens(IEnumerable<Screen> screens)
        {
            List<Screen> intersections = new List<Screen>();

            foreach (Screen screen in screens)
            {
                if (ConvertToRect(screen.Bounds).IntersectsWith(this.Bounds))
                {
                    intersections.Add(screen);
                }
            }

            return intersections;
        }

        /// <summary>
        /// Only called with screens already known to intersect; ties keep the first screen because
        /// the comparison is strict, and the result is null if no area is positive. Example: a
        /// window with 100x300 on screen A and 300x300 on screen B picks B.
        /// </summary>
        private Screen FindScreenWithMaxIntersection(IEnumerable<Screen> screens)
        {
            Screen maxIntersectingScreen = null;
            double maxIntersectingArea = 0;

            foreach (Screen screen in screens)
            {
                Rect intersection = ConvertToRect(screen.Bounds);
                intersection.Intersect(this.Bounds);
                double intersectionArea = intersection.Size.Width * intersection.Size.Height;

                if (intersectionArea > maxIntersectingArea)
                {
                    maxIntersectingArea = intersectionArea;
                    maxIntersectingScreen = screen;
                }
            }

            return maxIntersectingScreen;
        }

        /// <summary>
        /// Compares distances between centres and returns null only for an empty sequence. Example:
        /// window centre (2100,500), screen centres (960,540) and (2880,540) give about 1140.7 and
        /// 781, so the second screen wins.
        /// </summary>
        private Screen FindClosestScreen(IEnumerable<Screen> screens)
        {
            Screen closestScreen = null;
            double minDistance = double.MaxValue;
            Point centerWindow = this.GetCenter(this.Bounds);

            foreach (Screen screen in screens)
            {
                Point centerScreen = this.GetCenter(ConvertToRect(screen.Bounds));
                Vector differenceVector = centerWindow - centerScreen;
                double distance = differenceVector.Length;

                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestScreen = screen;
                }
            }

            return closestScreen;
        }

        private Point GetCenter(Rect rect)
        {
            return new Point(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
        }

        /// <summary>
        /// Copies position and size one to one; no unit conversion happens here.
        /// </summary>
        private static Rect ConvertToRect(System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// True only if a single screen contains the whole rectangle, so a window spanning two
        /// screens counts as not on one screen.
        /// </summary>
        protected bool IsCompletelyOnOneScreen(Rect windowBounds)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (ConvertToRect(screen.Bounds).Contains(windowBounds))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the target screen: the only one when there is a single screen, otherwise the one
        /// intersecting screen, the one with the largest overlap among several, or the nearest by
        /// centre when none intersects; Rect.Empty if no screen is found, which makes the following
        /// move a no-op.
        /// </summary>
        protected Rect GetBoundsOfClosestScreen()
        {
            Rect closestScreen = Rect.Empty;
            Screen screen;

            if (Screen.AllScreens.Count() == 1)
            {
                screen = Screen.AllScreens.First();
            }
            else
            {
                IEnumerable<Screen> intersections = this.FindIntersectingScreens(Screen.AllScreens);

                int intersectionCount = intersections.Count();
                if (intersectionCount == 0)
                {
                    screen = this.FindClosestScreen(Screen.AllScreens);
                }
                else if (intersectionCount == 1)
                {
                    screen = intersections.First();
                }
                else
                {
                    screen = FindScreenWithMaxIntersection(intersections);
                }
            }

            if (screen != null)
            {
                closestScreen = ConvertToRect(screen.Bounds);
            }
            return closestScreen;
        }

        /// <summary>
        /// Wird ausgelöst, bevor das Verschieben mit der Maus beginnt.
        /// </summary>
        protected virtual bool OnDragMoveBegin()
        {
            // Blurring is suspended for the drag and brought back by ResetBlurring in
            // OnDragMoveEnded.
            this.DisableBlurring();

            IsInDragMove = true;

            // The previous mode is saved, and NoResize also makes ResizeThumb_DragDelta ignore the
            // thumbs during the drag.
            _oldResizeMode = ResizeMode;
            ResizeMode = System.Windows.ResizeMode.NoResize;

            // An override returning false prevents DragMove in HeaderElement_MouseMove.
            return true;
        }

        /// <summary>
        /// Wird ausgelöst, nachdem das Verschieben mit der Maus beendet wurde.
        /// </summary>
        protected virtual void OnDragMoveEnded()
        {
            // Cleared first so the screen correction and later WM_EXITSIZEMOVE handling treat the
            // window as no longer dragged.
            IsInDragMove = false;

            EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);

            ResizeMode = _oldResizeMode;
            // Blurring is restored before the refresh so RefreshAllBackgroundBlurring sees the
            // original HasBlurredBackground value.
            this.ResetBlurring();

            if (HasBlurredBackground)
            {
                RefreshAllBackgroundBlurring();
            }
        }

        /// <summary>
        /// Hook for subclasses to adjust a thumb resize; the returned rectangle is applied only for
        /// the dimensions and edges that the dragged thumb affects.
        /// </summary>
        protected virtual Rect OnUserResize(Rect newBounds)
        {
            return newBounds;
        }

        /// <summary>
        /// Hook called on a thumb double-click, before ResizeToContent runs.
        /// </summary>
        protected virtual void OnUserSizeReset()
        {
        }

        /// <summary>
        /// Aktualisiert, ob das Fenster vollständig über seinem Besitzer liegt.
        /// </summary>
        protected virtual void UpdateIsOverOwnerWindow()
        {
            // True only if the owner's bounds fully contain this window; without an owner the
            // result is false.
            Rect owner = GetOwnerBounds();
            SetIsOverOwnerWindow(this, owner.Contains(this.Bounds));
        }

        #region Resizing

        /// <summary>
        /// Detaches from the previous thumb before looking the part up again, so reapplying the
        /// template leaves no handlers on the old thumb; a missing part leaves the field null and
        /// that edge cannot be dragged.
        /// </summary>
        private void GetResizeThumbAndRegisterEvents(string templatePart, ref Thumb resizeThumbField)
        {
            if (resizeThumbField != null)
            {
                resizeThumbField.DragDelta -= ResizeThumb_DragDelta;
                resizeThumbField.MouseDoubleClick -= ResizeThumb_MouseDoubleClick;
            }

            resizeThumbField = GetTemplateChild(templatePart) as Thumb;

            if (resizeThumbField != null)
            {
                resizeThumbField.DragDelta += ResizeThumb_DragDelta;
                resizeThumbField.MouseDoubleClick += ResizeThumb_MouseDoubleClick;
            }
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // A pending size reset swallows exactly one drag delta; NoResize and CanMinimize block
            // thumb resizing, which also covers a running header drag.
            if (_isSizeReset || ResizeMode == System.Windows.ResizeMode.NoResize || ResizeMode == System.Windows.ResizeMode.CanMinimize)
            {
                _isSizeReset = false;
                return;
            }
            // Manual sizing so the explicit Width and Height set below determine the window size.
            SizeToContent = System.Windows.SizeToContent.Manual;

            // Starts from the current position and actual size; only the parts affected by the
            // thumb are changed.
            Rect newBounds = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);

            double? adjustedWidth = null;
            double? adjustedHeight = null;
            bool adjustVerticalPosition = false;
            bool adjustHorizontalPosition = false;

            // Dragging a left or top edge inverts the sign, because moving it left or up enlarges
            // the window, and also moves that edge. Example: the top-left thumb dragged by
            // (-20,-10) grows the window by 20x10 and shifts it 20 left and 10 up.
            if (sender == _topLeftResizeThumb)
            {
                adjustedWidth = -e.HorizontalChange;
                adjustedHeight = -e.VerticalChange;
                adjustVerticalPosition = true;
                adjustHorizontalPosition = true;
            }
            else if (sender == _topResizeThumb)
            {
                adjustedHeight = -e.VerticalChange;
                adjustVerticalPosition = true;
            }
            else if (sender == _topRightResizeThumb)
            {
                adjustedWidth = e.HorizontalChange;
                adjustedHeight = -e.VerticalChange;
                adjustVerticalPosition = true;
            }
            else if (sender == _leftResizeThumb)
            {
                adjustedWidth = -e.HorizontalChange;
                adjustHorizontalPosition = true;
            }
            else if (sender == _rightResizeThumb)
            {
                adjustedWidth = e.HorizontalChange;
            }
            else if (sender == _bottomLeftResizeThumb)
            {
                adjustedWidth = -e.HorizontalChange;
                adjustedHeight = e.VerticalChange;
                adjustHorizontalPosition = true;
            }
            else if (sender == _bottomResizeThumb)
            {
                adjustedHeight = e.VerticalChange;
            }
            else if (sender == _bottomRightResizeThumb)
            {
                adjustedWidth = e.HorizontalChange;
                adjustedHeight = e.VerticalChange;
            }

            // Clamps the change to the MinWidth..MaxWidth range. Example: ActualWidth 300,
            // MinWidth 250 and change -80 becomes -50, giving width 250.
            if (adjustedWidth.HasValue)
            {
                if (this.ActualWidth + adjustedWidth < this.MinWidth)
                {
                    adjustedWidth = this.MinWidth - this.ActualWidth;
                }
                else if (this.ActualWidth + adjustedWidth > this.MaxWidth)
                {
                    adjustedWidth = this.MaxWidth - this.ActualWidth;
                }

                double oldWidth = this.ActualWidth;
                newBounds.Width = this.ActualWidth + adjustedWidth.Value;
                double widthChanged = newBounds.Width - oldWidth;

                // For the left edge, X moves by the width actually gained, so the right edge stays
                // fixed; in the example above Left grows by 50.
                if (adjustHorizontalPosition)
                {
                    newBounds.X = this.Left - widthChanged;
                }
            }

            // Same clamping for height; for the top edge Top moves by the height actually gained,
            // so the bottom edge stays fixed.
            if (adjustedHeight.HasValue)
            {
                if (this.ActualHeight + adjustedHeight < this.MinHeight)
                {
                    adjustedHeight = this.MinHeight - this.ActualHeight;
                }
                else if (this.ActualHeight + adjustedHeight > this.MaxHeight)
                {
                    adjustedHeight = this.MaxHeight - this.ActualHeight;
                }

                double oldHeight = this.ActualHeight;
                newBounds.Height = this.ActualHeight + adjustedHeight.Value;
                double heightChanged = newBounds.Height - oldHeight;

                if (adjustVerticalPosition)
                {
                    newBounds.Y = this.Top - heightChanged;
                }
            }

            // Subclasses may change the computed rectangle before it is applied.
            newBounds = OnUserResize(newBounds);

            // Only the components that this thumb affects are written back; any other changes made
            // by OnUserResize are ignored.
            if (adjustedWidth.HasValue)
            {
                this.Width = newBounds.Width;
            }

            if (adjustedHeight.HasValue)
            {
                this.Height = newBounds.Height;
            }

            if (adjustHorizontalPosition)
            {
                this.Left = newBounds.Left;
            }

            if (adjustVerticalPosition)
            {
                this.Top = newBounds.Top;
            }
        }

        private void ResizeThumb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ResizeMode == System.Windows.ResizeMode.NoResize || ResizeMode == System.Windows.ResizeMode.CanMinimize)
            {
                return;
            }
            // Marks the reset so a drag delta following the double-click is ignored, notifies
            // subclasses, then sizes the window to its content.
            _isSizeReset = true;
            OnUserSizeReset();
            ResizeToContent();
        }

        #endregion

        #region Blurring

        /// <summary>
        /// Expects windows sorted top to bottom, so scanning from this window's index + 1 yields
        /// only floating windows beneath it; if this window is not in the list, IndexOf returns -1
        /// and the scan starts at 0.
        /// </summary>
        private List<LanreLixFloatingWindow> FindFloatingWindowsIntersectingWithThis(List<Window> windows)
        {
            List<LanreLixFloatingWindow> found = new List<LanreLixFloatingWindow>();

            for (int i = windows.IndexOf(this) + 1; i < windows.Count; i++)
            {
                if (windows[i] != null)
                {
                    if (windows[i] is LanreLixFloatingWindow)
                    {
                        if ((windows[i] != this))
                        {
                            Rect bounds = this.Bounds;
                            bounds.Intersect((windows[i] as LanreLixFloatingWindow).Bounds);

                            // Overlap must exceed one unit in both directions, so windows that
                            // only touch are ignored; windows without overlap give Rect.Empty,
                            // whose negative infinite size fails the test.
                            if (bounds.Height > 1 && bounds.Width > 1)
                            {
                                found.Add(windows[i] as LanreLixFloatingWindow);
                            }
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Unlike FindFloatingWindowsIntersectingWithThis, z-order is ignored and any overlapping
        /// or edge-touching floating window counts.
        /// </summary>
        private static List<LanreLixFloatingWindow> FindFloatingWindowsIntersectingWithRect(Rect intersectingRect, IEnumerable<Window> windows)
        {
            List<LanreLixFloatingWindow> found = new List<LanreLixFloatingWindow>();

            foreach (Window win in windows)
            {
                if (win != null && win is LanreLixFloatingWindow && intersectingRect.IntersectsWith((win as LanreLixFloatingWindow).Bounds))
                {
                    found.Add(win as LanreLixFloatingWindow);
                }
            }

            return found;
        }

        /// <summary>
        /// Sorting top to bottom lets each blurring window find the floating windows beneath it;
        /// only loaded windows that blur are refreshed, each receiving the whole sorted list.
        /// </summary>
        private static void RefreshAllBackgroundBlurring()
        {
            List<Window> windows = LanreLixWin32Helper.SortWindowsTopToBottom(Application.Current.Windows.Cast<Window>());

            for (int i = 0; i < windows.Count; i++)
            {
                LanreLixFloatingWindow window = windows[i] as LanreLixFloatingWindow;

                if (window != null && window.HasBlurredBackground && window.IsLoaded)
                {
                    window.RefreshBackgroundBlurring(windows);
                }
            }
        }

        /// <summary>
        /// Keeps the blur layer's Sources in step with the transparent content of the intersecting
        /// floating windows beneath this one.
        /// </summary>
        private void RefreshBackgroundBlurring(List<Window> windows)
        {
            List<LanreLixFloatingWindow> intersectingFloatingWindows = this.FindFloatingWindowsIntersectingWithThis(windows);

            if (this.HasBlurredBackground && _partBlurLayer != null)
            {
                if (intersectingFloatingWindows.Count > 0)
                {
                    if (_partBlurLayer.Sources != null)
                    {
                        if (_partBlurLayer.Sources.Count > 0)
                        {
                            // Only the first entry and the count are compared with the current
                            // set; a difference rebuilds the list, e.g. sources [A] with windows
                            // [A,B] differ in count and are rebuilt as [A,B].
                            if (_partBlurLayer.Sources[0].SourceFrameworkElement != intersectingFloatingWindows[0]._partTransparentContent || _partBlurLayer.Sources.Count != intersectingFloatingWindows.Count)
                            {
                                while (_partBlurLayer.Sources.Count > 0)
                                {
                                    // Each entry is emptied before removal, the same way the
                                    // branch without intersections handles it, and removal goes
                                    // from index 0 until the list is empty.
                                    _partBlurLayer.Sources[0].SourceFrameworkElement = null;
                                    _partBlurLayer.Sources.RemoveAt(0);
                                }

                                foreach (LanreLixFloatingWindow win in intersectingFloatingWindows)
                                {
                                    // Every source wraps another window's transparent content
                                    // grid, with the same remaining constructor arguments for
                                    // each.
                                    _partBlurLayer.Sources.Add(new LanreLixEffectSource(win._partTransparentContent, 1, null, Visibility.Visible));
                                }
                            }
                            else
                            {
                                // Same set of sources: the layer is only told to redraw instead of
                                // rebuilding its list.
                                _partBlurLayer.SetCurrentValue(SiEffects.Behavior.LanreLixEffectLayer.ForceRefreshProperty, true);
                            }
                        }
                        else
                        {
                            foreach (LanreLixFloatingWindow win in intersectingFloatingWindows)
                            {
                                _partBlurLayer.Sources.Add(new LanreLixEffectSource(win._partTransparentContent, 1, null, Visibility.Visible));
                            }
                        }
                    }
                    else
                    {
                        // No collection yet: build one and assign it with SetCurrentValue so a
                        // binding on Sources is kept.
                        ObservableCollection<LanreLixEffectSource> sources = new ObservableCollection<LanreLixEffectSource>();
                        foreach (LanreLixFloatingWindow win in intersectingFloatingWindows)
                        {
                            sources.Add(new LanreLixEffectSource(win._partTransparentContent, 1, null, Visibility.Visible));
                        }

                        _partBlurLayer.SetCurrentValue(SiEffects.Behavior.LanreLixEffectLayer.SourcesProperty, sources);
                    }
                }
                else
                {
                    //Falls noch LanreLixEffectSource-Objekte in der Liste enthalten sind, diese vor dem Entfernen auf den SourceFrameworkElement-Wert null setzen (Damit ein Besonderer Effekt seinen Fade-Out-Effekt starten kann)
                    if (_partBlurLayer.Sources != null)
                    {
                        while (_partBlurLayer.Sources.Count > 0)
                        {
                            _partBlurLayer.Sources[0].SourceFrameworkElement = null;
                            _partBlurLayer.Sources.RemoveAt(0);
                        }
                    }

                    // Forces a redraw once all sources are gone, also when Sources was null.
                    _partBlurLayer.SetCurrentValue(SiEffects.Behavior.LanreLixEffectLayer.ForceRefreshProperty, true);
                }
            }

        }

        #endregion

        #region HeaderElement-Zugriffe

        /// <summary>
        /// The flag and the null check make repeated calls harmless; OnApplyTemplate calls this
        /// once the header has been found.
        /// </summary>
        private void RegisterForHeaderEvents()
        {
            if (!_isHeaderHandlerRegistered && _headerElement != null)
            {
                _headerElement.MouseMove += HeaderElement_MouseMove;
                _isHeaderHandlerRegistered = true;
            }
        }

        private void UnregisterFromHeaderEvents()
        {
            if (_isHeaderHandlerRegistered && _headerElement != null)
            {
                _headerElement.MouseMove -= HeaderElement_MouseMove;
                _isHeaderHandlerRegistered = false;
            }
        }

        #endregion

        /// <summary>
        /// Only the first call takes effect: a null cache marks blurring as not suspended, and
        /// nothing is cached when blurring is already off.
        /// </summary>
        private void DisableBlurring()
        {
            if (_hasBlurredBackgroundCached == null && HasBlurredBackground == true)
            {
                _hasBlurredBackgroundCached = HasBlurredBackground;
                SetCurrentValue(HasBlurredBackgroundProperty, false);
            }
        }

        /// <summary>
        /// Restores the cached value only if DisableBlurring actually switched blurring off, then
        /// clears the cache for the next drag.
        /// </summary>
        private void ResetBlurring()
        {
            if (_hasBlurredBackgroundCached != null)
            {
                SetCurrentValue(HasBlurredBackgroundProperty, _hasBlurredBackgroundCached.Value);
                _hasBlurredBackgroundCached = null;
            }
        }

        /// <summary>
        /// The HwndSource exists only from this point on, so the message hook is installed here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            if (source != null)
            {
                //Hook into the Win32 message stream
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            #region Remove last to prevent strange errors
            // The base runs first so a handler that cancels closing keeps the hook in place; only
            // a close that proceeds removes it.
            base.OnClosing(e);

            if (e.Cancel == false)
            {
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null)
                {
                    source.RemoveHook(WndProc);
                }
            }
            #endregion
        }

        /// <summary>
        /// Maximized and minimized are undone at once, so the window stays in Normal state; the
        /// assignment raises StateChanged again, which then finds Normal and stops, and a confined
        /// window is put back over its owner.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            if (this.WindowState != WindowState.Normal)
            {
                this.WindowState = WindowState.Normal;

                if (!CanBeMovedOutsideOwnerWindow)
                {
                    EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
                }
            }
        }

        /// <summary>
        /// Every position change, including those made by this class, clamps a confined window into
        /// the owner, refreshes all blurring when this window blurs, and republishes
        /// IsOverOwnerWindow.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            if (!CanBeMovedOutsideOwnerWindow)
            {
                EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
            }

            if(this.HasBlurredBackground == true)
            {
                RefreshAllBackgroundBlurring();
            }

            UpdateIsOverOwnerWindow();
        }

        /// <summary>
        /// Resolves all template parts; any of them may be missing, in which case the related
        /// thumb, header dragging or blurring stays inactive.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            GetResizeThumbAndRegisterEvents("PART_TopLeftResizeThumb", ref _topLeftResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_TopResizeThumb", ref _topResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_TopRightResizeThumb", ref _topRightResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_LeftResizeThumb", ref _leftResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_RightResizeThumb", ref _rightResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_BottomLeftResizeThumb", ref _bottomLeftResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_BottomResizeThumb", ref _bottomResizeThumb);
            GetResizeThumbAndRegisterEvents("PART_BottomRightResizeThumb", ref _bottomRightResizeThumb);

            _headerElement = this.GetTemplateChild(PART_Header) as FrameworkElement;
            if (_headerElement != null)
            {
                RegisterForHeaderEvents();
            }

            // The blur layer receives its sources in RefreshBackgroundBlurring, and the
            // transparent content grid is what other floating windows use as their blur source.
            _partBlurLayer = this.GetTemplateChild(PART_BlurLayer) as LanreLixManagedEffectLayerPresenterCrystalBlurEffect;

            _partTransparentContent = this.GetTemplateChild(PART_TransparentContent) as Grid;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // When min and max are equal in both dimensions the window cannot be resized, e.g.
            // MinWidth = MaxWidth = 400 and MinHeight = MaxHeight = 300 sets NoResize; any other
            // combination restores CanResize.
            if (e.Property == MaxWidthProperty ||
                e.Property == MinWidthProperty ||
                e.Property == MaxHeightProperty ||
                e.Property == MinHeightProperty)
            {
                if (this.MaxWidth == this.MinWidth && this.MaxHeight == this.MinHeight)
                {
                    this.ResizeMode = ResizeMode.NoResize;
                }
                else
                {
                    if (this.ResizeMode != ResizeMode.CanResize)
                    {
                        this.ResizeMode = ResizeMode.CanResize;
                    }
                }
            }
        }

        protected void ResizeToContent()
        {
            #region Measure vs updateBounds Section
            // Acts only on the first visual child and only when it is visible; otherwise the size
            // stays unchanged.
            if (this.VisualChildrenCount > 0)
            {
                UIElement userControl = this.GetVisualChild(0) as UIElement;

                if (userControl != null)
                {
                    if (userControl.IsVisible)
                    {
                        // Measures with the largest size the limits allow, i.e. unbounded space
                        // while MaxWidth and MaxHeight keep their infinite defaults.
                        userControl.Measure(new System.Windows.Size(Math.Max(this.MinWidth, this.MaxWidth), Math.Max(this.MinHeight, this.MaxHeight)));

                        // Clamps the desired size into the min/max range. Example: MinWidth 200,
                        // MaxWidth 800 and desired width 950 gives Width 800, while desired width
                        // 120 gives 200.
                        Size newSize = new System.Windows.Size(Math.Max(this.MinWidth, Math.Min(this.MaxWidth, userControl.DesiredSize.Width)),
                                                            Math.Max(this.MinHeight, Math.Min(this.MaxHeight, userControl.DesiredSize.Height)));
                        this.Width = newSize.Width;
                        this.Height = newSize.Height;
                    }
                }
            }
            #endregion
        }

        #endregion
    }
}
