/*
 * Each setting is a plain attached property with no change callback and no inheritance. A value
 * applies only to the element it is set on and has no effect until it is read back through its
 * getter. By default nothing dims, because DimOnToolTip is false and the other three settings only
 * describe how dimming looks once it is on.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Attached settings for dimming an element while an LanreLixToolTip lies over it; only the values
    /// live here.
    /// </summary>
    public static class LanreLixToolTipService
    {
        /// <summary>
        /// The default is 250, in milliseconds as its description states. It is registered as a
        /// double, so fractional durations are kept.
        /// </summary>
        public static readonly DependencyProperty DimAnimationDurationProperty =
            DependencyProperty.RegisterAttached(
                "DimAnimationDuration",
                typeof(double),
                typeof(LanreLixToolTipService),
                new FrameworkPropertyMetadata(250.0));

        /// <summary>
        /// The getter and setter take FrameworkElement, so XAML can attach this only to
        /// FrameworkElement-derived elements, even though the registration itself accepts any
        /// DependencyObject.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [Category("Evvovik")]
        [Description("Gibt die Zeit in Millisekunden zurück, die für die Fade-Out Animation vorgesehen ist.")]
        public static double GetDimAnimationDuration(FrameworkElement obj)
        {
            return (double)obj.GetValue(DimAnimationDurationProperty);
        }

        public static void SetDimAnimationDuration(FrameworkElement obj, double value)
        {
            obj.SetValue(DimAnimationDurationProperty, value);
        }
        
        /// <summary>
        /// Per its description, this chooses whether dimming is animated. It is off by default.
        /// </summary>
        public static readonly DependencyProperty IsDimAnimatedProperty =
            DependencyProperty.RegisterAttached(
                "IsDimAnimated",
                typeof(bool),
                typeof(LanreLixToolTipService),
                new FrameworkPropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob das Dimmen animiert werden soll.")]
        public static bool GetIsDimAnimated(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IsDimAnimatedProperty);
        }

        public static void SetIsDimAnimated(FrameworkElement obj, bool value)
        {
            obj.SetValue(IsDimAnimatedProperty, value);
        }
        
        /// <summary>
        /// Per its description, this turns dimming on for the element. It is false by default, so
        /// an element is left as it is unless it opts in.
        /// </summary>
        public static readonly DependencyProperty DimOnToolTipProperty =
            DependencyProperty.RegisterAttached(
                "DimOnToolTip",
                typeof(bool),
                typeof(LanreLixToolTipService),
                new FrameworkPropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob das entsprechende Control ausgeblendet werden soll falls es von einem LanreLixToolTip überlagert wird.")]
        public static bool GetDimOnToolTip(FrameworkElement obj)
        {
            return (bool)obj.GetValue(DimOnToolTipProperty);
        }

        public static void SetDimOnToolTip(FrameworkElement obj, bool value)
        {
            obj.SetValue(DimOnToolTipProperty, value);
        }
        
        /// <summary>
        /// This is the opacity target for a dimmed element. The default 0.0 means fully
        /// transparent, so set a value between 0 and 1 to keep the element partly visible. No
        /// coercion or validation limits the range here.
        /// </summary>
        public static readonly DependencyProperty DimOpacityProperty =
            DependencyProperty.RegisterAttached(
                "DimOpacity",
                typeof(double),
                typeof(LanreLixToolTipService),
                new FrameworkPropertyMetadata(0.0));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [Category("Evvovik")]
        [Description("Gibt die Opazität zurück, die gesetzt werden soll, wenn das entsprechende Control durch ein LanreLixToolTip überlagert wird.")]
        public static double GetDimOpacity(FrameworkElement obj)
        {
            return (double)obj.GetValue(DimOpacityProperty);
        }

        public static void SetDimOpacity(FrameworkElement obj, double value)
        {
            obj.SetValue(DimOpacityProperty, value);
        }
    }
}
