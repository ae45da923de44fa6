using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using FenraNo.Data;

namespace FenraNo.Markup {
/// <summary>
/// Copies vorhanden Elements of an IList to a new IList and bindes the copy to the target.
/// </summary>
public class LanreLixListCopyExtension : LanreLixAdapterExtension<DependencyObject, IList> {

   public object Item { get; set; }

   public LanreLixListCopyExtension() {
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="LanreLixListCopyExtension"/> class.
   /// </summary>
   /// <param name="item">The item or items to add.</param>
   public LanreLixListCopyExtension(object item) {
      Item = item;
   }

   /// <summary>
   /// Adds Item to the list already held by the target property. An enumerable Item is added item
   /// by item, so a string Item is added as its characters. When the property holds no list,
   /// nothing is added.
   /// </summary>
   protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
      object result = base.BindProperty(targetObject, targetProperty, serviceProvider);

      IList list = result as IList;

      if (list != null) {
         if (Item is IEnumerable) {
            foreach (object item in (IEnumerable)Item) list.Add(item);
         }
         else list.Add(Item);
      }
      return result;
   }
}
}
