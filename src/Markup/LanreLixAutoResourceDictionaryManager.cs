using System;
using System.Windows;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Threading;

namespace FenraNo.Markup
{
    /// <summary>
    /// Registers itself in a ResourceDictionary and keeps merging in every dictionary named by a
    /// LanreLixAutoLoadResourceDictionaryAttribute on loaded assemblies, including assemblies loaded
    /// later.
    /// </summary>
    public class LanreLixAutoLoadResourceDictionaryManager : IDisposable
    {
        #region Fields

        private ResourceDictionary dictionary;

        /// <summary>
        /// A list of handled assemblies.
        /// </summary>
        private List<Assembly> handeldAssemblies = new List<Assembly>();

        /// <summary>
        /// The dispatcher of the thread that created the manager.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        #endregion

        #region Constuctor

        public LanreLixAutoLoadResourceDictionaryManager(ResourceDictionary dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");

            // The manager is stored under its own type as key, so a dictionary can hold at most
            // one manager.
            var manager = dictionary[typeof(LanreLixAutoLoadResourceDictionaryManager)] as LanreLixAutoLoadResourceDictionaryManager;
            if (manager != null) throw new ArgumentException("This ResourceDictionary allways has any LanreLixAutoLoadResourceDictionaryManager");

            this.dictionary = dictionary;
            // Added before scanning so that a second manager for the same dictionary is rejected
            // even while this one is still loading assemblies.
            dictionary.Add(typeof(LanreLixAutoLoadResourceDictionaryManager), this);

            // The AssemblyLoad handler takes the same lock, so an assembly loaded during the
            // initial scan waits until the scan is done and is then skipped as already handled.
            lock (handeldAssemblies)
            {
                // Subscribed before enumerating so that an assembly loaded between enumeration and
                // subscription is not missed.
                AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;

                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    AddAssemblyRecursive(asm);
                }
            }
        }

        /// <summary>
        /// Walks the reference graph depth first; the handled list stops cycles and repeated
        /// visits.
        /// </summary>
        private void AddAssemblyRecursive(Assembly assembly)
        {
            if (handeldAssemblies.Contains(assembly)) return;

            AddAssembly(assembly);

            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                // Assembly.Load loads referenced assemblies that are not loaded yet, which can
                // raise AssemblyLoad on this thread while the lock is already held; the handler
                // re-enters the lock and registers that assembly first.
                Assembly referenced;
                try
                {
                    referenced = Assembly.Load(name);
                }
                catch (FileNotFoundException)
                {
                    continue;
                }
                catch (FileLoadException)
                {
                    continue;
                }
                AddAssemblyRecursive(referenced);
            }
        }

        /// <summary>
        /// Handle one assembly for searching ResourceDictionaries
        /// </summary>
        /// <param name="assembly">a assembly</param>
        private void AddAssembly(Assembly assembly)
        {
            // A null dictionary marks a disposed manager.
            if (dictionary == null) throw new ObjectDisposedException("LanreLixAutoLoadResourceDictionaryManager");

            // Needed again here because the AssemblyLoad handler calls this directly without the
            // recursive check.
            if (handeldAssemblies.Contains(assembly)) return;
            handeldAssemblies.Add(assembly);

            var dictionaries = dictionary.MergedDictionaries;
            
            foreach (LanreLixAutoLoadResourceDictionaryAttribute attrib in assembly.GetCustomAttributes(typeof(LanreLixAutoLoadResourceDictionaryAttribute), false))
            {
                ResourceDictionary resDict = GetResourceDictionary(attrib.Source);
                // The same loaded dictionary instance is merged only once; a load that does not
                // yield a ResourceDictionary is skipped.
                if (resDict != null && !dictionaries.Contains(resDict)) dictionaries.Add(resDict);
            }
        }

        /// <summary>
        /// A generic method for loading a ResourceDictionary by an absolute uri without make an active window.
        /// </summary>
        private static ResourceDictionary GetResourceDictionary(Uri source)
        {
            // LoadComponent throws if the source cannot be resolved, and that exception reaches
            // the constructor or the AssemblyLoad handler.
            if (source.IsAbsoluteUri) return new ResourceDictionary { Source = source };
            return Application.LoadComponent(source) as ResourceDictionary;
        }

        #endregion

        #region Private-Methods

        /// <summary>
        /// Handle EventHandler for AssemblyLoad event of the current AppDomain
        /// </summary>
        void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        { 
            if (!dispatcher.CheckAccess())
            {
                // Dictionaries are loaded and merged on the thread that created the manager.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (handeldAssemblies)
                    {
                        if (dictionary != null) AddAssembly(args.LoadedAssembly);
                    }
                }));
                return;
            }
            lock (handeldAssemblies)
            {
                AddAssembly(args.LoadedAssembly);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unhooks from the AppDomain and removes the type key, so a new manager can be created for
        /// the same dictionary afterwards; merged dictionaries stay in place. A second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (dictionary != null)
            {
                AppDomain.CurrentDomain.AssemblyLoad -= CurrentDomain_AssemblyLoad;
                dictionary.Remove(typeof(LanreLixAutoLoadResourceDictionaryManager));
                dictionary = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// A custom attribute for assemblies that marks ResourceDictionaries.
    /// A ResourceDictionary marked with this attribute will be loaded and stored in the merged
    /// dictionaries of <see cref="LanreLixAutoLoadResourceDictionary"/> instances.
    /// Use 'AssemblyInfo.cs' in your Assembly to store this attribute
    /// 
    /// [assembly:LanreLixAutoLoadResourceDictionary("/xyz;component/Themes/Generic.xaml")]
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public class LanreLixAutoLoadResourceDictionaryAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        /// <param name="resourceUri">A absolute uri to the ResourveDicionary file.</param>
        public LanreLixAutoLoadResourceDictionaryAttribute(Uri resourceUri)
        {
            // Both constructors reject null; the string form accepts relative pack paths as well
            // as absolute uris.
            if (resourceUri == null) throw new ArgumentNullException("resourceUri");
            Source = resourceUri;
        }

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        /// <param name="resourceUri">A absolute uri to the ResourveDicionary file.</param>
        public LanreLixAutoLoadResourceDictionaryAttribute(string resourceUri)
        {
            if (resourceUri == null) throw new ArgumentNullException("resourceUri");
            Source = new Uri(resourceUri, UriKind.RelativeOrAbsolute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The source of the ResourceDictionary.
        /// </summary>
        public Uri Source
        {
            get;
            private set;
        }

        #endregion
    }
}
