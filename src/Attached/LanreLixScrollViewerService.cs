/*
 * Scrolls an element into view whenever its attached BringIntoView value changes. The Int64 value
 * only acts as a trigger: the static BringIntoView(obj) helper stores the current time so that
 * each call writes a new value. If the element is not loaded yet, the scroll waits for its Loaded
 * event.
 */
using System;
using System.Windows;

namespace FenraNo.Attached
{
  public class LanreLixScrollViewerService
  {
    public static readonly DependencyProperty BringIntoViewProperty =
        DependencyProperty.RegisterAttached("BringIntoView", typeof(Int64), typeof(LanreLixScrollViewerService), new PropertyMetadata((Int64)0, BringIntoViewPropertyChanged));

    public static Int64 GetBringIntoView(DependencyObject obj)
    {
      return (Int64)obj.GetValue(BringIntoViewProperty);
    }

    public static void SetBringIntoView(DependencyObject obj, Int64 value)
    {
      obj.SetValue(BringIntoViewProperty, value);
    }

    private static void BringIntoViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      FrameworkElement element = sender as FrameworkElement;
      if (element != null)
      {
        // An unloaded element may have no place in a scroll viewer yet, so the request is deferred
        // until Loaded.
        if (element.IsLoaded)
        {
          element.BringIntoView();
        }
        else
        {
          // One handler is added per change while unloaded; each copy removes itself after its
          // first run.
          element.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(BringIntoView));
        }
      }
    }

    private static void BringIntoView(object source, RoutedEventArgs args)
    {
      FrameworkElement element = source as FrameworkElement;
      if (element != null)
      {
        element.BringIntoView();
        // Removing with a new delegate works because delegates to the same static method compare
        // equal.
        element.RemoveHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(BringIntoView));
      }
    }

    public static void BringIntoView(DependencyObject obj)
    {
      // Two calls that yield the same binary time store an equal value, and an equal value raises
      // no change callback.
      obj.SetValue(BringIntoViewProperty, DateTime.Now.ToBinary());
    }
  }
}
