namespace FenraNo
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Has an padding element to repair the layout
    /// </summary>
    [TemplatePart(Name = "PART_ScrollContentPresenter", Type = typeof(ScrollContentPresenter))]
    public class LanreLixScrollViewerBaseSmallButtons : LanreLixScrollViewerBase
    {
        #region private fields

        /// <summary>
        /// The scrollcontentpresenter part of the template
        /// </summary>
        public ScrollContentPresenter _currentScrollContentPresenter;
        
        #endregion

        #region ctor
        /// <summary>
        /// ctor
        /// </summary>
        static LanreLixScrollViewerBaseSmallButtons()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixScrollViewerBaseSmallButtons), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerBaseSmallButtons)));
        }

        #endregion

        /// <summary>
        /// Gets the RenderSize of the ScrollContent
        /// </summary>
        /// <returns>Size.Empty or the value</returns>
        public Size GetContentRenderSize()
        {
            // Returns Size.Empty until the template has supplied the presenter part.
            var result = Size.Empty;
            if (_currentScrollContentPresenter != null)
            {

                result = _currentScrollContentPresenter.RenderSize;
            }
            return result;
        }

        /// <summary>
        /// Translates Point-Coordinates of sourceelement-space to self-space
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="sourceElement">The ElementX.</param>
        /// <returns>translated Point</returns>
        public Point TranslatePointToContent(Point point, UIElement sourceElement)
        {
            // Returns (0,0) when the presenter or source is missing, the same as a real point at
            // the origin.
            var result = new Point(0, 0);
            if (_currentScrollContentPresenter != null && sourceElement != null)
            {
                // The point is translated in two steps, through this viewer, into the presenter's
                // space, so the scroll offset applied inside the presenter is taken into account.
                var pointInViewer = sourceElement.TranslatePoint(point, this);
                result = this.TranslatePoint(pointInViewer, _currentScrollContentPresenter);
            }
            return result;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The field stays null if the template has no presenter with this name or type.
            _currentScrollContentPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollContentPresenter;
        }
    }
}
