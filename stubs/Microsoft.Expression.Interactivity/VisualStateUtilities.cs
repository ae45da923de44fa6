// Stand-in for VisualStateUtilities of Microsoft.Expression.Interactions (Blend SDK), which no package
// registry serves here. Written from its one caller, Behaviors/LanreLixGoToParameterStateAction.cs:
// only the two members that file calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity
{
    /// <summary>
    /// Finds the element whose visual states an element belongs to, and moves it to a state.
    /// </summary>
    public static class VisualStateUtilities
    {
        /// <summary>
        /// Walks up from <paramref name="contextElement"/> to the first element that declares visual state groups
        /// and returns the element that owns them: the templated parent of a template root, the user control of its
        /// content, else the element itself. When no element declares groups it returns false, and
        /// <paramref name="resolvedControl"/> holds the last element of the walk (null for a null context).
        /// </summary>
        public static bool TryFindNearestStatefulControl(FrameworkElement contextElement, out FrameworkElement resolvedControl)
        {
            resolvedControl = contextElement;
            for (FrameworkElement element = contextElement; element != null; element = GetParent(element))
            {
                resolvedControl = element;
                IList groups = VisualStateManager.GetVisualStateGroups(element);
                if (groups != null && groups.Count > 0)
                {
                    resolvedControl = element.TemplatedParent as Control ?? element.Parent as UserControl ?? element;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves <paramref name="element"/> to the named state; a control through its template, any other element
        /// through its own state groups. Returns false when the name is empty or the state is not found.
        /// </summary>
        public static bool GoToState(FrameworkElement element, string stateName, bool useTransitions)
        {
            if (element == null || string.IsNullOrEmpty(stateName)) return false;

            Control control = element as Control;
            if (control != null)
            {
                control.ApplyTemplate();
                return VisualStateManager.GoToState(control, stateName, useTransitions);
            }
            return VisualStateManager.GoToElementState(element, stateName, useTransitions);
        }

        private static FrameworkElement GetParent(FrameworkElement element)
        {
            return (element.Parent ?? VisualTreeHelper.GetParent(element)) as FrameworkElement;
        }
    }
}
