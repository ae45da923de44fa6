using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using WPFLocaliz = WPFLocalizeExtension;
using WPFLocalizEngine = WPFLocalizeExtension.Engine;
using FenraNo.Diagnostics;
using System.Collections.ObjectModel;
using System;
using FenraNo.Manager.WPFLocalizeExtension.Providers;

namespace FenraNo.Manager
{
    /// <summary>
    /// One assembly and dictionary pair searched for translated strings.
    /// </summary>
    class StringDictionary
    {
        public string Assembly { get; set; }
        public string Dictionary { get; set; }
    }

    /// <summary>
    /// The found string together with the assembly and dictionary it came from; Value stays null
    /// when nothing is found.
    /// </summary>
    public class StringDictionaryValue
    {
        public string Assembly { get; set; }
        public string Dictionary { get; set; }
        public string Value { get; set; }
    }


    /// <summary>
    /// This Language manager works like a facade for the WPFLocalizeExtension
    /// </summary>
    public static class LanreLixLanguageManager
    {
        static LanreLixLanguageManager()
        {
            SearchDictionaries = new List<StringDictionary>();
            IsInitialized = false;
        }

        /// <summary>
        /// This static routine translates the given key string on demand.
        /// </summary>
        /// <param name="key">
        /// This is the lookup Key for the translation. It defaults to an empty string.
        /// </param>
        /// <param name="defaultValue">
        /// The defaultValue is used if now the key is not found or the given translation hasn't any value. 
        /// The defaultValue is an empty string by default.
        /// </param>
        /// <returns>
        /// The method returns the translation string.
        /// </returns>
        public static string TranslateString(string key, string defaultValue = "")
        {
            // Null, empty or whitespace keys are returned unchanged without a lookup.
            if (string.IsNullOrWhiteSpace(key))
            {
                return key; // we want an empty default string when the key is empty
            }
            var value = TryRetrieveValue(key).Value;
            // Value is null only when no dictionary gave a non-blank string.
            return (value ?? defaultValue);
        }

        /// <summary>
        /// Searches the registered dictionaries in the order they were added; the first non-blank
        /// string wins.
        /// </summary>
        public static StringDictionaryValue TryRetrieveValue(string key)
        {
            var strDictValue = new StringDictionaryValue();
            try
            {
                foreach (var strDict in SearchDictionaries)
                {
                    // A dictionary that throws is skipped and the search goes on with the next
                    // one.
                    try
                    {
                        string value = WPFLocalizEngine.LocalizeDictionary.Instance.GetLocalizedObject(strDict.Assembly, strDict.Dictionary, key, WPFLocalizEngine.LocalizeDictionary.Instance.Culture) as string;
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            continue;
                        }
                        else if (WPFLocalizEngine.LocalizeDictionary.Instance.Culture.Name == "ky-KG")
                        { // we have our own default language, so we don't have any further values
                            // In the ky-KG culture the key itself is returned, but only when a
                            // dictionary holds a non-blank value for it.
                            value = key;
                        }
                        strDictValue.Value = value;
                        strDictValue.Assembly = strDict.Assembly;
                        strDictValue.Dictionary = strDict.Dictionary;
                        return strDictValue;
                    }
                    catch { }
                }
            }
            catch { }
            if (strDictValue.Value != null)
                return strDictValue;

            // Throws only when enabled; otherwise a miss is logged and a result with null Value is
            // returned.
            if (CrashOnKeyNotFound)
            {
                throw new KeyNotFoundException(key);
            }
            LanreLixLogger.Trace(string.Format("Failed to get the value for {0}", key));
            return strDictValue;
        }

        public static bool CrashOnKeyNotFound
        {
            get;
            set;
        }

        /// <summary>
        /// This method binds a the given dependency object to a language resource string and returns 
        /// the success of the bind operation. 
        /// This includes watching for language changes and redefining the value of the DependencyProperty.
        /// The key set for the dependency property must be defined in one of the resource dictionaries addet
        /// to this language manager such as LanreLixLanguageManager.AddResourceDictionary method.
        /// </summary>
        /// <param name="key">
        /// This is the lookup Key for the translation. It defaults to an empty string.
        /// </param>
        /// <param name="baseElement">
        /// a DependancyObject binded to a translable string which will be reacting to live language changes.
        /// </param>
        /// <returns>
        /// The method returns whether the binding succeeded.
        /// </returns>
        public static bool BindDependencyProperty(string key, DependencyObject baseElement, DependencyProperty property)
        {
            var values = TryRetrieveValue(key);

            // Fails and binds nothing when the key cannot be found in any dictionary.
            bool success = !string.IsNullOrEmpty(values.Value);
            if (!success)
                return false;

            if (WPFLocalizEngine.LocalizeDictionary.Instance.Culture.Name == "ky-KG")
            {
                // ky-KG sets the key text directly, so that culture does not follow later culture
                // changes.
                baseElement.SetValue(property, key);
            }
            else
            {
                // Binds to the dictionary where the key was found, in the
                // "assembly:dictionary:key" form.
                var source = new WPFLocaliz.Extensions.LocExtension(string.Format("{0}:{1}:{2}", values.Assembly, values.Dictionary, key));
                success = source.SetBinding(baseElement, property);
            }
            return success;
        }

