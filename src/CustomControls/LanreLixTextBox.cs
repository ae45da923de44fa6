/*
 * Extends TextBox with numeric input filtering, a range check, a focus trigger property and a
 * command run on Enter. Typed text passes through OnPreviewTextInput and HandleTextInput, and
 * pasted text through CheckPastedInput; both use ValidateInputText, which picks a character rule
 * by InputPattern. Each text change re-runs ValidateValueRange, which sets
 * IsNumericalValueOutOfRange, and pushes Text to its binding source when IsTextCoerced is set.
 * Return (or Ctrl+Return in multi-line mode) and the class-wide ClearText command both end in
 * RaiseCommand, which trims Text before invoking Command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Windows.Data;


namespace FenraNo.CustomControls
{
  public class LanreLixTextBox : TextBox, System.Windows.Input.ICommandSource
  {
    /// <summary>
    /// Selects the character rule in ValidateInputText. It also gates the range check and the Space
    /// blocking. The default is SiEInputPatternTextBox.Default.
    /// </summary>
    public static readonly DependencyProperty InputPatternProperty = DependencyProperty.Register("InputPattern", typeof(SiEInputPatternTextBox), typeof(LanreLixTextBox),
        new FrameworkPropertyMetadata(SiEInputPatternTextBox.Default));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurueck oder setzt das Pattern mit welchem der Input validiert wird. Nur gueltiger Userinput wird zugelassen.")]
    public SiEInputPatternTextBox InputPattern
    {
      get { return (SiEInputPatternTextBox)GetValue(InputPatternProperty); }
      set { SetValue(InputPatternProperty, value); }
    }

    public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternTextBox), typeof(LanreLixTextBox),
        new FrameworkPropertyMetadata(SiEStylePatternTextBox.Default));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
    public SiEStylePatternTextBox StylePattern
    {
      get { return (SiEStylePatternTextBox)GetValue(StylePatternProperty); }
      set { SetValue(StylePatternProperty, value); }
    }

    public static readonly DependencyProperty IsTextCoercedProperty = DependencyProperty.Register("IsTextCoerced", typeof(bool), typeof(LanreLixTextBox),
      new FrameworkPropertyMetadata(false));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Text Coerced wird oder nicht.")]
    public bool IsTextCoerced
    {
      get { return (bool)GetValue(IsTextCoercedProperty); }
      set { SetValue(IsTextCoercedProperty, value); }
    }

    /// <summary>
    /// Works as a push button for focus. Once set to true, the control selects all text, takes
    /// focus and then resets itself to false. The property binds two-way by default, so the reset
    /// also reaches the source.
    /// </summary>
    public static readonly DependencyProperty SetFocusSwitchProperty = DependencyProperty.Register("SetFocusSwitch", typeof(bool), typeof(LanreLixTextBox),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFocusSwitchPropertyChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
    public bool SetFocusSwitch
    {
      get { return (bool)GetValue(SetFocusSwitchProperty); }
      set { SetValue(SetFocusSwitchProperty, value); }
    }

    private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBox element = sender as LanreLixTextBox;
      if (element != null)
      {
        if (args.NewValue != null)
        {
          bool newValue = (bool)args.NewValue;
          if (newValue)
          {
            if (element.IsEnabled && element.Focusable)
            {
              element.SelectAll();
              element.Focus();
            }
            // The reset is queued on the dispatcher instead of done inside this callback, so the
            // true value finishes propagating first. It runs even when focusing was skipped, so a
            // later true is again a change.
            element.Dispatcher.BeginInvoke(
              new Action(
                () =>
                {
                  element.SetCurrentValue(SetFocusSwitchProperty, false);
                }), DispatcherPriority.Send);
          }
        }
      }
    }

    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(LanreLixTextBox),
        new FrameworkPropertyMetadata(string.Empty));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll. Das Wasserzeichen wird nur angezeigt, wenn AcceptsReturn auf false sowie ShowWatermark auf True ist.")]
    public string Watermark
    {
      get { return (string)GetValue(WatermarkProperty); }
      set { SetValue(WatermarkProperty, value); }
    }

    public static readonly DependencyProperty ShowWatermarkProperty = DependencyProperty.Register("ShowWatermark", typeof(bool), typeof(LanreLixTextBox),
        new FrameworkPropertyMetadata(false));
    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.")]
    public bool ShowWatermark
    {
      get { return (bool)GetValue(ShowWatermarkProperty); }
      set { SetValue(ShowWatermarkProperty, value); }
    }

    /// <summary>
    /// The NaN default leaves range checking off. Both bounds must be set and must differ before
    /// ValidateValueRange compares anything.
    /// </summary>
    public static readonly DependencyProperty NumericalValueRangeMinimumProperty = DependencyProperty.Register("NumericalValueRangeMinimum", typeof(double), typeof(LanreLixTextBox),
      new FrameworkPropertyMetadata(Double.NaN, NumericalValueRangeChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt die untere Grenze des Bereichs an, den die TextBox ohne Anzeige eines Fehlers akzeptiert. Wird nur bei den InputPatterns IntOnly und FloatOnly unterstützt.")]
    public double NumericalValueRangeMinimum
    {
      get { return (double)GetValue(NumericalValueRangeMinimumProperty); }
      set { SetValue(NumericalValueRangeMinimumProperty, value); }
    }

    private static void NumericalValueRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBox element = sender as LanreLixTextBox;
      if (element != null)
      {
        // A change to either bound re-checks the current Text right away instead of waiting for
        // the next edit.
        if (args.NewValue != null)
        {
          element.ValidateValueRange();
        }
      }
    }

    public static readonly DependencyProperty NumericalValueRangeMaximumProperty = DependencyProperty.Register("NumericalValueRangeMaximum", typeof(double), typeof(LanreLixTextBox),
      new FrameworkPropertyMetadata(Double.NaN, NumericalValueRangeChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt die untere Grenze des Bereichs an, den die TextBox ohne Anzeige eines Fehlers akzeptiert. Wird nur bei den InputPatterns IntOnly und FloatOnly unterstützt.")]
    public double NumericalValueRangeMaximum
    {
      get { return (double)GetValue(NumericalValueRangeMaximumProperty); }
      set { SetValue(NumericalValueRangeMaximumProperty, value); }
    }

    /// <summary>
    /// Written by ValidateValueRange through SetCurrentValue. A value set here is overwritten on
    /// the next text or bound change that runs the check.
    /// </summary>
    public static readonly DependencyProperty IsNumericalValueOutOfRangeProperty = DependencyProperty.Register("IsNumericalValueOutOfRange", typeof(bool), typeof(LanreLixTextBox),
      new FrameworkPropertyMetadata(false));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt an, ob der Zahlenwert in der TextBox innerhalb des durch NumericalValueMinimum und NumericalValueMaximum angegebenen Bereichs liegt oder nicht.")]
    public bool IsNumericalValueOutOfRange
    {
      get { return (bool)GetValue(IsNumericalValueOutOfRangeProperty); }
      set { SetValue(IsNumericalValueOutOfRangeProperty, value); }
    }


    static LanreLixTextBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixTextBox), new FrameworkPropertyMetadata(typeof(LanreLixTextBox)));

      // One RoutedCommand shared by all instances and bound at class level. It can run only when
      // Text is non-empty, and running it clears the text and then raises Command.
      ClearText = new RoutedCommand("ClearText", typeof(LanreLixTextBox));
      CommandManager.RegisterClassCommandBinding(typeof(LanreLixTextBox),
          new CommandBinding(ClearText, new ExecutedRoutedEventHandler(OnClearTextCommand), new CanExecuteRoutedEventHandler(OnCanClearTextCommand)));
    }

    public static RoutedCommand ClearText { get; private set; }

    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand),
      typeof(LanreLixTextBox));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt ein Command welches ausgeführt wird, wenn die Eingabe in der LanreLixTextBox durch Enter oder Return bestätigt wird.")]
    public ICommand Command
    {
      get { return (ICommand)GetValue(CommandProperty); }
      set { SetValue(CommandProperty, value); }
    }

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(Object),
      typeof(LanreLixTextBox));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt den Parameter der bei der Property Command mit übergeben werden soll.")]
    public Object CommandParameter
    {
      get { return GetValue(CommandParameterProperty); }
      set { SetValue(CommandParameterProperty, value); }
    }

    public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement),
      typeof(LanreLixTextBox));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt das Target auf dem das ICommand in der Property Command ausgeführt werden soll.")]
    public IInputElement CommandTarget
    {
      get { return (IInputElement)GetValue(CommandTargetProperty); }
      set { SetValue(CommandTargetProperty, value); }
    }

    public LanreLixTextBox() : base()
    {
      // Routes every paste into this box through CheckPastedInput before it is applied.
      DataObject.AddPastingHandler(this, CheckPastedInput);
    }

    /// <summary>
    /// Trims Text first, so the command and any binding on Text see the trimmed value. A
    /// RoutedCommand is tried against CommandTarget. If Command is not a RoutedCommand or cannot
    /// run there, the plain ICommand CanExecute and Execute with CommandParameter are used. When
    /// Command is null, nothing happens and Text is not trimmed.
    /// </summary>
    private void RaiseCommand()
    {
      if (Command != null)
      {
        this.SetCurrentValue(TextBox.TextProperty, this.Text.Trim());
        RoutedCommand routedCommand = Command as RoutedCommand;
        if (routedCommand != null && routedCommand.CanExecute(CommandParameter, CommandTarget))
        {
          routedCommand.Execute(CommandParameter, CommandTarget);
        }
        else if (Command.CanExecute(CommandParameter))
        {
          Command.Execute(CommandParameter);
        }
      }
    }

    /// <summary>
    /// Validates a paste one character at a time with the same rule as typing; any failing
    /// character cancels the whole paste, as does data that is not a string. Under FloatOnly,
    /// "12.5" is cancelled because '.' fails the digit-and-minus check. A separator only gets in by
    /// typing, through HandleTextInput.
    /// </summary>
    private void CheckPastedInput(object sender, DataObjectPastingEventArgs e)
    {
      if (e.DataObject.GetDataPresent(typeof(String)))
      {
        String pastedStringData = e.DataObject.GetData(typeof(string)).ToString();
        foreach (char c in pastedStringData)
        {
          if (!this.ValidateInputText(c.ToString()))
          {
            e.CancelCommand();
            return;
          }
        }
      }
      else
      {
        e.CancelCommand();
      }
    }


    /// <summary>
    /// Returns true for any pattern other than IntOnly and FloatOnly, so those patterns accept all
    /// input.
    /// </summary>
    protected virtual bool ValidateInputText(string inputText)
    {
      switch (this.InputPattern)
      {
        case SiEInputPatternTextBox.IntOnly:
          return this.ValidateIntOnlyInputText(inputText);
        case SiEInputPatternTextBox.FloatOnly:
          return this.ValidateFloatOnlyInputText(inputText);
        default:
          break;
      }
      return true;
    }

    /// <summary>
    /// Accepts text made only of digits and '-' characters, because the regex matches any other
    /// character. "-7" passes; "7.5" and "a" fail.
    /// </summary>
    protected virtual bool ValidateFloatOnlyInputText(string inputText)
    {
      Regex regex = new Regex("[^0-9-]+");
      return !regex.IsMatch(inputText);
    }

    /// <summary>
    /// Accepts text that int.TryParse can read. "7" passes, while a lone "-" or "a" fails, so a
    /// minus sign arriving as a single character is rejected.
    /// </summary>
    protected virtual bool ValidateIntOnlyInputText(string inputText)
    {
      int intVal;
      return (int.TryParse(inputText, out intVal));
    }

    /// <summary>
    /// Setting Handled blocks the input. Under FloatOnly, a '.' or ',' skips the character check
    /// and is blocked only when Text already holds either separator: with "3.1" a ',' is rejected,
    /// with "31" it is accepted. All other input goes through ValidateInputText.
    /// </summary>
    protected virtual void HandleTextInput(TextCompositionEventArgs e)
    {
      if (this.InputPattern == SiEInputPatternTextBox.FloatOnly && (e.Text.Equals(".") || e.Text.Equals(",")))
      {
        if (this.Text.Contains(".") || this.Text.Contains(","))
        {
          e.Handled = true;
        }
      }
      else if (!this.ValidateInputText(e.Text))
      {
        e.Handled = true;
      }
    }


    private static void OnClearTextCommand(object sender, ExecutedRoutedEventArgs e)
    {
      LanreLixTextBox tb = sender as LanreLixTextBox;
      if (tb != null)
      {
        tb.Clear();
        tb.RaiseCommand();
      }
    }
    private static void OnCanClearTextCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      bool canClear = false;
      LanreLixTextBox tb = sender as LanreLixTextBox;
      if (tb != null)
      {
        canClear = !String.IsNullOrEmpty(tb.Text);
      }
      e.CanExecute = canClear;
    }

    /// <summary>
    /// With IsTextCoerced set, the Text binding's source is updated on every change, whatever the
    /// binding's UpdateSourceTrigger is.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      this.ValidateValueRange();

      if (IsTextCoerced)
      {
        BindingExpression be = this.GetBindingExpression(LanreLixTextBox.TextProperty);
        if (be != null)
        {
          be.UpdateSource();
        }
      }
    }

    /// <summary>
    /// Runs only for IntOnly and FloatOnly, with both bounds set and unequal. Bounds are inclusive:
    /// with 0 and 10, "10" gives false, "12" gives true, and text that double.TryParse cannot read,
    /// empty text included, gives true. A successful parse also clears validation errors on the
    /// Text binding. When the check is skipped, the flag keeps its previous value.
    /// </summary>
    private void ValidateValueRange()
    {
      if (this.InputPattern == SiEInputPatternTextBox.FloatOnly || this.InputPattern == SiEInputPatternTextBox.IntOnly)
      {
        if (NumericalValueRangeMinimum != NumericalValueRangeMaximum && !Double.IsNaN(NumericalValueRangeMinimum) && !Double.IsNaN(NumericalValueRangeMaximum))
        {
          double numCurrentText;
          if (double.TryParse(this.Text, out numCurrentText))
          {
            SetCurrentValue(IsNumericalValueOutOfRangeProperty, !((numCurrentText <= NumericalValueRangeMaximum) && (numCurrentText >= NumericalValueRangeMinimum)));
            BindingExpression textBinding = GetBindingExpression(LanreLixTextBox.TextProperty);
            if (textBinding != null)
            {
              Validation.ClearInvalid(textBinding);
            }
          }
          else
          {
            SetCurrentValue(IsNumericalValueOutOfRangeProperty, true);
          }
        }
      }
    }

    /// <summary>
    /// Runs on key release. Without AcceptsReturn, Return alone raises the command. With it,
    /// Control must be held, so a plain Return can still start a new line.
    /// </summary>
    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
      base.OnPreviewKeyUp(e);
      bool raisesCommand = false;

      if (!this.AcceptsReturn)
      {
        raisesCommand = (e.Key == Key.Return || e.Key == Key.Return);
      }
      else
      {
        raisesCommand = ((e.Key == Key.Return || e.Key == Key.Return)
          && Keyboard.Modifiers.HasFlag(ModifierKeys.Control));
      }

      if (raisesCommand)
      {
        RaiseCommand();
      }
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
      base.OnPreviewTextInput(e);
      HandleTextInput(e);
    }

    /// <summary>
    /// For the numeric patterns, Space is swallowed at key-down so it never reaches the text.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);

      switch (this.InputPattern)
      {
        case SiEInputPatternTextBox.IntOnly:
        case SiEInputPatternTextBox.FloatOnly:
          if (e.Key == Key.Space)
          {
            e.Handled = true;
          }
          break;
        default:
          break;
      }
    }
  }
}
