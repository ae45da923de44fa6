using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
  /// <summary>
  /// Slider-Control
  /// </summary>
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameTrack, Type = typeof(Track))]
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameDefault, Type = typeof(FrameworkElement))]
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameLeftText, Type = typeof(FrameworkElement))]
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameRightText, Type = typeof(FrameworkElement))]
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameTickTextPanel, Type = typeof(Canvas))]
  [TemplatePart(Name = LanreLixSlider.TemplatePartNameThumb, Type = typeof(Thumb))]
  public class LanreLixSlider : Slider
  {
    #region Constants

    private const double OpacityDimmerDistance = 25;

    private const string TemplatePartNameTrack = "PART_Track";

    private const string TemplatePartNameDefault = "PART_Default";

    private const string TemplatePartNameLeftText = "PART_LeftText";

    private const string TemplatePartNameRightText = "PART_RightText";

    private const string TemplatePartNameTickTextPanel = "PART_TickTextPanel";

    private const string TemplatePartNameThumb = "PART_Thumb";

    #endregion

    #region Fields

    private Track _sliderTrack;
    private FrameworkElement _defaultElement;
    private FrameworkElement _leftTextElement;
    private FrameworkElement _rightTextElement;
    private Canvas _tickTextCanvas;
    private Thumb _sliderThumb;
    private bool _isMouseEntered;

    #endregion

    #region Properties

    /// <summary>
    /// Dependency Property für das UnitPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty UnitProperty;

    /// <summary>
    /// Dependency Property für das MinimumTestPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty MinimumTextProperty;

    /// <summary>
    /// Dependency Property für das MaximumTextPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty MaximumTextProperty;

    /// <summary>
    /// Dependency Property für das HasDefaultPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty HasDefaultProperty;

    /// <summary>
    /// Dependency Property für das DefaultValuePropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty;

    /// <summary>
    /// Dependency Property für das PrecisionPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty PrecisionProperty;

    /// <summary>
    /// Dependency Property für das CurrentSliderStatePropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty CurrentSliderStateProperty;

    /// <summary>
    /// Dependency Property für das ComputedLeftOpacityPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty ComputedLeftOpacityProperty;

    /// <summary>
    /// Dependency Property für das ComputedRightOpacityPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty ComputedRightOpacityProperty;

    /// <summary>
    /// Dependency Property für das SetFocusSwitchPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty SetFocusSwitchProperty;

    /// <summary>
    /// Dependency Property für das ShowMinimumPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty ShowMinimumProperty;

    /// <summary>
    /// Dependency Property für das ShowMaximumPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty ShowMaximumProperty;

    /// <summary>
    /// Dependency Property für das DrawStartEndTickPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty DrawStartEndTickProperty;

    /// <summary>
    /// Dependency Property für das DrawOnlyTextTicksPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty DrawOnlyTextTicksProperty;

    /// <summary>
    /// Dependency Property für das ShowTickTextPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty ShowTickTextProperty;

    /// <summary>
    /// Dependency Property für das TickTextFormatPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty TickTextFormatProperty;

    /// <summary>
    /// Dependency Property für das TickTextConverterPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty TickTextConverterProperty;

    /// <summary>
    /// Dependency Property für das TextTicksPropertyIdentifier
    /// </summary>
    public static readonly DependencyProperty TextTicksProperty;

    /// <summary>
    /// Dependency Property für IsTouchCapableProperty
    /// </summary>
    public static readonly DependencyProperty IsTouchCapableProperty;

    /// <summary>
    /// Gibt zurück oder legt die Unit fest
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt die entsprechende Einheit, die angezeigt werden soll.")]
    public string Unit
    {
      get { return (string)GetValue(UnitProperty); }
      set { SetValue(UnitProperty, value); }
    }

    /// <summary>
    /// Gibt die die Minimum Siganotr zurück
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt die String-Repräsentation für Minimum.")]
    public string MinimumText
    {
      get { return (string)GetValue(MinimumTextProperty); }
      private set { SetValue(MinimumTextProperty, value); }
    }

    /// <summary>
    /// Ignores the assigned value and always builds the text from Minimum, Precision and Unit;
    /// Precision 2, Minimum 0, Unit "%" gives "0.00%".
    /// </summary>
    private static object MinimumTextPropertyCoerceValue(DependencyObject sender, object baseValue)
    {
      var value = baseValue as string;
      var currentSlider = sender as LanreLixSlider;
      if (currentSlider != null)
      {
        value = string.Format("{0:F" + currentSlider.Precision + "}{1}", currentSlider.Minimum, currentSlider.Unit);
      }

      return value;
    }

    /// <summary>
    /// Gibt die Maximum Property zurück
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt die String-Repräsentation für Maximum.")]
    public string MaximumText
    {
      get { return (string)GetValue(MaximumTextProperty); }
      private set { SetValue(MaximumTextProperty, value); }
    }

    /// <summary>
    /// Ignores the assigned value and always builds the text from Maximum, Precision and Unit.
    /// </summary>
    private static object MaximumTextPropertyCoerceValue(DependencyObject sender, object baseValue)
    {
      var value = baseValue as string;
      var currentSlider = sender as LanreLixSlider;
      if (currentSlider != null)
      {
        value = string.Format("{0:F" + currentSlider.Precision + "}{1}", currentSlider.Maximum, currentSlider.Unit);
      }

      return value;
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob es einen Default-Wert gibt
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob ein Default-Button angezeigt wird oder nicht.")]
    public bool HasDefault
    {
      get { return (bool)GetValue(HasDefaultProperty); }
      set { SetValue(HasDefaultProperty, value); }
    }

    /// <summary>
    /// Gibt den Default-Wert zurück
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt den Default-Wert.")]
    public double DefaultValue
    {
      get { return (double)GetValue(DefaultValueProperty); }
      set { SetValue(DefaultValueProperty, value); }
    }

    private static void DefaultValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var currentSlider = sender as LanreLixSlider;
      if (currentSlider != null)
      {
        currentSlider.InvalidateDefaultPosition();
      }
    }

    /// <summary>
    /// Zahl der Nachkommastellen
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt die Anzahl der Nachkommastellen, die für Max- und MinValue angezeigt werden sollen.")]
    public double Precision
    {
      get { return (double)GetValue(PrecisionProperty); }
      set { SetValue(PrecisionProperty, value); }
    }

    /// <summary>
    /// Gibt den aktuellen Status des Sliders zurück
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Default Wert der vorherige Wert ist oder nicht.")]
    public SiESliderState CurrentSliderState
    {
      get { return (SiESliderState)GetValue(CurrentSliderStateProperty); }
      set { SetValue(CurrentSliderStateProperty, value); }
    }

    /// <summary>
    /// Sichtbarkeit Minimum Text
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Minimalwert in der Regel anzeigt.")]
    public double ComputedLeftOpacity
    {
      get { return (double)GetValue(ComputedLeftOpacityProperty); }
      private set { SetValue(ComputedLeftOpacityProperty, value); }
    }

    /// <summary>
    /// Keeps the left label fully visible unless the mouse is over the slider.
    /// </summary>
    private static object ComputedLeftOpacityCoerceValue(DependencyObject sender, object baseValue)
    {
      var coerceValue = (double)baseValue;
      var slider = sender as LanreLixSlider;
      if (slider != null && !slider._isMouseEntered)
      {
        coerceValue = 1.0;
      }

      return coerceValue;
    }

    /// <summary>
    /// Sichtbarkeit Maximum Text
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Maximalwert in der Regel anzeigt.")]
    public double ComputedRightOpacity
    {
      get { return (double)GetValue(ComputedRightOpacityProperty); }
      private set { SetValue(ComputedRightOpacityProperty, value); }
    }

    /// <summary>
    /// Keeps the right label fully visible unless the mouse is over the slider.
    /// </summary>
    private static object ComputedRightOpacityCoerceValue(DependencyObject sender, object baseValue)
    {
      var coerceValue = (double)baseValue;
      var slider = sender as LanreLixSlider;
      if (slider != null && !slider._isMouseEntered)
      {
        coerceValue = 1.0;
      }

      return coerceValue;
    }

    /// <summary>
    /// Switch zum Setzen des Focus
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
    public bool SetFocusSwitch
    {
      get { return (bool)GetValue(SetFocusSwitchProperty); }
      set { SetValue(SetFocusSwitchProperty, value); }
    }

    /// <summary>
    /// Acts as a push button: true requests focus, then the property is reset to false so the next
    /// true is again a change.
    /// </summary>
    private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var element = sender as LanreLixSlider;

      if (element != null)
      {
        if (args.NewValue != null)
        {
          var buttonPressed = (bool)args.NewValue;

          // Wenn der Switch auf True gesetzt wird, versucht der Slider den Focus zu setzen und setzt anschließend den Switch wieder zurück auf False
          if (buttonPressed)
          {
            if (element.IsEnabled && element.Focusable)
            {
              element.Focus();
            }

            // Der Switch darf immer nur für den Bruchteil einer Sekunde auf True sein und springt anschließend wieder zurück auf False
            element.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                  element.SetCurrentValue(SetFocusSwitchProperty, false);
                }),
                System.Windows.Threading.DispatcherPriority.Send);
          }
        }
      }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Minimum-Wert am Slider angezeigt werden soll
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Minimum-Wert am Slider angezeigt werden soll.")]
    public bool ShowMinimum
    {
      get { return (bool)GetValue(ShowMinimumProperty); }
      set { SetValue(ShowMinimumProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Maximum-Wert am Slider angezeigt werden soll
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Maximum-Wert am Slider angezeigt werden soll.")]
    public bool ShowMaximum
    {
      get { return (bool)GetValue(ShowMaximumProperty); }
      set { SetValue(ShowMaximumProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Start- und Endpunkt am Tick gezeichnet werden soll
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description(" Gibt zurück oder setzt einen Wert, der festlegt ob der Anfangs- und der Endpunkt in der Tickbar gezeichnet werden soll.")]
    public bool DrawStartEndTick
    {
      get { return (bool)GetValue(DrawStartEndTickProperty); }
      set { SetValue(DrawStartEndTickProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob die Ticks nur an den TextTicks gezeichnet werden sollen.
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den TextTicks gezeichnet werden sollen.")]
    public bool DrawOnlyTextTicks
    {
      get { return (bool)GetValue(DrawOnlyTextTicksProperty); }
      set { SetValue(DrawOnlyTextTicksProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob Text an den Ticks angezeigt werden soll.
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt ob an den einzelnen Ticks ein entsprechender Text angezeigt werden soll.")]
    public bool ShowTickText
    {
      get { return (bool)GetValue(ShowTickTextProperty); }
      set { SetValue(ShowTickTextProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Formatstring, mit dem der Text für die Ticks erstellt wird
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Converter, der aus einem Slider-Wert einen formatierten Text erstellen soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.")]
    public string TickTextFormat
    {
      get { return (string)GetValue(TickTextFormatProperty); }
      set { SetValue(TickTextFormatProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Converter, mit dem der Text für die Ticks erstellt wird
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Converter, mit dem aus einem Slider-Wert ein formatierter Text erstellt werden soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.")]
    public IValueConverter TickTextConverter
    {
      get { return (IValueConverter)GetValue(TickTextConverterProperty); }
      set { SetValue(TickTextConverterProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt ein Liste von Ticks
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt ein Liste mit double-Werten als an denen ein Text angezeigt werden soll.")]
    public DoubleCollection TextTicks
    {
      get { return (DoubleCollection)GetValue(TextTicksProperty); }
      set { SetValue(TextTicksProperty, value); }
    }

    /// <summary>
    /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Slider visuell touch-fähig ist
    /// </summary>
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der LanreLixSlider visuell touch-fähig ist.")]
    public bool IsTouchCapable
    {
      get { return (bool)GetValue(IsTouchCapableProperty); }
      set { SetValue(IsTouchCapableProperty, value); }
    }

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixSlider"/> class.
    /// </summary>
    public LanreLixSlider()
    {
      Loaded += LanreLixSlider_Loaded;
      Unloaded += LanreLixSlider_Unloaded;
    }

    /// <summary>
    /// Initializes the <see cref="LanreLixSlider"/> class. 
    /// </summary>
    static LanreLixSlider()
    {
      UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(LanreLixSlider), new FrameworkPropertyMetadata(string.Empty));
      MinimumTextProperty = DependencyProperty.Register("MinimumText", typeof(string), typeof(LanreLixSlider), new FrameworkPropertyMetadata(string.Empty, null, MinimumTextPropertyCoerceValue));
      MaximumTextProperty = DependencyProperty.Register("MaximumText", typeof(string), typeof(LanreLixSlider), new FrameworkPropertyMetadata(string.Empty, null, MaximumTextPropertyCoerceValue));
      HasDefaultProperty = DependencyProperty.Register("HasDefault", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));
      // The default value is 5.0, so a right-click with HasDefault set and no DefaultValue jumps
      // to 5.
      DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(double), typeof(LanreLixSlider), new FrameworkPropertyMetadata(5.0, DefaultValuePropertyChanged));
      PrecisionProperty = DependencyProperty.Register("Precision", typeof(double), typeof(LanreLixSlider), new FrameworkPropertyMetadata(0.0));
      CurrentSliderStateProperty = DependencyProperty.Register("CurrentSliderState", typeof(SiESliderState), typeof(LanreLixSlider), new FrameworkPropertyMetadata(SiESliderState.Unknown));
      ComputedLeftOpacityProperty = DependencyProperty.Register("ComputedLeftOpacity", typeof(double), typeof(LanreLixSlider), new FrameworkPropertyMetadata(1.0, null, ComputedLeftOpacityCoerceValue));
      ComputedRightOpacityProperty = DependencyProperty.Register("ComputedRightOpacity", typeof(double), typeof(LanreLixSlider), new FrameworkPropertyMetadata(1.0, null, ComputedRightOpacityCoerceValue));
      SetFocusSwitchProperty = DependencyProperty.Register("SetFocusSwitch", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFocusSwitchPropertyChanged));
      ShowMinimumProperty = DependencyProperty.Register("ShowMinimum", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));
      ShowMaximumProperty = DependencyProperty.Register("ShowMaximum", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));
      DrawStartEndTickProperty = DependencyProperty.Register("DrawStartEndTick", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
      DrawOnlyTextTicksProperty = DependencyProperty.Register("DrawOnlyTextTicks", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));
      ShowTickTextProperty = DependencyProperty.Register("ShowTickText", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));
      TickTextFormatProperty = DependencyProperty.Register("TickTextFormat", typeof(string), typeof(LanreLixSlider));
      TickTextConverterProperty = DependencyProperty.Register("TickTextConverter", typeof(IValueConverter), typeof(LanreLixSlider));
      TextTicksProperty = DependencyProperty.Register("TextTicks", typeof(DoubleCollection), typeof(LanreLixSlider));
      IsTouchCapableProperty = DependencyProperty.Register("IsTouchCapable", typeof(bool), typeof(LanreLixSlider), new FrameworkPropertyMetadata(false));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixSlider), new FrameworkPropertyMetadata(typeof(LanreLixSlider)));
    }

    #endregion

    #region Functions

    private void AddTickTextBlock(double value, Canvas parent)
    {
      // Range width used to turn a value into a fraction of the canvas; if Minimum equals Maximum
      // it is 0 and the division further down yields infinity or NaN.
      var range = Math.Abs(Minimum - Maximum);
      if (Minimum < 0 && Maximum > 0)
      {
        // For a range that spans zero the width is the sum of both magnitudes, e.g. -10..10 gives
        // 20.
        range = Math.Abs(Minimum) + Math.Abs(Maximum);
      }

      // Default label is the raw value plus the unit; a non-blank TickTextFormat replaces it, and
      // a TickTextConverter wins over both because it runs last.
      string textToAdd = value + " " + Unit;

      if (!string.IsNullOrWhiteSpace(TickTextFormat))
      {
        textToAdd = string.Format(TickTextFormat, value);
      }

      if (TickTextConverter != null)
      {
        // The unit goes to the converter as the parameter; the result is cast to string, so a
        // converter that returns another type throws here.
        textToAdd = (string)TickTextConverter.Convert(value, null, Unit, null);
      }

      // Fraction of the range from the left edge, 0 at one end and 1 at the other; with Minimum
      // -10 and Maximum 10 the range is 20 and the value 5 gives (5 + 10) / 20 = 0.75.
      var fraction = (value - Minimum) / range;
      // Range lies wholly above zero, so the fraction is measured from Minimum, e.g. 10..30 with
      // value 20 gives 10 / 20 = 0.5.
      if (Minimum > 0 && Maximum > 0)
      {
        fraction = Math.Abs(value - Minimum) / range;
      }
      else if (Minimum < 0 && Maximum < 0)
      {
        // Range lies wholly below zero; the value is offset by Minimum.
        fraction = Math.Abs(value - Minimum) / range;
      }
      else if (Minimum < 0 && Maximum > 0)
      {
        if (value >= 0)
        {
          fraction = (value + Math.Abs(Minimum)) / range;
        }
        else
        {
          fraction = Math.Abs(value - Minimum) / range;
        }
      }

      var offset = fraction * parent.ActualWidth;
      var textBlock = new LanreLixTextBlock();
      textBlock.Text = textToAdd;
      // The fraction is kept in Tag so later layout passes can rescale the position to the canvas
      // width without recomputing it from the value.
      textBlock.Tag = fraction;
      textBlock.SetValue(Canvas.LeftProperty, offset);
      // The centred position needs the text block's measured width, which exists only after
      // layout, so the first size change triggers repositioning.
      textBlock.SizeChanged += TickTextBlock_SizeChanged;
      parent.Children.Add(textBlock);
    }

    /// <summary>
    /// Rebuilds all tick labels from scratch; does nothing until the canvas has a usable non-zero
    /// width, because offsets are fractions of that width.
    /// </summary>
    private void InvalidateTickText()
    {
      if (TextTicks != null && TextTicks.Count > 0 && ShowTickText)
      {
        if (_tickTextCanvas != null)
        {
          if (_tickTextCanvas.ActualWidth != 0 && (!double.IsNaN(_tickTextCanvas.ActualWidth) && !double.IsInfinity(_tickTextCanvas.ActualWidth)))
          {
            _tickTextCanvas.Children.Clear();
            // End labels go in first, ahead of the TextTicks entries.
            if (DrawStartEndTick)
            {
              AddTickTextBlock(Minimum, _tickTextCanvas);
              AddTickTextBlock(Maximum, _tickTextCanvas);
            }

            foreach (var item in TextTicks)
            {
              AddTickTextBlock(item, _tickTextCanvas);
            }
          }
        }
      }
    }

    /// <summary>
    /// Centres each label on its tick and keeps it inside the canvas; labels not yet measured
    /// (width 0) keep their raw left offset.
    /// </summary>
    private void InvalidateTickTextPosition()
    {
      if ((TextTicks != null) && (TextTicks.Count > 0) && ShowTickText)
      {
        if ((_tickTextCanvas != null) && (_tickTextCanvas.ActualWidth != 0) && (!double.IsNaN(_tickTextCanvas.ActualWidth) && !double.IsInfinity(_tickTextCanvas.ActualWidth)))
        {
          foreach (var item in _tickTextCanvas.Children)
          {
            var textBlock = item as LanreLixTextBlock;
            if (textBlock != null)
            {
              // Tag holds the 0..1 fraction stored by AddTickTextBlock.
              var tag = Convert.ToDouble(textBlock.Tag);
              var offset = tag * _tickTextCanvas.ActualWidth;
              if ((textBlock.ActualWidth != 0) && (!double.IsNaN(textBlock.ActualWidth) && !double.IsInfinity(textBlock.ActualWidth)))
              {
                // Right edge is computed from the uncentred offset, so a label is pulled back
                // inside when its left edge plus its full width passes the canvas.
                var rightSideOffset = (tag * _tickTextCanvas.ActualWidth) + textBlock.ActualWidth;
                offset = offset - (textBlock.ActualWidth / 2.0);
                // Left clamp is checked first; a label wider than the canvas is pinned to the left
                // edge.
                if (offset < 0)
                {
                  offset = 0;
                }
                else if (rightSideOffset > _tickTextCanvas.ActualWidth)
                {
                  // Aligns the label's right edge with the canvas edge, e.g. canvas 200, width 40
                  // gives a left of 160.
                  offset = _tickTextCanvas.ActualWidth - textBlock.ActualWidth;
                }

                textBlock.SetValue(Canvas.LeftProperty, offset);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Centres the default marker on the default value by setting its left margin; other margin
    /// sides are kept.
    /// </summary>
    private void InvalidateDefaultPosition()
    {
      if (_defaultElement != null && (!double.IsNaN(_defaultElement.ActualWidth) && !double.IsInfinity(_defaultElement.ActualWidth)))
      {
        var offset = GetDefaultOffset();
        offset -= _defaultElement.ActualWidth / 2.0;
        var newMargin = _defaultElement.Margin;
        newMargin.Left = offset;
        _defaultElement.Margin = newMargin;
      }
    }

    private void InvalidateTextOpacity()
    {
      InvalidateFrameworkElementOpacity(ComputedLeftOpacityProperty, _leftTextElement);
      InvalidateFrameworkElementOpacity(ComputedRightOpacityProperty, _rightTextElement);
    }

    /// <summary>
    /// Opacity of an end label falls linearly as the thumb comes within OpacityDimmerDistance
    /// pixels and is 0 while they overlap; with no track or element it is 1.
    /// </summary>
    private void InvalidateFrameworkElementOpacity(DependencyProperty currentProperty, FrameworkElement element)
    {
      var currentDimmingValue = 1.0;
      if (_sliderTrack != null)
      {
        // Both rectangles are taken in this control's coordinates so their gap can be compared
        // directly.
        var thumbTransform = _sliderTrack.Thumb.TransformToVisual(this);
        var thumbBounds = thumbTransform.TransformBounds(new Rect(0, 0, _sliderTrack.Thumb.ActualWidth, _sliderTrack.Thumb.ActualHeight));

        if (element != null)
        {
          var elementTransform = element.TransformToVisual(this);
          var elementBounds = elementTransform.TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));

          var intersectBounds = Rect.Intersect(thumbBounds, elementBounds);
          if (intersectBounds.IsEmpty)
          {
            double distance = 0.0;
            if (Orientation == Orientation.Horizontal)
            {
              if (elementBounds.X < thumbBounds.X)
              {
                // Element lies before the thumb, so the gap is from the element's far edge to the
                // thumb's near edge.
                distance = Math.Abs(elementBounds.TopRight.X - thumbBounds.TopLeft.X);
              }
              else
              {
                distance = Math.Abs(elementBounds.TopLeft.X - thumbBounds.TopRight.X);
              }
            }
            else
            {
              if (elementBounds.Y < thumbBounds.Y)
              {
                distance = Math.Abs(elementBounds.BottomLeft.Y - thumbBounds.TopLeft.Y);
              }
              else
              {
                distance = Math.Abs(elementBounds.TopLeft.Y - thumbBounds.BottomLeft.Y);
              }
            }

            if (distance < OpacityDimmerDistance)
            {
              // E.g. a gap of 10 pixels gives 10 / 25 = 0.4.
              currentDimmingValue = distance / OpacityDimmerDistance;
            }
          }
          else
          {
            currentDimmingValue = 0.0;
          }
        }
      }

      // The coerce callback forces 1.0 whenever the mouse is outside the control, so labels fade
      // only while hovering.
      SetCurrentValue(currentProperty, currentDimmingValue);
    }

    /// <summary>
    /// Scales DefaultValue to pixels over the whole control width; a zero range gives 0. The value
    /// is shifted by Minimum, e.g. width 200, range 0..10, default 5 gives 100.
    /// </summary>
    private double GetDefaultOffset()
    {
      var defaultOffset = 0.0;
      if (!double.IsInfinity(this.ActualWidth) && (!double.IsNaN(this.ActualWidth)))
      {
        var currentRange = this.Maximum - this.Minimum;
        if (currentRange != 0.0)
        {
          var widthScale = this.ActualWidth / currentRange;
          defaultOffset = widthScale * (DefaultValue - this.Minimum);
        }
      }

      return defaultOffset;
    }

    /// <summary>
    /// Keeps the states in order: Started only from Unknown or Completed, ValueChanged only after
    /// Started, Completed only after Started or ValueChanged. Requests out of that order are
    /// ignored.
    /// </summary>
    private void SetCurrentSliderState(SiESliderState currentState)
    {
      if (currentState != CurrentSliderState)
      {
        switch (currentState)
        {
          case SiESliderState.Started:
            if ((CurrentSliderState == SiESliderState.Unknown) || (CurrentSliderState == SiESliderState.Completed))
            {
              SetCurrentValue(CurrentSliderStateProperty, SiESliderState.Started);
            }

            break;
          case SiESliderState.ValueChanged:
            if (CurrentSliderState == SiESliderState.Started)
            {
              SetCurrentValue(CurrentSliderStateProperty, SiESliderState.ValueChanged);
            }

            break;
          case SiESliderState.Completed:
            if ((CurrentSliderState == SiESliderState.Started) || (CurrentSliderState == SiESliderState.ValueChanged))
            {
              // Completed is held back while the left button or any arrow key is still down, so
              // one press or drag reports a single completion.
              if ((Mouse.LeftButton != MouseButtonState.Pressed && !Keyboard.IsKeyDown(Key.Up)) && (!Keyboard.IsKeyDown(Key.Down) && !Keyboard.IsKeyDown(Key.Left) && !Keyboard.IsKeyDown(Key.Right)))
              {
                SetCurrentValue(CurrentSliderStateProperty, SiESliderState.Completed);
              }
            }

            break;
          case SiESliderState.Unknown:
            SetCurrentValue(CurrentSliderStateProperty, SiESliderState.Unknown);
            break;
          default:
            SetCurrentValue(CurrentSliderStateProperty, currentState);
            break;
        }
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Reacts on building the ControlTemplate
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Position is set right away and again on Loaded and on resize, because ActualWidth is
      // usually 0 before layout.
      _defaultElement = GetTemplateChild(TemplatePartNameDefault) as FrameworkElement;
      if (_defaultElement != null)
      {
        InvalidateDefaultPosition();
      }

      _leftTextElement = GetTemplateChild(TemplatePartNameLeftText) as FrameworkElement;
      _rightTextElement = GetTemplateChild(TemplatePartNameRightText) as FrameworkElement;
      _sliderTrack = GetTemplateChild(TemplatePartNameTrack) as Track;
      _sliderThumb = GetTemplateChild(TemplatePartNameThumb) as Thumb;
      _tickTextCanvas = GetTemplateChild(TemplatePartNameTickTextPanel) as Canvas;
      if (_tickTextCanvas != null)
      {
        // A new canvas width invalidates every label position, so the labels are rebuilt.
        _tickTextCanvas.SizeChanged += _tickTextCanvas_SizeChanged;
      }

      InvalidateTickText();
    }

    private void _tickTextCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      InvalidateTickText();
    }

    /// <summary>
    /// Gets called if the value is changed
    /// </summary>
    /// <param name="oldValue">old value</param>
    /// <param name="newValue">new value</param>
    protected override void OnValueChanged(double oldValue, double newValue)
    {
      base.OnValueChanged(oldValue, newValue);

      SetCurrentSliderState(SiESliderState.ValueChanged);
      InvalidateTextOpacity();
    }

    /// <summary>
    /// Gets called if the mouse enters the control
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      _isMouseEntered = true;
      InvalidateTextOpacity();
    }

    /// <summary>
    /// Gets called if the mouse leaves the control
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      _isMouseEntered = false;
      InvalidateTextOpacity();
    }

    /// <summary>
    /// Gets called if the left mouse button is pressed on the slider
    /// </summary>
    /// <param name="e">Der Typ von e gibt die genaue Art des Ereignisses an.Der vom Ereignisargument angegebene Ereignistyp bestimmt, welche zusätzlichen Ereignisdaten verfügbar sind. </param>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // State goes to Started before the base handler runs, so value changes from the click itself
      // are reported as ValueChanged.
      SetCurrentSliderState(SiESliderState.Started);
      base.OnPreviewMouseLeftButtonDown(e);
      // Assumes the template provides PART_Thumb; without it this throws.
      _sliderThumb.CaptureMouse();
    }

    /// <summary>
    /// Gets called if the left mouse button is released on the slider
    /// </summary>
    /// <param name="e">Der Typ von e gibt die genaue Art des Ereignisses an.Der vom Ereignisargument angegebene Ereignistyp bestimmt, welche zusätzlichen Ereignisdaten verfügbar sind. </param>
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      if (_sliderThumb.IsMouseCaptured)
      {
        _sliderThumb.ReleaseMouseCapture();
      }
      base.OnPreviewMouseLeftButtonUp(e);
      // Completed is reported after the base handler has applied the final value.
      SetCurrentSliderState(SiESliderState.Completed);
    }

    /// <summary>
    /// Gets called if a keyboard button is pressed
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
      // Arrow keys across the slider's axis are swallowed, so a vertical slider ignores Left and
      // Right and a horizontal one ignores Up and Down.
      if ((((e.Key == Key.Left) || (e.Key == Key.Right)) && (Orientation == Orientation.Vertical)) || (((e.Key == Key.Up) || (e.Key == Key.Down)) && (Orientation == Orientation.Horizontal)))
      {
        // mark event, because of vertical slider handles only horizontal keys and reverse
        e.Handled = true;
      }

      // Only arrow keys along the axis start an interaction.
      if ((((e.Key == Key.Left) || (e.Key == Key.Right)) && (Orientation == Orientation.Horizontal)) || (((e.Key == Key.Up) || (e.Key == Key.Down)) && (Orientation == Orientation.Vertical)))
      {
        SetCurrentSliderState(SiESliderState.Started);
      }
    }

    /// <summary>
    /// Gets called if a keyboard button is released
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
      base.OnPreviewKeyUp(e);
      // Any arrow key release asks for Completed; the state rules ignore it unless an interaction
      // was started.
      if ((e.Key == Key.Left) || (e.Key == Key.Right) || (e.Key == Key.Up) || (e.Key == Key.Down))
      {
        SetCurrentSliderState(SiESliderState.Completed);
      }
    }

    /// <summary>
    /// Gets called if the right mouse button is pressed
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseRightButtonDown(e);
      if (HasDefault)
      {
        // SetCurrentValue keeps any binding on Value in place.
        SetCurrentValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty, DefaultValue);
      }
    }

    /// <summary>
    /// Causes the System.Windows.Controls.Control to render its content by using the specified System.Windows.Media.DrawingContext object.
    /// </summary>
    /// <param name="drawingContext">Das DrawingContext, das für das Rendering des Controls verwendet wird.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);
      // Labels are repositioned on every render so they follow changes to the canvas width.
      InvalidateTickTextPosition();
    }

    /// <summary>
    /// Gets called if a property is changed
    /// </summary>
    /// <param name="e">Eventdetails</param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      // Any property that affects tick label content or placement rebuilds the labels.
      if ((e.Property == TicksProperty) || (e.Property == TextTicksProperty) || (e.Property == ShowTickTextProperty) || (e.Property == TickTextConverterProperty) || (e.Property == TickTextFormatProperty) || (e.Property == UnitProperty) || (e.Property == DrawStartEndTickProperty) || (e.Property == DrawOnlyTextTicksProperty))
      {
        InvalidateTickText();
      }

      // MinimumText and MaximumText only change through coercion, so they are re-coerced when any
      // of their inputs changes.
      if ((e.Property == MinimumProperty) || (e.Property == UnitProperty) || (e.Property == PrecisionProperty))
      {
        CoerceValue(MinimumTextProperty);
      }

      if ((e.Property == MaximumProperty) || (e.Property == UnitProperty) || (e.Property == PrecisionProperty))
      {
        CoerceValue(MaximumTextProperty);
      }
    }

    /// <summary>
    /// Handlers attached in Loaded are detached here so a reloaded control does not attach them
    /// twice.
    /// </summary>
    private void LanreLixSlider_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_defaultElement != null)
      {
        _defaultElement.Loaded -= DefaultElement_Loaded;
      }

      SizeChanged -= LanreLixSlider_SizeChanged;
    }

    private void LanreLixSlider_Loaded(object sender, RoutedEventArgs e)
    {
      if (_defaultElement != null)
      {
        _defaultElement.Loaded += DefaultElement_Loaded;
      }

      SizeChanged += LanreLixSlider_SizeChanged;
      InvalidateDefaultPosition();
    }

    private void LanreLixSlider_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      InvalidateDefaultPosition();
    }

    private void DefaultElement_Loaded(object sender, RoutedEventArgs e)
    {
      InvalidateDefaultPosition();
    }

    private void TickTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      var textBlock = sender as LanreLixTextBlock;
      // Detached after the first size change; later moves come from render passes.
      textBlock.SizeChanged -= TickTextBlock_SizeChanged;
      InvalidateTickTextPosition();
    }
    #endregion
  }
}
