/*
 * Holds the target object and DependencyProperty of a markup-extension result for subclasses; the
 * protected constructor sets both once and they stay read-only.
 */
using System.Windows;

namespace FenraNo.Markup {
   public class LanreLixAdapterExpression<TObject> {

      protected TObject TargetObject {
         get; private set;
      }

      protected DependencyProperty TargetProperty {
         get; private set;
      }
      protected LanreLixAdapterExpression(TObject targetObject, DependencyProperty targetProperty) {
         TargetObject = targetObject;
         TargetProperty = targetProperty;
           }

   }

}
