using System;
using System.Windows;

namespace FenraNo.Markup
{
    /// <summary>
    /// A ResourceDictionary that merges all ResourceDictionaries marked with
    /// <see cref="LanreLixAutoLoadResourceDictionaryAttribute"/> in the loaded assemblies.
    /// </summary>
    public class LanreLixAutoLoadResourceDictionary : ResourceDictionary, IDisposable
    {
        /// <summary>
        /// Created in the constructor; set to null after Dispose so repeated calls do nothing.
        /// </summary>
        private LanreLixAutoLoadResourceDictionaryManager manager;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LanreLixAutoLoadResourceDictionary()
        {
            // The manager adds itself to this dictionary under its type key and merges the marked
            // dictionaries at once.
            manager = new LanreLixAutoLoadResourceDictionaryManager(this);
        }

        public void Dispose()
        {
            if (manager != null)
            {
                manager.Dispose();
                manager = null;
            }
        }
    }
}
