/*
 * Registers four general-purpose attached properties on this static class: an object, a double and
 * two boolean flags. Any DependencyObject can then carry these extra values, set in XAML or bound
 * from markup extensions. Each property has the static Get/Set pair that WPF looks for when it
 * resolves attached-property syntax. Each accessor reads or writes the value on the passed object.
 * Passing a null object makes GetValue or SetValue throw.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Markup
{
    /// <summary>
    /// Offers access to some FenraNo DependencyProperties via MarkupExtensions or <see cref="FrameworkElement.Tag"/>.
    /// </summary>
    public static class LanreLixPropertyProxy
    {
        /// <summary>
        /// Defaults to null and accepts a value of any type.
        /// </summary>
        public static readonly DependencyProperty Object1Property = DependencyProperty.RegisterAttached("Object1", typeof(object), typeof(LanreLixPropertyProxy), new FrameworkPropertyMetadata(null));

        public static object GetObject1(DependencyObject obj)
        {
            return obj.GetValue(Object1Property);
        }

        public static void SetObject1(DependencyObject obj, object value)
        {
            obj.SetValue(Object1Property, value);
        }

        /// <summary>
        /// Defaults to NaN rather than 0, so an unset Double1 can be told apart from an explicit
        /// zero.
        /// </summary>
        public static readonly DependencyProperty Double1Property = DependencyProperty.RegisterAttached("Double1", typeof(double), typeof(LanreLixPropertyProxy), new FrameworkPropertyMetadata(Double.NaN));

        [System.ComponentModel.Bindable(true)]
        public static double GetDouble1(DependencyObject obj)
        {
            // The unboxing cast matches the registered type double, including for the NaN default.
            return (double)obj.GetValue(Double1Property);
        }

        public static void SetDouble1(DependencyObject obj, double value)
        {
            obj.SetValue(Double1Property, value);
        }


        /// <summary>
        /// Defaults to false, so the getter's bool cast holds even when the flag was never set.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.RegisterAttached("IsHighlighted", typeof(bool), typeof(LanreLixPropertyProxy), new FrameworkPropertyMetadata(false));

        public static bool GetIsHighlighted(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHighlightedProperty);
        }

        public static void SetIsHighlighted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHighlightedProperty, value);
        }

        /// <summary>
        /// Like IsHighlighted, it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(LanreLixPropertyProxy), new FrameworkPropertyMetadata(false));

        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }

        public static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }
    }
}
