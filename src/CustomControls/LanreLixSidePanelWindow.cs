/*
 * Implements a side-panel window that floats freely or docks into drop areas of its owner.
 * Elements register as drop areas through an attached string property and are kept in one static
 * weak list shared by all panels. While the panel moves, each location change marks the
 * overlapping drop elements as dockable or non-dockable targets and raises a dock preview.
 * Releasing the mouse over a matching element raises DockRequested, and the handler's answer sets
 * IsDocked. Pressing the header of a docked panel and moving the pointer undocks it. Size changes
 * go through one coalesced Background-priority update that applies UserDefinedSize when docked,
 * FloatingSize when floating, or otherwise sizes to content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using SiEffects;

namespace FenraNo.CustomControls
{
  public class LanreLixSidePanelWindow : LanreLixFloatingWindow, SiIDockable
  {
    #region constants

    /// <summary>
    /// This is the distance the pointer must travel, measured from the header press point relative
    /// to the window, before a docked panel undocks. The comparison is strict, so a move of exactly
    /// 1.0 is not enough.
    /// </summary>
    private const double _mouseDragDistanceForUndock = 1.0;
    private const DispatcherPriority _updateSizePriority = DispatcherPriority.Background;

    #endregion

    #region members

    /// <summary>
    /// Holds the header press point relative to the window. It is cleared by the next mouse move
    /// made with the left button up, and only a non-null value allows a move to undock the panel.
    /// </summary>
    private Point? _initialMouseLocation;
    /// <summary>
    /// Raised while FloatingLocation pushes its value into Left and Top, so that OnLocationChanged
    /// does not write the same point straight back into FloatingLocation.
    /// </summary>
    private bool _ignoreLocationChanged;
    /// <summary>
    /// Set by a docked user resize to swallow the next real render size change instead of raising
    /// DockableSizeChanged. It stays set until a size change with differing sizes actually arrives.
    /// </summary>
    private bool _ignoreSizeChanged;
    /// <summary>
    /// True from the moment a header drag undocks the panel until that drag ends. While it is set,
    /// the undock itself and RemeasureChildTrigger coercions do not queue a size update.
    /// </summary>
    private bool _isUndocking;
    /// <summary>
    /// Holds the MinHeight in effect when the panel docked, because docking forces MinHeight to 0.
    /// It is restored on undock and stays null until the first dock.
    /// </summary>
    private double? _floatingMinHeight;
    /// <summary>
    /// Caches the child's DesiredSize, measured against the window's maximum bounds. The default
    /// 0x0 is treated as not measured yet by GetDesiredSize.
    /// </summary>
    private Size _childDesiredMaxSize;
    /// <summary>
    /// True while a queued UpdateSize(true) is pending, so that repeated requests put only one
    /// callback on the dispatcher.
    /// </summary>
    private bool _isUpdateSizeQueued;
    /// <summary>
    /// True while a queued child remeasure is pending. It coalesces bursts of
    /// OnChildDesiredSizeChanged into one UpdateMaxChildDesiredSize call.
    /// </summary>
    private bool _isRefreshChildMaxDesiredSizeQueued;

    /// <summary>
    /// Shared by every side panel. Weak references keep registration from holding elements alive,
    /// and entries whose targets are gone stay in the list but are skipped by TryGetTarget.
    /// </summary>
    private static readonly List<WeakReference<FrameworkElement>> _dockAreaDropElements = new List<WeakReference<FrameworkElement>>();

    #endregion

    #region dependency properties

    public static readonly DependencyProperty
      IsDockedProperty;

    /// <summary>
    /// Gibt an, ob dieses <c>SidePanelwindow</c> gedockt ist oder nicht.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt an, ob dieses <c>SidePanelwindow</c> gedockt ist oder nicht.")]
    public bool IsDocked
    {
      get { return (bool)GetValue(IsDockedProperty); }
      set { SetValue(IsDockedProperty, value); }
    }
    private static void IsDockedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var sidePanelWindow = sender as LanreLixSidePanelWindow;
      if (sidePanelWindow != null && args.NewValue != null)
      {
        // Docking turns off automatic on-screen placement and left/right resizing, while
        // top/bottom resizing keeps whatever value it has. It also saves MinHeight and drops it to
        // 0. SetCurrentValue leaves any bindings on these properties in place.
        bool isDocked = (bool)args.NewValue;

        sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsAutomaticOnScreenPlacementEnabledProperty, !isDocked);

        if (isDocked)
        {
          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsLeftResizingEnabledProperty, false);
          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsRightResizingEnabledProperty, false);

          sidePanelWindow._floatingMinHeight = sidePanelWindow.MinHeight;
          sidePanelWindow.SetCurrentValue(MinHeightProperty, 0.0);

          sidePanelWindow.EnqueueLowPriorityUpdateSize();
        }
        else
        {
          // Undocking forgets the docked position, re-enables all four resize edges and restores
          // the saved MinHeight if one was recorded.
          sidePanelWindow.SetCurrentValue(DockedOffsetProperty, null);

          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsTopResizingEnabledProperty, true);
          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsBottomResizingEnabledProperty, true);
          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsLeftResizingEnabledProperty, true);
          sidePanelWindow.SetCurrentValue(LanreLixFloatingWindow.IsRightResizingEnabledProperty, true);

          if (sidePanelWindow._floatingMinHeight.HasValue)
            sidePanelWindow.SetCurrentValue(MinHeightProperty, sidePanelWindow._floatingMinHeight.Value);

          // During a drag undock no update is queued here. OnDragMoveEnded requests one after the
          // drag.
          if (!sidePanelWindow._isUndocking)
            sidePanelWindow.EnqueueLowPriorityUpdateSize();
        }

        // DockedChanged is raised in both directions, after all the dependent properties above
        // have been adjusted.
        sidePanelWindow.OnDockedChanged();
      }
    }

    public static readonly DependencyProperty
      CanDockProperty;

    /// <summary>
    /// Bestimmt, ob das SidePanelWindow andocken kann.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Bestimmt, ob das SidePanelWindow andocken kann.")]
    public bool CanDock
    {
      get { return (bool)GetValue(CanDockProperty); }
      set { SetValue(CanDockProperty, value); }
    }

    public static readonly DependencyProperty
      FloatingLocationProperty;

    /// <summary>
    /// Die Position des Fensters
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Die Position des Fensters")]
    public Point? FloatingLocation
    {
      get { return (Point?)GetValue(FloatingLocationProperty); }
      set { SetValue(FloatingLocationProperty, value); }
    }
    private static void FloatingLocationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var sidePanelWindow = sender as LanreLixSidePanelWindow;
      if (sidePanelWindow != null && args.NewValue != null)
      {
        var newLocation = (Point?)args.NewValue;

        if (newLocation.HasValue)
        {
          // A null location leaves the window where it is. The guard keeps OnLocationChanged from
          // echoing this move back into FloatingLocation.
          sidePanelWindow._ignoreLocationChanged = true;
          sidePanelWindow.SetLocation(newLocation.Value);
          sidePanelWindow._ignoreLocationChanged = false;
        }
      }
    }

    public static readonly DependencyProperty
      DockedOffsetProperty;

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt mit einem Wert zwischen 0 und 1 an, an welcher Stelle/Höhe im DockPanel das SidePanel gedockt ist.")]
    public double? DockedOffset
    {
      get { return (double?)GetValue(DockedOffsetProperty); }
      set { SetValue(DockedOffsetProperty, value); }
    }
    private static void DockedOffsetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var panel = sender as LanreLixSidePanelWindow;
      if (panel != null)
      {
        double? offset = (double?)args.NewValue;
        // The offset value is not used here. The callback only relays the change, and handlers
        // read DockedOffset themselves.
        if (panel.DockOffsetChanged != null)
          panel.DockOffsetChanged(panel, EventArgs.Empty);
      }
    }

    public static readonly DependencyProperty
      UserDefinedSizeProperty;

    /// <summary>
    /// Gibt die vom Benutzer für das Fenster eingestellte Größe an.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt die vom Benutzer für das Fenster eingestellte Größe an.")]
    public Size? UserDefinedSize
    {
      get { return (Size?)GetValue(UserDefinedSizeProperty); }
      set { SetValue(UserDefinedSizeProperty, value); }
    }
    private static void UserDefinedSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var sidePanelWindow = sender as LanreLixSidePanelWindow;
      if (sidePanelWindow != null)
      {
        var newValue = (Size?)args.NewValue;
        // A non-null size is applied at once in either mode. Clearing it re-sizes only a docked
        // panel, through the queued update, which then falls back to ResizeToContent because no
        // UserDefinedSize remains.
        if (newValue.HasValue)
        {
          sidePanelWindow.SetSize(newValue.Value);
        }
        else
        {
          if (sidePanelWindow.IsDocked)
            sidePanelWindow.UpdateSize();
        }
      }
    }

    public static readonly DependencyProperty
      FloatingSizeProperty;

    /// <summary>
    /// Gibt eine vorgegebene Größe für das SidePanel-Fenster an
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt eine vorgegebene Größe für das SidePanel-Fenster an")]
    public Size? FloatingSize
    {
      get { return (Size?)GetValue(FloatingSizeProperty); }
      set { SetValue(FloatingSizeProperty, value); }
    }
    private static void FloatingSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var sidePanelWindow = sender as LanreLixSidePanelWindow;
      if (sidePanelWindow != null)
      {
        var newValue = (Size?)args.NewValue;
        // FloatingSize is ignored while docked. Clearing it while floating queues an update that
        // sizes the window to its content.
        if (!sidePanelWindow.IsDocked)
        {
          if (newValue.HasValue)
          {
            sidePanelWindow.SetSize(newValue.Value);
          }
          else
          {
            sidePanelWindow.UpdateSize();
          }
        }
      }
    }

    public static readonly DependencyProperty
      PossibleDockAreasProperty;
    /// <summary>
    /// Lists area names separated by commas, semicolons or spaces. A drop element matches when its
    /// IsDockAreaDropElementFor value equals one of these names exactly, so "Left;Right" matches
    /// "Right" but not "right".
    /// </summary>
    public string PossibleDockAreas
    {
      get { return (string)GetValue(PossibleDockAreasProperty); }
      set { SetValue(PossibleDockAreasProperty, value); }
    }

    public static readonly DependencyProperty
      IsDockAreaDropElementForProperty;
    public static string GetIsDockAreaDropElementFor(DependencyObject obj)
    {
      return (string)obj.GetValue(IsDockAreaDropElementForProperty);
    }
    public static void SetIsDockAreaDropElementFor(DependencyObject obj, string value)
    {
      obj.SetValue(IsDockAreaDropElementForProperty, value);
    }
    private static void IsDockAreaDropElementForPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var element = sender as FrameworkElement;
      if (element != null && args.NewValue is string)
      {
        var newValue = (string)args.NewValue;
        // Only string values are handled, so setting null changes nothing here, while an empty or
        // whitespace string unregisters the element. Each non-blank value adds a new entry, so an
        // element set twice is listed twice.
        if (!String.IsNullOrWhiteSpace(newValue))
        {
          _dockAreaDropElements.Add(new WeakReference<FrameworkElement>(element));
        }
        else
        {
          WeakReference<FrameworkElement> refToRemove = null;
          foreach (var weakRef in _dockAreaDropElements)
          {
            FrameworkElement target;
            if (weakRef.TryGetTarget(out target) && target == element)
            {
              refToRemove = weakRef;
              break;
            }
          }
          // Only the first live entry for the element is removed. If none exists, Remove(null)
          // finds nothing and the list is unchanged.
          _dockAreaDropElements.Remove(refToRemove);
        }
      }
    }

    /// <summary>
    /// Read-only attached flag set on a drop element while a moving panel overlaps it and the
    /// element's area is in the panel's PossibleDockAreas.
    /// </summary>
    public static readonly DependencyProperty
      IsDockableSidePanelWindowOverProperty;
    private static readonly DependencyPropertyKey
      IsDockableSidePanelWindowOverPropertyKey;
    public static bool GetIsDockableSidePanelWindowOver(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsDockableSidePanelWindowOverProperty);
    }
    private static void SetIsDockableSidePanelWindowOver(DependencyObject obj, bool value)
    {
      obj.SetValue(IsDockableSidePanelWindowOverPropertyKey, value);
    }

    /// <summary>
    /// The counterpart flag, set while a moving panel overlaps a drop element whose area does not
    /// match.
    /// </summary>
    public static readonly DependencyProperty
      IsNonDockableSidePanelWindowOverProperty;
    private static readonly DependencyPropertyKey
      _IsNonDockableSidePanelWindowOverPropertyKey;
    public static bool GetIsNonDockableSidePanelWindowOver(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsNonDockableSidePanelWindowOverProperty);
    }
    private static void SetIsNonDockableSidePanelWindowOver(DependencyObject obj, bool value)
    {
      obj.SetValue(_IsNonDockableSidePanelWindowOverPropertyKey, value);
    }

    public new static readonly DependencyProperty
      RemeasureChildTriggerProperty;

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Bei jeder Änderung an dieser Property wird für den Inhalt erneut ein Measure() aufgerufen.")]
    public new bool RemeasureChildTrigger
    {
      get { return (bool)GetValue(RemeasureChildTriggerProperty); }
      set { SetValue(RemeasureChildTriggerProperty, value); }
    }

    /// <summary>
    /// The coercion callback serves only as a hook: every coercion queues a size update unless an
    /// undock drag is running. The value itself always passes through unchanged.
    /// </summary>
    private static object RemeasureChildTriggerCoerceValue(DependencyObject sender, object baseValue)
    {
      var sidePanelWindow = sender as LanreLixSidePanelWindow;
      if (sidePanelWindow != null && !sidePanelWindow._isUndocking)
      {
        sidePanelWindow.EnqueueLowPriorityUpdateSize();
      }
      return baseValue;
    }

    #endregion

    #region events

    public event EventHandler<LanreLixEventArgs<bool>> DockRequested;
    private void OnDockRequested(bool forceEvent = false)
    {
      // Raised only when the panel can dock, has a subscriber, and is floating or forceEvent is
      // true. The args start as true, and the handler may set Data to false to refuse; IsDocked is
      // then set with SetValue to whatever Data holds.
      if (this.CanDock && (DockRequested != null) && ((!this.IsDocked) || forceEvent))
      {
        var dockDataArgs = new LanreLixEventArgs<bool>(true);
        DockRequested(this, dockDataArgs);
        this.IsDocked = dockDataArgs.Data;
      }
    }

    public event EventHandler<bool> DockPreviewRequested;
    private void OnDockPreviewRequested(bool isPreviewActive)
    {
      // Called after every location change with whether any overlapping drop element matches. It
      // reaches subscribers only while a floating, dockable panel is moving.
      if (this.CanDock && (DockPreviewRequested != null) && (!this.IsDocked) && this.IsMoving)
      {
        DockPreviewRequested(this, isPreviewActive);
      }
    }

    public event EventHandler DockedChanged;
    private void OnDockedChanged()
    {
      if (DockedChanged != null)
        DockedChanged(this, null);
    }

    public event EventHandler DockOffsetChanged;

    public event EventHandler DockableSizeChanged;
    protected virtual void OnDockableSizeChanged()
    {
      if (this.DockableSizeChanged != null)
        this.DockableSizeChanged(this, EventArgs.Empty);
    }

    public event EventHandler DockableDesiredSizeChanged;
    protected virtual void OnDockableDesiredSizeChanged()
    {
      if (this.DockableDesiredSizeChanged != null)
        this.DockableDesiredSizeChanged(this, EventArgs.Empty);
    }

    public event EventHandler<LanreLixEventArgs<Rect>> UserDefinedSizeChanged;
    /// <summary>
    /// Wird aufgerufen, wenn sich die Größe des Fenster geändert hat, nachdem der Benutzer das Fenster größer bzw. kleiner gezogen hat.
    /// </summary>
    private Rect OnUserDefinedSizeChanged(Rect newBounds)
    {
      // Handlers may replace the bounds through Data, and the value left there is returned.
      // Without subscribers the bounds come back unchanged.
      Rect result = newBounds;

      if (UserDefinedSizeChanged != null)
      {
        var arg = new LanreLixEventArgs<Rect>(newBounds);
        UserDefinedSizeChanged(this, arg);
        result = arg.Data;
      }

      return result;
    }

    #endregion

    #region con-/destructors

    /// <summary>
    /// Registers every property once per type. CanDock defaults to true and IsDocked to false, and
    /// both overlap flags are read-only attached properties writable only through their keys.
    /// </summary>
    static LanreLixSidePanelWindow()
    {
      IsDockedProperty = DependencyProperty.Register("IsDocked", typeof(bool), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(false, IsDockedPropertyChanged));

      CanDockProperty = DependencyProperty.Register("CanDock", typeof(bool), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(true));

      FloatingLocationProperty = DependencyProperty.Register("FloatingLocation", typeof(Point?), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null, FloatingLocationPropertyChanged));

      DockedOffsetProperty = DependencyProperty.Register("DockedOffset", typeof(double?), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null, DockedOffsetPropertyChanged));

      UserDefinedSizeProperty = DependencyProperty.Register("UserDefinedSize", typeof(Size?), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null, UserDefinedSizePropertyChanged));
      FloatingSizeProperty = DependencyProperty.Register("FloatingSize", typeof(Size?), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null, FloatingSizePropertyChanged));

      PossibleDockAreasProperty = DependencyProperty.Register("PossibleDockAreas", typeof(string), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null));
      IsDockAreaDropElementForProperty = DependencyProperty.RegisterAttached("IsDockAreaDropElementFor", typeof(string), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(null, IsDockAreaDropElementForPropertyChanged));

      IsDockableSidePanelWindowOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsDockableSidePanelWindowOver", typeof(bool), typeof(LanreLixSidePanelWindow), new PropertyMetadata(false));
      IsDockableSidePanelWindowOverProperty = IsDockableSidePanelWindowOverPropertyKey.DependencyProperty;
      _IsNonDockableSidePanelWindowOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsNonDockableSidePanelWindowOver", typeof(bool), typeof(LanreLixSidePanelWindow), new PropertyMetadata(false));
      IsNonDockableSidePanelWindowOverProperty = _IsNonDockableSidePanelWindowOverPropertyKey.DependencyProperty;

      RemeasureChildTriggerProperty = DependencyProperty.Register("RemeasureChildTrigger", typeof(bool), typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(false, null, RemeasureChildTriggerCoerceValue));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixSidePanelWindow), new FrameworkPropertyMetadata(typeof(LanreLixSidePanelWindow)));
    }

    public LanreLixSidePanelWindow()
    {
      // On load, a panel that is already docked raises DockRequested again with forceEvent, so
      // that a handler sees the docked state.
      this.Loaded += LanreLixSidePanelWindow_Loaded;
    }

    #endregion

    #region methods

    public void SetSize(double? width, double? height)
    {
      // Each dimension is set independently, and only when given, finite, not NaN and different
      // from the current actual size. For example, SetSize(300, null) on a 250-wide window changes
      // only Width.
      if (width.HasValue && !width.Value.Equals(ActualWidth) && !double.IsInfinity(width.Value) && !double.IsNaN(width.Value))
      {
        Width = width.Value;
      }

      if (height.HasValue && !height.Value.Equals(ActualHeight) && !double.IsInfinity(height.Value) && !double.IsNaN(height.Value))
      {
        Height = height.Value;
      }
    }

    public void SetSize(Size s)
    {
      SetSize(s.Width, s.Height);
    }

    public void SetLocation(double? x, double? y)
    {
      // The same per-axis rule applies to Left and Top, so SetLocation(null, 40) moves only
      // vertically.
      if (x.HasValue && !double.IsInfinity(x.Value) && !(double.IsNaN(x.Value)) && !(x.Equals(this.Left)))
      {
        this.Left = x.Value;
      }

      if (y.HasValue && !double.IsInfinity(y.Value) && !double.IsNaN(y.Value) && !(y.Equals(this.Top)))
      {
        this.Top = y.Value;
      }
    }

    public void SetLocation(Point p)
    {
      SetLocation(p.X, p.Y);
    }

    public void SetBounds(Rect r)
    {
      SetLocation(r.Location.X, r.Location.Y);
      SetSize(r.Size.Width, r.Size.Height);
    }

    public Rect GetBounds()
    {
      // A hidden window reports Rect.Empty, which Rect.Contains never accepts, so a hidden
      // floating panel counts as not over its owner.
      Rect result = Rect.Empty;
      if (IsVisible)
      {
        result = new Rect(Left, Top, ActualWidth, ActualHeight);
      }
      return result;
    }

    public void UpdateSize()
    {
      EnqueueLowPriorityUpdateSize();
    }

    public Size GetDesiredSize()
    {
      // The child is measured lazily when nothing is cached yet. If measuring is impossible,
      // because there is no DataContext or the child is hidden, the result stays 0x0.
      if (_childDesiredMaxSize.IsEmpty || _childDesiredMaxSize.Equals(default(Size)))
        UpdateMaxChildDesiredSize();

      return _childDesiredMaxSize;
    }

    #endregion

    #region overrides

    protected override bool OnDragMoveBegin()
    {
      base.OnDragMoveBegin();
      // The result is false while docked whatever the base returns. A docked panel is first
      // undocked by OnPreviewMouseMove.
      return !IsDocked;
    }
    protected override void OnDragMoveEnded()
    {
      // Docking is tried before the undock flag is cleared and before the base call. The size
      // update is requested last and is dropped if IsInDragMove is still true at that point.
      DockIfPossible();

      if (_isUndocking)
        _isUndocking = false;

      base.OnDragMoveEnded();

      EnqueueLowPriorityUpdateSize();
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);

      if (IsMouseOverHeader)
      {
        // Only presses on the header arm the undock gesture.
        _initialMouseLocation = Mouse.GetPosition(this);
      }
    }
    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (e.LeftButton == MouseButtonState.Pressed)
      {
        // For example, a press at (10, 5) followed by a move to (10.6, 5.9) gives a distance of
        // √1.17 ≈ 1.08, which exceeds 1, so the panel undocks. _isUndocking is set first so that
        // IsDockedPropertyChanged skips queuing a resize.
        if (IsDocked && _initialMouseLocation.HasValue && Point.Subtract(e.GetPosition(this), _initialMouseLocation.Value).Length > _mouseDragDistanceForUndock)
        {
          _isUndocking = true;
          this.SetCurrentValue(IsDockedProperty, false);
        }
      }
      else if (_initialMouseLocation.HasValue)
      {
        // Once the button is up, the press point is forgotten and further moves cannot undock the
        // panel.
        _initialMouseLocation = null;
      }
    }

    protected override Rect OnUserResize(Rect newBounds)
    {
      var result = base.OnUserResize(newBounds);

      // When docked, one DockableSizeChanged is suppressed, handlers may adjust the bounds, and
      // the adjusted rect is both stored in UserDefinedSize and returned. When floating, the
      // requested size goes to FloatingSize and the base result is returned.
      if (IsDocked)
      {
        _ignoreSizeChanged = true;
        result = OnUserDefinedSizeChanged(newBounds);
        this.SetCurrentValue(UserDefinedSizeProperty, result.Size);
      }
      else
      {
        this.SetCurrentValue(FloatingSizeProperty, newBounds.Size);
      }

      return result;
    }
    protected override void OnUserSizeReset()
    {
      base.OnUserSizeReset();
      // Only the size for the current mode is cleared, so the queued update falls back to content
      // size while the other mode's size is kept.
      if (IsDocked)
      {
        base.SetCurrentValue(UserDefinedSizeProperty, null);
      }
      else
      {
        base.SetCurrentValue(FloatingSizeProperty, null);
      }
      UpdateSize();
    }
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);

      // Only real size changes count, and a change that follows a docked user resize is swallowed
      // once.
      if (!sizeInfo.NewSize.Equals(sizeInfo.PreviousSize))
      {
        if (!_ignoreSizeChanged)
        {
          OnDockableSizeChanged();
        }
        else
        {
          _ignoreSizeChanged = false;
        }
      }
    }

    protected override void OnLocationChanged(EventArgs e)
    {
      base.OnLocationChanged(e);

      // Every move, docked or floating, is recorded as FloatingLocation unless the move came from
      // that property. Drop element flags are then refreshed.
      if (!_ignoreLocationChanged)
      {
        this.SetCurrentValue(FloatingLocationProperty, new Point(Left, Top));
      }

      UpdateDropElements();
    }

    protected override void OnChildDesiredSizeChanged(UIElement child)
    {
      // Hidden children are ignored, including the base notification. Visible ones trigger at most
      // one pending Background remeasure.
      if (child.IsVisible)
      {
        base.OnChildDesiredSizeChanged(child);

        if (!_isRefreshChildMaxDesiredSizeQueued)
        {
          this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => { _isRefreshChildMaxDesiredSizeQueued = false; UpdateMaxChildDesiredSize(); }));
          _isRefreshChildMaxDesiredSizeQueued = true;
        }
      }
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);

      EnqueueLowPriorityUpdateSize();
    }

    protected override void UpdateIsOverOwnerWindow()
    {
      if (Owner != null)
      {
        // A docked panel always counts as over its owner. A floating one counts only when its
        // whole bounds lie inside the owner's bounds.
        SetIsOverOwnerWindow(this, IsDocked || LanreLixWindowService.GetBounds(Owner).Contains(GetBounds()));
      }
    }

    #endregion

    #region Hilfsmethoden

    /// <summary>
    /// Enumeration is lazy, so overlap is tested at iteration time, and only live registered
    /// elements are checked.
    /// </summary>
    IEnumerable<FrameworkElement> GetDropElementsUnderThisWindow()
    {
      foreach(var weakRef in _dockAreaDropElements)
      {
        FrameworkElement dropElement;
        if (weakRef.TryGetTarget(out dropElement))
        {
          if (IsElementUnderThisWindow(dropElement))
            yield return dropElement;
        }
      }
    }

    bool IsMatchingDropElement(FrameworkElement dropElement)
    {
      bool match = false;

      // An empty or blank PossibleDockAreas means no element ever matches.
      var possibleDockAreas = GetPossibleDockAreas();
      if (possibleDockAreas != null && possibleDockAreas.Any())
      {
        var dropFor = GetIsDockAreaDropElementFor(dropElement);
        if (possibleDockAreas.Contains(dropFor))
          match = true;
      }

      return match;
    }

    IEnumerable<string> GetPossibleDockAreas()
    {
      IEnumerable<string> result = new List<string>();
      if (!string.IsNullOrWhiteSpace(this.PossibleDockAreas))
      {
        // RemoveEmptyEntries drops the gaps between separators, so "Left, Right" yields exactly
        // "Left" and "Right".
        result = this.PossibleDockAreas.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
      }
      return result;
    }

    void UpdateDropElements()
    {
      bool isMatchAvailable = false;

      // Every live element is visited. Its flags are set only while the panel moves and overlaps
      // it, and are reset otherwise, which also clears them after a drag stops.
      foreach (var weakRef in _dockAreaDropElements)
      {
        FrameworkElement dropElement;
        if (weakRef.TryGetTarget(out dropElement))
        {
          if (IsElementUnderThisWindow(dropElement) && IsMoving)
          {
            bool isMatch = IsMatchingDropElement(dropElement);
            SetIsDockableSidePanelWindowOver(dropElement, isMatch);
            SetIsNonDockableSidePanelWindowOver(dropElement, !isMatch);
            if (!isMatchAvailable && isMatch)
            {
              isMatchAvailable = isMatch;
            }
          }
          else
          {
            SetIsDockableSidePanelWindowOver(dropElement, false);
            SetIsNonDockableSidePanelWindowOver(dropElement, false);
          }
        }
      }

      OnDockPreviewRequested(isMatchAvailable);
    }

    bool IsElementUnderThisWindow(FrameworkElement element)
    {
      // An element not connected to a presentation source cannot be mapped to screen coordinates,
      // because PointToScreen throws for it. Such an element therefore counts as not under the
      // window.
      if (PresentationSource.FromVisual(element) == null)
        return false;

      // The screen position is in pixels and is divided by the system DPI factors so that it
      // shares units with ActualWidth and ActualHeight. For example, with a factor of 1.5, (300,
      // 150) becomes (200, 100).
      Point elementPosOnScreen = element.PointToScreen(new Point(0.0, 0.0));
      elementPosOnScreen.X /= LanreLixEffectsHelper.SystemDpiFactors.X;
      elementPosOnScreen.Y /= LanreLixEffectsHelper.SystemDpiFactors.Y;

      Size elementSizeOnScreen = new Size(element.ActualWidth, element.ActualHeight);

      Rect rectOfElement = new Rect(elementPosOnScreen, elementSizeOnScreen);
      var thisBounds = Bounds;
      // A window with zero width or height never overlaps anything.
      bool result = thisBounds.Width > 0.0 && thisBounds.Height > 0.0 && rectOfElement.IntersectsWith(thisBounds);

      return result;
    }
    void DockIfPossible()
    {
      // Docking is attempted only once the left button is up. Every overlapping element then has
      // its flag cleared, and each matching one calls OnDockRequested, which does nothing once the
      // panel is docked unless forced.
      if (Mouse.LeftButton == MouseButtonState.Released)
      {
        var dropElementsUnderThis = GetDropElementsUnderThisWindow();
        if (dropElementsUnderThis != null)
        {
          foreach (var element in dropElementsUnderThis)
          {
            if (IsMatchingDropElement(element))
            {
              OnDockRequested();

              SetIsDockableSidePanelWindowOver(element, false);
            }
            else
            {
              SetIsNonDockableSidePanelWindowOver(element, false);
            }
          }
        }
      }
    }

    void UpdateMaxChildDesiredSize()
    {
      if (this.VisualChildrenCount > 0 && this.DataContext != null)
      {
        var child = this.GetVisualChild(0) as UIElement;
        if (child != null && child.IsVisible)
        {
          // Each axis uses the larger of Min and Max, and Max defaults to Infinity. For example,
          // MinWidth 200 with an unset MaxWidth measures with unlimited width.
          child.Measure(new Size(Math.Max(this.MinWidth, this.MaxWidth), Math.Max(this.MinHeight, this.MaxHeight)));
          // Only an actual change updates the cache, queues a resize and raises
          // DockableDesiredSizeChanged.
          if (!_childDesiredMaxSize.Equals(child.DesiredSize))
          {
            _childDesiredMaxSize = child.DesiredSize;
            this.EnqueueLowPriorityUpdateSize();
            this.OnDockableDesiredSizeChanged();
          }
          if (_isRefreshChildMaxDesiredSizeQueued)
            _isRefreshChildMaxDesiredSizeQueued = false;
        }
      }
    }

    void UpdateSize(bool isAfterIdle)
    {
      // Only the queued call clears the pending flag. It does so even when DataContext is null or
      // a drag is running, so later enqueues are not skipped.
      if (isAfterIdle)
        _isUpdateSizeQueued = false;

      if (DataContext != null && !IsInDragMove)
      {
        // An explicit size for the current mode wins. For example, a docked panel with
        // UserDefinedSize 300x400 is set to exactly that, while with no stored size it sizes to
        // content.
        if (IsDocked && UserDefinedSize.HasValue)
          SetSize(UserDefinedSize.Value);
        else if (!IsDocked && FloatingSize.HasValue)
          SetSize(FloatingSize.Value);
        else ResizeToContent();
      }
    }
    void EnqueueLowPriorityUpdateSize()
    {
      // Requests made while a queued update is pending are merged into it. Requests made during a
      // drag move are dropped, not deferred, so code that ends a drag must ask again.
      if (!_isUpdateSizeQueued && !IsInDragMove)
      {
        this.Dispatcher.BeginInvoke(_updateSizePriority, (Action)(() => UpdateSize(true)));
        _isUpdateSizeQueued = true;
      }
    }

    #endregion

    #region Ereignisbehandlungsroutinen

    void LanreLixSidePanelWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // Only a panel that is docked at load time re-raises DockRequested.
      if (IsDocked)
        OnDockRequested(true);
    }

    #endregion

    #region explicit interface implementations

    void SiIDockable.Close()
    {
      // The explicit interface members forward to the window's own Close method and its
      // LocationChanged and Closed events.
      Close();
    }

    event EventHandler SiIDockable.LocationChanged
    {
      add { this.LocationChanged += value; }
      remove { this.LocationChanged -= value; }
    }
    event EventHandler SiIDockable.Closed
    {
      add { this.Closed += value; }
      remove { this.Closed -= value;}
    }

    #endregion
  }
}
