using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenraNo.Animation
{
  /// <summary>
  /// ScrollViewer whose offsets can be animated. The built-in offsets are read-only, so animations
  /// target these proxy properties, which forward every value to the ScrollTo methods.
  /// </summary>
  public class LanreLixAnimatableScrollViewer : ScrollViewer
  {
    #region [rgn] Binding Properties

    #region CurrentVerticalOffset

    /// <summary>
    /// Gibt den vertical offset, um auf ihn gescrollt wird, zurück oder setzt ihn.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt einen Y-Offset in den sofort automatisch gescrollt wird.")]
    public double CurrentVerticalOffset
    {
      get { return (double)GetValue(CurrentVerticalOffsetProperty); }
      set { SetValue(CurrentVerticalOffsetProperty, value); }
    }

    public static DependencyProperty CurrentVerticalOffsetProperty = DependencyProperty.Register("CurrentVerticalOffset", typeof(double), typeof(LanreLixAnimatableScrollViewer), new PropertyMetadata(OnVerticalOffsetChanged));

    private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var scrollViewer = d as LanreLixAnimatableScrollViewer;
      if (scrollViewer != null)
      {
        scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
      }
    }

    #endregion

    #region CurrentHorizontalOffset

    /// <summary>
    /// Gibt den horizontal offset, um auf ihn gescrollt wird, zurück oder setzt ihn.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt einen X-Offset in den sofort automatisch gescrollt wird.")]
    public double CurrentHorizontalOffset
    {
      get { return (double)GetValue(CurrentHorizontalOffsetProperty); }
      set { SetValue(CurrentHorizontalOffsetProperty, value); }
    }

    /// <summary>
    /// This property is registered as "CurrentHorizontalOffsetOffset", not
    /// "CurrentHorizontalOffset". The animation here uses the property object, but any binding or
    /// path in XAML must use the registered name.
    /// </summary>
    public static DependencyProperty CurrentHorizontalOffsetProperty = DependencyProperty.Register("CurrentHorizontalOffsetOffset", typeof(double), typeof(LanreLixAnimatableScrollViewer), new PropertyMetadata(OnHorizontalOffsetChanged));

    private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var scrollViewer = d as LanreLixAnimatableScrollViewer;
      if (scrollViewer != null)
      {
        scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
      }
    }

    #endregion

    #endregion


    /// <summary>Scrollt zu einer bestimmten X-Stelle</summary>
    public void ScrollToXPosition(double positionX, int duration = 100)
    {
      // NaN targets are ignored. Animation starts from the current actual offset, not the proxy
      // value, so it stays correct after the user scrolls manually.
      if (!double.IsNaN(positionX))
      {
        //This animation will animate the current horizontal offset
        var verticalAnim = new DoubleAnimation();

        verticalAnim.From = HorizontalOffset;
        verticalAnim.To = positionX;

        verticalAnim.DecelerationRatio = 0.2;

        //Set the animation duration in milliseconds
        verticalAnim.Duration = new Duration(System.TimeSpan.FromMilliseconds(duration));

        //Now start the animation going
        Storyboard storyboard = new Storyboard();
        storyboard.Children.Add(verticalAnim);
        Storyboard.SetTarget(verticalAnim, this);
        // Each call starts a new storyboard. Its fill holds the proxy value after completion, and
        // a later call replaces the animation on the same property.
        Storyboard.SetTargetProperty(verticalAnim, new PropertyPath(CurrentHorizontalOffsetProperty));
        storyboard.Begin();
      }

    }

    /// <summary>Scrollt zu einer bestimmten Y-Stelle</summary>
    public void ScrollToYPosition(double positionY, int duration = 100)
    {
      if (!double.IsNaN(positionY))
      {
        //This animation will animate the current vertical offset
        var verticalAnim = new DoubleAnimation();

        verticalAnim.From = VerticalOffset;
        verticalAnim.To = positionY;

        verticalAnim.DecelerationRatio = 0.2;

        //Set the animation duration in milliseconds
        verticalAnim.Duration = new Duration(System.TimeSpan.FromMilliseconds(duration));

        //Now start the animation going
        Storyboard storyboard = new Storyboard();
        storyboard.Children.Add(verticalAnim);
        Storyboard.SetTarget(verticalAnim, this);
        Storyboard.SetTargetProperty(verticalAnim, new PropertyPath(CurrentVerticalOffsetProperty));
        storyboard.Begin();
      }

    }

  }
}