        /// <summary>
        /// Not synchronized; dictionaries should be added before lookups run on other threads.
        /// </summary>
        private static readonly List<StringDictionary> SearchDictionaries;

        public static event EventHandler<CultureChangeEventArgs> CultureChanged;

        public static void AddResourceDictionary(string assembly, string dictionary)
        {
            var newOne = new StringDictionary() { Assembly = assembly, Dictionary = dictionary };
            // An already registered pair is ignored, so the search order keeps its first position.
            if (SearchDictionaries.Exists(d => d.Assembly == assembly && d.Dictionary == dictionary))
            {
                return;
            }
            SearchDictionaries.Add(newOne);
        }

        /// <summary>
        /// The current available localized Culture Informations. The source of this list is the wpflocalize binder with additional
        /// information from the embedded neutral resources. If you use the WPFLocalizeExtension in your applicationsource the AvailableCultures
        /// are updated dynamically.
        /// </summary>
        public static IEnumerable<CultureInfo> AvailabileCultures
        {
            // May return and change the library's own collection, removing the invariant culture
            // from it.
            get
            {
                ObservableCollection<CultureInfo> cultures = WPFLocalizEngine.LocalizeDictionary.Instance.MergedAvailableCultures ?? new ObservableCollection<CultureInfo>();
                if (!WPFLocalizEngine.LocalizeDictionary.Instance.IncludeInvariantCulture)
                {
                    if (cultures.Contains(CultureInfo.InvariantCulture)) cultures.Remove(CultureInfo.InvariantCulture);
                }
                return cultures;
            }
        }

        /// <summary>
        /// The current culture description
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return WPFLocalizEngine.LocalizeDictionary.Instance.Culture; }
            set
            {
                // Setting the current culture again raises no event.
                if (Equals(WPFLocalizEngine.LocalizeDictionary.Instance.Culture, value))
                    return;
                var oldCulture = WPFLocalizEngine.LocalizeDictionary.Instance.Culture;
                // The library culture is changed before handlers run, so they already see the new
                // culture.
                WPFLocalizEngine.LocalizeDictionary.Instance.Culture = value;
                var CultureEventArgs = new CultureChangeEventArgs()
                {
                    NewCultureInfo = value,
                    OldCultureInfo = oldCulture
                };
                if (CultureChanged == null)
                    return;
                foreach(var d in CultureChanged.GetInvocationList())
                {
                    // Each handler gets a null sender; DynamicInvoke wraps handler exceptions and
                    // stops the rest of the handlers.
                    d.DynamicInvoke(new object[] { null, CultureEventArgs });
                }
            }
        }

        /// <summary>
        /// Initialize the LanreLixLanguageManager with default culture. 
        /// </summary>
        /// <param name="cultureInfo">
        /// The culture information for the LanreLixLanguageManager to start with.
        /// </param>
        /// <exception cref="exception">will not raise any exception.</exception>
        public static void Init(string cultureInfo)
        {
            // configure language manager
            WPFLocalizEngine.LocalizeDictionary.Instance.IncludeInvariantCulture = false; // We don't want to have neutral resources.
            // Keeps the library from changing the thread culture when the culture is switched.
            WPFLocalizEngine.LocalizeDictionary.Instance.SetCurrentThreadCulture = false; // Interferes with Locking
            WPFLocalizEngine.LocalizeDictionary.Instance.DefaultProvider = RdLocalizationProvider.Instance;

            try
            {
                // An invalid culture name is logged and the previous culture is kept.
                CurrentCulture = new CultureInfo(cultureInfo);
            }
            catch (Exception)
            {
                LanreLixLogger.Debug("Failed to initialize default culture. We'll use neutral resources for now");
            }
            // Set even when the culture could not be applied.
            IsInitialized = true;
        }

        private static bool IsInitialized
        {
            get;
            set;
        }

    }
}
