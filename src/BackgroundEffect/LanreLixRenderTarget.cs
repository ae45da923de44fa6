using System;
using System.Collections.Generic;
using System.Windows;

namespace FenraNo.BackgroundEffect
{
    /// <summary>
    /// Registry of the render targets: the elements that background effects and element bindings can take as their
    /// source by name. An element becomes a render target by setting the attached IsRenderTarget property; it is found
    /// under its own name or, named or not, under "#" and its index in the registry ("#0" is the first target).
    /// </summary>
    public static class LanreLixRenderTarget
    {
        #region Fields

        private static readonly List<DependencyObject> _renderTargets = new List<DependencyObject>();

        public static readonly DependencyProperty IsRenderTargetProperty =
            DependencyProperty.RegisterAttached("IsRenderTarget", typeof(bool), typeof(LanreLixRenderTarget), new PropertyMetadata(false, OnIsRenderTargetChanged));

        #endregion

        #region Events

        /// <summary>
        /// Raised whenever a render target is added or removed.
        /// </summary>
        public static event EventHandler RenderTargetsChanged;

        #endregion

        #region Methods

        public static bool GetIsRenderTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRenderTargetProperty);
        }

        public static void SetIsRenderTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRenderTargetProperty, value);
        }

        /// <summary>
        /// Returns the render target named <paramref name="name"/> or registered as "#index", or null.
        /// </summary>
        public static DependencyObject GetRenderTargetByName(string name)
        {
            for (int i = 0; i < _renderTargets.Count; i++)
            {
                var target = _renderTargets[i];
                if (name == "#" + i || name == LanreLixWpfTools.GetName(target, false)) return target;
            }
            return null;
        }

        private static void OnIsRenderTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue) _renderTargets.Add(d);
            else _renderTargets.Remove(d);

            var handler = RenderTargetsChanged;
            if (handler != null) handler(null, EventArgs.Empty);
        }
        #endregion
    }
}
