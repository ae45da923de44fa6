/*
 * Fades the horizontal edges of a scroll viewer while content extends past them. OnApplyTemplate
 * looks up the edge controls, the mask target and the mask element by their template part names.
 * OnScrollChanged then recomputes, from the scroll extent, viewport and offset, which sides have
 * hidden content. It switches each edge control's visual state to match, and sets or clears an
 * opacity mask on the target element.
 */
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Das jeweilige horizontale Ende eines LanreLixScrollViewerBase wird mit einem linearen Farbverlauf von der Hintergrundfarbe zu 
    /// "Transparent" (=farblose Transparenz) weichgezeichnet, wenn mehr Inhalt vorhanden ist, als angezeigt werden kann.
    /// Die müssen von <see cref="LanreLixScrollViewerBase"/> abgeleitten werden (siehe: Generic.xaml), weil <see cref="LanreLixScrollViewerBase"/> sonst nicht funktioniert.
    /// Die Anweisungen um "LeftGradient", "RightGradient", "ScrollPresenter", usw... arbeiten.
    /// Man kann verschiedene Editionen per Style definieren. 
    /// </summary>
    public abstract class LanreLixScrollViewerBase : ScrollViewer
    {
        /// <summary>
        /// Runs once per type before first use, so every instance resolves its default style by the
        /// LanreLixScrollViewerBase key rather than by the concrete derived type.
        /// </summary>
        static LanreLixScrollViewerBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixScrollViewerBase), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerBase)));
        }

        /// <summary>
        /// Each of these fields is null when the applied template lacks the matching named part;
        /// every later use checks for null first.
        /// </summary>
        private Control _leftGradient;
        private Control _rightGradient;
        private FrameworkElement _gradientTarget;
        /// <summary>
        /// Created only when the template has a "ScrollPresenterMask" element; that element is
        /// rendered through the cache brush and used as the target's opacity mask.
        /// </summary>
        protected BitmapCacheBrush _gradientMaskBrush;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.ApplyTemplate();
            _leftGradient = this.Template.FindName("LeftGradient", this) as Control;
            _rightGradient = this.Template.FindName("RightGradient", this) as Control;
            if (_leftGradient != null)
            {
                _leftGradient.ApplyTemplate();
                // Both edges start inactive; OnScrollChanged activates them once scroll values are
                // known.
                VisualStateManager.GoToState(_leftGradient, "GradientInactive", true);
            }
            if (_rightGradient != null)
            {
                _rightGradient.ApplyTemplate();
                VisualStateManager.GoToState(_rightGradient, "GradientInactive", true);
            }

            _gradientTarget = this.Template.FindName("ScrollPresenterMaskTarget", this) as FrameworkElement;
            FrameworkElement maskFromTemplate = this.Template.FindName("ScrollPresenterMask", this) as FrameworkElement;
            if (maskFromTemplate != null)
            {
                _gradientMaskBrush = new BitmapCacheBrush();
                _gradientMaskBrush.Target = maskFromTemplate;
            }
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            bool leftGradient = false;
            bool rightGradient = false;

            // No edge is faded when all content fits. Example: extent 500, viewport 200, offset 0
            // gives left false, and right true because 500 - 0 > 200. At offset 300, left is true
            // and right is false because 500 - 300 = 200 is not greater than 200.
            if (e.ViewportWidth < e.ExtentWidth)
            {
                if (e.HorizontalOffset > 0)
                {
                    leftGradient = true;
                }
                if ((e.ExtentWidth - e.HorizontalOffset) > e.ViewportWidth)
                {
                    rightGradient = true;
                }
            }

            if (_gradientTarget != null && _gradientMaskBrush != null)
            {
                // The mask is only applied when both edge controls exist and at least one side is
                // faded; otherwise it is removed so the content is drawn unmasked.
                if (_leftGradient != null && _rightGradient != null && (rightGradient || leftGradient))
                {
                    _gradientTarget.OpacityMask = _gradientMaskBrush;
                }
                else
                {
                    _gradientTarget.OpacityMask = null;
                }
            }

            if (_leftGradient != null)
            {
                // The template is applied before switching states, so the state groups defined in
                // the edge control's template can be found.
                _leftGradient.ApplyTemplate();
                VisualStateManager.GoToState(_leftGradient, (leftGradient ? "GradientActive" : "GradientInactive"), true);
            }
            if (_rightGradient != null)
            {
                _rightGradient.ApplyTemplate();
                VisualStateManager.GoToState(_rightGradient, (rightGradient ? "GradientActive" : "GradientInactive"), true);
            }
        }
    }
}
