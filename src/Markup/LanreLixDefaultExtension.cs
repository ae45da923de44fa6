using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// An extension that wraps another extension to get and extension with a default value.
    /// </summary>
    [DefaultProperty("Extension")]
    public class LanreLixDefaultExtension : MarkupExtension
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="extension">The wrapped extension</param>
        public LanreLixDefaultExtension(MarkupExtension extension)
        {
            // Initialize properties
            Default = DependencyProperty.UnsetValue;
            // UnsetValue means no default was given, and exceptions from the wrapped extension
            // then pass through.
            Extension = extension;
        }

        /// <summary>
        /// Gets the default value to be used when execution Extension.ProvideValue fails.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Gets the markup extension to be wrapped.
        /// </summary>
        [ConstructorArgument("extension")]
        public MarkupExtension Extension { get; set; }

        /// <summary>
        /// Overrides <see cref="MarkupExtension.ProvideValue"/>.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // check arguments
            if (Extension == null) throw new NullReferenceException("Extensision-Property is not set");

            // check scenario
            var defaultValue = Default;
            // Only an explicitly set Default, including null, turns on catching failures.
            if (defaultValue == DependencyProperty.UnsetValue)
            {
                // provide always the value generated
                // by the wrapped extension
                return Extension.ProvideValue(serviceProvider);
            }
            else
            {
                // Any exception from the wrapped extension is replaced by the default, not only
                // lookup failures.
                object rtValue;

                // try to get the value 
                try
                {
                    // get the value
                    rtValue = Extension.ProvideValue(serviceProvider);
                }
                catch (Exception)
                {
                    // use the default
                    rtValue = defaultValue;
                }

                return rtValue;
            }
        }
    }
}
