using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Helpers the data grid columns use to set up the elements they generate for their cells.
    /// </summary>
    internal static class LanreLixDataGridHelper
    {
        #region Methods

        /// <summary>
        /// Binds the property of the target, or clears its binding when binding is null.
        /// </summary>
        public static void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase binding)
        {
            if (binding != null)
            {
                BindingOperations.SetBinding(target, property, binding);
            }
            else
            {
                BindingOperations.ClearBinding(target, property);
            }
        }

        /// <summary>
        /// Copies the column's value once onto the generated element; a column property that still
        /// has its default value clears the element's value instead, so the element keeps its own
        /// default or style value.
        /// </summary>
        public static void SyncColumnProperty(DependencyObject column, DependencyObject content, DependencyProperty contentProperty, DependencyProperty columnProperty)
        {
            if (DependencyPropertyHelper.GetValueSource(column, columnProperty).BaseValueSource == BaseValueSource.Default)
            {
                content.ClearValue(contentProperty);
            }
            else
            {
                content.SetValue(contentProperty, column.GetValue(columnProperty));
            }
        }

        /// <summary>
        /// Chooses EditingElementStyle or ElementStyle according to isEditing; with
        /// defaultToElementStyle an editing element without an editing style takes the element
        /// style. A null style leaves the element's style alone.
        /// </summary>
        public static void ApplyStyle(bool isEditing, bool defaultToElementStyle, FrameworkElement element, Style editingElementStyle, Style elementStyle)
        {
            Style style = isEditing ? editingElementStyle : elementStyle;
            if (isEditing && defaultToElementStyle && style == null)
            {
                style = elementStyle;
            }
            if (style != null)
            {
                element.Style = style;
            }
        }

        /// <summary>
        /// True when the binding only reads from its source; a priority binding counts as one-way
        /// when any of its bindings is.
        /// </summary>
        public static bool IsOneWay(BindingBase bindingBase)
        {
            Binding binding = bindingBase as Binding;
            if (binding != null)
            {
                return binding.Mode == BindingMode.OneWay;
            }
            MultiBinding multiBinding = bindingBase as MultiBinding;
            if (multiBinding != null)
            {
                return multiBinding.Mode == BindingMode.OneWay;
            }
            PriorityBinding priorityBinding = bindingBase as PriorityBinding;
            if (priorityBinding != null)
            {
                return priorityBinding.Bindings.Any(IsOneWay);
            }
            return false;
        }

        /// <summary>
        /// The XPath or the property path of a plain binding; null for any other binding.
        /// </summary>
        public static string ExtractPropertyNameFromBinding(BindingBase bindingBase)
        {
            Binding binding = bindingBase as Binding;
            if (binding == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(binding.XPath))
            {
                return binding.XPath;
            }
            return binding.Path != null ? binding.Path.Path : null;
        }

        #endregion
    }
}
