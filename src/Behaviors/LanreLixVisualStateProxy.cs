namespace FenraNo.Behaviors
{
  using System.Windows;
  using System.Windows.Controls;

  public class LanreLixVisualStateProxy
  {
    /// <summary>
    /// Value - value to switch to a given state defined by the value passed
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(object), typeof(LanreLixVisualStateProxy), new FrameworkPropertyMetadata(null, ValuePropertyChanged));

    public static object GetValue(DependencyObject obj)
    {
      return obj.GetValue(ValueProperty);
    }

    public static void SetValue(DependencyObject obj, object value)
    {
      obj.SetValue(ValueProperty, value);
    }

    private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      // A null value switches to FallbackValue's state instead; if both are null the state is left
      // unchanged.
      object value = args.NewValue ?? GetFallbackValue(sender);
      if (value != null)
      {
        FrameworkElement fe = GetTargetElement(sender);
        // The state name is the value's ToString, so a value of 5 goes to a state named "5"; a
        // missing state is ignored by GoToState, which just returns false.
        if (fe != null) VisualStateManager.GoToState(fe, value.ToString(), true);
      }
    }

    /// <summary>
    /// TargetElement - this property specifies the element whose visual state group should be manipulated
    /// </summary>
    public static readonly DependencyProperty TargetElementProperty = DependencyProperty.RegisterAttached("TargetElement", typeof(FrameworkElement), typeof(LanreLixVisualStateProxy), new FrameworkPropertyMetadata(null));

    public static FrameworkElement GetTargetElement(DependencyObject obj)
    {
      return (FrameworkElement)obj.GetValue(TargetElementProperty);
    }

    public static void SetTargetElement(DependencyObject obj, FrameworkElement value)
    {
      obj.SetValue(TargetElementProperty, value);
    }

    /// <summary>
    /// FallbackValue - property used to designat a result if value is not set or determined
    /// FallbackValue Property
    /// </summary>
    public static readonly DependencyProperty FallbackValueProperty = DependencyProperty.RegisterAttached("FallbackValue", typeof(object), typeof(LanreLixVisualStateProxy), new FrameworkPropertyMetadata(null));

    public static object GetFallbackValue(DependencyObject obj)
    {
      return obj.GetValue(FallbackValueProperty);
    }

    public static void SetFallbackValue(DependencyObject obj, object value)
    {
      obj.SetValue(FallbackValueProperty, value);
    }
  }

}
