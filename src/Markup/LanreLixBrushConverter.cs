using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   /// <summary>
   /// Converts a Brush, Color (or string) into another Brush, Visual or ImageSource.
   /// </summary>
   /// <example>
   // This example converts a String (which contains a color code #aabbcc) or  a Color into a Brush, which can be used for backgorund etc.
   //        <Style.Setters>
   //           <Setter Property="Path">
   //              <Setter.Value>
   //                 <Binding Converter="{FenraNo:LanreLixBrushConverter}" />
   //              </Setter.Value>
   //           </Setter>
   //           <Setter Property="Fill" Value="{Binding Converter={FenraNo:LanreLixBrushConverter}}" />
   //        </Style.Setters>
   /// </example>
   public class LanreLixBrushConverter : MarkupExtension, IValueConverter
   {
      private static BrushConverter _brushConverter;

      /// <summary>
      /// Created lazily on first use and shared by all instances.
      /// </summary>
      private static BrushConverter BrushConverter { get { if (_brushConverter == null) _brushConverter = new BrushConverter(); return _brushConverter; } }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }

      /// <summary>
      /// Only Brush-compatible target types are accepted; anything else throws immediately.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (!typeof(Brush).IsAssignableFrom(targetType))
            throw new InvalidCastException("targetType is not a Brush");

         if (value == null)
            return DependencyProperty.UnsetValue;

         if (value is Brush)
            return value;

         if (value is ImageSource)
            return new ImageBrush((ImageSource)value);

         if (value is Color)
            return new SolidColorBrush((Color)value);

         if (value is Visual)
            return new VisualBrush((Visual)value);

         if (value is Drawing)
            return new DrawingBrush((Drawing)value);

         // Strings such as "#aabbcc" or named colors go through BrushConverter, which throws on
         // text it cannot parse.
         return BrushConverter.ConvertFrom(value);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }

   }
}
