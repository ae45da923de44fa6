using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Geometry2D
{
    /// <summary>
    /// Watches the elements on the visual path from a source visual up to an ancestor and down to a
    /// target visual, and raises <see cref="PathEvent"/> when one of their render or layout
    /// transforms is replaced or changes (for example by an animation), which changes the transform
    /// from the source to the target without raising LayoutUpdated.
    /// </summary>
    public class LanreLixTransformChangedPath
    {
        private static readonly DependencyPropertyDescriptor RenderTransformDescriptor =
            DependencyPropertyDescriptor.FromProperty(UIElement.RenderTransformProperty, typeof(UIElement));
        private static readonly DependencyPropertyDescriptor RenderTransformOriginDescriptor =
            DependencyPropertyDescriptor.FromProperty(UIElement.RenderTransformOriginProperty, typeof(UIElement));
        private static readonly DependencyPropertyDescriptor LayoutTransformDescriptor =
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.LayoutTransformProperty, typeof(FrameworkElement));

        private readonly List<UIElement> _elements = new List<UIElement>();
        private readonly List<Transform> _transforms = new List<Transform>();
        private Visual _target;
        private Visual _ancestor;
        private Visual _source;

        #region publics
        /// <summary>
        /// Raised when a transform on the watched path has changed.
        /// </summary>
        public event EventHandler PathEvent;

        /// <summary>
        /// Watches the path from <paramref name="source"/> to <paramref name="target"/> instead of
        /// the one watched before.
        /// </summary>
        /// <param name="target">the visual the path leads to</param>
        /// <param name="ancestor">the visual where the path turns; null for the common ancestor of
        /// source and target. Its own transforms move both ends alike and are not watched.</param>
        /// <param name="source">the visual the path starts at</param>
        public void RegisterToVisual(Visual target, Visual ancestor, Visual source)
        {
            UnregisterAll();
            if (target == null || source == null)
                return;
            _target = target;
            _ancestor = ancestor;
            _source = source;
            if (ancestor == null)
                ancestor = source.FindCommonVisualAncestor(target) as Visual;
            if (ancestor == null)
                return;
            RegisterPath(source, ancestor);
            RegisterPath(target, ancestor);
        }

        /// <summary>
        /// Stops watching.
        /// </summary>
        public void UnregisterAll()
        {
            foreach (var element in _elements)
            {
                RenderTransformDescriptor.RemoveValueChanged(element, OnTransformPropertyChanged);
                RenderTransformOriginDescriptor.RemoveValueChanged(element, OnTransformPropertyChanged);
                if (element is FrameworkElement)
                    LayoutTransformDescriptor.RemoveValueChanged(element, OnTransformPropertyChanged);
            }
            foreach (var transform in _transforms)
            {
                transform.Changed -= OnTransformChanged;
            }
            _elements.Clear();
            _transforms.Clear();
            _target = _ancestor = _source = null;
        }
        #endregion

        #region privates
        private void RegisterPath(DependencyObject start, Visual ancestor)
        {
            for (var current = start; current != null && current != ancestor; current = VisualTreeHelper.GetParent(current))
            {
                var element = current as UIElement;
                if (element == null)
                    continue;
                _elements.Add(element);
                RenderTransformDescriptor.AddValueChanged(element, OnTransformPropertyChanged);
                RenderTransformOriginDescriptor.AddValueChanged(element, OnTransformPropertyChanged);
                RegisterTransform(element.RenderTransform);
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    LayoutTransformDescriptor.AddValueChanged(element, OnTransformPropertyChanged);
                    RegisterTransform(frameworkElement.LayoutTransform);
                }
            }
        }

        /// <summary>
        /// Frozen transforms (such as the default identity) never change and are skipped.
        /// </summary>
        private void RegisterTransform(Transform transform)
        {
            if (transform == null || transform.IsFrozen)
                return;
            _transforms.Add(transform);
            transform.Changed += OnTransformChanged;
        }

        /// <summary>
        /// A transform was replaced: the path is watched again with the new transform, then reported.
        /// </summary>
        private void OnTransformPropertyChanged(object sender, EventArgs e)
        {
            RegisterToVisual(_target, _ancestor, _source);
            OnTransformChanged(sender, e);
        }

        private void OnTransformChanged(object sender, EventArgs e)
        {
            var handler = PathEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
