using System;
using System.ComponentModel;
using System.Windows.Media;

namespace FenraNo.Geometry2D
{
    /// <summary>
    /// Combines the geometries of its <see cref="Children"/> into one geometry and calls
    /// <see cref="OnGeometryChanged"/> whenever the children, or any of them, change. Between
    /// <see cref="BeginInit"/> and <see cref="EndInit"/> changes are only noted, and EndInit reports
    /// them once.
    /// </summary>
    public class LanreLixGeometryCombiner : ISupportInitialize
    {
        private GeometryCollection _children;
        private int _initCount;
        private bool _isChangedInInit;

        #region publics
        /// <summary>
        /// The geometries to combine. Replacing the collection counts as a change.
        /// </summary>
        public GeometryCollection Children
        {
            get
            {
                return _children;
            }
            set
            {
                if (_children == value)
                    return;
                if (_children != null)
                    _children.Changed -= OnChildrenChanged;
                _children = value;
                if (_children != null)
                    _children.Changed += OnChildrenChanged;
                NotifyGeometryChanged();
            }
        }

        /// <summary>
        /// Folds the children in order with <paramref name="mode"/>: one child is returned as it is,
        /// none gives <see cref="Geometry.Empty"/>.
        /// </summary>
        public Geometry GetCombinedGeometry(GeometryCombineMode mode)
        {
            Geometry result = null;
            if (_children != null)
            {
                foreach (var geometry in _children)
                {
                    result = result == null ? geometry : Geometry.Combine(result, geometry, mode, null);
                }
            }
            return result ?? Geometry.Empty;
        }

        /// <summary>
        /// Starts a batch of changes; calls can be nested.
        /// </summary>
        public void BeginInit()
        {
            _initCount++;
        }

        /// <summary>
        /// Ends a batch of changes and reports them once, when the outermost batch ends.
        /// </summary>
        public void EndInit()
        {
            if (_initCount > 0 && --_initCount == 0 && _isChangedInInit)
            {
                _isChangedInInit = false;
                OnGeometryChanged();
            }
        }
        #endregion

        #region privates
        /// <summary>
        /// Called when the combined geometry has changed.
        /// </summary>
        protected virtual void OnGeometryChanged()
        {
        }

        private void OnChildrenChanged(object sender, EventArgs e)
        {
            NotifyGeometryChanged();
        }

        private void NotifyGeometryChanged()
        {
            if (_initCount > 0)
                _isChangedInInit = true;
            else
                OnGeometryChanged();
        }
        #endregion
    }
}
