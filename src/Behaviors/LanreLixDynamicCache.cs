/*
 * Pushes a render cache down a visual tree. An element carries a CacheMode attached value, and
 * setting CacheEnabled to true walks downward until a UIElement with a non-null CacheMode assigns
 * that mode to its own CacheMode. Both change callbacks lead into SetCache, which first edits the
 * element. It then writes CacheEnabled onto each visual child with SetCurrentValue, so each
 * child's own callback continues the walk. Once an element takes a cache, false is pushed below
 * it, so nested elements don't cache again.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Behaviors
{
    public class LanreLixDynamicCache
    {
        /// <summary>
        /// Process-wide switch that is read only inside the two change callbacks; turning it off
        /// stops later changes from taking effect but leaves CacheMode values already assigned in
        /// place.
        /// </summary>
        private static bool _useDynamicCache = true;
        public static bool UseDynamicCache
        {
            get { return _useDynamicCache; }
            set { _useDynamicCache = value; }
        }

        public static readonly DependencyProperty CacheModeProperty =
            DependencyProperty.RegisterAttached("CacheMode", typeof(CacheMode), typeof(LanreLixDynamicCache),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(CacheModePropertyChanged)));

        public static CacheMode GetCacheMode(DependencyObject obj)
        {
            return (CacheMode)obj.GetValue(CacheModeProperty);
        }

        public static void SetCacheMode(DependencyObject obj, CacheMode value)
        {
            obj.SetValue(CacheModeProperty, value);
        }

        private static void CacheModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The element's current CacheEnabled decides whether the new mode is applied or the
            // old one is removed.
            if (_useDynamicCache) SetCache(sender, (CacheMode) args.OldValue, (CacheMode) args.NewValue, GetCacheEnabled(sender));
        }


        public static readonly DependencyProperty CacheEnabledProperty =
            DependencyProperty.RegisterAttached("CacheEnabled", typeof(bool), typeof(LanreLixDynamicCache),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(CacheEnabledPropertyChanged)));

        public static bool GetCacheEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(CacheEnabledProperty);
        }

        public static void SetCacheEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(CacheEnabledProperty, value);
        }

        private static void CacheEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (_useDynamicCache)
            {
                CacheMode cm = GetCacheMode(sender);
                // Passing the same mode as old and new means only the on/off state changes.
                SetCache(sender, cm, cm, (bool) args.NewValue);
            }
        }

        private static void SetCache(DependencyObject sender, CacheMode oldMode, CacheMode newMode, bool cacheOn)
        {
            var elem = sender as UIElement;
            CacheMode elemCacheMode;
            if (elem != null)
            {
                // When both modes are null this element has nothing of its own to apply, so only
                // the walk over the children runs.
                if (newMode != null || oldMode != null)
                {
                    // Don't change it if someone set the CacheMode explicitly on this, or it never
                    // had one set (so the old and new are the same as far as we're concerned), or
                    // it's in the state we want to set it to anyway.
                    elemCacheMode = elem.CacheMode;
                    if (cacheOn)
                    {
                        // With old equal to new, only a null CacheMode is replaced; a different
                        // mode set directly on the element is left alone.
                        if (elemCacheMode == null ||
                            (elemCacheMode == oldMode && oldMode != newMode))
                        {
                            elem.CacheMode = newMode;
                            cacheOn = (newMode == null); // if we change it, try to clear it further
                            // down the tree
                        }
                    }
                    else
                    {
                        // Removes only the mode this property would have assigned, so a different
                        // mode set directly on the element stays.
                        if (elemCacheMode == oldMode)
                        {
                            elem.CacheMode = null;
                        }
                    }
                }
            }

            // Recursively walk the tree & clear CacheMode.  If a node walk might match, but has
            // a local value, skip it.
            for (int i = VisualTreeHelper.GetChildrenCount(sender) - 1; i >= 0; i--)
            {
                DependencyObject childSender = VisualTreeHelper.GetChild(sender, i);
                if (childSender != null)
                {
                    bool childCacheEnabled = false;

                    // When cacheOn is true the right side is not evaluated, so childCacheEnabled
                    // stays false and every child is set to true; when it is false, only children
                    // whose CacheEnabled is true go on.
                    if (cacheOn == true || (childCacheEnabled = GetCacheEnabled(childSender)) == true)
                    {
                        // A child is turned off only when its true came from SetCurrentValue, so a
                        // locally set true survives and keeps its own subtree cached.
                        if (childCacheEnabled == false ||
                            DependencyPropertyHelper.GetValueSource(childSender,
                                CacheEnabledProperty).IsCurrent == true)
                        {
                            // SetCurrentValue keeps the child's existing value source, and the
                            // child's callback fires when the value changes, which carries the
                            // walk one level down.
                            childSender.SetCurrentValue(CacheEnabledProperty, cacheOn);
                        }
                    }
                }
            } 
        }
    }
}
