/*
 * Picks a template by trying the entries of Items in order and returning the first non-null
 * result. An entry can be a DataTemplate, a selector that accepts a resource selector context, or
 * a plain WPF DataTemplateSelector. FilterItemType gates the whole search through the shared
 * CheckItemType test of LanreLixDataTemplateFilterSelector. The list is created lazily by the
 * Items getter, so if Items has never been read the selector returns null without scanning.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  [ContentProperty("Items")]
  public class LanreLixCascadedDataTemplateSelector : DataTemplateSelector, SiIDataTemplateSelector
  {
    #region Fields

    private ArrayList _items;

    #endregion

    #region Constructors

    public LanreLixCascadedDataTemplateSelector()
    {
    }

    public LanreLixCascadedDataTemplateSelector(ICollection items)
    {
      // Going through the Items getter creates the list before AddRange; a null collection leaves
      // the list uncreated.
      if (items != null) ((ArrayList)Items).AddRange(items);
    }
    #endregion

    #region Properties

    public IList Items
    {
      get
      {
        if (_items == null) _items = new ArrayList();
        return _items;
      }
    }

    public Type FilterItemType { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, (SiIResourceSelectorContext)null);
    }

    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      // A null list means Items was never read, so nothing can match.
      if (_items == null) return null;
      if (!LanreLixDataTemplateFilterSelector.CheckItemType(item, this.FilterItemType)) return null;

      // The first entry giving a non-null template wins: with [selector returning null,
      // templateB], templateB is returned.
      foreach (object i in _items)
      {
        var selector = i as SiIDataTemplateSelector;
        if (selector != null)
        {
          // The context is passed down so nested resource selectors search the same scope.
          var res = selector.SelectTemplate(item, container, resourceSelectorContext);
          if (res != null) return res;
        }

        var dataTemplate = i as DataTemplate;
        // A DataTemplate entry ends the scan, so entries after it are not consulted.
        if (dataTemplate != null) return dataTemplate;
        var dataTemplateSelector = i as DataTemplateSelector;
        if (dataTemplateSelector != null)
        {
          var res = dataTemplateSelector.SelectTemplate(item, container);
          if (res != null) return res;
        }
      }
      return null;
    }
    #endregion
  }
}
