/*
 * Shows a visual tree built on another dispatcher thread inside a WPF element. The tree is
 * connected through a HostVisual and a LanreLixVisualTargetPresentationSource. The base class
 * keeps a ThreadedVisualHelper only while IsContentShowing and IsLoaded are both true, and exposes
 * the helper's HostVisual as its single visual and logical child. Measure and arrange calls are
 * passed on to the helper. In return, the content reports size changes through
 * SafeInvalidateMeasure, which queues a remeasure on the host dispatcher and leads to RootMeasured
 * after the next arrange. The derived LanreLixVisualHostFrame builds the content from ContentType
 * or the ContentStyle target type, then applies the style and ContentSetters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using FenraNo.Diagnostics;

namespace FenraNo.ThreadingUI
{
    /// <summary>
    /// Stellt eiinen visuellen Träger dar, der sein Window nicht im UI-Thread selbst startet, sondern separat in einem 
    /// eigenen UI-Thread.
    /// UI-Virtualisierung: Das Window startet ein eigenes Dispatcher ...
    /// Um DirectX in ein WPF-Anwendung zu integrieren, siehe auch SlimDX,
    /// beliebige XAML-Contents. http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.windowxnacontent(v=XNAGameStudio.20).aspx
    /// Threading-Modell von WPF: http://msdn.microsoft.com/de-de/library/ms741870.aspx
    /// </summary>
    public abstract class LanreLixVisualHostFrameBase : FrameworkElement
    {
        #region publics
        
        /// <summary>
        /// Gibt an, ob der Content angezeigt werden soll. Im allgemeinen wird die Content nur angezeigt, wenn das Control geladen ist, IsContentShowing = True ist
        /// und das Control komplett initialisiert ist.
        /// </summary>
        public static readonly DependencyProperty IsContentShowingProperty = DependencyProperty.Register(
            "IsContentShowing", typeof(bool), typeof(LanreLixVisualHostFrameBase), new FrameworkPropertyMetadata(true, OnIsContentShowingChanged, CoerceIsContentShowing));

        /// <summary>
        /// A change only rebuilds content when the effective root dispatcher differs from the one
        /// the current helper was created with; see OnRootDispatcherChanged.
        /// </summary>
        public static readonly DependencyProperty RootDispatcherProperty = DependencyProperty.Register("RootDispatcher", typeof(Dispatcher), typeof(LanreLixVisualHostFrameBase), new FrameworkPropertyMetadata(null, RootDispatcherPropertyChanged));

        /// <summary>
        /// Loaded and Unloaded drive creation and teardown of the threaded content.
        /// </summary>
        protected LanreLixVisualHostFrameBase()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Subscribes to the current dispatcher's ShutdownStarted so the helper is exited when the
        /// host thread shuts down. The handler is called once with empty arguments so the content
        /// receives the current Visibility right away.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateContentHelper();
            Dispatcher.CurrentDispatcher.ShutdownStarted += OnShutdownStarted;
            IsVisibleChanged += OnIsVisibleChanged;
            OnIsVisibleChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued at ApplicationIdle, so Visibility is read after pending work on the host
            // thread has been processed.
            Dispatcher.BeginInvoke(new Action(ApplyVisibilityToContent), DispatcherPriority.ApplicationIdle);
        }

        private void ApplyVisibilityToContent()
        {
            if (_threadedHelper != null && _threadedHelper.ContentDispatcher != null)
            {
                // The helper and the visibility are captured on the host thread. The lambda runs
                // on the content dispatcher, where this element's dependency properties cannot be
                // read, and clearing _threadedHelper later does not affect the queued call.
                var helper = _threadedHelper;
                var visibility = Visibility;
                helper.ContentDispatcher.BeginInvoke(new Action(() =>
                {
                    var element = helper.ContentVisual as UIElement;
                    if (element != null)
                    {
                        element.Visibility = visibility;
                    }
                }), DispatcherPriority.ApplicationIdle); 
            }
        }

        /// <summary>
        /// Unsubscribes in the reverse order of OnLoaded; UpdateContentHelper re-checks
        /// IsContentShowing and IsLoaded and exits the helper when either is false.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            IsVisibleChanged -= OnIsVisibleChanged;
            UpdateContentHelper();
            Dispatcher.CurrentDispatcher.ShutdownStarted -= OnShutdownStarted;
        }

        private void OnShutdownStarted(object sender, EventArgs e)
        {
            HideContentHelper();
        }

        /// <summary>
        /// Re-running coercion once IsInitialized is true lets CoerceIsContentShowing return the
        /// base value instead of false. Any resulting change reaches OnIsContentShowingChanged and
        /// so UpdateContentHelper.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            CoerceValue(IsContentShowingProperty);
        }

        [Category("Appearance")]
        [Description("Gibt an ob das Control angezeigt werden soll.")]
        public bool IsContentShowing
        {
            get
            {
                return (bool) GetValue(IsContentShowingProperty);
            }
            set
            {
                SetValue(IsContentShowingProperty, value);
            }
        }

        /// <summary>
        /// Die IsContentShowing-Eigenschaft kann sowieso nicht gesetzt werden, wenn das Control noch nicht initialisiert ist. Das CoerceValue-Verfahren wird genutzt,
        /// um das Update in die OnInitialized-Methode zu verschieben.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object CoerceIsContentShowing(DependencyObject d, object value)
        {
            if (((LanreLixVisualHostFrameBase)d).IsInitialized)
                return value;
            return false;
        }

        private static void OnIsContentShowingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (LanreLixVisualHostFrameBase) d;
            ctrl.UpdateContentHelper();
        }
        #endregion


        #region privates
        private ThreadedVisualHelper _threadedHelper = null;
        private object _lockObject = new object();

        /// <summary>
        /// Creates a helper only when none exists, so repeated Loaded events or property changes do
        /// not start extra content threads.
        /// </summary>
        private void UpdateContentHelper()
        {
            if (IsContentShowing && IsLoaded)
            {
                if (_threadedHelper == null)
                    CreateContentHelper();
            }
            else
            {
                HideContentHelper();
            }
        }

        /// <summary>
        /// Reports one child as soon as any helper has been created; HideContentHelper leaves
        /// _hostVisual in place, and only CreateContentHelper replaces it.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return (_hostVisual != null) ? 1 : 0;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_hostVisual != null && index == 0)
                return _hostVisual;
            // Any index other than 0, or any index before the first helper exists, throws.
            throw new IndexOutOfRangeException("index");
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (_hostVisual != null)
                {
                    yield return _hostVisual;
                }
            }
        }

        /// <summary>
        /// Does nothing while hidden or unloaded; the next UpdateContentHelper then creates content
        /// with the current settings.
        /// </summary>
        protected void ReCreateContent()
        {
            if (IsContentShowing && IsLoaded)
            {
                HideContentHelper();
                CreateContentHelper();
            }
        }

        /// <summary>
        /// The resolved dispatcher is stored so OnRootDispatcherChanged can later tell whether a
        /// rebuild is needed. The thread name falls back to "BackgroundVisualHostThread" for
        /// unnamed elements. The helper constructor blocks until the content side has its
        /// presentation source; the previous HostVisual is then swapped out as a child.
        /// </summary>
        private void CreateContentHelper()
        {
            lock (_lockObject)
            {
                _rootDispatcher = GetRootDispatcher();
                var name = this.Name;
                _threadedHelper = new ThreadedVisualHelper(
                    CreateContent, SafeInvalidateMeasure, _rootDispatcher, (string.IsNullOrEmpty(name) ? "BackgroundVisualHostThread" : name));

                if (_hostVisual != null)
                    RemoveVisualChild(_hostVisual);
                _hostVisual = _threadedHelper.HostVisual;
                AddVisualChild(_hostVisual);
            }
        }

        /// <summary>
        /// After Exit the helper is dropped, and the remeasure makes MeasureOverride fall back to
        /// the FrameworkElement base, which measures as an empty size.
        /// </summary>
        private void HideContentHelper()
        {
            lock (_lockObject)
            {
                if (_threadedHelper != null)
                {
                    _threadedHelper.Exit();
                    _threadedHelper = null;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// With CreateInHostThread the host's own dispatcher is returned, and the helper builds the
        /// content synchronously on this thread. Otherwise the overridable lookup runs; a null
        /// result makes the helper start its own thread.
        /// </summary>
        private Dispatcher GetRootDispatcher()
        {
            if (CreateInHostThread)
                return Dispatcher;
            return GetRootDispatcherOverrideable();
        }

        protected virtual Dispatcher GetRootDispatcherOverrideable()
        {
            return RootDispatcher;
        }

        private System.Windows.Media.HostVisual _hostVisual;
        private Dispatcher _rootDispatcher;


        public Dispatcher RootDispatcher
        {
            get
            {
                return (Dispatcher)GetValue(RootDispatcherProperty);
            }
            set
            {
                SetValue(RootDispatcherProperty, value);
            }
        }

        private static void RootDispatcherPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixVisualHostFrameBase)sender).OnRootDispatcherChanged((Dispatcher)args.OldValue, (Dispatcher)args.NewValue);

        }

        protected virtual void OnRootDispatcherChanged(Dispatcher oldValue, Dispatcher newValue)
        {
            if (_rootDispatcher != GetRootDispatcher())
                ReCreateContent();
        }

        /// <summary>
        /// Set when the content asked for a remeasure, so that ArrangeOverride raises RootMeasured
        /// once for that request and then clears the flag.
        /// </summary>
        private bool _rootMeasureInitiated;

        /// <summary>
        /// Called from the content thread; BeginInvoke moves the flag update and InvalidateMeasure
        /// onto this element's dispatcher at Loaded priority.
        /// </summary>
        private void SafeInvalidateMeasure()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _rootMeasureInitiated = true;
                this.InvalidateMeasure();
            }), DispatcherPriority.Loaded);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return (_threadedHelper != null) ? _threadedHelper.Measure(availableSize) : base.MeasureOverride(availableSize);
        }

        public event EventHandler RootMeasured;
        private void OnRootMeasured()
        {
            if (RootMeasured != null) RootMeasured(this, EventArgs.Empty);
        }

        /// <summary>
        /// The helper's arrange is only queued on the content dispatcher, so RootMeasured signals
        /// that the host has laid out after a content size change. It does not signal that the
        /// content has finished arranging.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_threadedHelper != null) _threadedHelper.Arrange(finalSize);
            var result = base.ArrangeOverride(finalSize);
            if (_rootMeasureInitiated)
            {
                _rootMeasureInitiated = false;
                OnRootMeasured();
            }
            return result;
        }

        [Browsable(false)]
        public Visual ContentVisual
        {
            get
            {
                return _threadedHelper != null ? _threadedHelper.ContentVisual : null;
            }
        }

        /// <summary>
        /// Called on the content dispatcher's thread, so the returned visual belongs to that thread
        /// and must not be touched directly from the host thread.
        /// </summary>
        protected abstract Visual CreateContent();

        /// <summary>
        /// When true, content is built on the host element's own dispatcher instead of on
        /// RootDispatcher or a new thread.
        /// </summary>
        protected abstract bool CreateInHostThread { get; }

        #region ThreadedVisualHelper

        /// <summary>
        /// Owns the HostVisual handed to the host element and the presentation source attached to
        /// it on the content thread. The content is built in one of three ways. If the given
        /// dispatcher is the current one, it is built synchronously. If another dispatcher is
        /// given, it is queued there at Send priority and the constructor waits. If the dispatcher
        /// is null, a new background STA thread is started that builds the content and then runs
        /// its own dispatcher loop.
        /// </summary>
        private class ThreadedVisualHelper
        {
            private readonly HostVisual _hostVisual = null;
            /// <summary>
            /// Only used inside the constructor; it is cleared after the wait, so later
            /// CreateContent calls on the same helper do not signal it.
            /// </summary>
            private readonly AutoResetEvent _sync;
            private object _lockObject = new object();
            private readonly Func<Visual> _createContent;
            private readonly Action _invalidateMeasure;
            private readonly bool _isInExternThread;
            private bool _isDestroyed = false;

            private LanreLixVisualTargetPresentationSource _source;
            /// <summary>
            /// Gets the host visual.
            /// </summary>
            /// <value>The host visual.</value>
            public HostVisual HostVisual
            {
                get { return _hostVisual; }
            }
            /// <summary>
            /// Gets the content visual.
            /// </summary>
            /// <value>The content visual.</value>
            public Visual ContentVisual { get; private set; }
            private Size DesiredSize { get; set; }
            public Dispatcher ContentDispatcher { get; private set; }

            public ThreadedVisualHelper(Func<Visual> createContent, Action invalidateMeasure, Dispatcher dispatcher, string threadName)
            {
                _hostVisual = new HostVisual();
                _createContent = createContent;
                _invalidateMeasure = invalidateMeasure;
                // True whenever a dispatcher was supplied, including the host's own. Exit then
                // only destroys the content and leaves that dispatcher running; when the helper
                // owns its thread, Exit shuts that dispatcher down instead.
                _isInExternThread = dispatcher != null;
                // Content is built directly here, because waiting would block the very thread that
                // has to run CreateContent.
                if (dispatcher == Dispatcher.CurrentDispatcher)
                {
                    CreateContent();
                }
                else
                {
                    _sync = new AutoResetEvent(false);

                    if (dispatcher == null)
                    {
                        var newThread = new Thread(CreateAndShowContent);
                        newThread.SetApartmentState(ApartmentState.STA);
                        newThread.Name = threadName;
                        newThread.IsBackground = true;
                        newThread.Start();
                    }
                    else
                    {
                        dispatcher.BeginInvoke(new Action(CreateContent), DispatcherPriority.Send);
                    }
                    // Released by CreateContent once ContentDispatcher and _source are set, which
                    // happens before the content visual is built; ContentVisual can therefore
                    // still be null when the constructor returns.
                    _sync.WaitOne();
                    _sync = null;
                }
            }

            public void Exit()
            {
                if (_isInExternThread)
                {
                    DestroyContent();
                }
                else
                {
                    // Shutting down the owned dispatcher raises ShutdownStarted, whose handler
                    // destroys the content, and ends Dispatcher.Run so the background thread can
                    // finish.
                    ContentDispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
                }
            }

            private void CreateAndShowContent()
            {
                CreateContent();

                // The message loop keeps the thread alive to render the content and to process
                // queued arrange and style calls until shutdown.
                Dispatcher.Run();
            }

            private void CreateContent()
            {
                _isDestroyed = false;
                lock (_lockObject)
                {
                    this.ContentDispatcher = Dispatcher.CurrentDispatcher;
                    ContentDispatcher.ShutdownStarted += OnDispatcherShutdownStarted;
                    _source = new LanreLixVisualTargetPresentationSource(_hostVisual);
                    // Signalled before the user content is created, so the waiting host thread
                    // continues while the content is still being built.
                    if (_sync != null)
                        _sync.Set();
                    _source.RootVisual = ContentVisual = _createContent();
                    this.DesiredSize = _source.DesiredSize;
                    var uiElement = ContentVisual as UIElement;
                    if (uiElement != null)
                    {
                        // Each layout pass of the content is checked for a changed desired size;
                        // this is the path by which content-side size changes reach the host.
                        uiElement.LayoutUpdated += OnContentVisualLayoutUpdated;
                    }
                    // Asks the host to remeasure once, so the size of the freshly created content
                    // is picked up.
                    _invalidateMeasure();
                }
            }

            private void OnDispatcherShutdownStarted(object sender, EventArgs e)
            {
                DestroyContent();
            }

            private void DestroyContent()
            {
                // Exit and the ShutdownStarted handler can both reach this method; the flag makes
                // every call after the first return early.
                if (_isDestroyed) return;
                lock (_lockObject)
                {
                    ContentDispatcher.ShutdownStarted -= OnDispatcherShutdownStarted;
                    var uiElement = ContentVisual as UIElement;
                    if (uiElement != null)
                    {
                        uiElement.LayoutUpdated -= OnContentVisualLayoutUpdated;
                    }
                    if (_source != null && !_source.IsDisposed)
                    {
                        _source.Dispose();
                    }
                    _source = null;
                    _isDestroyed = true;
                }
            }

            internal void Arrange(System.Windows.Size finalSize)
            {
                if (_source != null)
                {
                    // The source and its root visual belong to the content thread, so arranging is
                    // queued there at the default priority instead of being run on the host
                    // thread.
                    ContentDispatcher.BeginInvoke(new Action<System.Windows.Size>(this.DoArrange), finalSize);
                }
            }

            private void DoArrange(System.Windows.Size finalSize)
            {
                // The source is read once and checked again, because DestroyContent may clear it
                // before or while this queued call runs.
                var source = _source;
                if (source == null)
                    return;
                var uiElement = source.RootVisual as UIElement;
                if (uiElement != null)
                    uiElement.Arrange(new Rect(finalSize));
            }

            private void OnContentVisualLayoutUpdated(object sender, EventArgs e)
            {
                var uiElement = ContentVisual as UIElement;
                if (uiElement != null)
                {
                    var desiredSize = uiElement.DesiredSize;
                    // Only a real difference triggers a host remeasure; otherwise every content
                    // layout pass would invalidate the host again.
                    if (desiredSize != this.DesiredSize)
                    {
                        this.DesiredSize = desiredSize;
                        _invalidateMeasure();
                    }
                }
            }

            internal System.Windows.Size Measure(System.Windows.Size availableSize)
            {
                if (_source != null)
                {
                    _source.Measure(availableSize);
                    this.DesiredSize = _source.DesiredSize;
                }
                // When no source exists, the last known desired size is returned.
                return this.DesiredSize;
            }
        }
        #endregion


        #endregion
    }

    #region LanreLixVisualHostFrame
    /// <summary>
    /// Stellt eiinen visuellen Träger dar, der sein Window nicht im UI-Thread selbst startet, sondern separat in einem 
    /// eigenen UI-Thread.
    /// UI-Virtualisierung: Das Window startet ein eigenes Dispatcher ...
    /// Um DirectX in ein WPF-Anwendung zu integrieren, siehe auch SlimDX,
    /// beliebige XAML-Contents. http://msdn.microsoft.com/en-us/library/microsoft.xna.framework.windowxnacontent(v=XNAGameStudio.20).aspx
    /// Threading-Modell von WPF: http://msdn.microsoft.com/de-de/library/ms741870.aspx
    /// </summary>
    [StyleTypedProperty(Property = "ContentStyle", StyleTargetType = typeof(Control))]
    public class LanreLixVisualHostFrame : LanreLixVisualHostFrameBase
    {
        #region publics
        /// <summary>
        /// Plain field copy of ContentStyle, because CreateContent runs on the content thread and
        /// cannot read this element's dependency properties.
        /// </summary>
        private Style _contentStyle;

        public static readonly DependencyProperty ContentStyleProperty = DependencyProperty.Register(
            "ContentStyle", typeof(Style), typeof(LanreLixVisualHostFrame), new FrameworkPropertyMetadata(OnContentStyleChanged));

        [Category("Appearance")]
        [Description("Gibt den Style des Content-Controls an. Der Style muß in Abhängigkeit von App.xaml oder Generic.xaml definiert sein.")]
        public Style ContentStyle
        {
            get
            {
                return (Style) GetValue(ContentStyleProperty);
            }
            set
            {
                SetValue(ContentStyleProperty, value);
            }
        }

        private static void OnContentStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (LanreLixVisualHostFrame) d;
            // The current ContentType is passed as well, so a null type can fall back to the new
            // style's TargetType.
            ctrl.UpdateTypeAndStyle(ctrl.ContentType, (Style)e.NewValue);
        }

        #endregion

        #region privates

        /// <summary>
        /// Effective content type, either ContentType itself or the style's TargetType. Like
        /// _contentStyle, it is kept in a field so the content thread can read it.
        /// </summary>
        private Type _contentType;

        #region CreateContent-Chain
        public static readonly DependencyProperty ContentTypeProperty = DependencyProperty.Register(
            "ContentType", typeof(Type), typeof(LanreLixVisualHostFrame), new FrameworkPropertyMetadata(null, ContentTypePropertyChanged));

        [Category("Appearance")]
        [Description("Gibt den Type des Content-Controls an. Wenn kein Type angegeben wird, wird der TargetType aus dem ContentStyle verwendet.")]
        public Type ContentType
        {
            get
            {
                return (Type) GetValue(ContentTypeProperty);
            }
            set
            {
                SetValue(ContentTypeProperty, value);
            }
        }

        private static void ContentTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (LanreLixVisualHostFrame)sender;
            var type = (Type)args.NewValue;
            // Rejects non-Visual types when the property is set, so the cast in CreateContent
            // cannot fail for that reason; null is accepted and means "use the style's
            // TargetType".
            if(type != null && !typeof(Visual).IsAssignableFrom(type))
                throw new InvalidCastException(string.Format("Cannot cast {0}-Type to Visual-Type", type.FullName));
            ctrl.UpdateTypeAndStyle(type, ctrl.ContentStyle);
        }

        public static readonly DependencyProperty UseHostThreadProperty = DependencyProperty.Register(
            "UseHostThread", typeof(bool), typeof(LanreLixVisualHostFrame), new FrameworkPropertyMetadata(false, UseHostThreadPropertyChanged));

        public bool UseHostThread
        {
            get
            {
                return (bool) GetValue(UseHostThreadProperty);
            }
            set
            {
                SetValue(UseHostThreadProperty, value);
            }
        }

        private static void UseHostThreadPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (LanreLixVisualHostFrame)sender;
            // Rebuilds so the content moves between the host thread and a separate thread, since
            // CreateInHostThread depends on this value.
            ctrl.ReCreateContent();
        }

        protected override Visual CreateContent()
        {
            // With neither a type nor a styled target type, the content is null and the source
            // gets no root visual.
            if (_contentType == null)
                return null;
            // The type is checked to be a Visual; the style only applies when it is a
            // FrameworkElement.
            var content = (Visual)Activator.CreateInstance(_contentType);
            var contentControl = content as FrameworkElement;
            var style = _contentStyle;
            if (style != null && contentControl != null)
            {
                contentControl.Style = style;
            }
            // Setters run after the style is assigned, and plain values become local values, which
            // take precedence over style values in WPF.
            if (_setters != null)
            {
                ProcessSetters(content, _setters);
            }
            return content;
        }

        /// <summary>
        /// Values that are bindings are attached as bindings on the target, and other values are
        /// set directly. Entries that are not a Setter, such as event setters, are skipped.
        /// </summary>
        private static void ProcessSetters(DependencyObject d, IEnumerable<SetterBase> setters)
        {
            foreach (var setterBase in setters)
            {
                var setter = setterBase as Setter;
                if (setter != null)
                {
                    if (setter.Value is BindingBase)
                    {
                        BindingOperations.SetBinding(d, setter.Property, ((BindingBase) setter.Value));
                    }
                    else
                    {
                        d.SetValue(setter.Property, setter.Value);
                    }
                    continue;
                }
            }
        }

        protected override bool CreateInHostThread
        {
            get
            {
                // Content is also built on the host thread while running in the designer.
                return UseHostThread || LanreLixDebugHelper.IsInDesigner;
            }
        }

        /// <summary>
        /// Example: ContentType null with a new style whose TargetType is Button gives type Button;
        /// if that differs from _contentType the content is rebuilt. If the type stays the same but
        /// the style reference changed, the new style is applied to the existing content on its own
        /// dispatcher.
        /// </summary>
        private void UpdateTypeAndStyle(Type type, Style style)
        {
            // Compared before the field is overwritten, so a replaced style is detected even when
            // the type does not change.
            var forceUpdate = !ReferenceEquals(_contentStyle, style);
            _contentStyle = style;

            if (type == null && _contentStyle != null)
                type = _contentStyle.TargetType;
            if (_contentType != type)
            {
                _contentType = type;
                ReCreateContent();
            }
            else
            {
                if(forceUpdate && type != null)
                {
                    var fe = ContentVisual as FrameworkElement;
                    // The content belongs to its own dispatcher, so the style is assigned through
                    // that dispatcher rather than directly from this thread.
                    if (fe != null) fe.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        fe.Style = _contentStyle;
                    }));
                }   
            }
        }
        #endregion

        #region Setters/ExtendedStyle

        /// <summary>
        /// Created on first read of ContentSetters and applied to each newly created content. Later
        /// edits to the collection reach the content only after the next rebuild.
        /// </summary>
        private SetterBaseCollection _setters;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SetterBaseCollection ContentSetters
        {
            get
            {
                if (_setters == null)
                {
                    _setters = new SetterBaseCollection();
                }
                return _setters;
            }
        }
        #endregion

        #region IsRootElementMeasureable

        /// <summary>
        /// Attached to a content visual; default true. The change handler forwards the value to the
        /// LanreLixVisualTargetPresentationSource that hosts the visual, if there is one.
        /// </summary>
        public static readonly DependencyProperty IsRootElementMeasureableProperty =
            DependencyProperty.RegisterAttached("IsRootElementMeasureable", typeof(bool), typeof(LanreLixVisualHostFrame),
            new FrameworkPropertyMetadata(true, IsRootElementMeasureablePropertyChanged));
        public static bool GetIsRootElementMeasureable(Visual obj)
        {
            return (bool)obj.GetValue(IsRootElementMeasureableProperty);
        }

        public static void SetIsRootElementMeasureable(Visual obj, bool value)
        {
            obj.SetValue(IsRootElementMeasureableProperty, value);
        }
        private static void IsRootElementMeasureablePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var visual = sender as System.Windows.Media.Visual;
            if (visual == null) return;
            // Any other presentation source, or none at all, means the value is only stored on the
            // visual and nothing is forwarded.
            var source = PresentationSource.FromVisual(visual) as LanreLixVisualTargetPresentationSource;
            if (source != null)
                source.IsRootElementMeasureable = (bool)args.NewValue;
        }
        #endregion

        #endregion

    }
    #endregion
}
