using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace SiEffects.Behavior
{
    /// <summary>
    /// An effect layer that takes its source from <see cref="LanreLixEffectLayerManager"/>: the
    /// element registered under the ID in <see cref="EffectSourcesProperty"/>. The ID is inherited,
    /// so it may be set on the window or popup child that holds the presenter.
    /// </summary>
    public class LanreLixManagedEffectLayerPresenter : LanreLixEffectLayer
    {
        #region Fields

        /// <summary>
        /// Identifiziert die angefügte Eigenschaft EffectSources: the ID of the effect source, as
        /// set with <see cref="LanreLixEffectLayerManager.EffectLayerSourceIDProperty"/>.
        /// </summary>
        public static readonly DependencyProperty EffectSourcesProperty = DependencyProperty.RegisterAttached(
            "EffectSources", typeof(string), typeof(LanreLixManagedEffectLayerPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnEffectSourcesChanged));

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixManagedEffectLayerPresenter"/> Klasse.
        /// </summary>
        public LanreLixManagedEffectLayerPresenter()
        {
            // The source may have been registered after the ID reached this presenter. Without an ID
            // the sources are left alone: a presenter such as the floating window's blur layer has
            // them set by its owner, and a reload must not empty them.
            Loaded += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(GetValue(EffectSourcesProperty) as string))
                {
                    RefreshManagedSources();
                }
            };
        }

        #endregion

        #region Methods

        private static void OnEffectSourcesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LanreLixManagedEffectLayerPresenter presenter = sender as LanreLixManagedEffectLayerPresenter;

            if (presenter != null)
            {
                presenter.RefreshManagedSources();
            }
        }

        /// <summary>
        /// Makes the registered element the only source. Of a window the root element is taken,
        /// which its content fills.
        /// </summary>
        private void RefreshManagedSources()
        {
            ObservableCollection<LanreLixEffectSource> sources = new ObservableCollection<LanreLixEffectSource>();
            DependencyObject registered = LanreLixEffectLayerManager.FindEffectLayerSource(GetValue(EffectSourcesProperty) as string);

            if (registered is Window && VisualTreeHelper.GetChildrenCount(registered) > 0)
            {
                registered = VisualTreeHelper.GetChild(registered, 0);
            }

            FrameworkElement element = registered as FrameworkElement;

            if (element != null)
            {
                sources.Add(new LanreLixEffectSource(element, 1, null, Visibility.Visible));
            }

            SetCurrentValue(SourcesProperty, sources);
        }

        #endregion
    }
}
