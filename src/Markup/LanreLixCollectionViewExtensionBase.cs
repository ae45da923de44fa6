/*
 * Base class for the collection view markup extensions. It resolves Items into a source and wires
 * that source to a LanreLixCollectionViewExpression created by the derived class. A Binding in
 * Items is attached to the expression's ItemsSource so the view follows the source, another markup
 * extension is evaluated once, and a plain object is assigned directly.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   public abstract class LanreLixCollectionViewExtensionBase : MarkupExtension
   {
      public object Items { get; set; }
      public string SearchPath { get; set; }
      public string ValuePath { get; set; }
      public SiECollectionViewReturnValue ReturnValue { get; set; }

      /// <summary>
      /// Throws when Items is null or a nested extension yields null.
      /// </summary>
      internal LanreLixCollectionViewExpression CreateExpression(IServiceProvider serviceProvider)
      {
         var items = Items;
         if(items == null)
            throw new NullReferenceException(string.Format("{0}: Items is Null", GetType().FullName));

         var bindingBase = items as BindingBase;
         if (bindingBase == null)
         {
            var extension = items as MarkupExtension;
            if (extension != null)
               items = extension.ProvideValue(serviceProvider);
            if (items == null)
               throw new NullReferenceException(string.Format("{0}: Items is Null", GetType().FullName));
         }

         // The derived factory runs before ItemsSource is set, so whatever state it configures is
         // already in place when the first view is built.
         var expr = CreateExpressionOverrideable(serviceProvider);
         if (bindingBase != null)
         {
            // The binding is attached directly to the expression's property so it tracks the
            // source.
            BindingOperations.SetBinding(expr, LanreLixCollectionViewExpression.ItemsSourceProperty, bindingBase);
         }
         else
         {
            expr.ItemsSource = items;
         }
         return expr;
      }

      /// <summary>
      /// Factory hook in which the derived class chooses the expression type and its initial state.
      /// </summary>
      internal abstract LanreLixCollectionViewExpression CreateExpressionOverrideable(IServiceProvider serviceProvider);
   }
}
