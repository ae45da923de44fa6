using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FenraNo.BackgroundEffect;
using FenraNo.Diagnostics;

namespace FenraNo {
    /// <summary>
    /// Stellt eine Bindung an ein Element dar, welches innerhalb der WPF-VisualTree-Hierarchie liegt.
    /// Ermöglicht auch noch nicht geladene Elemente anzubidingen, ohne dabei die ja nicht herstellbare
    /// korrekte Bindung erst später vornehmen zu müssen.
    /// Es ist einfach nur etwas träger.
    /// </summary>
    /// <typeparam name="TElement">Typ des anzubindenden Elements</typeparam>
    public class LanreLixElementBinding<TElement> where TElement : DependencyObject {

        /// <summary>
        /// Basis-Element für das Binding.
        /// Sollte ein Element mind. im weiten Sinne die gewünschten Elemente enthalten.
        /// Sinnvoller weise sollte das Basiselement eine gemeinsame VisualTree-Abstammung haben
        /// </summary>
        public DependencyObject BaseElement { get; private set; }
        /// <summary>
        /// Das aufgelöste Element, wenn BaseElement nicht null ist.
        /// Sollte dies nicht direkt auflösbar sein, erfolgt aber ein späterer Versuch der Auflösung.
        /// Hierzu sollte der Target-zu-bindende Parameter beobachtet weren.
        /// </summary>
        protected TElement Result { get; private set; }
        /// <summary>
        /// Name des anzubindenden Elements innerhalb von WPF
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Stays Default until the property setter changes it, so the setter's early return skips
        /// subscription for Default.
        /// </summary>
        private EElementBindingSource bindingSource;

        /// <summary>
        /// Erstellt eine neue Element-Bindung
        /// </summary>
        /// <param name="baseElement">Basis-Element in der WPF-Abstammung. Zu binden ist das ELement mit dem Namen 'name'. Sollte es sich um eine vorlagen-simulierte Bindung handeln, so ist die Binding nur am Control und nicht am übergeordneten Container zu ziehen (Da Hierarchielinks die ControlTemplate ignoriert)</param>
        /// <param name="name">Name des zu bindenden Elements</param>
        /// <param name="bindingSource">Quelle der Bindung</param>
        /// <param name="eventHandler">Erledigt den EventHandler-Kram</param>
        public LanreLixElementBinding(DependencyObject baseElement, string name, EElementBindingSource bindingSource = EElementBindingSource.Default, EventHandler<LanreLixObjectChangedEventArgs<TElement>> eventHandler = null) {
            // BaseElement and Name are set before BindingSource so a resolution triggered by
            // subscription sees complete state.
            this.BaseElement = baseElement;
            this.Name = name;
            this.BindingSource = bindingSource;

            if(eventHandler != null) {
                // Subscribed before the first resolution so the handler also receives the initial
                // element.
                this.ElementChanged += eventHandler;
            }

            BindToInternal();
        }

        /// <summary>
        /// Zu verwendende Bindungsmethode
        /// </summary>
        public EElementBindingSource BindingSource {
            get { return bindingSource; }
            private set {
                if (bindingSource == value) return;

                //Auf Render-Target Änderungen reagieren
                if (value == EElementBindingSource.RenderTarget) {
                    LanreLixRenderTarget.RenderTargetsChanged += LanreLixRenderTarget_RenderTargetsChanged;
                    // The static event would keep the binding alive for good, so it is left while
                    // BaseElement is unloaded and joined again, with a new lookup, when it is loaded.
                    FrameworkElement fe = this.BaseElement as FrameworkElement;
                    if (fe != null) {
                        fe.Unloaded += (sender, e) => LanreLixRenderTarget.RenderTargetsChanged -= LanreLixRenderTarget_RenderTargetsChanged;
                        fe.Loaded += (sender, e) => {
                            LanreLixRenderTarget.RenderTargetsChanged -= LanreLixRenderTarget_RenderTargetsChanged;
                            LanreLixRenderTarget.RenderTargetsChanged += LanreLixRenderTarget_RenderTargetsChanged;
                            UpdateVisualBinding();
                        };
                    }
                }
                else if (bindingSource == EElementBindingSource.RenderTarget) LanreLixRenderTarget.RenderTargetsChanged -= LanreLixRenderTarget_RenderTargetsChanged;
                
                bindingSource = value;
            }
        }

        /// <summary>
        /// If the element cannot be found yet, resolution is retried on every layout pass of
        /// BaseElement until it succeeds.
        /// </summary>
        private bool BindToInternal() {
            if (UpdateVisualBinding()) return true;

            UIElement uie = this.BaseElement as UIElement;
            if (uie != null) uie.LayoutUpdated += uie_LayoutUpdated;

            return false;
        }
        private void uie_LayoutUpdated(object sender, EventArgs e) {
            if (UpdateVisualBinding()) {
                UIElement uie = this.BaseElement as UIElement;
                // Unhooked only after success; a BaseElement that is not a UIElement never
                // retries.
                if (uie != null) uie.LayoutUpdated -= uie_LayoutUpdated;
            }
        }

