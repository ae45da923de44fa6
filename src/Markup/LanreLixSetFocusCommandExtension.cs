using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Creates an <see cref="ICommand"/> instance which is setting the fokus to the control with a specified name.
    /// </summary>
    public class LanreLixSetFocusCommandExtension : LanreLixAdapterExtension<ButtonBase, ICommand>
    {
        #region SetFocusCommandExpression

        #region Class

        /// <summary>
        /// Represents an <see cref="ICommand"/> for setting the focus to another Control.
        /// </summary>
        private class SetFocusCommandExpression : LanreLixCommandExpression<ButtonBase>
        {
            /// <summary>
            /// Tracks the element named by ElementName and reports each time the resolved element
            /// changes.
            /// </summary>
            private LanreLixElementBinding<DependencyObject> elementBinding;
            private IInputElement target;

            internal SetFocusCommandExpression(ButtonBase targetObject, DependencyProperty targetProperty, string elementName)
                : base(targetObject, targetProperty)
            {
                elementBinding = new LanreLixElementBinding<DependencyObject>(targetObject, elementName, EElementBindingSource.Default, elementBinding_ElementChanged);
            }

            /// <summary>
            /// An element that is not an IInputElement clears the target, which disables the
            /// command.
            /// </summary>
            void elementBinding_ElementChanged(object sender, LanreLixObjectChangedEventArgs<DependencyObject> args)
            {
                Target = args.NewElement as IInputElement;
            }

            /// <summary>
            /// Event handlers move with the target, so the old element no longer keeps this
            /// expression alive.
            /// </summary>
            private IInputElement Target
            {
                get { return target; }
                set
                {
                    if (target == value) return;

                    // Only UIElement targets raise the Focusable and IsEnabled change events; for
                    // other input elements CanExecute is not requeried on their changes.
                    UIElement oldTarget = target as UIElement;
                    if (oldTarget != null)
                    {
                        oldTarget.FocusableChanged -= target_FocusableChanged;
                        oldTarget.IsEnabledChanged -= target_FocusableChanged;
                    }

                    target = value;

                    UIElement newTarget = target as UIElement;
                    if (newTarget != null)
                    {
                        newTarget.FocusableChanged += target_FocusableChanged;
                        newTarget.IsEnabledChanged += target_FocusableChanged;
                    }
                }
            }

            /// <summary>
            /// Both Focusable and IsEnabled changes affect CanExecute, so command sources are asked
            /// to requery.
            /// </summary>
            void target_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                CommandManager.InvalidateRequerySuggested();
            }

            protected override bool CanExecute(object parameter)
            {
                // Focus is possible only on an element that is both focusable and enabled.
                if (Target != null) return Target.Focusable && Target.IsEnabled;
                return false;
            }

            protected override void Execute(object parameter)
            {
                // CanExecute is checked again because Execute can be called directly without a
                // prior query.
                if (CanExecute(parameter)) Target.Focus();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance.
        /// </summary>       
        public LanreLixSetFocusCommandExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance with a specified target.
        /// </summary>
        /// <param name="elementName">The name of the control to access.</param>
        public LanreLixSetFocusCommandExtension(string elementName)
        {
            ElementName = elementName;
        }

        #region Properties

        /// <summary>
        /// The name of the element to access.
        /// </summary>
        [ConstructorArgument("elementName")]
        public string ElementName { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns a dynamic expression wrapping the given provideValueTarget.
        /// </summary>
        /// <param name="targetObject">The adapter target.</param>
        /// <param name="targetProperty">The dependency property to store the object instance into.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>A new dynamic expression object.</returns>
        protected override object BindProperty(ButtonBase targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            // Each target button gets its own expression, which resolves the named element
            // relative to that button.
            return new SetFocusCommandExpression(targetObject, targetProperty, ElementName);
        }

        #endregion
    }
}
