using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System;

namespace FenraNo.Markup
{
    /// <summary>
    /// Is a Markupextension for a LanreLixEqualityToValueConverter.
    /// </summary>
    public class LanreLixEqualityToValueExtension : LanreLixAdapterExtension<DependencyObject, object>
    {
        /// <summary>
        /// Gets or sets the value to compare for equality to the
        /// value passed into the converter.
        /// </summary>
        [ConstructorArgument("compareValue")]
        [DefaultValue(null)]
        public object CompareValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value to return when the value passed to
        /// the converter is not equal to the CompareValue.
        /// </summary>
        [DefaultValue(false)]
        public object FalseValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value to return when the value passed to
        /// the converter is equal to the CompareValue.
        /// </summary>
        [DefaultValue(true)]
        public object TrueValue
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LanreLixEqualityToValueExtension()
        {
            // Defaults give true or false, so with no other values the extension acts as an
            // equality test.
            FalseValue = false;
            TrueValue = true;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="compareValue">
        /// The <see cref="CompareValue"/>.
        /// </param>
        public LanreLixEqualityToValueExtension(object compareValue)
            : this()
        {
            CompareValue = compareValue;
        }

        /// <summary>
        /// Provides the <see cref="Binding.Converter"/> instance.
        /// </summary>
        /// <param name="serviceProvider">
        /// The class that implements <see cref="IServiceProvider"/>.
        /// </param>
        /// <returns>
        /// The <see cref="LanreLixEqualityToValueConverter"/>.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A new converter is made on each ProvideValue; changing the extension afterwards does
            // not affect converters already made.
            return new LanreLixEqualityToValueConverter(this, serviceProvider as ITypeDescriptorContext);
        }
    }
}
