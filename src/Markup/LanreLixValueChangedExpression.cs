using System;
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Markup
{
    /// <summary>
    /// Represents a <see cref="LanreLixAdapterExpression{TObject}"/> that is provides changed notifications.
    /// </summary>
    /// <typeparam name="TObject">The type of the adapter target.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public abstract class LanreLixValueChangedExpression<TObject, TValue> : LanreLixAdapterExpression<TObject>
        where TObject : DependencyObject
    {

        /// <summary>
        /// Kept so that Release can unhook the same handler from the same descriptor.
        /// </summary>
        private DependencyPropertyDescriptor descriptor;

        /// <summary>
        /// Subscribes to value changes of the target property on this target object.
        /// </summary>
        public LanreLixValueChangedExpression(TObject targetObject, DependencyProperty targetProperty)
            : base(targetObject, targetProperty)
        {
            // register for value changed
            descriptor = DependencyPropertyDescriptor.FromProperty(targetProperty, targetObject.GetType());
            // AddValueChanged holds a reference to the handler, so Release must be called to let
            // this expression be collected.
            descriptor.AddValueChanged(targetObject, ValueChangedProc);
        }

        protected abstract void OnValueChanged(TValue newValue);

        /// <summary>
        /// Optional first time init function.
        /// </summary>
        protected virtual void OnInit()
        {
        }

        private void ValueChangedProc(object sender, EventArgs e)
        {
            // Reads the new value from the sender; the cast throws if the stored value is not a
            // TValue.
            OnValueChanged((TValue)((DependencyObject)sender).GetValue(this.TargetProperty));
        }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public TValue CurrentValue
        {
            get { return (TValue)TargetObject.GetValue(TargetProperty); }
            set { TargetObject.SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Releases ressources to prevent eventing leaks.
        /// </summary>
        public void Release()
        {
            // Safe to call more than once; after the first call the descriptor is null.
            if (descriptor != null)
            {
                descriptor.RemoveValueChanged(TargetObject, ValueChangedProc);
                descriptor = null;
            }
        }
    }
}
