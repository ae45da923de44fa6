// Stand-in for the LocalizeDictionary of the WPFLocalizeExtension package, which no package registry serves here:
// a small working replacement written from its callers in src/, with only the members they use.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture and the provider of the translations, and sets the properties bound by
    /// <see cref="LocExtension"/> again when the culture changes.
    /// </summary>
    public sealed class LocalizeDictionary
    {
        #region Fields
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();
        private readonly List<LocExtension> bindings = new List<LocExtension>();
        private readonly ObservableCollection<CultureInfo> mergedAvailableCultures = new ObservableCollection<CultureInfo>();
        private CultureInfo culture = CultureInfo.CurrentUICulture;
        private ILocalizationProvider defaultProvider;
        private bool includeInvariantCulture = true;
        #endregion Fields

        #region Constructors
        private LocalizeDictionary()
        {
            SetCurrentThreadCulture = true;
            MergeCultures();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The one instance.
        /// </summary>
        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The culture of the translations; null sets the invariant culture. Setting it sets every bound property
        /// again, and the current thread's cultures when <see cref="SetCurrentThreadCulture"/> is true.
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value ?? CultureInfo.InvariantCulture;
                if (SetCurrentThreadCulture)
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                LocExtension[] live;
                lock (bindings)
                {
                    bindings.RemoveAll(b => !b.IsAlive);
                    live = bindings.ToArray();
                }
                foreach (var binding in live)
                    binding.UpdateTarget();
            }
        }

        /// <summary>
        /// Whether a culture change also sets the current thread's culture and UI culture.
        /// </summary>
        public bool SetCurrentThreadCulture { get; set; }

        /// <summary>
        /// Whether <see cref="MergedAvailableCultures"/> holds the invariant culture.
        /// </summary>
        public bool IncludeInvariantCulture
        {
            get { return includeInvariantCulture; }
            set
            {
                includeInvariantCulture = value;
                MergeCultures();
            }
        }

        /// <summary>
        /// The cultures of the <see cref="DefaultProvider"/>, and the invariant culture when
        /// <see cref="IncludeInvariantCulture"/> is true; kept up to date with the provider's list.
        /// </summary>
        public ObservableCollection<CultureInfo> MergedAvailableCultures
        {
            get { return mergedAvailableCultures; }
        }

        /// <summary>
        /// The provider asked for every translation.
        /// </summary>
        public ILocalizationProvider DefaultProvider
        {
            get { return defaultProvider; }
            set
            {
                if (defaultProvider != null && defaultProvider.AvailableCultures != null)
                    defaultProvider.AvailableCultures.CollectionChanged -= AvailableCulturesChanged;
                defaultProvider = value;
                if (defaultProvider != null && defaultProvider.AvailableCultures != null)
                    defaultProvider.AvailableCultures.CollectionChanged += AvailableCulturesChanged;
                MergeCultures();
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Asks the <see cref="DefaultProvider"/> for the key of a dictionary in an assembly.
        /// </summary>
        /// <param name="source">The assembly name.</param>
        /// <param name="dictionary">The dictionary name.</param>
        /// <param name="key">The key.</param>
        /// <param name="culture">The culture of the value.</param>
        /// <returns>The value, or null when there is none or no provider is set.</returns>
        public object GetLocalizedObject(string source, string dictionary, string key, CultureInfo culture)
        {
            var provider = defaultProvider;
            if (provider == null)
                return null;
            return provider.GetLocalizedObject(string.Format("{0}:{1}:{2}", source, dictionary, key), null, culture);
        }

        /// <summary>
        /// Keeps a binding to set again on culture changes; it replaces one on the same object and property.
        /// </summary>
        internal void AddBinding(LocExtension binding)
        {
            lock (bindings)
            {
                bindings.RemoveAll(b => !b.IsAlive || b.IsBoundTo(binding));
                bindings.Add(binding);
            }
        }

        private void AvailableCulturesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MergeCultures();
        }

        private void MergeCultures()
        {
            var cultures = new List<CultureInfo>();
            if (includeInvariantCulture)
                cultures.Add(CultureInfo.InvariantCulture);
            if (defaultProvider != null && defaultProvider.AvailableCultures != null)
                cultures.AddRange(defaultProvider.AvailableCultures);
            mergedAvailableCultures.Clear();
            foreach (var c in cultures)
            {
                if (!mergedAvailableCultures.Contains(c))
                    mergedAvailableCultures.Add(c);
            }
        }
        #endregion Methods
    }
}
