/*
 * Holds window-related attached flags and a shared request to hide child windows.
 * HideAllChildWindows and UnhideAllChildWindows add or remove weak references to caller objects in
 * one static list. After each change, UpdateChildWindowsHiddenState sets the read-only
 * ShouldChildWindowsBeHidden flag on the application's main window. The flag is true while any
 * live caller remains. Callers that are garbage-collected without unhiding drop out at the next
 * update. GetBounds is a Window extension that returns the window's rectangle.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Linq;

namespace FenraNo.CustomControls
{
    public static class LanreLixWindowService
    {
        /// <summary>
        /// This list is shared by all callers. The weak references let a pending request stay
        /// recorded without keeping its caller alive.
        /// </summary>
        private static List<System.WeakReference< object>> _hideChildWindowsCallers = new List<System.WeakReference<object>>();

        /// <summary>
        /// Like SuppressesLock, this is a stored value only, with no change callback in this class.
        /// </summary>
        public static readonly DependencyProperty IsWindowLockedProperty =
            DependencyProperty.RegisterAttached(
                "IsWindowLocked",
                typeof(bool),
                typeof(LanreLixWindowService),
                new FrameworkPropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(Window))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob das Window durch irgendwelchen äußeren Einflüssen gelockt/blockiert ist.")]
        public static bool GetIsWindowLocked(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IsWindowLockedProperty);
        }

        public static void SetIsWindowLocked(FrameworkElement obj, bool value)
        {
            obj.SetValue(IsWindowLockedProperty, value);
        }

        public static readonly DependencyProperty IsVisualLockFeedbackEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsVisualLockFeedbackEnabled",
                typeof(bool),
                typeof(LanreLixWindowService),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Designers offer this on children of any element, and the getter and setter accept any
        /// DependencyObject.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsVisualLockFeedbackEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVisualLockFeedbackEnabledProperty);
        }

        public static void SetIsVisualLockFeedbackEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisualLockFeedbackEnabledProperty, value);
        }

        public static readonly DependencyProperty SuppressesLockProperty =
            DependencyProperty.RegisterAttached(
                "SuppressesLock",
                typeof(bool),
                typeof(LanreLixWindowService),
                new FrameworkPropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(Window))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob das Locking durch irgendwelchen äußeren Einflüssen hiermit verhindert wird.")]
        public static bool GetSuppressesLock(FrameworkElement obj)
        {
            return (bool)obj.GetValue(SuppressesLockProperty);
        }

        public static void SetSuppressesLock(FrameworkElement obj, bool value)
        {
            obj.SetValue(SuppressesLockProperty, value);
        }
        
        /// <summary>
        /// The key is kept private so only SetShouldChildWindowsBeHidden can write the flag. Others
        /// read it through the public property.
        /// </summary>
        private static readonly DependencyPropertyKey _shouldChildWindowsBeHiddenPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "ShouldChildWindowsBeHidden",
                typeof(bool),
                typeof(LanreLixWindowService),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ShouldChildWindowsBeHiddenProperty = _shouldChildWindowsBeHiddenPropertyKey.DependencyProperty;

        public static bool GetShouldChildWindowsBeHidden(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShouldChildWindowsBeHiddenProperty);
        }

        private static void SetShouldChildWindowsBeHidden(DependencyObject obj, bool value)
        {
            obj.SetValue(_shouldChildWindowsBeHiddenPropertyKey, value);
        }
        
        /// <summary>
        /// Each call adds a new entry, even for a context that is already listed.
        /// </summary>
        public static void HideAllChildWindows(object callerContext)
        {
            if (callerContext == null)
            {
                throw new System.ArgumentNullException("callerContext", "A caller context must be specified, so that it is possible to identify multiple parallel requests!");
            }

            _hideChildWindowsCallers.Add(new System.WeakReference<object>(callerContext));

            UpdateChildWindowsHiddenState();
        }

        public static void UnhideAllChildWindows(object callerContext)
        {
            if (callerContext == null)
            {
                throw new System.ArgumentNullException("callerContext", "A caller context must be specified, so that it is possible to identify multiple parallel requests!");
            }

            // This removes every entry equal to the context, so one unhide cancels any number of
            // hides from the same object. Example: Hide(a), Hide(a), Hide(b), Unhide(a) leaves
            // only b, and the flag stays true.
            RemoveCallerContext(callerContext);

            UpdateChildWindowsHiddenState();
        }

        private static void UpdateChildWindowsHiddenState()
        {
            // First purge all inactive weak references in order to avoid weakening their semantics
            PurgeCallerContexts();

            // Without an application or main window the list is still updated, but no flag is set.
            // The first call after a main window exists applies the current state.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // This is true while at least one live caller remains after the purge.
                bool shouldChildWindowsBeHidden = _hideChildWindowsCallers.Any();
                SetShouldChildWindowsBeHidden(Application.Current.MainWindow, shouldChildWindowsBeHidden);
            }
        }

        /// <summary>
        /// Matching uses object.Equals, so a type's Equals override decides which contexts count as
        /// the same. Dead references are removed along the way.
        /// </summary>
        private static void RemoveCallerContext(object callerContext)
        {
            List<System.WeakReference<object>> toBeRemoved = new List<System.WeakReference<object>>();
            foreach (System.WeakReference<object> weakReference in _hideChildWindowsCallers)
            {
                object obj;
                if (weakReference.TryGetTarget(out obj))
                {
                    if (object.Equals(obj, callerContext))
                    {
                        toBeRemoved.Add(weakReference);
                    }
                }
                else
                {
                    // A collected target can never be unhidden, so it is dropped whatever context
                    // was passed.
                    toBeRemoved.Add(weakReference);
                }
            }
            // Entries are removed after the loop because changing the list while enumerating it
            // throws.
            if (toBeRemoved.Count > 0)
            {
                foreach (System.WeakReference<object> weakReference in toBeRemoved)
                {
                    _hideChildWindowsCallers.Remove(weakReference);
                }
            }
        }

        private static void PurgeCallerContexts()
        {
            // object.Equals on a live target and null is false, so passing null removes only the
            // dead references.
            RemoveCallerContext(null);
        }

        /// <summary>
        /// Returns the bounds of the given window.
        /// </summary>
        /// <param name="window">Window to get the bounds from.</param>
        /// <returns>Window rectangle or Rect.Empty if window is null</returns>
        public static Rect GetBounds(this Window window)
        {
            // The null check lets this be called as an extension on a null Window without
            // throwing.
            if (window == null)
            {
                return Rect.Empty;
            }

            // In Normal state, Left, Top and the actual size give the rectangle directly. Other
            // states are passed to LanreLixWin32Helper.GetWindowRect.
            if (window.WindowState == WindowState.Normal)
            {
                return new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
            }
            else
            {
                return Helpers.LanreLixWin32Helper.GetWindowRect(window);
            }
        }
    }
}
