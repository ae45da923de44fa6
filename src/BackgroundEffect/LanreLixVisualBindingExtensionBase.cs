using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using FenraNo.Markup;

namespace FenraNo.BackgroundEffect
{
    /// <summary>
    /// Base of the markup extensions that turn a named visual into a value of the target property. The visual is
    /// resolved lazily: each time it changes, <see cref="ProccessVisual"/> builds a new <see cref="Result"/>, which is
    /// written to the target property.
    /// </summary>
    /// <typeparam name="T">Type of the value built from the visual.</typeparam>
    public abstract class LanreLixVisualBindingExtensionBase<T> : MarkupExtension where T : class
    {
        #region Fields

        private DependencyProperty _targetProperty;
        private LanreLixElementBinding<Visual> _elementBinding;

        #endregion

        #region Constructors

        protected LanreLixVisualBindingExtensionBase()
        {
        }

        protected LanreLixVisualBindingExtensionBase(string name)
        {
            Name = name;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The name of the source visual.
        /// </summary>
        [ConstructorArgument("name")]
        public string Name { get; set; }

        /// <summary>
        /// In which tree the source visual is searched.
        /// </summary>
        public EVisualBindingSource BindingSource { get; set; }

        /// <summary>
        /// The object whose property receives the result; null until the extension is applied to one.
        /// </summary>
        protected DependencyObject TargetObject { get; private set; }

        /// <summary>
        /// The value built from the current source visual.
        /// </summary>
        protected T Result { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Builds the value for the target property from the source visual (null when it is not found).
        /// </summary>
        protected abstract T ProccessVisual(Visual visual);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            DependencyObject targetObject;
            // Inside a template the target is shared: the extension is applied again to each real target.
            if (!LanreLixMarkupHelper.GetDependencyTarget(serviceProvider, out targetObject, out _targetProperty, this)) return this;

            TargetObject = targetObject;
            // The binding reports the visual at once when it can be found, else as soon as it appears.
            _elementBinding = new LanreLixElementBinding<Visual>(targetObject, Name, (EElementBindingSource)BindingSource, OnElementChanged);
            return Result;
        }

        private void OnElementChanged(object sender, LanreLixObjectChangedEventArgs<Visual> e)
        {
            Result = ProccessVisual(e.NewElement);
            TargetObject.SetValue(_targetProperty, Result);
        }
        #endregion
    }
}
