// Stand-in for the LocExtension of the WPFLocalizeExtension package, which no package registry serves here:
// a small working replacement written from its callers in src/, with only the members they use.
using System;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// Binds a dependency property to a translation and sets it again whenever
    /// <see cref="LocalizeDictionary.Culture"/> changes. The target is held weakly.
    /// </summary>
    public class LocExtension
    {
        #region Fields
        private readonly string key;
        private WeakReference target;
        private DependencyProperty property;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance for a fully qualified key ("assembly:dictionary:key").
        /// </summary>
        /// <param name="key">The fully qualified key.</param>
        public LocExtension(string key)
        {
            this.key = key;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Sets the translation on the property now and after each culture change. A binding made before on the
        /// same object and property is replaced.
        /// </summary>
        /// <param name="targetObject">The object to set.</param>
        /// <param name="targetProperty">The <see cref="DependencyProperty"/> to set.</param>
        /// <returns>True when bound; false when the object is null, the property is no dependency property or this
        /// extension is bound already.</returns>
        public bool SetBinding(DependencyObject targetObject, object targetProperty)
        {
            var dp = targetProperty as DependencyProperty;
            if (targetObject == null || dp == null || target != null)
                return false;
            target = new WeakReference(targetObject);
            property = dp;
            LocalizeDictionary.Instance.AddBinding(this);
            UpdateTarget();
            return true;
        }

        /// <summary>
        /// True while the bound object lives.
        /// </summary>
        internal bool IsAlive
        {
            get { return target.IsAlive; }
        }

        /// <summary>
        /// True when this extension sets the given property of the given object.
        /// </summary>
        internal bool IsBoundTo(LocExtension other)
        {
            return property == other.property && target.Target != null && target.Target == other.target.Target;
        }

        /// <summary>
        /// Sets the translation for the current culture on the target, on the target's thread; without one the
        /// property goes back to its default value.
        /// </summary>
        internal void UpdateTarget()
        {
            var obj = target.Target as DependencyObject;
            if (obj == null)
                return;
            var dictionary = LocalizeDictionary.Instance;
            var provider = dictionary.DefaultProvider;
            var value = provider == null ? null : provider.GetLocalizedObject(key, obj, dictionary.Culture);
            Action set = () =>
            {
                if (value == null)
                    obj.ClearValue(property);
                else
                    obj.SetValue(property, value);
            };
            if (obj.CheckAccess())
                set();
            else
                obj.Dispatcher.BeginInvoke(set);
        }
        #endregion Methods
    }
}
