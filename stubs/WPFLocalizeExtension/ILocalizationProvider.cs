// Stand-in for the provider interface of the WPFLocalizeExtension package, which no package registry serves here:
// a small replacement written from its callers in src/, with only the members they use.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Source of the translations that <see cref="Engine.LocalizeDictionary"/> hands out.
    /// </summary>
    public interface ILocalizationProvider
    {
        /// <summary>
        /// Returns the value of a fully qualified key ("assembly:dictionary:key") in the given culture, or null
        /// when there is none.
        /// </summary>
        /// <param name="key">The fully qualified key.</param>
        /// <param name="target">The object the value is meant for, or null.</param>
        /// <param name="culture">The culture of the value.</param>
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);

        /// <summary>
        /// The cultures the provider has translations for.
        /// </summary>
        ObservableCollection<CultureInfo> AvailableCultures { get; }
    }
}
