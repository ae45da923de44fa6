using FenraNo.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenraNo
{
    /// <summary>
    /// Holt ein Style aufgrund der Eigenschaften eines Objektes.
    /// Gleicht dem template-Selector
    /// </summary>
    public class LanreLixStyleResourceSelector : StyleSelector
    {
        /// <summary>
        /// String-Format, um das Item-Style zu finden (und zusammenzustellen)
        /// </summary>
        public string StringFormat { get; set; }

        /// <summary>
        /// Primäre Property-Namen
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// 2. Property-Namen (optional)
        /// </summary>
        public string PropertyName1 { get; set; }

        /// <summary>
        /// Konvertierung der 1. Property zu einem string
        /// </summary>
        public IValueConverter PropertyValueConverter { get; set; }

        /// <summary>
        /// Konvertierung der 2. Property zu einem string
        /// </summary>
        public IValueConverter Property1ValueConverter { get; set; }

        /// <summary>
        /// Default-Wert, falls die jeweilige Property nicht vorhanden ist
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// Versucht den Stylenamen über das StringFormat aus dem item-Wert aufzubauen.
        /// Sucht anschließend das Style und gibt das Ergebnis zurück.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Without a StringFormat, the two property values are simply concatenated. For
            // example, "Order" and "Open" give the key "OrderOpen".
            var format = StringFormat;
            if (string.IsNullOrEmpty(format))
                format = "{0}{1}";

            var styleName = string.Format(format, GetValue(item, PropertyName, PropertyValueConverter), GetValue(item, PropertyName1, Property1ValueConverter));
            // Returns null when no resource has that key. A resource that is neither a Style nor a
            // StyleSelector throws in LanreLixStyleManager.
            var style = LanreLixStyleManager.TryFindStyle(styleName, item, null, container);
            // A missing style is only logged when development logging is on.
            if (LanreLixLogger.IsDevelopmentLoggingEnabled && style == null)
                LanreLixDebugHelper.DebugWithSource(new LanreLixCallSiteInfo(), typeof(LanreLixStyleResourceSelector).Name, "Cannot find Resource '{0}'", styleName);

            return style;
        }

        /// <summary>
        /// DefaultValue replaces a null result. The converter receives the item as its parameter
        /// and works in the invariant culture.
        /// </summary>
        private object GetValue(object item, string propertyName, IValueConverter converter)
        {
            var value = LanreLixWpfTools.GetValue(item, propertyName) ?? DefaultValue;
            if (converter != null)
                return converter.Convert(value, typeof(string), item, CultureInfo.InvariantCulture);

            return value;
        }
    }
}
