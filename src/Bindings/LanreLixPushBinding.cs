using System.Windows;
using System.Windows.Data;

namespace FenraNo.Bindings
{
    /// <summary>
    /// Pushes the value of a target element's property, also a read-only one such as ActualWidth,
    /// to the source of <see cref="Binding"/>. Added to <see cref="LanreLixPushBindingManager"/>'s
    /// PushBindings of the element; as a Freezable in that collection it inherits the element's
    /// DataContext, so the binding may use it.
    /// </summary>
    public class LanreLixPushBinding : Freezable
    {
        #region Dependency Properties
        /// <summary>
        /// Bound to the source with Mode OneWayToSource; every value written here goes to the source.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyMirrorProperty =
            DependencyProperty.Register("TargetPropertyMirror", typeof(object), typeof(LanreLixPushBinding));

        /// <summary>
        /// Bound OneWay to the target element's property; each change is copied into the mirror.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyListenerProperty =
            DependencyProperty.Register("TargetPropertyListener", typeof(object), typeof(LanreLixPushBinding),
                new PropertyMetadata(null, OnTargetPropertyListenerChanged));

        private static void OnTargetPropertyListenerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(TargetPropertyMirrorProperty, e.NewValue);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Path of the target element's property whose value is pushed, e.g. "ActualWidth".
        /// </summary>
        public string TargetProperty { get; set; }

        /// <summary>
        /// The target element's property whose value is pushed; wins over <see cref="TargetProperty"/>.
        /// </summary>
        public DependencyProperty TargetDependencyProperty { get; set; }

        /// <summary>
        /// The binding to the source that receives the value; its Mode becomes OneWayToSource.
        /// </summary>
        public Binding Binding { get; set; }
        #endregion

        /// <summary>
        /// Binds the mirror to the source and the listener to the target element's property, which
        /// pushes the property's current value and each later change.
        /// </summary>
        public void SetupTargetBinding(DependencyObject targetObject)
        {
            if (targetObject == null || Binding == null)
                return;
            if (Binding.Mode != BindingMode.OneWayToSource)
                Binding.Mode = BindingMode.OneWayToSource;
            BindingOperations.SetBinding(this, TargetPropertyMirrorProperty, Binding);

            Binding listener = new Binding
            {
                Source = targetObject,
                Mode = BindingMode.OneWay,
                Path = TargetDependencyProperty != null ? new PropertyPath(TargetDependencyProperty) : new PropertyPath(TargetProperty)
            };
            BindingOperations.SetBinding(this, TargetPropertyListenerProperty, listener);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new LanreLixPushBinding();
        }
    }
}
