using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FenraNo.Attached;
using FenraNo.CustomControls;

namespace FenraNo.BackgroundEffect
{
    #region Enum

    /// <summary>
    /// Defines in which visual tree the source element is.
    /// </summary>
    public enum EVisualBindingSource
    {
        /// <summary>
        /// Same members as EElementBindingSource in the FenraNo namespace, but a separate type.
        /// </summary>
        Default,
        Template,
        LogicalTree,
        VisualTree,
        RenderTarget
    }

    /// <summary>
    /// How the clip could be retrieved by a background effect.
    /// </summary>
    public enum SiEClipSource
    {
        /// <summary>
        /// Default, let it decide
        /// </summary>
        Auto,
        /// <summary>
        /// The clip produced by the background effect.
        /// </summary>
        EffectClip,
        /// <summary>
        /// The clip is taken from the element's Clip property.
        /// </summary>
        ClipProperty,
        /// <summary>
        /// The clip is built from the element's render size.
        /// </summary>
        RenderSize,
        /// <summary>
        /// The clip is taken from the visual clip.
        /// </summary>
        VisualClip
    }

    /// <summary>
    /// Specifies how the effect renders the element's background canvas.
    /// </summary>
    public enum LanreLixRenderTargetOptions
    {
        /// <summary>
        /// Nothing is captured, i.e. the target can be rendered but not captured
        /// </summary>
        RenderNone,
        /// <summary>
        /// The target is captured only when it is clipped ("lazy-rendering"). 
        /// </summary>
        RenderOnlyOnClip,
        /// <summary>
        /// The target is always rendered.
        /// </summary>
        RenderEver
    }

    /// <summary>
    /// Decides how to paint the brush
    /// </summary>
    public enum SiERenderBrushType
    {
        /// <summary>
        /// Renders a 'snapshot' of the element that uses this as a background effect
        /// </summary>
        VisualBrush,
        /// <summary>
        /// Renders from the bitmap cache of the element that uses this as a background effect.
        /// </summary>
        BitmapCacheBrush
    }
    #endregion
}
