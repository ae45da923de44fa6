using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FenraNo.CustomControls;

namespace FenraNo.Manager
{
    /// <summary>
    /// Defines a manager class that manages <see cref="LanreLixFeatureHint"/> controls.
    /// </summary>
    public class LanreLixFeatureHintManager
    {
        private static LanreLixFeatureHintManager _instance;

        /// <summary>
        /// Gets the one and only instance of this manager class.
        /// </summary>
        public static LanreLixFeatureHintManager Instance 
        {
            // Created on first access. The constructor is private, so this property is the only
            // way to reach the manager.
            get { return _instance ?? (_instance = new LanreLixFeatureHintManager()); }
        }


        #region Attached properties
        
        #region public static readonly DependencyProperty HintIdProperty
        /// <summary>
        /// Dependency property for attached field Id property.
        /// </summary>
        public static readonly DependencyProperty HintIdProperty =
            DependencyProperty.RegisterAttached("HintId", typeof(string), typeof(LanreLixFeatureHintManager),
                new FrameworkPropertyMetadata(string.Empty, OnHintIdChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> Id property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static string GetHintId(DependencyObject obj)
        {
            return (string) obj.GetValue(HintIdProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> Id property.
        /// </summary>
        public static void SetHintId(DependencyObject obj, string value)
        {
            obj.SetValue(HintIdProperty, value);
        }

        private static void OnHintIdChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var id = e.NewValue?.ToString();
            if (id == null) return;

            // Only framework elements get a hint. Other dependency objects are ignored.
            if (sender is FrameworkElement owner)
            {
                // May create and register the hint. Returns null when the id has neither header
                // nor text, or when a CreateFeatureHint handler redirected it to another id (that
                // id is then applied by a nested call).
                var hint = Instance.GetHintFromId(id, owner);
                if (hint == null) return;

                // Every attached value is copied here because its own change callback may have run
                // before HintId was set. Values never set still give their registered defaults:
                // Left, NaN width and height, zero offsets, 120 image size, Default style.
                hint.PlacementTarget = owner;

                // set hint connector direction
                var connectorDirection = owner.GetValue(ConnectorDirectionProperty);
                if (connectorDirection != null)
                {
                    hint.ConnectorDirection = (SiEConnectorDirection) connectorDirection;
                }

                // set hint popup width
                var width = owner.GetValue(PopupWidthProperty);
                if (width != null)
                {
                    hint.Width = (double) width;
                }

                // set hint popup height
                var height = owner.GetValue(PopupHeightProperty);
                if (height != null)
                {
                    hint.Height = (double) height;
                }

                // set hint connector offset
                var connectorOffset = owner.GetValue(ConnectorOffsetProperty);
                if (connectorOffset != null)
                {
                    hint.ConnectorOffset = (double) connectorOffset;
                }

                // set hint popup offset
                var popupOffset = owner.GetValue(PopupOffsetProperty);
                if (popupOffset != null)
                {
                    hint.PopupOffset = (double)popupOffset;
                }

                // set hint image width
                var imageWidth = owner.GetValue(ImageWidthProperty);
                if (imageWidth != null)
                {
                    hint.ImageWidth = (double)imageWidth;
                }

                // set hint image height
                var imageHeight = owner.GetValue(ImageHeightProperty);
                if (imageHeight != null)
                {
                    hint.ImageHeight = (double)imageHeight;
                }

                // set hint style pattern
                var stylePattern = owner.GetValue(StylePatternProperty);
                if (stylePattern != null)
                {
                    hint.StylePattern = (SiEFeatureHintStylePattern)stylePattern;
                }

                // Runs last so OpenFeatureHint handlers see a fully configured hint.
                Instance.SetActivationState(hint);
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty ConnectorDirectionProperty
        /// <summary>
        /// Dependency property for attached field ConnectorDirection property.
        /// </summary>
        public static readonly DependencyProperty ConnectorDirectionProperty =
            DependencyProperty.RegisterAttached("ConnectorDirection", typeof(SiEConnectorDirection),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(SiEConnectorDirection.Left,
                    OnConnectorDirectionChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> ConnectorDirection property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static SiEConnectorDirection GetConnectorDirection(DependencyObject obj)
        {
            return (SiEConnectorDirection) obj.GetValue(ConnectorDirectionProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> ConnectorDirection property.
        /// </summary>
        public static void SetConnectorDirection(DependencyObject obj, SiEConnectorDirection value)
        {
            obj.SetValue(ConnectorDirectionProperty, value);
        }

        /// <summary>
        /// Pushes a change made after the hint exists. The lookup uses the default creation flag,
        /// so it can also create and register a hint for the owner's id.
        /// </summary>
        private static void OnConnectorDirectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.ConnectorDirection = (SiEConnectorDirection)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty PopupWidthProperty
        /// <summary>
        /// Dependency property for attached field PopupWidth property.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.RegisterAttached("PopupWidth", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(double.NaN,
                    OnPopupWidthChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> PopupWidth property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetPopupWidth(DependencyObject obj)
        {
            return (double) obj.GetValue(PopupWidthProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> PopupWidth property.
        /// </summary>
        public static void SetPopupWidth(DependencyObject obj, double value)
        {
            obj.SetValue(PopupWidthProperty, value);
        }

        private static void OnPopupWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        // A NaN value, which is the default, is passed on to the hint unchanged.
                        hint.Width = (double)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty PopupHeightProperty
        /// <summary>
        /// Dependency property for attached field PopupHeight property.
        /// </summary>
        public static readonly DependencyProperty PopupHeightProperty =
            DependencyProperty.RegisterAttached("PopupHeight", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(double.NaN,
                    OnPopupHeightChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> PopupHeight property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetPopupHeight(DependencyObject obj)
        {
            return (double) obj.GetValue(PopupHeightProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> PopupHeight property.
        /// </summary>
        public static void SetPopupHeight(DependencyObject obj, double value)
        {
            obj.SetValue(PopupHeightProperty, value);
        }

        private static void OnPopupHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.Height = (double)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty ConnectorOffsetProperty
        /// <summary>
        /// Dependency property for attached field ConnectorOffset property.
        /// </summary>
        public static readonly DependencyProperty ConnectorOffsetProperty =
            DependencyProperty.RegisterAttached("ConnectorOffset", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(0D,
                    OnConnectorOffsetChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> ConnectorOffset property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetConnectorOffset(DependencyObject obj)
        {
            return (double) obj.GetValue(ConnectorOffsetProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> ConnectorOffset property.
        /// </summary>
        public static void SetConnectorOffset(DependencyObject obj, double value)
        {
            obj.SetValue(ConnectorOffsetProperty, value);
        }

        private static void OnConnectorOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.ConnectorOffset = (double)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty PopupOffsetProperty
        /// <summary>
        /// Dependency property for attached field PopupOffset property.
        /// </summary>
        public static readonly DependencyProperty PopupOffsetProperty =
            DependencyProperty.RegisterAttached("PopupOffset", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(0D,
                    OnPopupOffsetChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> PopupOffset property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetPopupOffset(DependencyObject obj)
        {
            return (double) obj.GetValue(PopupOffsetProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> PopupOffset property.
        /// </summary>
        public static void SetPopupOffset(DependencyObject obj, double value)
        {
            obj.SetValue(PopupOffsetProperty, value);
        }

        private static void OnPopupOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.PopupOffset = (double) e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty ImageWidthProperty
        /// <summary>
        /// Dependency property for attached field ImageWidth property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.RegisterAttached("ImageWidth", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(120D,
                    OnImageWidthChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> ImageWidth property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetImageWidth(DependencyObject obj)
        {
            return (double) obj.GetValue(ImageWidthProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> ImageWidth property.
        /// </summary>
        public static void SetImageWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ImageWidthProperty, value);
        }

        private static void OnImageWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.ImageWidth = (double) e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty ImageHeightProperty
        /// <summary>
        /// Dependency property for attached field ImageHeight property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.RegisterAttached("ImageHeight", typeof(double),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(120D,
                    OnImageHeightChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> ImageHeight property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static double GetImageHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageHeightProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> ImageHeight property.
        /// </summary>
        public static void SetImageHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ImageHeightProperty, value);
        }

        private static void OnImageHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.ImageHeight = (double)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #region public static readonly DependencyProperty StylePatternProperty
        /// <summary>
        /// Dependency property for attached field StylePattern property.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.RegisterAttached("StylePattern", typeof(SiEFeatureHintStylePattern),
                typeof(LanreLixFeatureHintManager), new FrameworkPropertyMetadata(SiEFeatureHintStylePattern.Default,
                    OnStylePatternChanged));
        /// <summary>
        /// Getter for the attached <see cref="LanreLixFeatureHint"/> StylePattern property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static SiEFeatureHintStylePattern GetStylePattern(DependencyObject obj)
        {
            return (SiEFeatureHintStylePattern)obj.GetValue(StylePatternProperty);
        }
        /// <summary>
        /// Setter method for the attached <see cref="LanreLixFeatureHint"/> StylePattern property.
        /// </summary>
        public static void SetStylePattern(DependencyObject obj, SiEFeatureHintStylePattern value)
        {
            obj.SetValue(StylePatternProperty, value);
        }

        private static void OnStylePatternChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DependencyObject owner)
            {
                var hintId = owner.GetValue(HintIdProperty) as string;
                if (hintId != null)
                {
                    var hint = Instance.GetHintFromId(hintId, owner);
                    if (hint != null)
                    {
                        hint.StylePattern = (SiEFeatureHintStylePattern)e.NewValue;
                    }
                }
            }
        }
        #endregion /* RegionId */

        #endregion

        /// <summary>
        /// Gets all hints that are currently visible.
        /// </summary>
        private Dictionary<string, LanreLixFeatureHint> _hints = new Dictionary<string, LanreLixFeatureHint>();

        /// <summary>
        /// The topmost feature hint currently shown.
        /// </summary>
        private string _topmostId = null;

        private LanreLixFeatureHintManager()
        {
        }

        /// <summary>
        /// Occurs when a feature hint is to be opened.
        /// </summary>
        public event EventHandler OpenFeatureHint;
        /// <summary>
        /// Occurs when a feature hint is to be closed.
        /// </summary>
        public event EventHandler CloseFeatureHint;
        /// <summary>
        /// Occurs when a feature hint is to be created.
        /// </summary>
        public event EventHandler CreateFeatureHint;


        /// <summary>
        /// Closes a <see cref="LanreLixFeatureHint"/> control.
        /// </summary>
        public void CloseHint(string id)
        {
            // Lookup only; it never creates a hint. Unknown ids, and ids stored with a null entry,
            // do nothing.
            var hint = GetHintFromId(id, null, false);
            hint?.CloseHint();
        }

        /// <summary>
        /// Closes all visible <see cref="LanreLixFeatureHint"/> controls.
        /// </summary>
        public void CloseAllVisibleHints()
        {
            // Snapshot first, because closing a hint can raise Close, whose handler removes the
            // entry from _hints while this loop runs.
            var visibleHints = _hints.Values.Where(h => h?.IsVisible == true).ToList();
            foreach (var hint in visibleHints)
            {
                hint.CloseHint();
            }
        }

        /// <summary>
        /// Sets the specified hint to topmost.
        /// </summary>
        /// <param name="hint">The hint to set to topmost.</param>
        public void BringHintToFront(LanreLixFeatureHint hint)
        {
            // Nothing to do when the hint is already topmost.
            if (hint.ID != _topmostId)
            {
                // Null entries are ids that had no header or text. Visibility is reset only when
                // another known hint overlaps this one. The topmost id is updated either way.
                if (_hints.Values.Any(h => h != null && h != hint && h.IntersectsWith(hint)))
                {
                    hint.ResetPopupVisibility();
                }

                _topmostId = hint.ID;
            }
        }

        /// <summary>
        /// Gets the <see cref="LanreLixFeatureHint"/> for the specified id if currently shown.
        /// </summary>
        private LanreLixFeatureHint GetHintFromId(string id, DependencyObject owner, bool createIfNotOpen = true)
        {
            LanreLixFeatureHint result = null;
            // A key may map to null. In that case null is returned and no new attempt to create
            // the hint is made.
            if (!_hints.ContainsKey(id))
            {
                // no related hint is currently shown
                if (createIfNotOpen)
                {
                    result = new LanreLixFeatureHint();
                    result.ID = id;

                    // raise event for dynamic hint creation
                    CreateFeatureHint?.Invoke(result, new EventArgs());

                    // A CreateFeatureHint handler can redirect the lookup by changing ID. The
                    // owner's HintId is then rewritten to the new id, which re-enters
                    // OnHintIdChanged for it. This call registers nothing and returns null, so the
                    // outer caller stops. Without an owner, nothing is rewritten.
                    if (result.ID != id)
                    {
                        // hint was created and found successful
                        id = result.ID;
                        owner?.SetValue(HintIdProperty, id);
                        result = null;
                    }
                    else
                    {
                        // get productId and overwrite only if not null
                        var productIndex = id.IndexOf("_ePROD_");
                        // Text before "_ePROD_" is the fallback key. For "Save_ePROD_Pro",
                        // IDS_Hint_Save_ePROD_Pro_Header is tried first, then
                        // IDS_Hint_Save_Header. Without the marker, both lookups use the same id.
                        var productId = productIndex >= 0 ? id.Substring(0, productIndex) : id;
                        // The id-specific translation wins. A null result falls back to the
                        // product translation.
                        result.Header = LanreLixLanguageManager.TranslateString(
                            $"IDS_Hint_{id}_Header", null) ?? LanreLixLanguageManager.TranslateString(
                            $"IDS_Hint_{productId}_Header", null);
                        result.Text = LanreLixLanguageManager.TranslateString(
                            $"IDS_Hint_{id}_Text", null) ?? LanreLixLanguageManager.TranslateString($"IDS_Hint_{productId}_Text", null);

                        // A hint with neither header nor text is not shown. Null is still stored
                        // under the id below, so later lookups return null without translating
                        // again.
                        if (result.Header == null && result.Text == null)
                        {
                            result = null;
                        }
                        else
                        {
                            // A missing resource and a resource that is not an ImageBrush both
                            // give null, which moves the lookup on to the product image.
                            result.Image = Application.Current.TryFindResource($"IDI_Hint_{id}") as ImageBrush ??
                                           Application.Current.TryFindResource(
                                               $"IDI_Hint_{productId}") as ImageBrush;
                            // Only hints registered with content are wired to Close, which is what
                            // removes them from _hints.
                            result.Close += Hint_OnClose;
                        }

                        _hints.Add(id, result);
                    }
                }
            }
            else
            {
                result = _hints[id];
            }

            return result;
        }

        /// <summary>
        /// If OpenFeatureHint has a subscriber, the handler decides whether the hint becomes
        /// active. Otherwise the hint is activated directly. Only an active hint becomes topmost.
        /// </summary>
        private void SetActivationState(LanreLixFeatureHint hint)
        {
            if (OpenFeatureHint != null)
            {
                OpenFeatureHint?.Invoke(hint, new EventArgs());
            }
            else
            {
                hint.IsActive = true;
            }

            if (hint.IsActive)
            {
                _topmostId = hint.ID;
            }
        }

        private void Hint_OnClose(object sender, EventArgs e)
        {
            if (sender is LanreLixFeatureHint hint)
            {
                // Raised before the hint is detached and removed, so handlers still see its
                // placement target and its entry.
                CloseFeatureHint?.Invoke(hint, new EventArgs());
                // Unhooked so a closed hint no longer calls back into the manager.
                hint.Close -= Hint_OnClose;
                hint.PlacementTarget = null;
                // Removing the entry lets the next lookup of this id build a fresh hint.
                _hints.Remove(hint.ID);
            }
        }
    }
}
