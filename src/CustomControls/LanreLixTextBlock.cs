/*
 * Extends TextBlock with three separate features: dimming to a set opacity while disabled, filling
 * Text from a format string and one argument, and building Inlines from markup that contains link
 * tags. Dimming is done by an Opacity coerce callback registered in the static constructor.
 * Changes to IsEnabled or DisabledOpacity, and the Loaded event, re-run that coercion, and
 * _oldOpacity carries the undimmed value between runs. StringFormat and StringFormatArg both lead
 * into RefreshFormattedText. EvaluatedText rebuilds Inlines and wires each new link's Click to
 * HyperlinkClicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace FenraNo.CustomControls
{
  public class LanreLixTextBlock : TextBlock
  {
    // to store the old value when the disabled opacity property is used
    private double? _oldOpacity = null;

    public static readonly DependencyProperty DisabledOpacityProperty = DependencyProperty.Register("DisabledOpacity", typeof(double), typeof(LanreLixTextBlock),
      new FrameworkPropertyMetadata(1d, DisabledOpacityPropertyChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Gibt zurück oder setzt die Opacity, die gesetzt werden soll, wenn der LanreLixTextBlock IsEnabled=false gesetzt hat.")]
    public double DisabledOpacity
    {
      get { return (double)GetValue(DisabledOpacityProperty); }
      set { SetValue(DisabledOpacityProperty, value); }
    }

    private static void DisabledOpacityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBlock element = sender as LanreLixTextBlock;
      if (element != null)
      {
        // Opacity is not set directly. Re-coercing lets the callback pick up the new value, but
        // only if the element is disabled and dimming applies.
        element.CoerceValue(Control.OpacityProperty);
      }
    }

    /// <summary>
    /// While disabled and dimming applies, returns DisabledOpacity instead of the base value. Once
    /// enabled again, returns the stored value. Example: with base 1, DisabledOpacity 0.4 and an
    /// enabled parent, disabling stores 1 in _oldOpacity and returns 0.4; re-enabling returns 1 and
    /// clears the field.
    /// </summary>
    private static object OpacityPropertyCoerceValue(DependencyObject d, object baseValue)
    {
      LanreLixTextBlock element = d as LanreLixTextBlock;
      double value = (double)baseValue;
      if (element != null)
      {
        if (!element.IsEnabled)
        {
          UIElement parentElement = VisualTreeHelper.GetParent(element) as UIElement;

          bool preventVisualEnabledStacking = (bool)element.GetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty);
          bool appliesDisabledOpacity = false;
          // Dimming applies when the visual parent is still enabled, or whenever
          // PreventVisualEnabledStacking is off. With it on and the parent disabled or not yet
          // present, the base opacity is kept, so the element does not dim itself on top of a
          // disabled parent.
          if ((parentElement != null && parentElement.IsEnabled) || !preventVisualEnabledStacking)
          {
            appliesDisabledOpacity = true;
          }
          // A ContentPresenter parent with PreventVisualEnabledStacking set overrides the rule
          // above and suppresses dimming, even when that parent is enabled.
          if (parentElement != null && parentElement is ContentPresenter && (bool)parentElement.GetValue(LanreLixFrameworkElementService.PreventVisualEnabledStackingProperty))
          {
            appliesDisabledOpacity = false;
          }

          if (appliesDisabledOpacity)
          {
            element._oldOpacity = value;
            value = element.DisabledOpacity;
          }
        }
        else
        {
          if (element._oldOpacity != null)
          {
            value = element._oldOpacity.Value;
            element._oldOpacity = null;
          }
        }
      }

      return value;
    }

    private static void IsEnabledPropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBlock element = sender as LanreLixTextBlock;
      if (element != null)
      {
        element.CoerceValue(UIElement.OpacityProperty);
      }
    }

    public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(LanreLixTextBlock),
        new FrameworkPropertyMetadata(null, StringFormatPropertyChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("Ein String mit einem Platzhalter (\"{0}\") an dessen Stelle der Inhalt der Property <c>Text</c> eingefügt wird.")]
    public string StringFormat
    {
      get { return (string)GetValue(StringFormatProperty); }
      set { SetValue(StringFormatProperty, value); }
    }

    /// <summary>
    /// A null new value is ignored, so clearing StringFormat leaves the current Text unchanged.
    /// </summary>
    private static void StringFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBlock element = sender as LanreLixTextBlock;
      if (element != null)
      {
        if (args.NewValue != null)
        {
          RefreshFormattedText(element);
        }
      }
    }

    public static readonly DependencyProperty StringFormatArgProperty = DependencyProperty.Register("StringFormatArg", typeof(string), typeof(LanreLixTextBlock),
        new FrameworkPropertyMetadata(null, StringFormatArgPropertyChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("String zum Einfügen anstelle des Platzhalters in <c>StringFormat</c>.")]
    public string StringFormatArg
    {
      get { return (string)GetValue(StringFormatArgProperty); }
      set { SetValue(StringFormatArgProperty, value); }
    }

    private static void StringFormatArgPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      LanreLixTextBlock element = sender as LanreLixTextBlock;
      if (element != null)
      {
        if (args.NewValue != null)
        {
          RefreshFormattedText(element);
        }
      }
    }

    public static readonly DependencyProperty EvaluatedTextProperty = DependencyProperty.Register("EvaluatedText", typeof(string), typeof(LanreLixTextBlock),
        new FrameworkPropertyMetadata(string.Empty, OnEvaluatedTextChanged));

    [Browsable(true)]
    [Category("Evvovik")]
    [Description("EvaluatedText wird vor der Verwendung auf enthaltene Textmuster kontrolliert. Mögliche Muster sind:\n <link ref=[Ziel]>[Text]</link> \nDie Muster weden ersetzt und das Ergebnis wird der lokalen Inline-Collection hinzugefügt.")]
    public string EvaluatedText
    {
      get { return (string)GetValue(EvaluatedTextProperty); }
      set { SetValue(EvaluatedTextProperty, value); }
    }

    /// <summary>
    /// Rebuilds Inlines from scratch: text between matches becomes plain runs and each match
    /// becomes a hyperlink. Example: "See &lt;link ref="a"&gt;here&lt;/link&gt; now" gives "See ",
    /// then a link showing "here" with Target "a", then " now". Matching ignores case. Because .
    /// does not match a newline, a tag split over lines stays literal text.
    /// </summary>
    private static void OnEvaluatedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LanreLixTextBlock element = d as LanreLixTextBlock;
      // The ".+?" groups are lazy, so each link on a line is its own match and a closing quote is
      // not taken into the ref. Quotes around the ref are optional.
      const string pattern = @"<link ref=""?(?<ref>.+?)""?>(?<content>.+?)</link>";

      int index = 0;

      if ((element != null) && (element.EvaluatedText != null))
      {
        element.Inlines.Clear();
        foreach (Match match in Regex.Matches(element.EvaluatedText, pattern, RegexOptions.IgnoreCase))
        {
          element.Inlines.Add(element.EvaluatedText.Substring(index, match.Index - index));
          string linkRef = match.Groups["ref"].Value;
          string linkContent = match.Groups["content"].Value;
          if (!linkRef.IsNullOrEmpty() && !linkContent.IsNullOrEmpty())
          {
            LanreLixHyperlink link = new LanreLixHyperlink(new Run(linkContent)) { Target = linkRef };
            link.Click += element.OnHyperlinkClicked;
            // Binding the link's Foreground to this element's Foreground keeps link text in the
            // block's colour and follows later changes.
            Binding binding = new Binding("Foreground") { Source = element };
            link.SetBinding(TextBlock.ForegroundProperty, binding);
            element.Inlines.Add(link);
          }
          index = match.Index + match.Length;
        }
        // Adds whatever follows the last match, or the whole string when nothing matched.
        element.Inlines.Add(element.EvaluatedText.Substring(index));
      }
    }

    public event EventHandler<EventArgs> HyperlinkClicked;
    /// <summary>
    /// Handles Click for every generated link. The link itself, not this text block, is passed on
    /// as sender.
    /// </summary>
    protected virtual void OnHyperlinkClicked(object sender, RoutedEventArgs e)
    {
      if (HyperlinkClicked != null)
      {
        HyperlinkClicked(sender, e);
      }
    }

    public LanreLixTextBlock()
    {
      // Tooltips stay visible while disabled. Loaded re-coerces Opacity because the visual parent
      // that the dimming rule checks is only known once the element is in the tree.
      ToolTipService.SetShowOnDisabled(this, true);
      Loaded += LanreLixTextBlock_Loaded;
    }

    static LanreLixTextBlock()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixTextBlock), new FrameworkPropertyMetadata(typeof(LanreLixTextBlock)));

      OpacityProperty.OverrideMetadata(typeof(LanreLixTextBlock),
          new FrameworkPropertyMetadata {
            CoerceValueCallback = OpacityPropertyCoerceValue
          });

      IsEnabledProperty.OverrideMetadata(typeof(LanreLixTextBlock),
          new FrameworkPropertyMetadata {
            PropertyChangedCallback = IsEnabledPropertyPropertyChanged
          });
    }

    /// <summary>
    /// Sets Text through SetCurrentValue, so a binding on Text stays in place. With a non-blank
    /// format for which ContainsPlaceholders is true, the argument is formatted in: "Total: {0}"
    /// with "5" gives "Total: 5". Otherwise Text becomes the argument alone and the format is
    /// ignored.
    /// </summary>
    private static void RefreshFormattedText(LanreLixTextBlock element)
    {
      if (!string.IsNullOrWhiteSpace(element.StringFormat) && element.StringFormat.ContainsPlaceholders())
      {
        element.SetCurrentValue(TextBlock.TextProperty, String.Format(element.StringFormat, element.StringFormatArg));
      }
      else
      {
        element.SetCurrentValue(TextBlock.TextProperty, element.StringFormatArg);
      }
    }

    void LanreLixTextBlock_Loaded(object sender, RoutedEventArgs e)
    {
      this.CoerceValue(Control.OpacityProperty);
    }
  }
}
