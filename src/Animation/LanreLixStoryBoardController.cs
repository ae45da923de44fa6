/*
 * Uses a number as a scrub position in a Storyboard. Value is placed between MinValue and
 * MaxValue, and the storyboard is seeked to the same fraction of its duration. When a storyboard
 * is assigned, it is begun as controllable with this element as its containing object and paused
 * at once. Every change to Storyboard, Value, MinValue or MaxValue then calls UpdateTimeSpan,
 * which seeks and pauses again. The storyboard therefore never plays on its own; it only shows the
 * moment chosen by Value.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace FenraNo.Animation
{
  public class LanreLixStoryBoardController : FrameworkElement
  {
    #region [rgn] Binding Properties

    #region Storyboard

    public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(LanreLixStoryBoardController), new FrameworkPropertyMetadata(new Storyboard(), StoryboardPropertyChanged));
    /// <summary>
    /// Gibt die zu steuernde Animation zurück oder setzt sie.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt die zu steuernde Animation.")]
    public Storyboard Storyboard
    {
      get { return (Storyboard)GetValue(StoryboardProperty); }
      set { SetValue(StoryboardProperty, value); }
    }

    private static void StoryboardPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Seek and Pause only act on a storyboard begun as controllable with the same containing
      // object, which is why Begin passes this element and true.
      if (e.NewValue != null)
      {
        ((Storyboard)e.NewValue).Begin((LanreLixStoryBoardController)d, true);
        ((Storyboard)e.NewValue).Pause();
      }
      ((LanreLixStoryBoardController)d).UpdateTimeSpan();
    }

    #endregion

    #region Value

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(LanreLixStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));
    /// <summary>
    /// Gibt den aktuellen Wert zurück (Timebar) oder setzt ihn.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt aktuellen Wert, der den aktuellen Zeitpunkt der Animation repräsentiert.")]
    public double Value
    {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// MinValue and MaxValue use the Value handler, so changing the range moves the storyboard to
    /// the new position right away.
    /// </summary>
    public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(LanreLixStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));

    /// <summary>
    /// Gibt den minimalen Wert (Anfang der Timebar) zurück oder setzt ihn.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt maximal möglichen Wert, also das Ende der Animation.")]
    public double MinValue
    {
      get { return (double)GetValue(MinValueProperty); }
      set { SetValue(MinValueProperty, value); }
    }

    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(LanreLixStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));
    /// <summary>
    /// Gibt den maximalen Wert (Ende der Timebar) zurück oder setzt ihn.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt minimal möglichen Wert, also den Anfang der Animation.")]
    public double MaxValue
    {
      get { return (double)GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((LanreLixStoryBoardController)d).UpdateTimeSpan();
    }


    #endregion

    /// <summary>
    /// Example: MinValue 0, MaxValue 10, Value 2.5 and a 4 s duration give a ratio of 0.25, so the
    /// seek goes to 1 s. No seek happens when the range is 0 (to avoid dividing by zero), when the
    /// duration has no TimeSpan (Automatic or Forever), or when Value is below MinValue.
    /// </summary>
    private void UpdateTimeSpan()
    {
      double range = MaxValue - MinValue;
      if (Storyboard != null)
      {
        if (range != 0 && Storyboard.Duration.HasTimeSpan)
        {
          double ratio = (Value - MinValue) / range;
          if (ratio >= 0)
          {
            // The product is truncated to whole ticks.
            TimeSpan ts = TimeSpan.FromTicks((long)(Storyboard.Duration.TimeSpan.Ticks * ratio));
            Storyboard.Seek(this, ts, TimeSeekOrigin.BeginTime);
          }
        }
        // The pause runs even when the seek was skipped, so the storyboard stays halted.
        Storyboard.Pause(this);
      }
    }

    #endregion

  }
}
