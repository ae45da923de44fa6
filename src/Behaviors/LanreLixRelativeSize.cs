/*
 * Wraps one framework element and rejects null at construction; the only constructor is private,
 * so instances can only be created inside this class.
 */
namespace FenraNo.Behaviors
{
  using System;
  using System.Windows;

  internal class LanreLixRelativeSize
  {
    private FrameworkElement attachedFrameworkElement;

    private LanreLixRelativeSize(FrameworkElement attachedFrameworkElement)
    {
      if (attachedFrameworkElement == null) throw new ArgumentNullException("attachedFrameworkElement");
      this.attachedFrameworkElement = attachedFrameworkElement;
    }
  }
}
