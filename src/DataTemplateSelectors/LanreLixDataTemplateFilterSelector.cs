/*
 * Returns the configured DataTemplate when the item's value matches any entry in FilterValues. The
 * value is the item itself, or the member named by PropertyName. A filter entry that is a markup
 * extension is evaluated on each call. A Regex entry is matched against the value's string form.
 * Any other entry is converted to the value's runtime type and then compared for equality. The
 * template is resolved through LanreLixDataTemplateManager.ResolveDataTemplate. The static
 * CheckItemType and CheckExpandoProperty tests here are also used by the other selectors.
 */
using System;
using System.Collections;
using System.Dynamic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Collections.Generic;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  [ContentProperty("FilterValues")]
  public class LanreLixDataTemplateFilterSelector : DataTemplateSelector, SiIDataTemplateSelector
  {
    // Fields
    private ArrayList filterValues;

    // Constructors
    public LanreLixDataTemplateFilterSelector()
    {
    }

    // Properties

    /// <summary>
    /// Gets or sets the data template.
    /// </summary>
    public object DataTemplate { get; set; }

    /// <summary>
    /// Gets or sets the name of the property from source.
    /// </summary>
    /// <value>The name of the property.</value>
    public string PropertyName { get; set; }

    /// <summary>
    /// When set, this converts each filter value, not the item's value, to the value's type using
    /// the invariant culture, replacing LanreLixTargetTypeConverter.
    /// </summary>
    public IValueConverter PropertyValueConverter { get; set; }

    /// <summary>
    /// Gets or sets the filter values.
    /// </summary>
    /// <value>The filter values.</value>
    public IList FilterValues
    {
      get
      {
        if (this.filterValues == null) this.filterValues = new ArrayList();
        return this.filterValues;
      }
    }

    public Type FilterItemType { get; set; }

    // Methods

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, null);
    }

    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      // If PropertyName is empty, the item itself is compared against the filters.
      object v = item;

      // The list is null only if FilterValues was never read; the method then returns null.
      if (this.filterValues != null)
      {
        if (!CheckItemType(item, this.FilterItemType)) return null;

        string propName = this.PropertyName;

        // An expando item lacking the first path segment yields no match instead of a lookup.
        if (!CheckExpandoProperty(item, propName)) return null;

        if (!string.IsNullOrEmpty(propName))
        {
          v = LanreLixWpfTools.GetValue(item, propName);
        }

        // If the value is null, vt stays null and filters are compared unconverted, so only a null
        // filter value matches.
        Type vt = v != null ? v.GetType() : null;
        // The string form is computed once, on the first Regex filter, and reused for later ones.
        string vs = null;

        foreach (object filterValueArg in this.filterValues)
        {
          object filterValue = filterValueArg;
          // The item serves as the service provider only if it implements IServiceProvider;
          // otherwise ProvideValue receives null.
          if (filterValue is MarkupExtension) filterValue = ((MarkupExtension)filterValue).ProvideValue(item as IServiceProvider);

          if (filterValue is Regex)
          {
            if (vs == null)
            {
              // A null value is matched as an empty string, so a pattern like ^$ matches it.
              vs = v != null ? v.ToString() : string.Empty;
            }
            if (((Regex)filterValue).IsMatch(vs)) return LanreLixDataTemplateManager.ResolveDataTemplate(this.DataTemplate, item, container);
          }
          else
          {
            if (vt != null)
            {
              if (PropertyValueConverter != null)
                filterValue = this.PropertyValueConverter.Convert(filterValue, vt, null, CultureInfo.InvariantCulture);
              else
                filterValue = LanreLixTargetTypeConverter.Convert(filterValue, vt, null);
            }

            // Static Equals tolerates null on either side.
            if (Equals(v, filterValue)) return LanreLixDataTemplateManager.ResolveDataTemplate(this.DataTemplate, item, container);
          }
        }

      }
      return null;
    }

    /// <summary>
    /// Only the first segment of a dotted path is checked: "Address.City" tests for an "Address"
    /// key. Non-expando items and empty names pass.
    /// </summary>
    internal static bool CheckExpandoProperty(object item, string propertyName)
    {
      if (item is ExpandoObject && !string.IsNullOrEmpty(propertyName))
      {
        int dotPos = propertyName.IndexOf('.');
        if (dotPos >= 0)
        {
          propertyName = propertyName.Substring(0, dotPos);
        }

        return ((IDictionary<string, object>)item).ContainsKey(propertyName);
      }
      return true;
    }

    /// <summary>
    /// With no filter type every item passes, including null; with a filter type, a null item
    /// fails.
    /// </summary>
    internal static bool CheckItemType(object item, Type filterItemType)
    {
      if (filterItemType != null)
      {
        if (item == null) return false;

        if (!filterItemType.IsInstanceOfType(item))
        {
          // An ExpandoObject may stand for another type through a Type stored under
          // "__SourceDataType"; a non-expando item of the wrong type is rejected.
          if (item is ExpandoObject)
          {
            object val;
            // The stored Type must be the filter type or derived from it.
            if (!(((IDictionary<string, object>)item).TryGetValue("__SourceDataType", out val) && val is Type &&
              filterItemType.IsAssignableFrom((Type)val)))
              return false;
          }
          else return false;
        }
      }
      return true;
    }
  }
}