        #region Element-Auflösung oder -Aktualisierung
        /// <summary>
        /// Aktualisiert das gebundene Element falls erforderlich
        /// </summary>
        /// <returns>true = Bindung war erfolgreich, false = noch keine Bindung möglich</returns>
        protected bool UpdateVisualBinding() {
            if (this.BaseElement == null) return false;

            TElement result = FindElement();
            // An unchanged result raises no event; the return still reports whether an element is
            // bound.
            if (result == this.Result) return this.Result != null;

            TElement oldResult = this.Result;
            this.Result = result;
            OnElementChanged(oldResult, this.Result);
            return this.Result != null;
        }

        /// <summary>
        /// Gibt an, dass sich das Binding-Element geändert hat
        /// </summary>
        /// <param name="oldElement">Bisheriges Binding-Element</param>
        /// <param name="newElement">Neues Element</param>
        protected virtual void OnElementChanged(TElement oldElement, TElement newElement) {
            // The field is read twice, so a handler removed between the check and the call from
            // another thread can cause a NullReferenceException.
            if (this.ElementChanged != null) this.ElementChanged(this, new LanreLixObjectChangedEventArgs<TElement>(oldElement, newElement));
        }

        /// <summary>
        /// Wird bei Änderung der aktuell gültigen RenderTargets aufgerufen
        /// </summary>
        private void LanreLixRenderTarget_RenderTargetsChanged(object sender, System.EventArgs e) {
            UpdateVisualBinding();
        }

        /// <summary>
        /// Ermittelt das Element
        /// </summary>
        /// <returns>Returns the found Element</returns>
        protected virtual TElement FindElement() {
            if (this.BaseElement == null) return null;

            EElementBindingSource bindingSource = BindingSource;
            // Name lookup through LanreLixWpfTools starting at BaseElement.
            if(bindingSource == EElementBindingSource.Default) return ConvertToElement(LanreLixWpfTools.FindName(Name, BaseElement));
            if (bindingSource == EElementBindingSource.LogicalTree || bindingSource == EElementBindingSource.VisualTree) {
                // Tree lookups need the element to be connected to a presentation source; before
                // that null is returned and the layout retry applies.
                PresentationSource ps = PresentationSource.FromDependencyObject(this.BaseElement);
                if (ps == null) return null;
                Visual rootVisual = ps.RootVisual;
                if (rootVisual == null) return null;

                switch (bindingSource) {
                    // Throws from inside the layout retry, so choosing LogicalTree fails on first
                    // resolution.
                    case EElementBindingSource.LogicalTree: throw new NotImplementedException("EElementBindingSource.LogicalTree not implemented");
                    case EElementBindingSource.VisualTree: return ConvertToElement(LanreLixVisualTreeTools.FindChild(rootVisual, Name));
                }
            }
            if (bindingSource == EElementBindingSource.Template) {
                FrameworkElement fe = this.BaseElement as FrameworkElement;
                if (fe == null) {
                    if (LanreLixLogger.IsDevelopmentLoggingEnabled) {
                        LanreLixDebugHelper.ErrorWithSource(new LanreLixCallSiteInfo(), GetType().Name, "Target is not a FrameworkElement");
                    }
                    return null;
                }
                // Template mode resolves the name inside the control template of BaseElement's
                // templated parent, so BaseElement must itself be part of that template.
                Control tp = fe.TemplatedParent as Control;
                if (tp == null) {
                    if (LanreLixLogger.IsDevelopmentLoggingEnabled) {
                        LanreLixDebugHelper.ErrorWithSource(new LanreLixCallSiteInfo(), GetType().Name, "Target.TemplatedParent is null or not a Control");
                    }
                    return null;
                }
                ControlTemplate ct = tp.Template;
                if (ct == null) {
                    if (LanreLixLogger.IsDevelopmentLoggingEnabled) {
                        LanreLixDebugHelper.ErrorWithSource(new LanreLixCallSiteInfo(), GetType().Name, "Target.TemplatedParent has not a Template");
                    }
                    return null;
                }
                return ConvertToElement(ct.FindName(Name, tp) as DependencyObject);
            }
            if (bindingSource == EElementBindingSource.RenderTarget) {
                // A null Name falls back to the render target registered as "#0".
                return ConvertToElement(LanreLixRenderTarget.GetRenderTargetByName(Name ?? "#0"));
            }

            return null;
        }

        private TElement ConvertToElement(DependencyObject obj) {
            if (obj == null) return null;

            // An element of another type yields null, which is treated as not bound yet.
            return obj as TElement;
        }

        #endregion

        /// <summary>
        /// Tritt ein, wenn sich das anzubindende Element geändert hat
        /// </summary>
        public EventHandler<LanreLixObjectChangedEventArgs<TElement>> ElementChanged;
    }
}
