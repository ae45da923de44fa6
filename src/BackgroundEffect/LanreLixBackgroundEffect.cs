/*
 * Clips a target element to the shapes of other visuals, each shape moved into the target's
 * coordinates. Setting Target, ClipSource or ClipGeometry on a source visual creates a
 * LanreLixBackgroundEffectClipHelper for that source. The helper resolves the source shape, which
 * is a geometry, the element's Clip or a rectangle of its RenderSize. It copies that shape with
 * the source-to-target transform and puts the copy into a combiner stored on the target. The
 * combiner is the private ClipHelper, which writes the union of all such copies into the target's
 * Clip, and layout passes, size changes, geometry edits and transform-path events on the source
 * rebuild the copy.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Linq;
using FenraNo.Geometry2D;
using System.Windows.Threading;
using Media = System.Windows.Media;

namespace FenraNo.BackgroundEffect
{
/// <summary>
/// Owns the attached properties that a source visual uses to name its target and describe its
/// shape; every change callback is forwarded to that source's helper.
/// </summary>
public class LanreLixBackgroundEffect
    {
    /// <summary>
    /// Changing the target hands the old value to the helper, which takes the source's shape out of
    /// the old target's clip before adding it to the new one.
    /// </summary>
    public static readonly DependencyProperty TargetProperty =
        DependencyProperty.RegisterAttached("Target",typeof(Media.Visual),typeof(LanreLixBackgroundEffect),
        new FrameworkPropertyMetadata((Media.Visual)null, TargetPropertyChanged));

    /// <summary>
    /// One combiner per target element, shared by every source that names this target; each child
    /// is one source's transformed shape.
    /// </summary>
    private class ClipHelper : LanreLixGeometryCombiner
        {
        private UIElement attachedElement;

        internal ClipHelper (UIElement uie)
            {
            attachedElement = uie;
            Children = new Media.GeometryCollection();
            }

        protected override void OnGeometryChanged()
            {
            // Runs when the set of children changes; with Union, any area covered by at least one
            // source's shape stays visible on the target.
            attachedElement.Clip	= (Media.Geometry)this.GetCombinedGeometry(Media.GeometryCombineMode.Union);
            base.OnGeometryChanged();
            }
        }
    
    public static Media.Visual GetTarget(Media.Visual obj)
        {
        return (Media.Visual)obj.GetValue(TargetProperty);
        }

    public static void SetTarget(Media.Visual obj, Media.Visual value)
        {
        obj.SetValue(TargetProperty, value);
        }

    private static void TargetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        // The old value is cast to UIElement because only elements carry a combiner; a non-element
        // old target leaves nothing to remove.
        LanreLixBackgroundEffectClipHelper.GetClipHelperEnsure ((Media.Visual)sender).TargetChanged (args.OldValue as UIElement);
        }

    /// <summary>
    /// Auto is the default, and it prefers ClipGeometry, then the element's Clip, then its
    /// RenderSize.
    /// </summary>
    public static readonly DependencyProperty ClipSourceProperty =
        DependencyProperty.RegisterAttached("ClipSource",typeof(SiEClipSource),typeof(LanreLixBackgroundEffect),
        new FrameworkPropertyMetadata(SiEClipSource.Auto, ClipSourcePropertyChanged));

    public static SiEClipSource GetClipSource(Media.Visual obj)
        {
        return (SiEClipSource)obj.GetValue(ClipSourceProperty);
        }

    public static void SetClipSource(Media.Visual obj, SiEClipSource value)
        {
        obj.SetValue(ClipSourceProperty, value);
        }

    private static void ClipSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        // false leaves the transform path as it is, because only the shape changed, not the
        // target.
        LanreLixBackgroundEffectClipHelper.GetClipHelperEnsure ((Media.Visual)sender).UpdateClipSource (false);
        }


    public static readonly DependencyProperty ClipGeometryProperty =
        DependencyProperty.RegisterAttached("ClipGeometry",typeof(Media.Geometry),typeof(LanreLixBackgroundEffect),
        new FrameworkPropertyMetadata((Media.Geometry)null, ClipGeometryPropertyChanged));

    public static Media.Geometry GetClipGeometry(Media.Visual obj)
        {
        return (Media.Geometry)obj.GetValue(ClipGeometryProperty);
        }

    public static void SetClipGeometry(Media.Visual obj, Media.Geometry value)
        {
        obj.SetValue(ClipGeometryProperty, value);
        }

    private static void ClipGeometryPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        LanreLixBackgroundEffectClipHelper.GetClipHelperEnsure ((Media.Visual)sender).UpdateClipSource (false);
        }

    /// <summary>
    /// Stored on the target, not on the source; it is filled by GetClipHelperEnsure and has no
    /// change callback.
    /// </summary>
    internal static readonly DependencyProperty ClipHelperProperty =
        DependencyProperty.RegisterAttached("ClipHelper", typeof(LanreLixGeometryCombiner), typeof(LanreLixBackgroundEffect),
        new FrameworkPropertyMetadata((PropertyChangedCallback)null));

    internal static LanreLixGeometryCombiner GetClipHelper (UIElement obj)
        {
        return (LanreLixGeometryCombiner)obj.GetValue(ClipHelperProperty);
        }
    /// <summary>
    /// Assumes any stored helper is a ClipHelper. A different LanreLixGeometryCombiner set on this
    /// property makes the cast throw.
    /// </summary>
    internal static LanreLixGeometryCombiner GetClipHelperEnsure (UIElement obj)
        {
        // Created on first use by a source that resolves its shape against this element as target.
        var result = (ClipHelper)obj.GetValue(ClipHelperProperty);
        if (result == null)
            obj.SetValue (ClipHelperProperty, result = new ClipHelper (obj));
        return result;
        }
    }


/// <summary>
/// Per-source state: remembers the resolved clip source and the transformed copy currently in the
/// target's combiner, so that copy can be swapped out when either the shape or the target changes.
/// </summary>
public class LanreLixBackgroundEffectClipHelper
    {
    /// <summary>
    /// Used to listen for Clip changes on an element, since UIElement has no Clip-changed event.
    /// </summary>
    internal static readonly System.ComponentModel.DependencyPropertyDescriptor ClipDescriptor =
        System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UIElement.ClipProperty, typeof(UIElement));
    /// <summary>
    /// Holds one helper per source visual; GetClipHelperEnsure creates it.
    /// </summary>
    internal static readonly DependencyProperty ClipHelperProperty =
        DependencyProperty.RegisterAttached("ClipHelper", typeof(LanreLixBackgroundEffectClipHelper), typeof(LanreLixBackgroundEffectClipHelper),
        new FrameworkPropertyMetadata((PropertyChangedCallback)ClipHelperPropertyChanged));

    private Media.Visual attachedVisual;
    /// <summary>
    /// The copy currently held in the target's combiner; the exact instance is needed to remove it
    /// again.
    /// </summary>
    private Media.Geometry transformedClipGeometry;
    /// <summary>
    /// The untransformed shape last resolved; rebuilds after moves or path events reuse it.
    /// </summary>
    private Media.Geometry sourceClipGeometry;
    /// <summary>
    /// Last resolved value: a boxed Size, a Geometry or null. An equal new value is ignored, so
    /// repeated updates do nothing.
    /// </summary>
    private object lastClipSource;
    /// <summary>
    /// Where the source's (0,0) landed in target coordinates at the last rebuild; LayoutUpdated
    /// compares against it.
    /// </summary>
    private Point lastOrigin;
    private System.Collections.Specialized.BitVector32 flags;
    private LanreLixTransformChangedPath transformPath;
    /// <summary>
    /// The values are bit masks for the BitVector32 indexer, so each must be a single distinct bit.
    /// </summary>
    private enum EFlags
        {
        SizeChanged = 0x1,
        Hooked = 0x2
        }


    internal LanreLixBackgroundEffectClipHelper (Media.Visual attachedObj)
        {
        attachedVisual = attachedObj;
        var uie = attachedObj as UIElement;
        if (uie != null)
            {
            // Hooks at once, so a source that is not yet loaded, or is not a FrameworkElement,
            // still follows layout and Clip changes; the Hooked flag keeps the later Loaded call
            // from subscribing twice.
            HookElement (uie, true);
            var fe = uie as FrameworkElement;
            if (fe != null)
                {
                fe.Loaded += attachedVisual_Loaded;
                fe.Unloaded += attachedVisual_Unloaded;
                }
            }
        }

    /// <summary>
    /// WPF holds the element's LayoutUpdated and Clip handlers, and the transform path, for as long
    /// as they are attached. They are attached while the element is loaded and detached when it
    /// leaves the tree, so the element and this helper can be collected.
    /// </summary>
    private void HookElement (UIElement uie, bool hook)
        {
        // Returns when already in the wanted state, so repeated Loaded or Unloaded calls never add
        // or remove a handler twice.
        if (GetFlag (EFlags.Hooked) == hook)
            return;
        SetFlag (EFlags.Hooked, hook);
        if (hook)
            {
            uie.LayoutUpdated += attachedVisual_LayoutUpdated;
            ClipDescriptor.AddValueChanged(uie, ClipPropertyChanged);
            }
        else
            {
            uie.LayoutUpdated -= attachedVisual_LayoutUpdated;
            ClipDescriptor.RemoveValueChanged(uie, ClipPropertyChanged);
            }
        }
    private void attachedVisual_Loaded(object sender, RoutedEventArgs e)
        {
        HookElement ((UIElement)sender, true);
        // Catches up with a clip change missed while unloaded and registers the path again.
        UpdateClipSource (true);
        }
    private void attachedVisual_Unloaded(object sender, RoutedEventArgs e)
        {
        HookElement ((UIElement)sender, false);
        // The path is unregistered but kept, so Loaded can register it again.
        if (transformPath != null)
            transformPath.UnregisterAll();
        }

    private void ClipPropertyChanged(object sender, EventArgs args)
        {
        UpdateClipSource (false);
        }
    private void attachedVisual_LayoutUpdated(object sender, EventArgs e)
        {
        var targetV = GetTarget();
        if (targetV == null)
            return;
        // Null when the two visuals share no ancestor, or when the transform is not an affine
        // Transform; then nothing is rebuilt.
        var trans = TransformToVisual (targetV);
        if (trans == null)
            return;
        var newPoint = trans.Transform (new Point());

        // Example: at the last rebuild the source sat at (50,30) in the target. A layout pass that
        // moves it to (60,30) gives a new origin and rebuilds, while a pass that leaves it at
        // (50,30) does nothing.
        if (newPoint != lastOrigin)
           UpdateClipGeometry (sourceClipGeometry, trans);
        }

    internal static LanreLixBackgroundEffectClipHelper GetClipHelper (Media.Visual obj)
        {
        return (LanreLixBackgroundEffectClipHelper)obj.GetValue(ClipHelperProperty);
        }
    internal static LanreLixBackgroundEffectClipHelper GetClipHelperEnsure (Media.Visual obj)
        {
        var result = (LanreLixBackgroundEffectClipHelper)obj.GetValue(ClipHelperProperty);
        if (result == null)
            {
            result = new LanreLixBackgroundEffectClipHelper (obj);
            SetClipHelper (obj, result);
            }
        return result;
        }
    internal static void SetClipHelper (Media.Visual obj, LanreLixBackgroundEffectClipHelper value)
        {
        obj.SetValue (ClipHelperProperty, value);
        }
    private static void ClipHelperPropertyChanged (DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }
    private bool GetFlag (EFlags flag)
        {
        return flags[(int)flag];
        }
    private void SetFlag (EFlags flag, bool value)
        {
        flags[(int)flag] = value;
        }

    internal void UpdateClipSource(bool updateTransformPath)
        {
        // Each branch hands one value to the object overload, which drops it when it equals the
        // last one.
        switch (LanreLixBackgroundEffect.GetClipSource (attachedVisual))
            {
            case SiEClipSource.Auto:
                // In Auto, an explicit ClipGeometry wins, then a non-null Clip on the element,
                // then its RenderSize; a source that is a plain Visual falls back to its visual
                // clip.
                var geometry = LanreLixBackgroundEffect.GetClipGeometry (attachedVisual);
                if (geometry != null)
                    {
                    UpdateClipSource (geometry);
                    break;
                    }
                var uie = attachedVisual as UIElement;
                if (uie != null)
                    {
                    Media.Geometry clip;
                    if ((clip = uie.Clip) != null)
                        {
                        UpdateClipSource (clip);
                        break;
                        }
                    if (lastClipSource is Size && lastClipSource.Equals(uie.RenderSize))
                        break;
                    UpdateClipSource(uie.RenderSize);
                    break;
                    }
                UpdateClipSource (VisualTreeHelper.GetClip (attachedVisual));
                break;
            case SiEClipSource.EffectClip:
                UpdateClipSource (LanreLixBackgroundEffect.GetClipGeometry (attachedVisual));
                break;
            case SiEClipSource.ClipProperty:
                var clipElement = attachedVisual as UIElement;
                // A source that is not an element has no Clip property, so it resolves to null.
                UpdateClipSource (clipElement != null ? clipElement.Clip : null);
                break;
            case SiEClipSource.RenderSize:
                var sizeElement = attachedVisual as UIElement;
                if (sizeElement == null)
                    {
                    UpdateClipSource (null);
                    break;
                    }
                if (lastClipSource is Size && lastClipSource.Equals(sizeElement.RenderSize))
                    break;
                UpdateClipSource (sizeElement.RenderSize);
                break;
            case SiEClipSource.VisualClip:
                UpdateClipSource (VisualTreeHelper.GetClip (attachedVisual));
                break;
            }
        // Loaded and TargetChanged pass true, because there the tree membership or the target may
        // have changed.
        if (updateTransformPath)
            UpdateTransformPath();
        }
    /// <summary>
    /// Moves the source's shape out of the old target's clip into the new target's, also when the
    /// clip source itself is unchanged.
    /// </summary>
    internal void TargetChanged (UIElement oldTarget)
        {
        // The old target's combiner must lose this source's copy first; otherwise the old target
        // keeps clipping to it.
        var oldClipHelper = oldTarget != null ? LanreLixBackgroundEffect.GetClipHelper (oldTarget) : null;
        if (oldClipHelper != null && transformedClipGeometry != null)
            oldClipHelper.Children.Remove (transformedClipGeometry);
        // Clearing the reference keeps UpdateClipGeometry from trying to remove it from the new
        // target's combiner; the stored source shape is then re-added there with a fresh
        // transform.
        transformedClipGeometry = null;
        if (sourceClipGeometry != null)
            UpdateClipGeometry (sourceClipGeometry, null);
        // When the resolved source is unchanged, the inner update returns early, so this call
        // mainly registers the transform path for the new target.
        UpdateClipSource (true);
        }
    private void UpdateClipSource (object clipSource)
        {
        // Boxed Size values compare by value and geometries by reference, so the same Geometry
        // instance set again is ignored; its edits arrive through Changed instead.
        if (Object.Equals (clipSource, lastClipSource))
            return;

        // Unhooks the previous geometry; a frozen one was never hooked.
        var changable = lastClipSource as Freezable;
        if (changable != null && !changable.IsFrozen)
            changable.Changed -= ClipSource_Changed;

        lastClipSource = clipSource;
        if (clipSource is Size)
            {
            // Example: a 200x100 RenderSize gives the rectangle (0,0,200,100) in the source's own
            // coordinates, which UpdateClipGeometry then moves into the target.
            UpdateClipGeometry (new Media.RectangleGeometry (new Rect ((Size)clipSource)), null);

            // SizeChanged is subscribed once, and only for FrameworkElements; later size changes
            // then come in as new Size values.
            if (!GetFlag (EFlags.SizeChanged) && attachedVisual is FrameworkElement)
                {
                ((FrameworkElement)attachedVisual).SizeChanged += LanreLixBackgroundEffectClipHelper_SizeChanged;
                SetFlag (EFlags.SizeChanged, true);
                }
            }
        else
            {
            // Any non-Size source drops the SizeChanged hook; the flag is set only for
            // FrameworkElements, so the cast holds.
            if (GetFlag (EFlags.SizeChanged))
                {
                ((FrameworkElement)attachedVisual).SizeChanged -= LanreLixBackgroundEffectClipHelper_SizeChanged;
                SetFlag (EFlags.SizeChanged, false);
                }
            if (clipSource is Media.Geometry)
                {
                var geometry = (Media.Geometry)clipSource;
                // Edits to the source geometry are followed through its Changed event; a frozen
                // geometry never changes and has none. The handler is removed again when the
                // source is replaced.
                if (!geometry.IsFrozen)
                    geometry.Changed += ClipSource_Changed;
                UpdateClipGeometry (geometry, null);
                }
            }
        }

    private void LanreLixBackgroundEffectClipHelper_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        // Goes through the object overload, so an equal size is dropped and a new rectangle is
        // made only on a real change.
        UpdateClipSource(e.NewSize);
        }
    private void ClipSource_Changed(object sender, EventArgs e)
        {
        // sender is the edited source geometry; it is cloned again with the current transform.
        UpdateClipGeometry (sender as Media.Geometry, null);
        }


    private void UpdateClipGeometry(Media.Geometry geometry, Media.Transform trans)
        {
        // Stored even when there is no target, so TargetChanged can place it later.
        sourceClipGeometry = geometry;
        var targetVisual = GetTarget();
        if (targetVisual == null)
            return;
            
        if (geometry != null)
            {
            if (trans == null)
                trans = TransformToVisual (targetVisual);
            if (trans != null)
                {
                // The clone gets the extra transform, not the source, so the source's own
                // Transform is never altered and later edits still raise Changed on the original.
                geometry = geometry.CloneCurrentValue();
                var oldTransform = geometry.Transform;
                if (oldTransform != null)
                    {
                    // The geometry's own transform is applied first, then source-to-target.
                    // Example: a ScaleTransform of 2 and a source-to-target translation of (50,30)
                    // take point (10,10) to (20,20), then to (70,50).
                    var transGroup = new Media.TransformGroup();
                    transGroup.Children.Add (oldTransform);
                    transGroup.Children.Add (trans);
                    geometry.Transform = transGroup;
                    }
                else
                    geometry.Transform = trans;
                lastOrigin = trans.Transform (new Point());
                }
            else
                lastOrigin = new Point();
            }
        // Swaps this source's old copy for the new one in the target's combiner; a null geometry
        // only removes the old copy.
        var clipHelper = LanreLixBackgroundEffect.GetClipHelperEnsure (targetVisual);
        var children = clipHelper.Children;
        // The removal and the add are bracketed by BeginInit and EndInit, with EndInit in finally
        // so it also runs if a step throws.
        clipHelper.BeginInit();
        try 
            {
            if (transformedClipGeometry != null)
                children.Remove (transformedClipGeometry);
            transformedClipGeometry = geometry;
            if (geometry != null)
                children.Add (geometry);
            }
        finally
            {
            clipHelper.EndInit();
            }        
        }


    private UIElement GetTarget()
        {
        return LanreLixBackgroundEffect.GetTarget (attachedVisual) as UIElement;
        }


    /// <summary>
    /// With no target the path is only unregistered; the instance and its handler are kept for
    /// reuse.
    /// </summary>
    private void UpdateTransformPath()
        {
        var targetVisual = GetTarget();
        if (targetVisual == null)
            {
            if (transformPath != null)
                transformPath.UnregisterAll();
            return;
            }
        if (transformPath == null)
            {
            transformPath = new LanreLixTransformChangedPath();
            transformPath.PathEvent += transformPath_PathEvent;
            }
        // Registers the path for the target and the source visual; its PathEvent rebuilds the copy
        // from the stored source shape.
        transformPath.RegisterToVisual (targetVisual, null, attachedVisual);
        }
    private void transformPath_PathEvent(object sender, EventArgs e)
        {
        UpdateClipGeometry (sourceClipGeometry, null);
        }

    private Media.Transform TransformToVisual(Media.Visual another)
        {
        // The ancestor check guards TransformToVisual, which throws when the two visuals share no
        // ancestor.
        return attachedVisual.FindCommonVisualAncestor (another) != null ? attachedVisual.TransformToVisual (another) as Media.Transform : null;
        }
    }

}
