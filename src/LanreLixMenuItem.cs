using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using FenraNo.Manager;

namespace FenraNo
{
  [TemplatePart(Name = "PART_Popup", Type = typeof(FrameworkElement))]
  public class LanreLixMenuItem : MenuItem
  {
    #region Fields

    public static readonly DependencyProperty HasSliderProperty = DependencyProperty.Register("HasSlider", typeof(bool), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsNotSlidingProperty = DependencyProperty.Register("IsNotSliding", typeof(bool), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty AllowSlidingByShortcutProperty = DependencyProperty.Register("AllowSlidingByShortcut", typeof(bool), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty CurrentSliderStateProperty = DependencyProperty.Register("CurrentSliderState", typeof(SiESliderState), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(SiESliderState.Unknown));

    public static readonly DependencyProperty SliderMaximumProperty = DependencyProperty.Register("SliderMaximum", typeof(double), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(1.0));

    public static readonly DependencyProperty SliderMinimumProperty = DependencyProperty.Register("SliderMinimum", typeof(double), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(0.0));

    public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register("SliderValue", typeof(double), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty SliderValueTextProperty = DependencyProperty.Register("SliderValueText", typeof(string), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata());

    public static readonly DependencyProperty SliderUnitProperty = DependencyProperty.Register("SliderUnit", typeof(string), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata("%"));

    public static readonly DependencyProperty SliderPrecisionProperty = DependencyProperty.Register("SliderPrecision", typeof(int), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(0));

    public static readonly DependencyProperty SweepAngleProperty = DependencyProperty.Register("SweepAngle", typeof(double), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(360.0));

    public static readonly DependencyProperty SelectTriggerProperty = DependencyProperty.Register("SelectTrigger", typeof(bool), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(false, SelectTriggerPropertyChanged));

    public static readonly DependencyProperty ButtonCharacteristicsProperty = DependencyProperty.Register("ButtonCharacteristics", typeof(bool), typeof(LanreLixMenuItem), new FrameworkPropertyMetadata(false));

    private Point _mouseDownPosition;
    private Point _lastMouseMovePosition;
    private DispatcherTimer _subMenuOpenTimer;

    #endregion

    #region Properties

    /// <summary>
    /// This property controls, if a slider is available or not.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt einen Wert, der angibt ob ein Slider verfügbar ist oder nicht.")]
    public bool HasSlider
    {
      get
      {
        return (bool)GetValue(HasSliderProperty);
      }
      set
      {
        SetValue(HasSliderProperty, value);
      }
    }

    /// <summary>
    /// This property controls, if the slider is moving or not.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt einen Wert, der angibt ob gerade geslidet wird oder nicht.")]
    public bool IsNotSliding
    {
      get
      {
        return (bool)GetValue(IsNotSlidingProperty);
      }
      private set
      {
        SetValue(IsNotSlidingProperty, value);
      }
    }

    /// <summary>
    /// This property controls, if the slider can be operated with the shortcut keys(UP,DOWN) or not.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt einen Wert, der angibt ob der Slider mit den Pfeiltasten bedient werden darf oder nicht.")]
    public bool AllowSlidingByShortcut
    {
      get
      {
        return (bool)GetValue(AllowSlidingByShortcutProperty);
      }
      set
      {
        SetValue(AllowSlidingByShortcutProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the current status of the slider.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt einen Wert, der angibt ob ein Slider verfügbar ist oder nicht.")]
    public SiESliderState CurrentSliderState
    {
      get
      {
        return (SiESliderState)GetValue(CurrentSliderStateProperty);
      }
      set
      {
        SetValue(CurrentSliderStateProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the maximum value of the slider.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt das Maximum des Sliders. Default ist 1.")]
    public double SliderMaximum
    {
      get
      {
        return (double)GetValue(SliderMaximumProperty);
      }
      set
      {
        SetValue(SliderMaximumProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the minimum value of the slider.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt das Minimum des Sliders. Default ist 0.")]
    public double SliderMinimum
    {
      get
      {
        return (double)GetValue(SliderMinimumProperty);
      }
      set
      {
        SetValue(SliderMinimumProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the value of the slider (0-1).
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt den Wert des Sliders (0-1).")]
    public double SliderValue
    {
      get
      {
        return (double)GetValue(SliderValueProperty);
      }
      set
      {
        SetValue(SliderValueProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the informative text for the value of the slider(for example 100km).
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt den Text der für den Wert des Sliders angezeigt werden soll.")]
    public string SliderValueText
    {
      get
      {
        return (string)GetValue(SliderValueTextProperty);
      }
      set
      {
        SetValue(SliderValueTextProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the unit that is/should be shown for the value of the slider.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt die Einheit die für den Wert des Sliders angezeigt werden soll.")]
    public string SliderUnit
    {
      get
      {
        return (string)GetValue(SliderUnitProperty);
      }
      set
      {
        SetValue(SliderUnitProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the number of decimal points that are/should be shown for the value of the slider.
    /// </summary>
    [Browsable(true)]
    [Description("Gibt zurück oder setzt die Anzahl der Nachkommastellen die für den Wert des Sliders angezeigt werden sollen.")]
    public int SliderPrecision
    {
      get
      {
        return (int)GetValue(SliderPrecisionProperty);
      }
      set
      {
        SetValue(SliderPrecisionProperty, value);
      }
    }

    /// <summary>
    /// This property returns or sets the angle of the slider.
    /// </summary>
    [Browsable(false)]
    public double SweepAngle
    {
      get
      {
        return (double)GetValue(SweepAngleProperty);
      }
      set
      {
        SetValue(SweepAngleProperty, value);
      }
    }

    #endregion

    #region private Methods

    /// <summary>
    /// The arc spans the full 360 degrees over the range Minimum..Maximum. Example: range 0..10 and
    /// value 2.5 give 2.5 * 36 = 90 degrees. A zero range is skipped to avoid dividing by zero. A
    /// result of exactly 0 sets an empty arc.
    /// </summary>
    private void InvalidateSweepAngle()
    {
      if ((SliderMaximum - SliderMinimum) != 0)
      {
        var sweepRatio = 360.0 / (SliderMaximum - SliderMinimum);
        var temp = (SliderValue - SliderMinimum)*sweepRatio;
        if (temp != SweepAngle)
        {
          SweepAngle=temp;
        }
      }
    }

    /// <summary>
    /// The text is the value with SliderPrecision decimals, a line break, then the unit. Example:
    /// value 42.567, precision 1 and unit "km" give "42.6\nkm". A negative precision falls back to
    /// no decimals.
    /// </summary>
    private void InvalidateSliderValueText()
    {
      if (!string.IsNullOrWhiteSpace(SliderUnit))
      {
        if (SliderPrecision > -1)
        {
          SliderValueText =
            string.Format("{0:F" + SliderPrecision + "}\n" + SliderUnit, SliderValue);
        }
        else
        {
          SliderValueText = string.Format("{0:F0}\n" + SliderUnit,
            SliderValue);
        }
      }
      else
      {
        // A null or blank unit is replaced by the registered default unit of the property, so a
        // unit line is always shown.
        if (SliderPrecision > -1)
        {
          SliderValueText =
            string.Format("{0:F" + SliderPrecision + "}\n" + SliderUnitProperty.DefaultMetadata.DefaultValue,
              SliderValue);
        }
        else
        {
          SliderValueText = string.Format("{0:F0}\n" + SliderUnitProperty.DefaultMetadata.DefaultValue,
            SliderValue);
        }
      }
    }

    /// <summary>
    /// One step is a hundredth of the range, so 100 steps cover Minimum to Maximum. Example: range
    /// 0..1 steps by 0.01. The result is clamped to SliderMaximum.
    /// </summary>
    private void IncreaseSliderValue()
    {
      var temp = SliderValue + (SliderMaximum - SliderMinimum)/100.0;
      if (temp > SliderMaximum)
      {
        temp = SliderMaximum;
      }
      SliderValue = temp;
    }

    /// <summary>
    /// Mirrors IncreaseSliderValue, one hundredth of the range down, clamped to SliderMinimum.
    /// </summary>
    private void DecreaseSliderValue()
    {
      var temp = SliderValue - (SliderMaximum - SliderMinimum)/100.0;
      if (temp < SliderMinimum)
      {
        temp = SliderMinimum;
      }
      SliderValue = temp;
    }

    /// <summary>
    /// A session that changed the value ends as Completed. Any other session falls back to Unknown.
    /// Mouse capture is released last.
    /// </summary>
    private void FinishSliding()
    {
      Cursor = null;
      if (CurrentSliderState == SiESliderState.ValueChanged)
      {
        CurrentSliderState = SiESliderState.Completed;
      }
      else
      {
        CurrentSliderState = SiESliderState.Unknown;
      }
      Mouse.Capture(this, CaptureMode.None);
    }

    /// <summary>
    /// IsNotSliding is derived only from CurrentSliderState. It is false while the state is Started
    /// or ValueChanged and true otherwise.
    /// </summary>
    private void CurrentSliderStateChanged()
    {
      if (CurrentSliderState == SiESliderState.ValueChanged || CurrentSliderState == SiESliderState.Started)
      {
        IsNotSliding = false;
      }
      else
      {
        IsNotSliding = true;
      }
    }

    /// <summary>
    /// Turning the shortcut on starts a session at the current mouse position and captures the
    /// mouse. Turning it off ends the session. Without a slider nothing happens.
    /// </summary>
    private void AllowSlidingByShortcutChanged()
    {
      if (HasSlider)
      {
        if (AllowSlidingByShortcut)
        {
          _lastMouseMovePosition = _mouseDownPosition = Mouse.GetPosition(this);
          Mouse.Capture(this, CaptureMode.Element);
          CurrentSliderState = SiESliderState.Started;
        }
        else
        {
          FinishSliding();
        }
      }
    }

    #endregion

    #region Overrides of UIElement

    /// <summary>
    /// Capture is taken on every press, so moves outside the item still reach OnMouseMove.
    /// Checkable items and items already sliding do not start a new session here.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);
      if (HasSlider)
      {
        _lastMouseMovePosition = _mouseDownPosition = e.GetPosition(this);
        Mouse.Capture(this, CaptureMode.Element);
        if (!IsCheckable && IsNotSliding)
        {
          CurrentSliderState = SiESliderState.Started;
          Cursor = Cursors.ScrollS;
        }
      }
    }

    /// <summary>
    /// If capture is lost in the middle of a slide, the session is ended so the state and cursor do
    /// not stay stuck.
    /// </summary>
    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
      base.OnLostMouseCapture(e);
      if (!IsNotSliding)
      {
        FinishSliding();
      }
    }

    protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseUp(e);
      if (HasSlider)
      {
        // The release is marked handled, so no click fires, when the pointer moved 3 or more units
        // vertically or a value was changed. Only a near-still release in the Started state falls
        // through.
        if (Math.Abs(e.GetPosition(this).Y - _mouseDownPosition.Y) >= 3 || CurrentSliderState == SiESliderState.Unknown || CurrentSliderState == SiESliderState.ValueChanged)
        {
          e.Handled = true;
        }
        FinishSliding();
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      var pos = e.GetPosition(this);
      // With AllowSlidingByShortcut set, moves slide the value even when no button is pressed.
      if ((e.LeftButton == MouseButtonState.Pressed && HasSlider) || AllowSlidingByShortcut)
      {
        // A session starts only after the vertical move reaches the system drag threshold. This
        // keeps a small jitter on a click from starting a slide.
        if (Math.Abs(pos.Y - _mouseDownPosition.Y) >= SystemParameters.MinimumVerticalDragDistance && IsNotSliding)
        {
          CurrentSliderState = SiESliderState.Started;
        }
        if (!IsNotSliding)
        {
          // Screen Y grows downward, so a negative delta means the pointer moved up, which
          // increases the value. A delta of zero leaves the value unchanged.
          bool? up = null;
          if (pos.Y-_lastMouseMovePosition.Y < 0)
          {
            up = true;
          }else if (pos.Y-_lastMouseMovePosition.Y > 0)
          {
            up = false;
          }

          if (up.HasValue)
          {
            // At a limit the value is not stepped and the cursor shows No.
            if (SliderValue <= SliderMinimum && !up.Value)
            {
              Cursor = Cursors.No;
            }
            else if (SliderValue >= SliderMaximum && up.Value)
            {
              Cursor = Cursors.No;
            }
            else if(up.Value)
            {
              IncreaseSliderValue();
              Cursor = Cursors.ScrollN;
            }
            else
            {
              DecreaseSliderValue();
              Cursor = Cursors.ScrollS;
            }
          }
        }
        // The last position is updated on every handled move, so each step is relative to the
        // previous move and not to the press.
        _lastMouseMovePosition = pos;
      }
    }

    #endregion

    #region Overrides of FrameworkElement

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // This syncs IsNotSliding with the initial state. The default Unknown state yields true.
      CurrentSliderStateChanged();
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);

      // If the menu item monitors mouse over
      if (!IsSubmenuOpen)
      {
        if (IsSubmenuOpenOnMouseEnter && Items.Count > 0)
        {
          OpenSubmenu();
        }
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      KillSubmenuOpenTimer();
    }

    /// <summary>
    /// A positive delay opens the submenu after a timer fires. A zero delay, or an item that is
    /// disabled with no timer, opens it at ApplicationIdle priority instead. Calling again while a
    /// timer is pending does not start a second one.
    /// </summary>
    private void OpenSubmenu()
    {
      // Start the sub-menu monitor
      if (Items.Count > 0)
      {
        if (_subMenuOpenTimer == null && IsEnabled)
        {
          TimeSpan delay = SubmenuOpenDelay;
          if (delay.Ticks > 0)
          {
            _subMenuOpenTimer = new DispatcherTimer();
            _subMenuOpenTimer.Interval = delay;
            _subMenuOpenTimer.Tick += _subMenuOpenTimer_Tick;
            _subMenuOpenTimer.Start();
          }
        }
        if (_subMenuOpenTimer == null)
        {
          Dispatcher.BeginInvoke(new Action(OpenSubMenuImmediate), DispatcherPriority.ApplicationIdle);
        }
      }
    }

    private void OpenSubMenuImmediate()
    {
      if (Items.Count > 0)
        SetCurrentValue(MenuItem.IsSubmenuOpenProperty, true);
    }

    private void _subMenuOpenTimer_Tick(object sender, EventArgs e)
    {
      KillSubmenuOpenTimer();
      OpenSubMenuImmediate();
    }

    /// <summary>
    /// Stops and drops the timer, so a pending open is cancelled when the mouse leaves.
    /// </summary>
    private void KillSubmenuOpenTimer()
    {
      if (_subMenuOpenTimer != null)
        _subMenuOpenTimer.Stop();
      _subMenuOpenTimer = null;
    }

    protected bool IsSubmenuOpenOnMouseEnter
    {
      get
      {
        LanreLixMenu parentMenu = GetMenu() as LanreLixMenu;
        if (parentMenu != null)
          return parentMenu.IsSubmenuOpenOnMouseEnter;
        return false;
      }
    }

    public TimeSpan SubmenuOpenDelay
    {
      get
      {
        LanreLixMenu parentMenu = GetMenu() as LanreLixMenu;
        // The parent menu gives the delay in milliseconds. Without a LanreLixMenu parent the delay is
        // zero, so the submenu opens right away.
        if (parentMenu != null)
          return new TimeSpan(0, 0, 0, 0, parentMenu.SubmenuOpenDelay);
        return new TimeSpan();
      }
    }
    #endregion

    // Small hack. It allows other classes to "trigger" selection
    #region public bool SelectTrigger

    public bool SelectTrigger
    {
      get { return (bool)GetValue(SelectTriggerProperty); }
      set { SetValue(SelectTriggerProperty, value); }
    }

    /// <summary>
    /// Trigger for selection (proxy for IsSelected)
    /// </summary>
    /// <remarks>
    /// Allows other MenuItems to "trigger" a submenu manually.  This proxies through to <see cref="IsSelected"/>.
    /// 
    /// 
    /// Enables submenus to open upward for <see cref="MenuBase" />-derived classes that mimic behavior using this
    /// dependency property instead of  <see cref="SubmenuOpenDelay" />.
    /// </remarks>
    /// <param name="sender">DependencyObject that holds property</param>
    /// <param name="args">unused event data</param>
    private static void SelectTriggerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      ((LanreLixMenuItem)sender).OnSelectTriggerChanged((bool)args.OldValue, (bool)args.NewValue);
    }

    private void OnSelectTriggerChanged(bool oldValue, bool newValue)
    {
      if (newValue)
      {
        Select();
      }
    }

    #endregion // public bool SelectTrigger

    // Accessor for triggering selection, stolen from MenuItem code and modified a bit
    #region public void Select()

    /// <summary>
    /// Triggers the selection of the MenuItem to show any submenus.
    /// </summary>
    /// <remarks>
    /// This code is stolen from WPF <see cref="MenuItem" /> but modified to allow any item to open a SubMenu
    /// Borrowed code denoted with "#region borrowed from WPF MenuItem code"
    /// </remarks>
    public void Select()
    {
      bool wasSelected = IsSelected;
      if (!wasSelected)
      {
        IsSelected = true;
        OpenSubmenu(); // Trigger the submenu to be opened
      }
    }

    #endregion // public void Select()

    #region borrowed from WPF MenuItem code

    /// <summary>
    /// Gets whether the controls Selected property should be true.
    /// </summary>
    /// <value>Returns <c>true</c> if <see cref="Selector.IsSelected" /> is active for the MenuItem; otherwise
    /// it returns <c>false</c>.</value>
    /// <remarks>By default controls will be selected when a Submenu is open.  So the coded "IsSubmenuOpen" routine 
    /// executes "IsSelected = HasItems".  To open subitems I needed to use the coded edits/changes to have
    /// a DependencyProperty <see cref="SelectTrigger"/> trigger on open.</remarks>
    protected bool IsSelected
    {
      get { return Selector.GetIsSelected(this); }
      set { SetCurrentValue(Selector.IsSelectedProperty, value); }
    }

    #endregion

    #region Overrides of DependencyObject

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // Selection changes are forwarded to the owning LanreLixMenu, if there is one.
      if (e.Property == Selector.IsSelectedProperty)
      {
        var parentMenu = GetMenu() as LanreLixMenu;
        if (parentMenu != null) 
          parentMenu.OnSelectionChanged(this,(bool)e.NewValue);
      }
      else if (e.Property == IsVisibleProperty || e.Property == IsEnabledProperty)
      {
        // Visibility or enablement changes reset the click gate, so a press left unfinished cannot
        // block the next click.
        _isClickOk = true;
      }
      else if (e.Property == SliderValueProperty)
      {
        InvalidateSweepAngle();
        InvalidateSliderValueText();
        // The first value change during a session moves it from Started to ValueChanged, which
        // FinishSliding later turns into Completed.
        if (CurrentSliderState == SiESliderState.Started)
        {
          CurrentSliderState = SiESliderState.ValueChanged;
        }
      }
      else if (e.Property == SliderMaximumProperty || e.Property == SliderMinimumProperty)
      {
        InvalidateSweepAngle();
        InvalidateSliderValueText();
      }
      else if (e.Property == SliderUnitProperty)
      {
        InvalidateSliderValueText();
      }
      else if (e.Property == HasSliderProperty)
      {
        if (!HasSlider)
        {
          // The subscription to the keyboard singleton is tied to HasSlider. Each true/false
          // change adds or removes exactly one handler.
          LanreLixKeyboardManager.Instance.PreviewKeyDown -= KeyboardManager_PreviewKeyDown;
          FinishSliding();
        }
        else
        {
          LanreLixKeyboardManager.Instance.PreviewKeyDown += KeyboardManager_PreviewKeyDown;
        }
      }
      else if (e.Property == AllowSlidingByShortcutProperty)
      {
        AllowSlidingByShortcutChanged();
      }
      else if (e.Property == CurrentSliderStateProperty)
      {
        CurrentSliderStateChanged();
      }
    }

    #endregion

    #region Events

    private void KeyboardManager_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (AllowSlidingByShortcut && HasSlider)
      {
        if (e.Key == Key.Up)
        {
          IncreaseSliderValue();
        }
        else if (e.Key == Key.Down)
        {
          DecreaseSliderValue();
        }
      }
    }

    #endregion

    #region Overrides of ItemsControl


    protected override DependencyObject GetContainerForItemOverride()
    {
      return new LanreLixMenuItem();
    }

    /// <summary>
    /// Walks up through the item containers to the first MenuBase ancestor. Returns null when the
    /// item is not inside a menu.
    /// </summary>
    private MenuBase GetMenu()
    {
      ItemsControl control = this;
      while (control != null)
      {
        control = ItemsControlFromItemContainer(control);
        if (control is MenuBase)
          return (MenuBase)control;
      }
      return null;
    }

    #endregion

    private bool _canOpenSubMenu = true;
    private bool _isClickOk = true;

    #region IsEnabled

    /// <summary>
    /// CanOpenSubMenu = false disables the item through IsEnabled. Its setter coerces IsEnabled so
    /// the change takes effect right away.
    /// </summary>
    protected override bool IsEnabledCore
    {
      get
      {
        return base.IsEnabledCore && _canOpenSubMenu;
      }
    }

    public bool CanOpenSubMenu
    {
      get
      {
        return _canOpenSubMenu;
      }
      set
      {
        if (_canOpenSubMenu != value)
        {
          _canOpenSubMenu = value;
          CoerceValue(IsEnabledProperty);
        }
      }
    }
    #endregion


    /// <summary>
    /// Wenn der Wert true ist, verhält sich dieser MenuItem wie ein Button.
    /// </summary>
    [Description("Dieses Item verhält sich wie ein Button, es muß erst die Maustaste auf dieses Item gedrückt werden bevor beim Loslassen der Maustaste ein ClickEvent ausgelöst wird.")]
    public bool ButtonCharacteristics
    {
      get { return (bool)GetValue(ButtonCharacteristicsProperty); }
      set { SetValue(ButtonCharacteristicsProperty, value); }
    }

    #region Overrides of MenuItem

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // A press on this item clears the gate. OnMouseLeftButtonUp then turns it into "press
      // happened here".
      _isClickOk = false;
      base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      // With ButtonCharacteristics, a click is allowed only if the press also started on this
      // item, which is shown by a cleared gate. Without it, clicks always pass. The gate is reset
      // to true afterwards.
      _isClickOk = (!_isClickOk || !ButtonCharacteristics);
      base.OnMouseLeftButtonUp(e);
      _isClickOk = true;
    }

    protected override void OnClick()
    {
      if (_isClickOk)
        base.OnClick();
    }

    #endregion
  }
}
