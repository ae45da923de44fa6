/*
 * Converts anchor coordinates between the double values of X and Y, words such as "LEFT" or
 * "BOTTOM", and SiEPositionTypes values. Negative infinity stands for the left or top edge,
 * positive infinity for the right or bottom edge, and NaN for auto. Anything else goes to the
 * LengthConverter base. The horizontal and vertical subclasses differ only in the define table
 * they hand to the base class, and each also exposes a static mapping and a shared instance.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

namespace FenraNo.Position
{
  public abstract class LanreLixPositionConverter : LengthConverter
  {
    /// <summary>
    /// The order is fixed. Index 0 and 1 hold the words for negative and positive infinity, and
    /// index 2, 3 and 4 hold the enum values for negative infinity, NaN and positive infinity.
    /// ConvertTo reads them by these indexes.
    /// </summary>
    object[] defines;
    protected LanreLixPositionConverter(object[] defines)
    {
      this.defines = defines;
    }

    /// <remarks>
    ///Indicates whether this converter can convert an object of the given type to the converter's native type.
    ///</remarks>
    public override bool CanConvertFrom(ITypeDescriptorContext typeDescriptorContext, Type sourceType)
    {
      if (sourceType == typeof(SiEPositionTypes))
        return true;

      return base.CanConvertFrom(typeDescriptorContext, sourceType);
    }
    public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object source)
    {
      if (source is string)
      {
        // Upper-casing lets "right" or "Right" match "RIGHT". A string that matches neither word,
        // such as "12", falls through to the base converter.
        var text = ((string)source).ToUpperInvariant();
        if (text == (string)defines[0])
          return double.NegativeInfinity;
        if (text == (string)defines[1])
          return double.PositiveInfinity;
      }
      else if (source is SiEPositionTypes)
      {
        // This switch does not use defines, so the horizontal converter also turns Top into
        // negative infinity. Any other value, including Value, gives 0.0.
        switch ((SiEPositionTypes)source)
        {
          case SiEPositionTypes.Left:
          case SiEPositionTypes.Top:
            return double.NegativeInfinity;
          case SiEPositionTypes.HorizontalAuto:
          case SiEPositionTypes.VerticalAuto:
            return double.NaN;
          case SiEPositionTypes.Right:
          case SiEPositionTypes.Bottom:
            return double.PositiveInfinity;
          default:
            return 0.0;
        }
      }

      return base.ConvertFrom(typeDescriptorContext, cultureInfo, source);
    }
    /// <remarks>
    ///Indicates whether this converter can convert an object to the given type.
    ///</remarks>
    public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
    {
      if (destinationType == typeof(SiEPositionTypes))
        return true;

      return base.CanConvertTo(typeDescriptorContext, destinationType);
    }
    public override object ConvertTo(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object value, Type destinationType)
    {
      if (value != null && value is double)
      {
        var val = (double)value;
        // Only the infinities get words here. A finite value or NaN drops past the enum check
        // below to base formatting.
        if (destinationType == typeof(string))
        {
          if (double.IsNegativeInfinity(val))
            return defines[0];

          if (double.IsPositiveInfinity(val))
            return defines[1];
        }

        // For example, NaN through the horizontal converter skips the two infinity tests and
        // returns defines[3], which is HorizontalAuto.
        if (destinationType == typeof(SiEPositionTypes))
        {
          if (double.IsNegativeInfinity(val))
            return defines[2];

          if (double.IsPositiveInfinity(val))
            return defines[4];

          if (double.IsNaN(val))
            return defines[3];

          // *** default
          return SiEPositionTypes.Value;
        }
      }

      return base.ConvertTo(typeDescriptorContext, cultureInfo, value, destinationType);
    }
  }

  public class LanreLixPositionHorizontalConverter : LanreLixPositionConverter
  {
    /// <summary>
    /// The entries line up with the index layout the base class expects: the words for negative and
    /// positive infinity, then the enum values for negative infinity, NaN and positive infinity.
    /// </summary>
    static readonly object[] horizontalDefines = { "LEFT", "RIGHT", SiEPositionTypes.Left, SiEPositionTypes.HorizontalAuto, SiEPositionTypes.Right };

    static LanreLixPositionHorizontalConverter converter;

    public LanreLixPositionHorizontalConverter()
      : base(horizontalDefines)
    {
    }

    /// <summary>
    /// Gives the same mapping as ConvertTo with SiEPositionTypes as the target, without needing a
    /// converter instance.
    /// </summary>
    public static SiEPositionTypes GetPositionType(double value)
    {
      if (double.IsNegativeInfinity(value))
        return SiEPositionTypes.Left;
      if (double.IsPositiveInfinity(value))
        return SiEPositionTypes.Right;
      if (double.IsNaN(value))
        return SiEPositionTypes.HorizontalAuto;

      return SiEPositionTypes.Value;
    }

    /// <summary>
    /// The instance is created on first access and the same one is returned afterwards.
    /// </summary>
    public static LanreLixPositionHorizontalConverter Converter
    {
      get
      {
        if (converter == null)
          converter = new LanreLixPositionHorizontalConverter() { };
        return converter;
      }
    }
  }

  public class LanreLixPositionVerticalConverter : LanreLixPositionConverter
  {
    static readonly object[] verticalDefines = { "TOP", "BOTTOM", SiEPositionTypes.Top, SiEPositionTypes.VerticalAuto, SiEPositionTypes.Bottom };

    static LanreLixPositionVerticalConverter converter;

    public LanreLixPositionVerticalConverter()
      : base(verticalDefines)
    {
    }

    /// <summary>
    /// This is the vertical counterpart: negative infinity maps to Top, positive infinity to
    /// Bottom, and NaN to VerticalAuto.
    /// </summary>
    public static SiEPositionTypes GetPositionType(double value)
    {
      if (double.IsNegativeInfinity(value))
        return SiEPositionTypes.Top;
      if (double.IsPositiveInfinity(value))
        return SiEPositionTypes.Bottom;
      if (double.IsNaN(value))
        return SiEPositionTypes.VerticalAuto;

      return SiEPositionTypes.Value;
    }

    public static LanreLixPositionVerticalConverter Converter
    {
      get
      {
        if (converter == null)
          converter = new LanreLixPositionVerticalConverter() { };
        return converter;
      }
    }
  }
}
