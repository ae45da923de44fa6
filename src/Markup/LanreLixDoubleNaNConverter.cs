using System;
using System.Windows.Data;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Markup
{
	/// <summary>
	/// An one way value converter that converts double NaN, Positive and NegativeInfinity to
	/// a specific value.
	/// </summary>
	[ValueConversion(typeof(double), typeof(double))]
  public class LanreLixDoubleNaNConverter : MarkupExtension, IValueConverter
  {
    #region Properties

    /// <summary>
    /// Gets or sets the nan value that is used if double is NaN.
    /// </summary>
    [DefaultValue(double.NaN)]
    public double NaNValue { get; set; }

    /// <summary>
    /// Gets or sets the positive infinity that is used if double is PositiveInfinity.
    /// </summary>
    [DefaultValue(double.PositiveInfinity)]
    public double PositiveInfinityValue { get; set; }

    /// <summary>
    /// Gets or sets the negative infinity so that is used if double is NegativeInfinity.
    /// </summary>
    [DefaultValue(double.NegativeInfinity)]
    public double NegativeInfinityValue { get; set; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixDoubleNaNConverter"/> class.
    /// </summary>
    public LanreLixDoubleNaNConverter()
    {
      // Each special value maps to itself by default, matching the DefaultValue attributes, so an
      // unconfigured converter changes nothing.
      NaNValue = double.NaN;
      PositiveInfinityValue = double.PositiveInfinity;
      NegativeInfinityValue = double.NegativeInfinity;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixDoubleNaNConverter"/> class.
    /// </summary>
    /// <param name="value">The value that is used if Double is NaN, Positive or NegativeInfinity.</param>
    public LanreLixDoubleNaNConverter(double value)
    {
      // One replacement for all three special values. For example, a value of 0 turns NaN, +∞ and
      // −∞ all into 0.
      NaNValue = PositiveInfinityValue = NegativeInfinityValue = value;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    ///     value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>An object value to set on the property where the extension is applied.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Returns itself so it can be used inline as a converter without declaring a resource.
      return this;
    }

    /// <summary>
    /// Finite doubles and non-double values pass through unchanged. Null becomes UnsetValue so the
    /// binding falls back. For example, with NaNValue 0, NaN becomes 0 and 5.5 stays 5.5.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if(value is double)
      {
        double d = (double)value;
        if (double.IsNegativeInfinity(d))
          return NegativeInfinityValue;
        if (double.IsPositiveInfinity(d))
          return PositiveInfinityValue;
        if (double.IsNaN(d))
          return NaNValue;
      }
      else if (value == null)
      {
        return DependencyProperty.UnsetValue;
      }
      return value;
    }

    /// <summary>
    /// Mapped values are not reversed. A 0 written back stays 0 and does not become NaN.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }

    #endregion Methods
  }
}
