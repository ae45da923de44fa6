using System;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.ThreadingUI
{
    /// <summary>
    /// The presentation source of a visual tree that is shown through a <see cref="HostVisual"/>
    /// from another thread: it is created on the content thread and connects the root visual to the
    /// host visual's <see cref="VisualTarget"/>, so the content gets Loaded and can be laid out.
    /// </summary>
    public class LanreLixVisualTargetPresentationSource : PresentationSource, IDisposable
    {
        private readonly VisualTarget _visualTarget;
        private bool _isDisposed;
        private Size _desiredSize;

        /// <summary>
        /// Creates the source for a host visual; must be called on the thread that owns the content.
        /// </summary>
        public LanreLixVisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
            IsRootElementMeasureable = true;
            AddSource();
        }

        #region publics
        /// <summary>
        /// The root of the content. Setting it connects it (the content raises Loaded), then measures
        /// it without limits and arranges it at its desired size.
        /// </summary>
        public override Visual RootVisual
        {
            get
            {
                return _visualTarget.RootVisual;
            }
            set
            {
                var oldRoot = _visualTarget.RootVisual;
                _visualTarget.RootVisual = value;
                RootChanged(oldRoot, value);

                var rootElement = value as UIElement;
                if (rootElement != null)
                {
                    rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                    DesiredSize = rootElement.DesiredSize;
                }
                else
                {
                    DesiredSize = new Size();
                }
            }
        }

        /// <summary>
        /// The size the root element wanted at its last measure. It can be read from any thread.
        /// </summary>
        public Size DesiredSize
        {
            get
            {
                lock (_visualTarget)
                    return _desiredSize;
            }
            private set
            {
                lock (_visualTarget)
                    _desiredSize = value;
            }
        }

        /// <summary>
        /// If false, <see cref="Measure"/> does not measure the root element with the frame's size;
        /// the root keeps the size of its own layout, which <see cref="DesiredSize"/> then reports.
        /// </summary>
        public bool IsRootElementMeasureable { get; set; }

        public override bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }

        /// <summary>
        /// Measures the root element with the available size of the hosting frame. Called from the
        /// frame's thread, the measure is queued on the content thread and <see cref="DesiredSize"/>
        /// follows when it has run.
        /// </summary>
        public void Measure(Size availableSize)
        {
            if (_visualTarget.CheckAccess())
                DoMeasure(availableSize);
            else
                _visualTarget.Dispatcher.BeginInvoke(new Action<Size>(DoMeasure), availableSize);
        }

        /// <summary>
        /// Disconnects the root visual (the content raises Unloaded) and releases the visual
        /// target. Called from another thread (the frame's, when the content runs on a given
        /// dispatcher), it is queued on the content thread.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            if (!_visualTarget.CheckAccess())
            {
                _visualTarget.Dispatcher.BeginInvoke(new Action(Dispose));
                return;
            }
            RootVisual = null;
            RemoveSource();
            _visualTarget.Dispose();
            _isDisposed = true;
        }
        #endregion

        #region privates
        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _isDisposed ? null : _visualTarget;
        }

        private void DoMeasure(Size availableSize)
        {
            if (_isDisposed)
                return;
            var rootElement = RootVisual as UIElement;
            if (rootElement == null)
                return;
            var oldSize = rootElement.DesiredSize;
            if (IsRootElementMeasureable)
                rootElement.Measure(availableSize);
            DesiredSize = rootElement.DesiredSize;
            // A measure from outside runs no layout pass; the one queued here raises the content's
            // LayoutUpdated, which passes a new size on to the frame.
            if (DesiredSize != oldSize)
                rootElement.InvalidateArrange();
        }
        #endregion
    }
}
