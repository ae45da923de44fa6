using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace SiEffects.Behavior
{
    /// <summary>
    /// Paints its <see cref="Sources"/> behind everything else, each at the place the source element
    /// has on the screen, so that the layer shows what lies beneath it even when the sources are in
    /// other windows. A derived layer puts an effect, such as a blur, on the picture.
    /// </summary>
    public class LanreLixEffectLayer : FrameworkElement
    {
        #region Fields

        /// <summary>
        /// The sources whose changes this layer follows.
        /// </summary>
        private readonly List<LanreLixEffectSource> _observedSources = new List<LanreLixEffectSource>();

        /// <summary>
        /// Identifiziert die <see cref="Sources"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty SourcesProperty = DependencyProperty.Register(
            "Sources", typeof(ObservableCollection<LanreLixEffectSource>), typeof(LanreLixEffectLayer),
            new FrameworkPropertyMetadata(null, OnSourcesChanged));

        /// <summary>
        /// Identifiziert die <see cref="ForceRefresh"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty ForceRefreshProperty = DependencyProperty.Register(
            "ForceRefresh", typeof(bool), typeof(LanreLixEffectLayer),
            new FrameworkPropertyMetadata(false, OnForceRefreshChanged));

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixEffectLayer"/> Klasse.
        /// </summary>
        public LanreLixEffectLayer()
        {
            // The screen positions are known only once the layer is shown.
            Loaded += (sender, e) => InvalidateVisual();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The elements painted by this layer, topmost first.
        /// </summary>
        public ObservableCollection<LanreLixEffectSource> Sources
        {
            get { return (ObservableCollection<LanreLixEffectSource>)GetValue(SourcesProperty); }
            set { SetValue(SourcesProperty, value); }
        }

        /// <summary>
        /// Setting it to true repaints the layer, for example after a source has moved; it falls
        /// back to false at once, so that the next true repaints again.
        /// </summary>
        public bool ForceRefresh
        {
            get { return (bool)GetValue(ForceRefreshProperty); }
            set { SetValue(ForceRefreshProperty, value); }
        }

        #endregion

        #region Methods

        private static void OnSourcesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LanreLixEffectLayer layer = (LanreLixEffectLayer)sender;

            if (e.OldValue != null)
            {
                ((ObservableCollection<LanreLixEffectSource>)e.OldValue).CollectionChanged -= layer.Sources_CollectionChanged;
            }

            if (e.NewValue != null)
            {
                ((ObservableCollection<LanreLixEffectSource>)e.NewValue).CollectionChanged += layer.Sources_CollectionChanged;
            }

            layer.ObserveSources();
        }

        private static void OnForceRefreshChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                LanreLixEffectLayer layer = (LanreLixEffectLayer)sender;
                layer.InvalidateVisual();
                layer.SetCurrentValue(ForceRefreshProperty, false);
            }
        }

        private void Sources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObserveSources();
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Follows exactly the sources now in the collection and repaints.
        /// </summary>
        private void ObserveSources()
        {
            foreach (LanreLixEffectSource source in _observedSources)
            {
                source.PropertyChanged -= Source_PropertyChanged;
            }

            _observedSources.Clear();

            if (Sources != null)
            {
                foreach (LanreLixEffectSource source in Sources)
                {
                    source.PropertyChanged += Source_PropertyChanged;
                    _observedSources.Add(source);
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Paints each visible source through a VisualBrush at its offset from this layer; the
        /// lowest source is painted first, so the topmost one ends up on top.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (Sources == null || PresentationSource.FromVisual(this) == null)
            {
                return;
            }

            // PointToScreen gives device pixels; the difference divided by the DPI factors is the
            // offset in this layer's units.
            Point origin = PointToScreen(new Point(0, 0));
            Vector dpiFactors = SiEffects.LanreLixEffectsHelper.SystemDpiFactors;

            for (int i = Sources.Count - 1; i >= 0; i--)
            {
                LanreLixEffectSource source = Sources[i];
                FrameworkElement element = source.SourceFrameworkElement;

                if (element == null || source.Visibility != Visibility.Visible || !element.IsVisible || PresentationSource.FromVisual(element) == null)
                {
                    continue;
                }

                Vector offset = element.PointToScreen(new Point(0, 0)) - origin;
                Rect area = new Rect(offset.X / dpiFactors.X, offset.Y / dpiFactors.Y, element.ActualWidth, element.ActualHeight);

                VisualBrush brush = new VisualBrush(element);
                brush.ViewboxUnits = BrushMappingMode.Absolute;
                brush.Viewbox = new Rect(element.RenderSize);

                drawingContext.PushOpacity(source.Opacity);
                if (source.OpacityMask != null)
                {
                    drawingContext.PushOpacityMask(source.OpacityMask);
                }

                drawingContext.DrawRectangle(brush, null, area);

                if (source.OpacityMask != null)
                {
                    drawingContext.Pop();
                }
                drawingContext.Pop();
            }
        }

        #endregion
    }
}
