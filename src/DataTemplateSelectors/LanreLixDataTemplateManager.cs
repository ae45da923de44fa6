/*
 * Finds resources by key in the application, an element, a dictionary or a selector context, and
 * turns them into a DataTemplate. The Find methods throw when a resource is missing; the TryFind
 * methods return null. ResolveDataTemplateInternal accepts a DataTemplate, DataTemplateSelector,
 * Style, ControlTemplate, Type or StyleSelector. A Style or ControlTemplate is wrapped in a
 * generated template whose visual tree is one element of its target type with that Style or
 * Template set. The generated template is registered in the style's or template's own name scope,
 * so later calls reuse the same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
    public class LanreLixDataTemplateManager
    {
        #region Fields

        /// <summary>
        /// This is the name under which a generated template is registered in the name scope of its
        /// Style or ControlTemplate.
        /// </summary>
        private const string dataTemplateStoreName = "__LanreLixDataTemplateManager_DataTemplate__";

        #endregion

        #region Public Methods

        public static DataTemplate FindDataTemplate(object resourceKey, object item, object source = null, DependencyObject container = null)
        {
            // Throws if the key is missing, and also if a found selector yields no template.
            return ResolveDataTemplateInternal(FindResource(resourceKey, source), resourceKey, item, container);
        }

        public static DataTemplate TryFindDataTemplate(object resourceKey, object item, object source = null, DependencyObject container = null)
        {
            var res = TryFindResource(resourceKey, source);
            // Only a missing resource gives null; resolving a found one can still throw.
            if (res == null) return null;
            return ResolveDataTemplateInternal(res, resourceKey, item, container);
        }

        public static object FindResource(object resourceKey, object source = null)
        {
            if (resourceKey == null) throw new ArgumentNullException("resourceKey");
            // A null source searches the resources of Application.Current.
            if (source == null || source is Application) return ((source as Application) ?? Application.Current).FindResource(resourceKey);
            if (source is FrameworkElement) return ((FrameworkElement)source).FindResource(resourceKey);
            if (source is IDictionary)
            {
                var res = ((IDictionary)source)[resourceKey];
                // A key whose stored value is null is treated as missing and throws as well.
                if (res == null) throw new KeyNotFoundException(string.Format("Cannot find Resource'{0}' in {1}", resourceKey, LanreLixWpfTools.GetName(source, true)));
                return res;
            }

            throw new NotSupportedException(string.Format("Type {0} does not Supported Resources", resourceKey));
        }

        public static object TryFindResource(object resourceKey, object source = null)
        {
            if (resourceKey == null) throw new ArgumentNullException("resourceKey");
            if (source == null)
            {
                // Without a source, application resources are searched first, then the main
                // window's resources as a fallback.
                var res = Application.Current.TryFindResource(resourceKey);
                if (res == null) {
                    var window = Application.Current.MainWindow;
                    if (window != null) return window.TryFindResource(resourceKey);
                }
                return res;
            }
            // The context test comes first, so an object that is both a context and an element
            // uses the context's lookup.
            if (source is SiIResourceSelectorContext) return ((SiIResourceSelectorContext)source).TryFindResource(resourceKey);
            if (source is Application) return ((source as Application) ?? Application.Current).TryFindResource(resourceKey);
            if (source is FrameworkElement) return ((FrameworkElement)source).TryFindResource(resourceKey);
            if (source is IDictionary) return ((IDictionary)source)[resourceKey];
            // Unlike FindResource, an unsupported source type gives null rather than an exception.
            return null;
        }

        public static DataTemplate ResolveDataTemplate(object resource, object item, DependencyObject container)
        {
            if (resource == null) throw new ArgumentNullException("resource");
            // No key is passed, so any error message omits the key.
            return ResolveDataTemplateInternal(resource, null, item, container);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Types are tested in a fixed order. Selectors that return null throw here instead of
        /// returning null.
        /// </summary>
        private static DataTemplate ResolveDataTemplateInternal(object resource, object key, object item, DependencyObject container)
        {
            var dt = resource as DataTemplate;
            if (dt != null) return dt;
            var dts = resource as DataTemplateSelector;
            if (dts != null)
            {
                dt = dts.SelectTemplate(item, container);
                if (dt != null) return dt;
                if (key != null) throw new InvalidOperationException(string.Format("DataTemplateSelector with resource key '{0}' cannot result a DataTemplate", key));
                throw new InvalidOperationException("DataTemplateSelector cannot result a DataTemplate");
            }
            var style = resource as Style;
            if (style != null) return StyleToDataTemplate(style, null);
            var ct = resource as ControlTemplate;
            if (ct != null) return ControlTemplateToDataTemplate(ct, null);
            var type = resource as Type;
            // A Type yields a new template with only DataType set and no visual tree.
            if (type != null) return new DataTemplate { DataType = type };
            var ss = resource as StyleSelector;
            if (ss != null)
            {
                style = ss.SelectStyle(item, container);
                if (style != null) return StyleToDataTemplate(style, null);
                if (key != null) throw new InvalidOperationException(string.Format("StyleSelector with resource key '{0}' cannot result a DataTemplate", key));
                throw new InvalidOperationException("StyleSelector cannot result a DataTemplate");
            }
            if (key != null) throw new InvalidCastException(string.Format("Cannot convert Resource '{0}' ({1}) to DataTemplate", key, resource.GetType().FullName));
            throw new InvalidCastException(string.Format("Cannot convert Type {0} to DataTemplate", resource.GetType().FullName));
        }

        private static DataTemplate StyleToDataTemplate(Style style, Type targetType)
        {
            // Callers pass a null target type, so the style's own TargetType is used.
            return ToDataTemplate(style, "Style", typeof(Style), targetType ?? style.TargetType);
        }

        private static DataTemplate ControlTemplateToDataTemplate(ControlTemplate ctrlTmpl, Type targetType)
        {
            return ToDataTemplate(ctrlTmpl, "Template", typeof(ControlTemplate), targetType ?? ctrlTmpl.TargetType);
        }

        private static DataTemplate ToDataTemplate(object value, string propertyName, Type propertyType, Type targetType)
        {
            // Value is a Style or ControlTemplate, both of which implement INameScope; a hit
            // returns the template generated on an earlier call.
            var dt = ((INameScope)value).FindName(dataTemplateStoreName) as DataTemplate;
            if (dt != null) return dt;

            // The lookup finds the Style or Template property on the target type.
            var dp = LanreLixWpfTools.GetProperty(targetType, propertyName);
            if (dp == null) throw new InvalidOperationException(string.Format("Type {0} has not a StyleProperty", targetType.FullName));
            // The property must accept the value, e.g. a Template property typed ControlTemplate
            // accepts a ControlTemplate.
            if (!dp.PropertyType.IsAssignableFrom(propertyType)) throw new InvalidOperationException(string.Format("{0}Property is not a {1}", propertyName, propertyType.FullName));
            // The factory creates one element of the target type with the style or template
            // applied as its content.
            var ctrlFactory = new FrameworkElementFactory(targetType);
            ctrlFactory.SetValue(dp, value);

            dt = new DataTemplate
            {
                VisualTree = ctrlFactory
            };

            ((INameScope)value).RegisterName(dataTemplateStoreName, dt);
            // The template registered just above is what the next call finds.
            return dt;
        }

        #endregion
    }
}
