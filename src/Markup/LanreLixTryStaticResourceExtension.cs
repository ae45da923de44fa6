using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{

   /// <summary>
   ///   A Markup Extension which extends the StaticResource Markup Extension with a Fallback Value and a Converter
   /// </summary>
   public class LanreLixTryStaticResourceExtension : MarkupExtension
   {
      /// <summary>
      /// Wraps the caller's provider so the converter can ask for the resource selector context as
      /// a service; every other request goes to the wrapped provider.
      /// </summary>
      private class ServiceProvider : IServiceProvider
      {
         private LanreLixResourceSelectorContext _context;
         private IServiceProvider _serviceProvider;

         public ServiceProvider(IServiceProvider serviceProvider, LanreLixResourceSelectorContext context)
         {
            _serviceProvider = serviceProvider;
            _context = context;
         }

         public object GetService(Type serviceType)
         {
            if (serviceType == typeof(SiIResourceSelectorContext))
               return _context;
            return _serviceProvider.GetService(serviceType);
         }
      }

      public LanreLixTryStaticResourceExtension() { }
      public LanreLixTryStaticResourceExtension(object resourceKey) { ResourceKey = resourceKey; }

      /// <summary>
      ///   The fallback value if ResourceKey was not found
      /// </summary>
      public object Fallback { get; set; }

      /// <summary>
      ///   The converter which is executed 0nly when the value has been found in the Resources
      /// </summary>
      public IValueConverter Converter { get; set; }

      /// <summary>
      ///   The key of the resource which will be searched in the Resource Dictionary
      /// </summary>
      [ConstructorArgument("resourceId")]
      public object ResourceKey { get; set; }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         // A null target means evaluation is deferred, so the extension itself is returned.
         var provideValueTarget = LanreLixMarkupHelper.GetProvideValueTarget(serviceProvider, this, false);
         if (provideValueTarget == null)
            return this;

         LanreLixResourceSelectorContext context;
         object value = null;
         // When no context can be created, the value stays null and Fallback is used instead.
         if (LanreLixResourceSelectorContext.CreateResourceSelectorContext(serviceProvider, out context, GetType()))
            value = context.TryFindResource(ResourceKey);

         if (value == null)
            value = Fallback;

         // The converter also runs on Fallback whenever Fallback is non-null, not only on a value
         // found in the resources.
         if (value != null && Converter != null)
         {
            var targetType = LanreLixMarkupHelper.GetPropertyTypeOf(provideValueTarget.TargetProperty);
             // The converter receives the wrapping provider as its parameter and always uses the
             // invariant culture.
             return Converter.Convert(value, targetType, new ServiceProvider(serviceProvider, context), CultureInfo.InvariantCulture);
         }
         return value;
      }
   }
}
