/*
 * Picks one of four values for a target property from a button's enabled, pressed and mouse-over
 * state. The extension holds the four candidate values and an optional button name. On binding, an
 * expression finds the button, computes the current value and returns it. While the target element
 * is loaded, the expression listens for state changes on the button and writes a recomputed value
 * back to the target.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class LanreLixButtonStateValuesExtension : LanreLixAdapterExtension<DependencyObject, object>
    {
        [ConstructorArgument("buttonName")]
        public string ButtonName { get; set; }

        public object Normal { get; set; }
        public object MouseOver { get; set; }
        public object Pressed { get; set; }
        public object Disabled { get; set; }

        public LanreLixButtonStateValuesExtension()
        {
            // UnsetValue marks a state value as not given, so GetValue can fall back to another
            // state's value instead of applying null.
            Normal = MouseOver = Pressed = Disabled = DependencyProperty.UnsetValue;
        }
        public LanreLixButtonStateValuesExtension(string buttonName)
            : this()
        {
            ButtonName = buttonName;
        }

        protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            // Only the first computed value is returned here; later updates come from the
            // expression writing to the target itself.
            return new LanreLixButtonStateValuesExpression(targetObject, targetProperty, this, serviceProvider).GetValue();
        }
    }

    class LanreLixButtonStateValuesExpression : LanreLixAdapterExpression<DependencyObject>
    {
        /// <summary>
        /// These subscribe to IsMouseOver and IsPressed changes on the resolved button; being
        /// static, one pair serves every instance.
        /// </summary>
        private static DependencyPropertyDescriptor isMouseOverDescriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(UIElement));
        private static DependencyPropertyDescriptor isPressedDescriptor = DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase));

        LanreLixButtonStateValuesExtension extension;
        ITypeDescriptorContext typeDescriptorContext;

        object oldValue;
        ButtonBase button;

        internal LanreLixButtonStateValuesExpression(DependencyObject targetObject, DependencyProperty targetProperty, LanreLixButtonStateValuesExtension extension, IServiceProvider serviceProvider)
            : base(targetObject, targetProperty)
        {
            // Captured before this expression sets anything, and returned by GetValue when every
            // applicable state value is unset.
            oldValue = targetObject.GetValue(targetProperty);
            this.extension = extension;
            typeDescriptorContext = serviceProvider as ITypeDescriptorContext;

            // The button is resolved in this order: a named element looked up through Reference,
            // else the target itself, else the target's templated parent, as when the target sits
            // inside a button's control template.
            if (!string.IsNullOrEmpty(extension.ButtonName))
            {
                var reference = new System.Windows.Markup.Reference(extension.ButtonName);
                var value = reference.ProvideValue(serviceProvider);
                button = value as ButtonBase;
                if (button == null) throw new InvalidCastException(string.Format("Element '{0}' is not a ButtonBase", extension.ButtonName));
            }
            else if (targetObject is ButtonBase)
                button = (ButtonBase)targetObject;
            else if (targetObject is FrameworkElement)
                button = ((FrameworkElement)targetObject).TemplatedParent as ButtonBase;
            if (button == null) throw new InvalidOperationException(string.Format("Cannot Resolve any ButtonBase"));
            // Subscriptions are added on Loaded and removed on Unloaded, so updates arrive only
            // while the element is loaded, and a target that is not a FrameworkElement keeps its
            // initial value.
            if (targetObject is FrameworkElement)
            {
                var targetElement = targetObject as FrameworkElement;
                targetElement.Loaded += (sender, args) =>
                                        {
                                            button.IsEnabledChanged += button_IsEnabledChanged;
                                            isMouseOverDescriptor.AddValueChanged(button, button_ValueChanged);
                                            isPressedDescriptor.AddValueChanged(button, button_ValueChanged);
                                        };
                targetElement.Unloaded += (sender, args) =>
                {
                    button.IsEnabledChanged -= button_IsEnabledChanged;
                    isMouseOverDescriptor.RemoveValueChanged(button, button_ValueChanged);
                    isPressedDescriptor.RemoveValueChanged(button, button_ValueChanged);
                };
            }
        }

        private void button_ValueChanged(object sender, EventArgs e)
        {
            UpdateValue();
        }

        private void button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateValue();
        }

        private void UpdateValue()
        {
            TargetObject.SetValue(TargetProperty, GetValue());
        }

        /// <summary>
        /// States are checked in the order disabled, pressed, mouse-over, normal, and each falls
        /// back to a less specific value; for example, with Pressed unset and MouseOver set to Red,
        /// a pressed button yields Red.
        /// </summary>
        internal object GetValue()
        {
            var value = extension.Normal;
            if (!button.IsEnabled)
            {
                value = extension.Disabled;
                if (value == DependencyProperty.UnsetValue) value = extension.Normal;
            }
            else if (button.IsPressed)
            {
                value = extension.Pressed;
                if (value == DependencyProperty.UnsetValue) value = extension.MouseOver;
                if (value == DependencyProperty.UnsetValue) value = extension.Normal;
            }
            else if (button.IsMouseOver)
            {
                value = extension.MouseOver;
                if (value == DependencyProperty.UnsetValue) value = extension.Normal;
            }
            // The chosen value is converted to the property's type, so markup strings can be given
            // for properties that are not strings.
            return value == DependencyProperty.UnsetValue ? oldValue : LanreLixTargetTypeConverter.Convert(value, TargetProperty.PropertyType, typeDescriptorContext);
        }
    }
}
