/*
 * Moves keyboard focus on mouse down to an element chosen through two attached properties.
 * FocusedElement names a target and Focusable switches the behavior on or off. Each change of
 * either one runs UpdateHandler, which stores a fresh manager instance in a private attached
 * property or clears it. That property's change callback attaches the instance's PreviewMouseDown
 * handler to the element or detaches it. On mouse down, FindFocusableElement starts at the
 * element's FocusedElement, descends into descendants that carry their own settings, and calls
 * Focus on the result.
 */
namespace FenraNo.Behaviors {
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Setzt auf das bei MouseDown den Focus.
    /// </summary>
    public class LanreLixFocusOnMouseClickManager {
        /// <summary>
        /// Identifiziert das anhängbare Attribut FocusedElement.
        /// </summary>
        public static readonly DependencyProperty FocusedElementProperty = DependencyProperty.RegisterAttached(
            "FocusedElement",
            typeof(IInputElement),
            typeof(LanreLixFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(
                null,
                FocusedElementPropertyChanged));

        /// <summary>
        /// Liefert das Objekt, auf das Focus beim Mausklick gesetzt wird.
        /// </summary>
        /// <param name="obj">DependencyObject auf dem das Attribut gesucht wird.</param>
        [System.ComponentModel.Description("Element auf das der Focus bei MouseDown gesetzt wird")]
        public static IInputElement GetFocusedElement(DependencyObject obj) {
            return (IInputElement)obj.GetValue(FocusedElementProperty);
        }
        /// <summary>
        /// Setzt das Objekt, auf das Focus beim Mausklick gesetzt wird.
        /// </summary>
        public static void SetFocusedElement(DependencyObject obj, IInputElement value) {
            obj.SetValue(FocusedElementProperty, value);
        }

        /// <summary>
        /// Re-evaluates attachment together with the element's current Focusable value.
        /// </summary>
        private static void FocusedElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            UpdateHandler(sender, GetFocusable(sender), args.NewValue);
        }

        /// <summary>
        /// Identifiziert das anhängbare Attribut Focusable.
        /// </summary>
        public static readonly DependencyProperty FocusableProperty = DependencyProperty.RegisterAttached(
            "Focusable",
            typeof(bool?),
            typeof(LanreLixFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(
                null,
                FocusablePropertyChanged));

        /// <summary>
        /// Liefert ob dieses Objekt auf Focus setzen soll beim Mausklick.
        /// </summary>
        /// <param name="obj">DependencyObject auf dem das Attribut gesucht wird.</param>
        [System.ComponentModel.Description("Bestimmt ob Focus bei MouseDown hier gesetzt wird")]
        public static bool? GetFocusable(DependencyObject obj) {
            return (bool?)obj.GetValue(FocusableProperty);
        }
        /// <summary>
        /// Setzt ob dieses Objekt auf Focus setzen soll beim Mausklick.
        /// </summary>
        public static void SetFocusable(DependencyObject obj, bool? value) {
            obj.SetValue(FocusableProperty, value);
        }

        private static void FocusablePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            UpdateHandler(sender, (bool?)args.NewValue, GetFocusedElement(sender));
        }

        /// <summary>
        /// Identifiziert das anhängbare Attribut FocusOnMouseClickManager.
        /// </summary>
        private static readonly DependencyProperty FocusOnMouseClickManagerProperty = DependencyProperty.RegisterAttached(
            "FocusOnMouseClickManager",
            typeof(LanreLixFocusOnMouseClickManager),
            typeof(LanreLixFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(
                null,
                FocusOnMouseClickManagerPropertyChanged));
        /// <summary>
        /// Liefert die Instanz der FocusOnMouseClickManager zum anhängen an ein Objekt.
        /// </summary>
        private static LanreLixFocusOnMouseClickManager GetFocusOnMouseClickManager(DependencyObject obj) {
            return (LanreLixFocusOnMouseClickManager)obj.GetValue(FocusOnMouseClickManagerProperty);
        }
        private static void SetFocusOnMouseClickManager(DependencyObject obj, LanreLixFocusOnMouseClickManager value) {
            obj.SetValue(FocusOnMouseClickManagerProperty, value);
        }

        /// <summary>
        /// Runs when UpdateHandler swaps the stored instance: the old instance removes its handler
        /// and the new one adds its own, while clearing to null only detaches.
        /// </summary>
        private static void FocusOnMouseClickManagerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            if(args.OldValue == args.NewValue) return;
            var element = sender as DependencyObject;
            if(element == null) throw new System.InvalidCastException("Type of sender must be a DependencyObject");

            if(args.OldValue != null) ((LanreLixFocusOnMouseClickManager)args.OldValue).Detach(element);
            if(args.NewValue != null) ((LanreLixFocusOnMouseClickManager)args.NewValue).Attach(element);
        }

