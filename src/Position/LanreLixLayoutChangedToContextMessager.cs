/*
 * Batches layout changes of a visual tree into one refresh of context positions.
 * EnsureLayoutChanged attaches a single messager to the root visual of an element, and the
 * attached property's change callback subscribes that messager to the root's LayoutUpdated event.
 * Each LayoutUpdated queues a call to the context manager's UpdateContextPositions at Render
 * priority, and _waitOnUpdate blocks further queuing until that call has run.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using FenraNo.ContextFx;

namespace FenraNo.Position
{
    /// <summary>
    /// Helper class that assure the update of the context positions.
    /// </summary>
    /// <remarks>
    /// Register via static SetLayoutChangedToContextMessager to the root visual.
    /// </remarks>
    internal class LanreLixLayoutChangedToContextMessager
    {
        /// <summary>
        /// A flag that indicates if a update is already requested.
        /// </summary>
        private bool _waitOnUpdate;

        #region LayoutChangedToContextMessager

        internal static readonly DependencyProperty LayoutChangedToContextMessagerProperty = DependencyProperty.RegisterAttached(
            "LayoutChangedToContextMessager", typeof(LanreLixLayoutChangedToContextMessager), typeof(LanreLixLayoutChangedToContextMessager),
            new FrameworkPropertyMetadata(null, LayoutChangedToContextMessagerPropertyChanged));

        internal static LanreLixLayoutChangedToContextMessager GetLayoutChangedToContextMessager(Visual obj)
        {
            return (LanreLixLayoutChangedToContextMessager)obj.GetValue(LayoutChangedToContextMessagerProperty);
        }

        internal static void SetLayoutChangedToContextMessager(Visual obj, LanreLixLayoutChangedToContextMessager value)
        {
            obj.SetValue(LayoutChangedToContextMessagerProperty, value);
        }

        #endregion

        #region private methods

        private static void LayoutChangedToContextMessagerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                // The old messager is unsubscribed before the new one is subscribed, so a replaced
                // instance stops receiving LayoutUpdated.
                LanreLixLayoutChangedToContextMessager layoutToAnchorMessager = (LanreLixLayoutChangedToContextMessager)args.OldValue;
                if (layoutToAnchorMessager != null) element.LayoutUpdated -= layoutToAnchorMessager.OnLayoutUpdated;
                layoutToAnchorMessager = (LanreLixLayoutChangedToContextMessager)args.NewValue;
                if (layoutToAnchorMessager != null) element.LayoutUpdated += layoutToAnchorMessager.OnLayoutUpdated;
            }
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated can fire many times in a row; only the first queues work, and the rest
            // are dropped until UpdateContextPositions clears the flag.
            if (!_waitOnUpdate)
            {
                _waitOnUpdate = true;
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)UpdateContextPositions, DispatcherPriority.Render);
            }
        }

        private void UpdateContextPositions()
        {
            LanreLixContextManager.Instance.UpdateContextPositions();
            // The flag is cleared only after the manager call, so the next LayoutUpdated after
            // this point queues a fresh update.
            _waitOnUpdate = false;
        }

        #endregion

        #region internal methods

        internal static void EnsureLayoutChanged(DependencyObject uie)
        {
            if (uie == null) return;
            Visual rootVisual = LanreLixVisualTreeTools.GetRootVisual(uie);
            if (rootVisual != null)
            {
                // Only the first call for a root creates a messager; later calls for elements
                // under the same root find it and do nothing, so each root is subscribed once.
                if (GetLayoutChangedToContextMessager(rootVisual) == null) SetLayoutChangedToContextMessager(rootVisual, new LanreLixLayoutChangedToContextMessager());
            }
        }

        #endregion
    }
}
