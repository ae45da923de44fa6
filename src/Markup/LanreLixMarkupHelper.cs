/*
 * Finds and checks the IProvideValueTarget service that a markup extension receives in
 * ProvideValue, and puts the extension's full type name into any exception. GetProvideValueTarget
 * does the base lookup. GetDependencyTarget builds on it and also requires a dependency object and
 * a dependency property. GetPropertyValue reads the current value of the target property. A null
 * target means there is nothing to bind yet, and callers such as LanreLixBindingBase then return
 * the extension itself.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Reflection;

namespace FenraNo.Markup
{
	/// <summary>
	/// Some helper functions for markup extensions
	/// </summary>
	public static class LanreLixMarkupHelper
  {
    #region Methods
    /// <summary>
    /// Gets the <see cref="IProvideValueTarget"/> from serviceprovider.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="extension">optional the extension</param>
    /// <param name="checkProperty">true, if check for property not null.</param>
    /// <returns></returns>
    public static IProvideValueTarget GetProvideValueTarget(IServiceProvider serviceProvider, object extension = null, bool checkProperty = true)
    {
      // The cast requires the service to be an IProvideValueTarget or absent; when it is absent,
      // the method returns null rather than throwing.
      var valueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
      if (valueTarget == null)
        return null;

      if(valueTarget.TargetObject == null) throw new NullReferenceException(GetTypeName(extension) + ": TargetObject is not set");
      // A target object whose type is System.Windows.SharedDp also yields null, so callers defer
      // instead of producing a value.
      if (valueTarget.TargetObject == null ||
          valueTarget.TargetObject.GetType().FullName == "System.Windows.SharedDp")
        return null;

      // With checkProperty false, a null TargetProperty passes through to the caller.
      if (checkProperty && (valueTarget.TargetProperty == null)) throw new NullReferenceException(GetTypeName(extension) + ": TargetProperty is not set");
      return valueTarget;
    }

    /// <summary>
    /// Gets the dependency target from service provider.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="targetObject">The target object.</param>
    /// <param name="targetProperty">The target property.</param>
    /// <param name="extension">optional the extension, otherwise Exception call stacks are uncomplete</param>
    /// <returns></returns>
    public static bool GetDependencyTarget(IServiceProvider serviceProvider, out DependencyObject targetObject, out DependencyProperty targetProperty, object extension = null)
    {
      // When there is no target, both outputs are null and the result is false; a target of the
      // wrong kind throws InvalidOperationException instead.
      var provider = GetProvideValueTarget(serviceProvider, extension);

      if (provider == null)
      {
        targetObject = null;
        targetProperty = null;
        return false;
      }

      targetObject = provider.TargetObject as DependencyObject;
      if (targetObject == null) throw new InvalidOperationException(GetTypeName(extension) + ": TargetObject is not a DependencyObject");

      targetProperty = provider.TargetProperty as DependencyProperty;
      if (targetProperty == null) throw new InvalidOperationException(GetTypeName(extension) + ": TargetProperty is not a DependencyProperty");
      return true;
    }

    /// <summary>
    /// Messages name the extension's full type, or "-" when no extension is given.
    /// </summary>
    static string GetTypeName(object extension)
    {
      return extension == null ? "-" : extension.GetType().FullName;
    }

    /// <summary>
    /// Takes an already fetched service if given. A SharedDp target returns the extension itself.
    /// Otherwise it reads the current value through GetValue for a DependencyProperty or through
    /// reflection for a PropertyInfo; any other property kind gives null.
    /// </summary>
    internal static object GetPropertyValue(object extension, IServiceProvider serviceProvider, IProvideValueTarget service = null)
    {
      if(service == null)
        service = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
      if(service == null)
        return null;
      if (service.TargetObject == null) throw new NullReferenceException(GetTypeName(extension) + ": TargetObject is not set");
      if(service.TargetObject == null ||
        service.TargetObject.GetType().FullName == "System.Windows.SharedDp")
        return extension;
      if (service.TargetProperty == null) throw new NullReferenceException(GetTypeName(extension) + ": TargetProperty is not set");
      if(service.TargetProperty is DependencyProperty && service.TargetObject is DependencyObject)
        return ((DependencyObject)service.TargetObject).GetValue((DependencyProperty)service.TargetProperty);
      if(service.TargetProperty is PropertyInfo)
        return ((PropertyInfo)service.TargetProperty).GetValue(service.TargetObject, null);
      return null;
    }

    /// <summary>
    /// A null property gives null; any kind other than DependencyProperty or PropertyInfo throws
    /// NotSupportedException.
    /// </summary>
    internal static Type GetPropertyTypeOf(object property)
    {
      if (property == null)
        return null;
      if (property is DependencyProperty)
        return ((DependencyProperty)property).PropertyType;
      if (property is PropertyInfo)
        return ((PropertyInfo)property).PropertyType;
      throw new NotSupportedException(string.Format("Type {0} is not supported", property.GetType().FullName));

    }
    #endregion Methods
  }
}
