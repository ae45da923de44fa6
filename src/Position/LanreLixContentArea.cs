using System.Windows;
using System.Windows.Media;

namespace FenraNo.Position
{
    /// <summary>
    /// Class to determine the content of visuals
    /// </summary>
    public static class LanreLixContentArea
    {
        #region IsVisualContentArea attached property

        /// <summary>
        /// Identifies the <see cref="IsVisualContentArea"/> attached property.
        /// </summary>
        public static readonly DependencyProperty IsVisualContentAreaProperty = DependencyProperty.RegisterAttached(
            "IsVisualContentArea", typeof(bool), typeof(LanreLixContentArea), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        public static bool GetIsVisualContentArea(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVisualContentAreaProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetIsVisualContentArea(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisualContentAreaProperty, value);
        }
        #endregion

        /// <summary>
        /// Gets the visual content bounds, relative to the target.
        /// </summary>
        public static Rect GetVisualContentBounds(Visual source, Visual target)
        {
            Visual found = source;
            Rect result;

            // The first descendant marked as content area wins; if none is marked, the source
            // itself is measured.
            foreach (DependencyObject child in LanreLixVisualTreeTools.GetChildrenRecursive(source))
            {
                if (GetIsVisualContentArea(child))
                {
                    found = child as Visual;
                    break;
                }
            }
            result = LanreLixWpfTools.GetContentBounds(found);
            // A null target means the bounds are returned relative to the source.
            if (target == null) target = source;
            // TransformToAncestor requires the target to be an ancestor of the found visual;
            // otherwise it throws.
            if (found != target) return found.TransformToAncestor(target).TransformBounds(result);
            else return result;
        }

    }
}
