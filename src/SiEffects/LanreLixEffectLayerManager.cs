using System;
using System.Collections.Generic;
using System.Windows;

namespace SiEffects.Behavior
{
    /// <summary>
    /// Marks elements, usually windows, as effect sources under an ID. Managed effect layer
    /// presenters find their sources through these IDs.
    /// </summary>
    public static class LanreLixEffectLayerManager
    {
        #region Fields

        /// <summary>
        /// ID to the element that carries it; weak, so a closed window is not kept alive.
        /// </summary>
        private static readonly Dictionary<string, WeakReference<DependencyObject>> _effectLayerSources = new Dictionary<string, WeakReference<DependencyObject>>();

        /// <summary>
        /// Identifiziert die angefügte Eigenschaft EffectLayerSourceID: the ID under which an
        /// element is an effect source. The element that got the ID last is the source.
        /// </summary>
        public static readonly DependencyProperty EffectLayerSourceIDProperty = DependencyProperty.RegisterAttached(
            "EffectLayerSourceID", typeof(string), typeof(LanreLixEffectLayerManager),
            new PropertyMetadata(null, OnEffectLayerSourceIDChanged));

        #endregion

        #region Methods

        /// <summary>
        /// Returns the live element registered under the ID, or null.
        /// </summary>
        public static DependencyObject FindEffectLayerSource(string id)
        {
            WeakReference<DependencyObject> reference;
            DependencyObject source;

            if (id != null && _effectLayerSources.TryGetValue(id, out reference) && reference.TryGetTarget(out source))
            {
                return source;
            }

            return null;
        }

        private static void OnEffectLayerSourceIDChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            string oldId = e.OldValue as string;

            // The old ID is freed only if it still names this element.
            if (oldId != null && FindEffectLayerSource(oldId) == sender)
            {
                _effectLayerSources.Remove(oldId);
            }

            string newId = e.NewValue as string;

            if (newId != null)
            {
                _effectLayerSources[newId] = new WeakReference<DependencyObject>(sender);
            }
        }

        #endregion
    }
}
