/*
 * Links an element to its data context object and climbs parent chains of child objects. Setting
 * NotifyToData to true on a FrameworkElement hooks its DataContextChanged event. From then on, a
 * data context that implements SiIChildObjectInternal and has no container yet gets this element
 * as ContainerInternal, and an outgoing context is released only while it still points here.
 * FindParent follows SiIChildObject.Parent links upward and returns the first object of the
 * requested type, or null when the chain ends.
 */
using System.Windows;

namespace FenraNo.Base {
    public class LanreLixDataContext {
        public static readonly DependencyProperty NotifyToDataProperty = DependencyProperty.RegisterAttached(
            "NotifyToData",
            typeof(bool),
            typeof(LanreLixDataContext),
            new FrameworkPropertyMetadata(
                LanreLixItemDependencyObject.FalseBox,
                NotifyToDataPropertyChanged));
        public static bool GetNotifyToData(FrameworkElement obj) {
            return (bool)obj.GetValue(NotifyToDataProperty);
        }
        public static void SetNotifyToData(FrameworkElement obj, bool value) {
            obj.SetValue(NotifyToDataProperty, value);
        }
        private static void NotifyToDataPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            FrameworkElement fe = sender as FrameworkElement;
            bool newValue = (bool)args.NewValue;
            // Acting only on a real change keeps the DataContextChanged handler from being added
            // or removed twice for the same state.
            if(fe != null
                    && newValue != (bool)args.OldValue) {
                object dc = fe.DataContext;
                if(newValue) {
                    fe.DataContextChanged += fe_DataContextChanged;
                    // DataContextChanged fires only for later changes, so a context that is
                    // already present is claimed here right away.
                    if(dc != null) UpdateDataContext(fe, null, dc);
                } else {
                    fe.DataContextChanged -= fe_DataContextChanged;
                    if(dc != null) UpdateDataContext(fe, dc, null);
                }
            }
        }
        private static void UpdateDataContext(FrameworkElement fe, object oldValue, object newValue) {
            if(oldValue == newValue) return;
            SiIChildObjectInternal sii = oldValue as SiIChildObjectInternal;
            if(sii != null) {
                // Only the owning element clears the link; a context that another element claimed
                // first keeps that container.
                if(sii.ContainerInternal == fe) sii.ContainerInternal = null;
            }
            sii = newValue as SiIChildObjectInternal;
            if(sii != null) {
                if(sii.ContainerInternal == null) sii.ContainerInternal = fe;
            }
        }
        private static void fe_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            UpdateDataContext(sender as FrameworkElement, e.OldValue, e.NewValue);
        }

        private static object GetParent(object child) {
            var childAccess = child as SiIChildObject;
            if(childAccess != null) {
                return childAccess.Parent;
            } else return null;
        }

        public static T FindParent<T>(object child, bool includeChild = false) {
            return (T)FindParent(child, typeof(T), includeChild);
        }
        public static object FindParent(object child, System.Type type, bool includeChild = false) {
            if(child == null) throw new System.ArgumentNullException("child");
            // With includeChild false the search starts at the parent and the child itself is
            // never tested; for a chain A to B to C, searching from A for C's type returns C.
            if(!includeChild) child = GetParent(child);
            for(; child != null; child = GetParent(child)) {
                if(type.IsInstanceOfType(child)) return child;
            }
            return null;
        }
    }
}
