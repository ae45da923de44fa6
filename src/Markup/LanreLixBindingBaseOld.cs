/*
 * Collects binding settings from markup on a shared Binding object and copies them onto another
 * Binding without overwriting what that binding already specifies. Each public property reads and
 * writes straight through to BindingParameters, so a derived extension configures one object and
 * later calls SetPropertiesTo on the binding it builds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   public abstract class LanreLixBindingBaseOld : LanreLixAdapterExtension<DependencyObject, object>
   {
      /// <summary>
      /// Created once per extension instance; the forwarding properties below keep their values
      /// here rather than in fields of their own, and derived classes can reach it through the
      /// Binding property as well.
      /// </summary>
      protected readonly Binding BindingParameters = new Binding();

      public PropertyPath Path { get { return BindingParameters.Path; } set { BindingParameters.Path = value; } }
      public string ElementName { get { return BindingParameters.ElementName; } set { BindingParameters.ElementName = value; } }
      public virtual IValueConverter Converter { get { return BindingParameters.Converter; } set { BindingParameters.Converter = value; } }
      public BindingMode Mode { get { return BindingParameters.Mode; } set { BindingParameters.Mode = value; } }
      public object FallbackValue { get { return BindingParameters.FallbackValue; } set { BindingParameters.FallbackValue = value; } }
      public object Source { get { return BindingParameters.Source; } set { BindingParameters.Source = value; } }
      protected Binding Binding { get { return BindingParameters; } }

      protected LanreLixBindingBaseOld() { }

      protected LanreLixBindingBaseOld(string path)
      {
         Path = new PropertyPath(path);
      }

      /// <summary>
      /// Fills only the gaps in the given binding: a setting is copied when the target still has
      /// its unset default (null, or UnsetValue for FallbackValue) and this object holds a value,
      /// so anything set explicitly on binding wins. Mode is the exception and is always
      /// overwritten.
      /// </summary>
      protected void SetPropertiesTo(Binding binding)
      {
         if (binding.Path == null && Path != null)
            binding.Path = Path;
         if (binding.ElementName == null && ElementName != null)
            binding.ElementName = ElementName;
         // RelativeSource has no forwarding property in this class, so it is read from
         // BindingParameters directly.
         if (binding.RelativeSource == null && BindingParameters.RelativeSource != null)
            binding.RelativeSource = BindingParameters.RelativeSource;
         if (binding.Converter == null && Converter != null)
            binding.Converter = Converter;
         // FallbackValue uses DependencyProperty.UnsetValue rather than null as its unset marker,
         // because null is a legitimate fallback value in WPF.
         if (binding.FallbackValue == DependencyProperty.UnsetValue && FallbackValue != DependencyProperty.UnsetValue)
            binding.FallbackValue = FallbackValue;
         if (binding.Source == null && Source != null)
            binding.Source = Source;
         binding.Mode = Mode; //The UpdateState depends knows how to deal with OneWay, Twoway and OneWayToSource
      }
   }
}
