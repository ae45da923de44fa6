using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace FenraNo.Manager.WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Looks up "assembly:dictionary:key" in the XAML language resource dictionaries of an assembly.
    /// The dictionary is the path of the neutral file inside the assembly, with or without ".xaml"; for a culture
    /// such as de-DE the files are tried as <see cref="Markup.LanreLixLangResourceDictionary"/> does:
    /// Strings.de-DE.xaml, then Strings.de.xaml, then Strings.xaml. The first of them that the assembly holds is
    /// searched.
    /// </summary>
    public sealed class RdLocalizationProvider : ILocalizationProvider
    {
        #region Fields
        private static readonly RdLocalizationProvider instance = new RdLocalizationProvider();
        private readonly ObservableCollection<CultureInfo> availableCultures = new ObservableCollection<CultureInfo>();
        /// <summary>
        /// The names of the compiled XAML files of each assembly, lower case without extension.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> assemblyFiles = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The loaded resource dictionaries by assembly and file.
        /// </summary>
        private readonly Dictionary<string, IDictionary> dictionaries = new Dictionary<string, IDictionary>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> scannedDictionaries = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #endregion Fields

        #region Constructors
        private RdLocalizationProvider()
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The one instance.
        /// </summary>
        public static RdLocalizationProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The cultures that have a language file, filled for each dictionary when it is first asked for.
        /// </summary>
        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get { return availableCultures; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Returns the value of "assembly:dictionary:key" in the language file that fits the culture best.
        /// </summary>
        /// <returns>The value, or null when the key, the file or the assembly is missing.</returns>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            var parts = (key ?? string.Empty).Split(new[] { ':' }, 3);
            if (parts.Length != 3)
                return null;
            string assembly = parts[0];
            string file = parts[1];
            if (file.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                file = file.Substring(0, file.Length - 5);
            lock (dictionaries)
            {
                var files = GetAssemblyFiles(assembly);
                AddCultures(assembly, file, files);
                culture = culture ?? CultureInfo.InvariantCulture;
                var names = new List<string>();
                if (culture.Name.Length > 0)
                    names.Add(file + "." + culture.Name);
                if (culture.Name.Length > 2)
                    names.Add(file + "." + culture.TwoLetterISOLanguageName);
                names.Add(file);
                string name = names.FirstOrDefault(n => files.Contains(n.ToLowerInvariant()));
                if (name == null)
                    return null;
                IDictionary dictionary;
                string uri = string.Format("/{0};component/{1}.xaml", assembly, name);
                if (!dictionaries.TryGetValue(uri, out dictionary))
                {
                    dictionary = LoadDictionary(uri);
                    dictionaries[uri] = dictionary;
                }
                return dictionary.Contains(parts[2]) ? dictionary[parts[2]] : null;
            }
        }

        /// <summary>
        /// Reads the names of the compiled XAML files from the assembly's "name.g.resources"; none when the
        /// assembly cannot be found.
        /// </summary>
        private HashSet<string> GetAssemblyFiles(string assemblyName)
        {
            HashSet<string> files;
            if (assemblyFiles.TryGetValue(assemblyName, out files))
                return files;
            files = new HashSet<string>();
            assemblyFiles[assemblyName] = files;
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            try
            {
                assembly = assembly ?? Assembly.Load(assemblyName);
            }
            catch (IOException)
            {
                return files;
            }
            using (var stream = assembly.GetManifestResourceStream(assemblyName + ".g.resources"))
            {
                if (stream == null)
                    return files;
                using (var reader = new ResourceReader(stream))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        var name = ((string)entry.Key).ToLowerInvariant();
                        if (name.EndsWith(".baml"))
                            files.Add(name.Substring(0, name.Length - 5));
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Adds the culture of each language file of a dictionary to <see cref="AvailableCultures"/>, once.
        /// </summary>
        private void AddCultures(string assembly, string file, HashSet<string> files)
        {
            if (!scannedDictionaries.Add(assembly + ":" + file))
                return;
            var pattern = new Regex("^" + Regex.Escape(file.ToLowerInvariant()) + @"\.(?<culture>[a-z]{2,3}(-[a-z0-9]+)*)$");
            foreach (var name in files)
            {
                var match = pattern.Match(name);
                if (!match.Success)
                    continue;
                try
                {
                    var culture = CultureInfo.GetCultureInfo(match.Groups["culture"].Value);
                    if (!availableCultures.Contains(culture))
                        availableCultures.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                }
            }
        }

        private static IDictionary LoadDictionary(string uri)
        {
            return (ResourceDictionary)Application.LoadComponent(new Uri(uri, UriKind.Relative));
        }
        #endregion Methods
    }
}