        /// <summary>
        /// UIElement, UIElement3D and ContentElement each declare their own PreviewMouseDown event,
        /// so the type is tested in that order; any other DependencyObject gets no handler.
        /// </summary>
        private void Attach(DependencyObject attachObject) {
            var uiElement = attachObject as System.Windows.UIElement;
            if(uiElement != null)  {
                uiElement.PreviewMouseDown += element_PreviewMouseDown;
            }else{
                var uiElement3D = attachObject as System.Windows.UIElement3D;
                if(uiElement3D != null) {
                    uiElement3D.PreviewMouseDown += element_PreviewMouseDown;
                } else {
                    var contentElement = attachObject as System.Windows.ContentElement;
                    if(contentElement != null) {
                        contentElement.PreviewMouseDown += element_PreviewMouseDown;
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors Attach type for type, so the handler is removed from the same event it was added
        /// to.
        /// </summary>
        private void Detach(DependencyObject attachObject) {
            var uiElement = attachObject as System.Windows.UIElement;
            if(uiElement != null)  {
                uiElement.PreviewMouseDown -= element_PreviewMouseDown;
            }else{
                var uiElement3D = attachObject as System.Windows.UIElement3D;
                if(uiElement3D != null) {
                    uiElement3D.PreviewMouseDown -= element_PreviewMouseDown;
                } else {
                    var contentElement = attachObject as System.Windows.ContentElement;
                    if(contentElement != null) {
                        contentElement.PreviewMouseDown -= element_PreviewMouseDown;
                    }
                }
            }
        }

        /// <summary>
        /// A set Focusable wins: true attaches, and false detaches even when FocusedElement is set;
        /// when Focusable is null, a non-null FocusedElement alone attaches. Example:
        /// FocusedElement set to a TextBox with Focusable null gives true, and setting Focusable to
        /// false afterwards gives false, so the manager is cleared.
        /// </summary>
        private static void UpdateHandler(DependencyObject sender, bool? focusable, object focusedElement) {
            bool value = (focusable == true) || (!focusable.HasValue && (focusedElement != null));
            bool handlerAttached = GetFocusOnMouseClickManager(sender) != null;

            // Acting only when the state differs keeps an attached manager in place instead of
            // replacing and resubscribing it on every property change.
            if(value != handlerAttached) {
                if(value)   SetFocusOnMouseClickManager(sender, new LanreLixFocusOnMouseClickManager());
                else        SetFocusOnMouseClickManager(sender, null);
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels from ancestors to descendants and is not marked handled. With
        /// nested managers the outer one focuses first and the innermost call to Focus runs last,
        /// and the click still reaches its normal handlers.
        /// </summary>
        private void element_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            var element = sender as DependencyObject;
            if(element != null) {
                IInputElement focusableElement = FindFocusableElement(element);
                if (focusableElement != null) focusableElement.Focus();
            }
        }

        /// <summary>
        /// Returns the configured FocusedElement if it passes the IsChildOf check against the
        /// element, otherwise the element itself. A descendant with its own settings then takes
        /// over by recursion, and the first match in GetChildrenRecursive order decides.
        /// </summary>
        private IInputElement FindFocusableElement(DependencyObject element) {
            IInputElement retValue = GetFocusedElement(element);

            // A FocusedElement that is not a DependencyObject, null included, falls back to the
            // element, which gives null here when the element is not an IInputElement.
            if(!(retValue is DependencyObject) || !LanreLixVisualTreeTools.IsChildOf(element, (DependencyObject)retValue))
                retValue = element as IInputElement;

            if(retValue != null) {
                var depElement = retValue as DependencyObject;
                if(depElement != null) {
                    foreach(var child in LanreLixVisualTreeTools.GetChildrenRecursive(depElement)) {
                        // A descendant with its own FocusedElement counts unless its Focusable is
                        // explicitly false, and only if it passes the same IsChildOf check against
                        // the current element.
                        if((GetFocusedElement(child) != null)
                                && (GetFocusable(child) != false)
                                && LanreLixVisualTreeTools.IsChildOf(depElement, child)) {
                            return FindFocusableElement(child);
                        }else if((child is IInputElement)
                                && (GetFocusable(child) == true)) {
                            // A descendant input element with Focusable explicitly true counts
                            // even without a FocusedElement, and its own subtree is searched in
                            // turn.
                            return FindFocusableElement(child);
                        }
                    }
                }
            }
            // Reached when no descendant qualifies; the result may be null, and the caller then
            // skips Focus.
            return retValue;
        }

    }
}
