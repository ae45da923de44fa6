/*
 * Lets a binding read a property from an element inside another control's template.
 * LanreLixChildBinding builds a Binding whose source is a LanreLixChildBindingExpression and whose
 * path is "Value." followed by the user's path. The expression binds to the control's Template,
 * and whenever the template changes it applies it and publishes the named template part, or the
 * first visual child, as Value, so the outer binding re-resolves through the new element.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using FenraNo.Diagnostics;

namespace FenraNo.Markup
{
   internal class LanreLixChildBindingExpression : DependencyObject
   {
      /// <summary>
      /// Value is read-only to outside code; only OnTemplateChanged writes it through this private
      /// key.
      /// </summary>
      private static readonly DependencyPropertyKey ValuePropertyKey = DependencyProperty.RegisterReadOnly("Value", typeof(object), typeof(LanreLixChildBindingExpression), new PropertyMetadata(null));
      public static readonly DependencyProperty ValueProperty = ValuePropertyKey.DependencyProperty;
      /// <summary>
      /// Used solely as a hook for template changes and fed by the one-way binding set up in the
      /// constructor.
      /// </summary>
      private static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(LanreLixChildBindingExpression), new FrameworkPropertyMetadata(null, TemplatePropertyChanged));

      private readonly FrameworkElement _control;
      private readonly string _elementName;

      public LanreLixChildBindingExpression(FrameworkElement ctrl, string elementName)
      {
         // Both fields are assigned before the binding is set, because the binding can raise
         // TemplatePropertyChanged as soon as it resolves, and OnTemplateChanged reads them.
         _control = ctrl;
         _elementName = elementName;

         var templateBinding = new Binding("Template") { Source = ctrl, Mode = BindingMode.OneWay };
         BindingOperations.SetBinding(this, TemplateProperty, templateBinding);
      }

      public object Value
      {
         get { return GetValue(ValuePropertyKey.DependencyProperty); }
         private set { SetValue(ValuePropertyKey, value); }
      }

      private static void TemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
         var binding = (LanreLixChildBindingExpression)sender;
         binding.OnTemplateChanged((ControlTemplate)args.OldValue, (ControlTemplate)args.NewValue);
      }

      /// <summary>
      /// A null template clears Value. Otherwise ApplyTemplate runs first so the template's visual
      /// tree exists before FindName or GetChild searches it.
      /// </summary>
      private void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
      {
         if (newTemplate == null)
         {
            Value = null;
            return;
         }

         var ctrl = _control;
         ctrl.ApplyTemplate();
         if (string.IsNullOrEmpty(_elementName))
         {
            // With no element name, the control's first visual child is used, which for a
            // templated control is the template root; a control without children yields null.
            Value = VisualTreeHelper.GetChildrenCount(ctrl) > 0 ? VisualTreeHelper.GetChild(ctrl, 0) : null;
         }
         else
         {
            // FindName searches the namescope of this template as applied to ctrl. An unknown name
            // yields null, which is still stored as Value and, with development logging on, also
            // reported.
            var child = newTemplate.FindName(_elementName, ctrl);
            Value = child;
            if (LanreLixLogger.IsDevelopmentLoggingEnabled && child == null)
               LanreLixDebugHelper.Error(new LanreLixCallSiteInfo(), "LanreLixFindChildExpression Error: Element '{0}' not found in '{1}'", _elementName, LanreLixDebugHelper.IndentifyObject(ctrl));
         }
      }
   }

   /// <summary>
   /// ElementName selects the template part, and Path is resolved on that part rather than on the
   /// data context.
   /// </summary>
   public class LanreLixChildBinding : LanreLixBindingBase
   {
      public LanreLixChildBinding() { }

      public LanreLixChildBinding(string path)
         : base(path)
      { }


      public string StringFormat { get { return BindingParameters.StringFormat; } set { BindingParameters.StringFormat = value; } }

      protected override BindingBase CreateBinding(object targetObject, object targetProperty, IServiceProvider serviceProvider)
      {
         // Both checks reject objects of the wrong type but let null through; ctrl is then the
         // control whose template the expression watches.
         var sourceElement = Source as FrameworkElement;
         if (Source != null && sourceElement == null)
            throw new InvalidOperationException(string.Format("Source '{0}' is not a FrameworkElement", Source));

         var ctrl = targetObject as FrameworkElement;
         if (targetObject != null && ctrl == null)
            throw new InvalidOperationException(string.Format("Binding-TargetObject '{0}' is not a FrameworkElement", targetObject));

         var expr = new LanreLixChildBindingExpression(ctrl, ElementName);
         // Prefixing the path with "Value." means that, for Path="Text" and
         // ElementName="PART_Box", the binding reads expr.Value.Text, the Text of the PART_Box
         // element, and re-evaluates whenever the expression replaces Value.
         return new Binding
         {
            Path = new PropertyPath("Value." + Path.Path),
            Source = expr,
            Mode = Mode,
            FallbackValue = FallbackValue,
            Converter = Converter,
            StringFormat = StringFormat
         };
      }
   }
}
