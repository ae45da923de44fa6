/*
 * Base markup extension that checks the XAML target before binding. It requires a target object
 * and a DependencyProperty target whose type fits TProperty, and the object must be a TObject. It
 * then hands the target to the overridable BindProperty, which supplies the value.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace FenraNo.Markup {
   public abstract class LanreLixAdapterExtension<TObject, TProperty> : MarkupExtension {
      protected LanreLixAdapterExtension() : base() { }

      public override object ProvideValue(IServiceProvider serviceProvider) {
         IProvideValueTarget provValueTarget = LanreLixMarkupHelper.GetProvideValueTarget(serviceProvider, this, true);
         // With no provide-value target, the extension returns itself instead of a value.
         if (provValueTarget == null) return this;

         object targetObject = provValueTarget.TargetObject;
         if (targetObject == null) throw new NullReferenceException(this.GetType().FullName + ": TargetObject is null");

         DependencyProperty targetProperty = provValueTarget.TargetProperty as DependencyProperty;
         if (targetProperty == null) throw new InvalidOperationException(this.GetType().FullName + ": TargetProperty is not a DependencyProperty");

         // A property typed as TProperty or as any type derived from it passes this check.
         if (!typeof(TProperty).IsAssignableFrom(targetProperty.PropertyType)) {
            throw new InvalidCastException(string.Format("{0}: Type of DepencyProperty {1} is not an ICommand in '{2}'.", this.GetType().FullName, targetProperty.Name, LanreLixWpfTools.GetName(targetObject, true)));
         }

         // Only a TObject target reaches BindProperty; any other object type throws
         // InvalidCastException.
         if (provValueTarget.TargetObject is TObject) return BindProperty((TObject)provValueTarget.TargetObject, targetProperty, serviceProvider);
         else
            throw new InvalidCastException(string.Format("{0}: Type of DepencyProperty {1} is not an ICommand in '{2}'.", this.GetType().FullName, targetProperty.Name, LanreLixWpfTools.GetName(targetObject, true)));
      }

      /// <summary>
      /// By default this returns the target property's current value; the cast goes through object
      /// because TObject has no DependencyObject constraint.
      /// </summary>
      protected virtual object BindProperty(TObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
         return ((DependencyObject)(object)targetObject).GetValue(targetProperty);
      }
   }

}
