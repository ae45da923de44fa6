/*
 * Builds a resource key by formatting up to two item members with StringFormat, optionally wraps
 * it in a ComponentResourceKey, and looks up and resolves a DataTemplate under that key. The
 * search uses the resource selector context, or the application when there is none. A missing
 * resource gives null and, when development logging is enabled, a debug message.
 */
using System;
using System.Dynamic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FenraNo.Diagnostics;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
    public class LanreLixDataTemplateResourceSelector : DataTemplateSelector, SiIDataTemplateSelector
    {
        #region Constructor

        public LanreLixDataTemplateResourceSelector()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Example: StringFormat "{0}Template" with a Kind member of "Order" gives the key
        /// "OrderTemplate".
        /// </summary>
        public string StringFormat { get; set; }
        /// <summary>
        /// When set, the formatted string becomes the id of a ComponentResourceKey scoped to this
        /// type's assembly.
        /// </summary>
        public Type TypeInTargetAssembly { get; set; }
        public string PropertyName { get; set; }
        public string PropertyName1 { get; set; }
        public IValueConverter PropertyValueConverter { get; set; }
        public IValueConverter Property1ValueConverter { get; set; }
        /// <summary>
        /// This value replaces a member that is missing from an expando item or whose value is
        /// null.
        /// </summary>
        public object DefaultValue { get; set; }
        public Type FilterItemType { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return SelectTemplate(item, container, null);
        }

        public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
        {
            if (!LanreLixDataTemplateFilterSelector.CheckItemType(item, FilterItemType)) return null;
            var format = StringFormat;
            // By default the two values are simply concatenated.
            if (string.IsNullOrEmpty(format)) format = "{0}{1}";
            object key = string.Format(format, GetValue(item, PropertyName, PropertyValueConverter), GetValue(item, PropertyName1, Property1ValueConverter));
            if (this.TypeInTargetAssembly != null) key = new ComponentResourceKey(TypeInTargetAssembly, key);
            // A null context makes the lookup search the application, then the main window.
            var res = LanreLixDataTemplateManager.TryFindDataTemplate(key, item, resourceSelectorContext, container);
            #region DEBUG
            if (LanreLixLogger.IsDevelopmentLoggingEnabled && res == null)
            {
                LanreLixDebugHelper.DebugWithSource(new LanreLixCallSiteInfo(), typeof (LanreLixDataTemplateResourceSelector).Name, "Cannot find Resource '{0}'", key);
            }
            #endregion
            return res;
        }

        private object GetValue(object item, string propertyName, IValueConverter converter)
        {
            // A missing expando member returns DefaultValue as is, without running the converter.
            if (!LanreLixDataTemplateFilterSelector.CheckExpandoProperty(item, propertyName)) return DefaultValue;
            var v = LanreLixWpfTools.GetValue(item, propertyName) ?? DefaultValue;
            // The converter is asked for a string and receives the item as its parameter.
            if (converter != null) return converter.Convert(v, typeof(string), item, CultureInfo.InvariantCulture);

            return v;
        }

        #endregion
    }
}
