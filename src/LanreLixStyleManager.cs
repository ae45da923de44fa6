/*
 * Resolves a resource key to a Style for an item. The resource is looked up in the application, in
 * a FrameworkElement's resource scope or in a plain dictionary. A Style resource is returned as it
 * is, and a StyleSelector resource is asked to pick a style for the item and container. FindStyle
 * and FindResource throw when the lookup fails, while TryFindStyle and TryFindResource return null
 * instead. Both style paths throw when the resource found is neither a Style nor a selector, or
 * when a selector returns null.
 */
using FenraNo.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Verwaltet ItemStyle aufgrund der Property-Werte eines Items.
    /// </summary>
    public class LanreLixStyleManager
    {
        #region keys

        private const string dataTemplateStoreName = "__LanreLixStyleManager_Style__";

        #endregion keys

        public static Style FindStyle(object resourceKey, object item, object source = null, DependencyObject container = null)
        {
            return SelectStyleInternal(FindResource(resourceKey, source), resourceKey, item, container);
        }

        public static Style TryFindStyle(object resourceKey, object item, object source = null, DependencyObject container = null)
        {
            var resource = TryFindResource(resourceKey, source);
            if (resource == null)
                return null;

            return SelectStyleInternal(resource, resourceKey, item, container);
        }

        public static object FindResource(object resourceKey, object source = null)
        {
            if (resourceKey == null)
                throw new ArgumentNullException("resourceKey");

            // A null source means Application.Current; the cast holds because source is either
            // null or an Application here.
            if (source == null || source is Application)
                return ((Application)source ?? Application.Current).FindResource(resourceKey);
            else if (source is FrameworkElement)
                return ((FrameworkElement)source).FindResource(resourceKey);
            else if (source is IDictionary)
            {
                // A dictionary entry whose value is null counts as missing.
                var result = ((IDictionary)source)[resourceKey];
                if (result == null)
                    throw new KeyNotFoundException(string.Format("Cannot find Resource'{0}' in {1}", resourceKey, LanreLixWpfTools.GetName(source, true)));

                return result;
            }

            throw new NotSupportedException(string.Format("Type {0} does not Supported Resources", resourceKey));
        }

        public static object TryFindResource(object resourceKey, object source = null)
        {
            if (resourceKey == null)
                throw new ArgumentNullException("resourceKey");

            if (source == null || source is Application)
                return ((Application)source ?? Application.Current).TryFindResource(resourceKey);
            else if (source is FrameworkElement)
                return ((FrameworkElement)source).TryFindResource(resourceKey);
            else if (source is IDictionary)
                return ((IDictionary)source)[resourceKey];

            // An unsupported source type gives null here, where FindResource throws.
            return null;
        }

        /// <summary>
        /// The key is used only in error messages; item and container are passed on to the
        /// selector.
        /// </summary>
        internal static Style SelectStyleInternal(object resource, object key, object item, DependencyObject container)
        {
            if (resource is Style)
                return (Style)resource;
            else
            {
                var selector = resource as StyleSelector;
                if (selector != null)
                {
                    var style = selector.SelectStyle(item, container);
                    if (style != null)
                        return style;

                    if (key != null)
                        throw new InvalidOperationException(string.Format("StyleSelector with resource key '{0}' cannot result a Style", key));
                    else
                        throw new InvalidOperationException("StyleSelector cannot result a Style");
                }
                else
                {
                    // A resource of any other type throws InvalidCastException naming its runtime
                    // type.
                    if (key != null)
                        throw new InvalidCastException(string.Format("Cannot convert Resource '{0}' ({1}) to Style", key, resource.GetType().FullName));
                    else
                        throw new InvalidCastException(string.Format("Cannot convert Type {0} to Style", resource.GetType().FullName));
                }
            }
        }

    }

}
