/*
 * Provides attached-property accessors for a per-element LanreLixPushBindingCollection registered
 * under the name PushBindingsInternal. GetPushBindings creates and stores a collection bound to
 * the element on first access, so a caller never receives null from it.
 */
using System.Windows;

namespace FenraNo.Bindings
{
    public class LanreLixPushBindingManager
    {


        public static DependencyProperty PushBindingsProperty = DependencyProperty.RegisterAttached("PushBindingsInternal",
            typeof(LanreLixPushBindingCollection), typeof(LanreLixPushBindingManager));

        public static LanreLixPushBindingCollection GetPushBindings(FrameworkElement obj)
        {
            if (obj.GetValue(PushBindingsProperty) == null)
            {
                obj.SetValue(PushBindingsProperty, new LanreLixPushBindingCollection(obj));
            }

            return (LanreLixPushBindingCollection)obj.GetValue(PushBindingsProperty);
        }

        public static void SetPushBindings(FrameworkElement obj, LanreLixPushBindingCollection value)
        {
            obj.SetValue(PushBindingsProperty, value);
        }
    }
}
