using System;
using System.Windows;
using System.Windows.Media;
using FenraNo.Attached;
using FenraNo.CustomControls;

namespace FenraNo
{
    #region Enum

    /// <summary>
    /// All equals Visual | Arrange | Measure (1 + 2 + 4 = 7).
    /// </summary>
    [Flags]
    public enum SiEInvalidateFlags
    {
        /// <summary>
        /// Nothing is invalid
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Rendering is invalid
        /// </summary>
        Visual = 0x1,
        /// <summary>
        /// Arrange is invalid
        /// </summary>
        Arrange = 0x2,
        /// <summary>
        /// Measure is invalid
        /// </summary>
        Measure = 0x4,
        /// <summary>
        /// Measure, Arrange and Rendering are invalid
        /// </summary>
        All = 0x7
    }

    /// <summary>
    /// Names the four corners of a rectangle.
    /// </summary>
    public enum SiERectPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// Chooses whether an arrow connector ends at the inner or the outer rectangle.
    /// </summary>
    public enum SiEConnectorMode
    {
        ArrowInnerRect,
        ArrowOuterRect
    }

    /// <summary>
    /// Defines in which tree the source element is.
    /// </summary>
    public enum EElementBindingSource
    {
        Default,
        Template,
        LogicalTree,
        VisualTree,
        RenderTarget
    }

    /// <summary>
    /// Chooses when an activation happens: normally, when pressed, or when released.
    /// </summary>
    public enum SiEActivationTrigger
    {
        Normal,
        Pressed,
        Released
    }

    /// <summary>
    /// Chooses whether changes are never animated, animated on a user's request, or always
    /// animated.
    /// </summary>
    public enum SiEAnimateOptions
    {
        NoAnimation,
        AnimateByUser,
        Animate
    }

    /// <summary>
    /// A separate SiESliderState exists in FenraNo.CustomControls with different numeric values;
    /// do not treat the two as interchangeable.
    /// </summary>
    public enum SiESliderState
    {
        Started,
        ValueChanged,
        Completed,
        Unknown
    }
    #endregion


    #region Delegates

    /// <summary>
    /// Occurs when an element is enumerated in a tree.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="child">The child.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="branchHandled">True, if the callback handled the branch.</param>
    public delegate void LanreLixEnumElementHandler<TParam>(DependencyObject parent, DependencyObject child, TParam parameter, ref bool branchHandled);

    #endregion
}
