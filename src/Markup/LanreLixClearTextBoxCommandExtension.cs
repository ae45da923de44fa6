/*
 * Supplies an ICommand for a XAML command property; the command empties a named TextBox and can
 * focus it afterward. BindProperty returns a nested expression object, which finds the TextBox by
 * name through an element binding and tracks it as Target. The expression keeps a cached HasText
 * flag current from TextChanged. Each change of that flag invalidates the command manager's
 * requery, so controls bound to the command are enabled only while the TextBox has text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System;

namespace FenraNo.Markup {

/// <summary>Clears a TextBox. Target is a DependencyProperty of Type ICommand.</summary>
public class LanreLixClearTextBoxCommandExtension : LanreLixAdapterExtension<DependencyObject, System.Windows.Input.ICommand> {
   /// <summary>
   /// SetFocus defaults to true, matching its DefaultValue attribute.
   /// </summary>
   public LanreLixClearTextBoxCommandExtension() {
      SetFocus = true;
   }

   /// <summary>
   /// Lets XAML pass the element name positionally; ConstructorArgument maps it back to
   /// ElementName.
   /// </summary>
   public LanreLixClearTextBoxCommandExtension(string elementName) {
      SetFocus = true;
      ElementName = elementName;
   }

   /// <summary>Gets or sets the name of the element to bind to.</summary>
   [ConstructorArgument("elementName")]
   [System.ComponentModel.Description("Die zu löschende TextBox")]
   public string ElementName { get; set; }

   /// <summary>
   /// Restores the focus on element, after clearing
   /// </summary>
   [System.ComponentModel.Description("Bestimmt ob Focus nach dem Löschen der TextBox auf TextBox gesetzt wird.")]
   [System.ComponentModel.DefaultValue(true)]
   public bool SetFocus { get; set; }

   /// <summary>
   /// Bindings the target properties.
   /// </summary>
   /// <param name="targetObject">The target object.</param>
   /// <param name="targetProperty">The target property.</param>
   /// <param name="serviceProvider">The service provider.</param>
   /// <returns></returns>
   protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
      // The returned expression is itself the ICommand assigned to the target property.
      return new LanreLixClearTextBoxCommandExpression(targetObject, targetProperty, ElementName, SetFocus);
   }

   #region LanreLixClearTextBoxCommandExpression Class

   private class LanreLixClearTextBoxCommandExpression : LanreLixCommandExpression<DependencyObject> {
      private LanreLixElementBinding<TextBox> elementBinding;
      private bool setFocus;
      private TextBox target;
      private bool hasText;

      internal LanreLixClearTextBoxCommandExpression(DependencyObject targetObject, DependencyProperty targetProperty, string elementName, bool setFocus) : base(targetObject, targetProperty) {
         // The element binding reports each TextBox it resolves through
         // elementBinding_ElementChanged, which routes it into Target.
         elementBinding = new LanreLixElementBinding<TextBox>(targetObject, elementName, EElementBindingSource.Default, elementBinding_ElementChanged);
         this.setFocus = setFocus;
      }

      private void elementBinding_ElementChanged(object sender, LanreLixObjectChangedEventArgs<TextBox> args) {
         Target = args.NewElement;
      }

      private TextBox Target {
         get {
            return target;
         }
         set {
            // Assigning the same TextBox again returns early, so its TextChanged handler is not
            // attached twice.
            if (target == value) return;
            if (target != null) {
               target.TextChanged -= target_TextChanged;
            }
            target = value;
            if (target != null) {
               target.TextChanged += target_TextChanged;
            }
            // The flag is recomputed on every switch, including a switch to null, so it follows
            // the new box's current text.
            HasText = !string.IsNullOrEmpty(target?.Text);
         }
      }

      private bool HasText {
         get {
            // Reports false when there is no target, even if the cached flag is still true.
            return (target != null && hasText);
         }
         set {
            // Only a real change calls InvalidateRequerySuggested, which raises CanExecuteChanged
            // through the base class's RequerySuggested forwarding.
            if (value == hasText) return;
            hasText = value;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
         }

      }

      private void target_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
         HasText = !string.IsNullOrEmpty(target?.Text);
      }

      protected override bool CanExecute(object parameter) {
         return HasText;
      }

      protected override void Execute(object parameter) {
         // Checking CanExecute again keeps Execute from touching a null target when it is invoked
         // while disabled.
         if (CanExecute(parameter)) {
            // Clearing the text raises TextChanged, which drops HasText to false and disables the
            // command.
            target.Text = string.Empty;
            if (setFocus) target.Focus();
         }

      }
   }
   #endregion
}
}
