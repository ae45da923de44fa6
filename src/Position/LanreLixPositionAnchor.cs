using FenraNo.ContextFx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace FenraNo.Position
{
  /// <summary>
  /// defines the positionable anchor in its coordinate system
  /// </summary>
  /// <remarks>
  /// "Position anchor" defines the position of an <see cref="LanreLixPositionPlug"/> preferably inside a 
  /// <see cref="LanreLixPositionCanvas"/> if the mouse moves over it.
  /// The position can be calculated relative to its bounds or by the coordinates X, Y.
  /// You may define one, two or more anchors for one element.
  /// Set the associated element in resp. to the element you want to attach it.
  /// </remarks>
  [System.Windows.Markup.ContentProperty("KeyPattern")]
  [TypeConverter(typeof(LanreLixPositionAnchorConverter))]
  public class LanreLixPositionAnchor : LanreLixBindableObject, SiIContextAnchor
  {
    /// <summary>
    /// Chains to the key constructor with a null key, so a parameterless anchor stays unregistered
    /// until a key is set and the element is loaded.
    /// </summary>
    public LanreLixPositionAnchor()
      : this((SiIPositionKey)null)
    {
    }

    /// <summary>
    /// The key is assigned before the descriptor dictionary exists; UpdateRegistration tolerates
    /// the null dictionary, and IsActive is false here anyway because no element is attached yet.
    /// </summary>
    public LanreLixPositionAnchor(SiIPositionKey keyPattern)
    {
      KeyPattern = keyPattern;
      _selectedDescriptorList = new Dictionary<object, DependencyPropertyDescriptor>();
    }

    #region Properties
    #region KeyPattern

    /// <summary>
    /// Identifies the 'KeyPattern' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty KeyPatternProperty = DependencyProperty.Register(
      "KeyPattern", typeof(SiIPositionKey), typeof(LanreLixPositionAnchor), 
      new FrameworkPropertyMetadata(null, 
        OnKeyPropertyChanged,
        (dobj, val) => CheckReadonly((LanreLixPositionAnchor)dobj, KeyPatternProperty, val)));

    /// <summary>
    /// KeyPattern is the key of anchor defining the entity behind it
    /// </summary>
    public SiIPositionKey KeyPattern
    {
      get { return (SiIPositionKey)GetValue(KeyPatternProperty); }
      set { SetValue(KeyPatternProperty, value); }
    }

    /// <summary>
    /// Any key change re-runs registration, so clearing the key removes the anchor from the context
    /// manager and unhooks its selection listeners.
    /// </summary>
    private static void OnKeyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var anchor = sender as LanreLixPositionAnchor;
      if (anchor != null)
        anchor.UpdateRegistration(anchor._associatedElement);
    }

    /// <summary>
    /// Registers only while a key is set and the element is loaded; otherwise it unregisters.
    /// Handlers are removed before they are added again, because each Loaded event calls this again
    /// and would otherwise stack duplicate IsSelected handlers.
    /// </summary>
    private void UpdateRegistration(DependencyObject associatedElement)
    {
      if (KeyPattern != null && IsActive)
      {
        LanreLixContextManager.Instance.UpdateAnchorRegistration(this, true);
        LanreLixLayoutChangedToContextMessager.EnsureLayoutChanged(associatedElement);
        if (_selectedDescriptorList != null)
        {
          foreach (var pair in _selectedDescriptorList)
          {
            // Re-adding after the unload branch removed it keeps one subscription per descriptor
            // across load and unload cycles.
            pair.Value.AddValueChanged(pair.Key, IsSelectedChanged);
            if ((bool)pair.Value.GetValue(pair.Key))
            {
              // An element that is already selected when it loads only selects the node if the
              // view already marked it selected.
              if (ContextNode != null && ContextNode.IsViewSelected)
              {
                ContextNode.IsSelected = true;
              }
            }
          }
        }
      }
      else
      {
        LanreLixContextManager.Instance.Anchors.Remove(this);
        if (_selectedDescriptorList != null)
        {
          foreach (var pair in _selectedDescriptorList)
          {
            pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
          }
        }
      }
    }

    /// <summary>
    /// true if the anchor is attached to a loaded element
    /// </summary>
    protected bool IsActive
    {
      // Elements that are not FrameworkElements are never active, so anchors on them never
      // register with the context manager.
      get
      {
        if (_associatedElement == null)
          return false;

        var fe = _associatedElement as FrameworkElement;
        if (fe != null)
          return fe.IsLoaded;
        return false;
      }
    }
    #endregion
    #region SelectionPosition
    /// <summary>
    /// Identifies the 'SelectionPosition' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty SelectionPositionProperty = DependencyProperty.Register(
      "SelectionPosition", typeof(Point), typeof(LanreLixPositionAnchor));

    /// <summary>
    /// position of the selected element relative to the main window
    /// </summary>
    public Point SelectionPosition
    {
      get { return (Point)GetValue(SelectionPositionProperty); }
      set { SetValue(SelectionPositionProperty, value); }
    }
    #endregion
    #region XPosition, YPosition, XPositionUnit, YPositionUnit

    /// <summary>
    /// Identifies the 'XPositionUnit' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty XPositionUnitProperty = DependencyProperty.Register(
      "XPositionUnit", typeof(SiEPositionUnit), typeof(LanreLixPositionAnchor),
      new FrameworkPropertyMetadata(SiEPositionUnit.Relative,
        OnPositionUnitPropertyChanged,
        (dobj, val) => CheckReadonly((LanreLixPositionAnchor)dobj, XPositionUnitProperty, val)));

    /// <summary>
    /// Identifies the 'YPositionUnit' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty YPositionUnitProperty = DependencyProperty.Register(
      "YPositionUnit", typeof(SiEPositionUnit), typeof(LanreLixPositionAnchor),
      new FrameworkPropertyMetadata(SiEPositionUnit.Relative,
        OnPositionUnitPropertyChanged,
        (dobj, val) => CheckReadonly((LanreLixPositionAnchor)dobj, YPositionUnitProperty, val)));
    /// <summary>
    /// Identifies the 'X' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty XProperty = DependencyProperty.Register(
      "X", typeof(double), typeof(LanreLixPositionAnchor),
      new FrameworkPropertyMetadata(double.NaN,
        OnPositionUnitPropertyChanged,
        (dobj, val) => CheckReadonly((LanreLixPositionAnchor)dobj, XProperty, val)));

    /// <summary>
    /// Identifies the 'Y' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty YProperty = DependencyProperty.Register(
      "Y", typeof(double), typeof(LanreLixPositionAnchor),
      new FrameworkPropertyMetadata(double.NaN,
        OnPositionUnitPropertyChanged,
        (dobj, val) => CheckReadonly((LanreLixPositionAnchor)dobj, YProperty, val)));

    /// <summary>
    /// Sets the position unit for X-coordinate
    /// </summary>
    public SiEPositionUnit XPositionUnit
    {
      get { return (SiEPositionUnit)GetValue(XPositionUnitProperty); }
      set { SetValue(XPositionUnitProperty, value); }
    }
    /// <summary>
    /// Sets the position unit for Y-coordinate
    /// </summary>
    public SiEPositionUnit YPositionUnit
    {
      get { return (SiEPositionUnit)GetValue(YPositionUnitProperty); }
      set { SetValue(YPositionUnitProperty, value); }
    }

    /// <summary>
    /// Gets or Sets the X-coordinate relative to left position of associated element.
    /// NaN means "Auto" depending on attributed element.
    /// </summary>
    [TypeConverter(typeof(LanreLixPositionHorizontalConverter))]
    public double X
    {
      get { return (double)GetValue(XProperty); }
      set { SetValue(XProperty, value); }
    }

    /// <summary>
    /// Gets or Sets the Y-coordinate relative to top position of associated element.
    /// NaN means "Auto" depending on attributed element.
    /// </summary>
    [TypeConverter(typeof(LanreLixPositionVerticalConverter))]
    public double Y
    {
      get { return (double)GetValue(YProperty); }
      set { SetValue(YProperty, value); }
    }

    /// <summary>
    /// Shared by X, Y and both unit properties; any of them moving the hotspot asks the context
    /// node to recompute its position.
    /// </summary>
    private static void OnPositionUnitPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var anchor = sender as LanreLixPositionAnchor;
      if (anchor != null)
        anchor.UpdatePosition();
    }

    private void UpdatePosition()
    {
      if (ContextNode != null)
        ContextNode.UpdateContextPosition();
    }

    #endregion
    #region Readonly

    /// <summary>
    /// Identifies the 'Readonly' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty ReadonlyProperty
        = DependencyProperty.Register(
    "Readonly", typeof(bool), typeof(LanreLixPositionAnchor),
    new FrameworkPropertyMetadata(false));

    /// <summary>
    /// If true, the key pattern and the position settings can not be changed.
    /// </summary>
    public bool Readonly
    {
      get { return (bool)GetValue(ReadonlyProperty); }
      set { SetValue(ReadonlyProperty, value); }
    }

    /// <summary>
    /// Coercion guard used by KeyPattern, X, Y and the unit properties. Setting the current value
    /// again is allowed even when Readonly, so redundant bindings do not throw; only a real change
    /// does.
    /// </summary>
    private static object CheckReadonly(LanreLixPositionAnchor anchor, DependencyProperty dprop, object newValue)
    {
      if (anchor.Readonly && !object.Equals(anchor.GetValue(dprop), newValue))
        throw new InvalidOperationException(string.Format("LanreLixPositionAnchor '{0}' is Readonly. You must set 'Readonly = false' first.", anchor));
      return newValue;
    }
    #endregion
    #region Fixed

    /// <summary>
    /// Identifies the 'Fixed' DependencyProperty.
    /// </summary>
    public static readonly DependencyProperty FixedProperty
        = DependencyProperty.Register(
    "Fixed", typeof(bool), typeof(LanreLixPositionAnchor),
    new FrameworkPropertyMetadata(false));

    /// <summary>
    /// If true, the anchor can not be removed or replaced in its collection. 
    /// </summary>
    public bool Fixed
    {
      get { return (bool)GetValue(FixedProperty); }
      set { SetValue(FixedProperty, value); }
    }
    #endregion
    #endregion

    #region Associated Element
    Dictionary<object, DependencyPropertyDescriptor> _selectedDescriptorList;

    DependencyObject _associatedElement;
    /// <summary>
    /// Hooks Loaded and Unloaded to the same handler, so both simply re-evaluate IsActive. The
    /// ItemsControl-only SizeChanged hook rescans for selectable children, because its items may
    /// not have been generated at attach time.
    /// </summary>
    internal void Attach(DependencyObject associatedElement)
    {
      _associatedElement = associatedElement;
      if (associatedElement is FrameworkElement)
      {
        var fe = associatedElement as FrameworkElement;
        fe.Loaded += new RoutedEventHandler(AssociatedElementLoaded);
        fe.Unloaded += new RoutedEventHandler(AssociatedElementLoaded);

        if (associatedElement is ItemsControl)
        {
          ((ItemsControl)associatedElement).IsVisibleChanged += LanreLixPositionAnchor_IsVisibleChanged;
          ((ItemsControl)associatedElement).SizeChanged += LanreLixPositionAnchor_SizeChanged;
        }

        FindDependencyPropertyDescriptor(fe);
      }

      UpdateRegistration(associatedElement);
    }

    /// <summary>
    /// Runs only once the control is visible with a real width, when item containers exist. It
    /// drops all old descriptor hooks, rescans, re-registers and refreshes selection for this
    /// anchor and its group.
    /// </summary>
    void LanreLixPositionAnchor_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      var ic = sender as ItemsControl;
      if (ic != null && ic.IsVisible && ic.ActualWidth > 0.0)
      {
        foreach (var pair in _selectedDescriptorList)
        {
          pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
        }

        _selectedDescriptorList.Clear();
        FindDependencyPropertyDescriptor((FrameworkElement)_associatedElement);
        UpdateRegistration(_associatedElement);
        InvalidateSelection();

        if (ContextNode != null && ContextNode.ContextGroup != null)
        {
          ContextNode.ContextGroup.InvalidateSelection();
        }
      }
    }

    /// <summary>
    /// Hiding the control resubscribes SizeChanged by removing it and adding it again. This keeps
    /// exactly one handler, so the next resize after it becomes visible rescans.
    /// </summary>
    void LanreLixPositionAnchor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var newVisibility = (bool)e.NewValue;
      if (!newVisibility)
      {
        ((ItemsControl)sender).SizeChanged -= LanreLixPositionAnchor_SizeChanged;
        ((ItemsControl)sender).SizeChanged += LanreLixPositionAnchor_SizeChanged;
      }
    }

    /// <summary>
    /// Looks for an "IsSelected" or "Selected" property on the element itself. Only if neither
    /// exists does it search the visual tree for children with "Selected".
    /// </summary>
    private void FindDependencyPropertyDescriptor(FrameworkElement associatedElement)
    {
      var theType = associatedElement.GetType();
      var descriptor = DependencyPropertyDescriptor.FromName("IsSelected", theType, theType);
      if (descriptor != null)
        _selectedDescriptorList.Add(associatedElement, descriptor);

      descriptor = DependencyPropertyDescriptor.FromName("Selected", theType, theType);
      // Both lookups use the element as the key, so a type with both properties would make the
      // second Add throw on a duplicate key.
      if (descriptor != null)
        _selectedDescriptorList.Add(associatedElement, descriptor);

      if (_selectedDescriptorList.Count == 0)
      {
        FindDependencyPropertyDescriptors(new DependencyObject[] { associatedElement });
      }
    }

    /// <summary>
    /// Breadth-first descent: children without a "Selected" property become the parents of the next
    /// level, so the search stops at the first level where matches exist on each branch.
    /// </summary>
    private void FindDependencyPropertyDescriptors(IEnumerable<DependencyObject> parents)
    {
      var nextParents = new List<DependencyObject>();
      foreach (var child in LanreLixVisualTreeTools.GetChildren(parents))
      {
        if (child != null)
        {
          var theType = child.GetType();
          var descriptor = DependencyPropertyDescriptor.FromName("Selected", theType, theType);
          if (descriptor != null && !_selectedDescriptorList.ContainsKey(child))
          {
            _selectedDescriptorList.Add(child, descriptor);
          }
          else
          {
            nextParents.Add(child);
          }
        }
        else
            nextParents.Add(child);
      }

      if (nextParents.Count > 0)
      {
        FindDependencyPropertyDescriptors(nextParents);
      }
    }

    /// <summary>
    /// Ignores a detach for any element other than the current one. The field is cleared before
    /// UpdateRegistration, so IsActive is false and the anchor unregisters.
    /// </summary>
    internal void Detach(DependencyObject associatedElement)
    {
      if (_associatedElement == associatedElement)
      {
        _associatedElement = null;
        if (associatedElement is FrameworkElement)
        {
          var fe = associatedElement as FrameworkElement;
          fe.Loaded -= AssociatedElementLoaded;
          fe.Unloaded -= AssociatedElementLoaded;
          fe.IsVisibleChanged -= LanreLixPositionAnchor_IsVisibleChanged;
          fe.SizeChanged -= LanreLixPositionAnchor_SizeChanged;
        }

        UpdateRegistration(associatedElement);

        foreach (var pair in _selectedDescriptorList)
        {
          pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
        }
        _selectedDescriptorList.Clear();
      }
    }

    void AssociatedElementLoaded(object sender, RoutedEventArgs e)
    {
      UpdateRegistration(this._associatedElement);
    }

    /// <summary>
    /// Any watched selection flag changing recomputes the combined state. The view-selected to
    /// selected step mirrors the one in UpdateRegistration.
    /// </summary>
    void IsSelectedChanged(object sender, EventArgs e)
    {
      InvalidateSelection();
      if (ContextNode != null && ContextNode.IsViewSelected)
      {
        ContextNode.IsSelected = true;
      }
    }

    /// <summary>
    /// Selection is the OR of every watched flag; a null bool? counts as not selected.
    /// SelectionPosition follows the last selected entry in dictionary order.
    /// </summary>
    public void InvalidateSelection()
    {
      if (ContextNode != null && _selectedDescriptorList != null)
      {
        var newSelectionState = false;
        foreach (var pair in _selectedDescriptorList)
        {
          bool elementSelected = false;
          var value = pair.Value.GetValue(pair.Key);
          if (value != null)
          {
            if (value is bool)
            {
                newSelectionState |= (bool)value;
                elementSelected |= (bool) value;
            }
            else if (value is Nullable<bool> && ((Nullable<bool>)value).HasValue)
            {
                newSelectionState |= ((Nullable<bool>)value).Value;
                elementSelected |= ((Nullable<bool>)value).Value;
            }

            if (elementSelected)
            {
                // Set Selection Position
                var offset = Application.Current.MainWindow.PointToScreen(new Point(0.0, 0.0));
                var pos = ((FrameworkElement)pair.Key).PointToScreen(new Point(0.0, 0.0));
                SelectionPosition = new Point(pos.X - offset.X, pos.Y - offset.Y);
            }
          }
        }

        ContextNode.IsViewSelected = newSelectionState;
      }
    }
    #endregion

    #region Attached properties and helper methods

    #region Attached Property PositionAnchors

    /// <summary>
    /// Creates the collection lazily. The Internal getter returns null instead, so read-only
    /// helpers do not attach an empty collection.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public static LanreLixPositionAnchorCollection GetPositionAnchors(DependencyObject obj)
    {
      var res = GetPositionAnchorsInternal(obj);
      if (res == null)
      {
        res = new LanreLixPositionAnchorCollection(obj);
        SetPositionAnchorsInternal(obj, res);
      }
      return res;
    }

    internal static LanreLixPositionAnchorCollection GetPositionAnchorsInternal(DependencyObject obj)
    {
      if (obj == null)
      {
        throw new ArgumentNullException("obj");
      }
      return (LanreLixPositionAnchorCollection)obj.GetValue(PositionAnchorsProperty);
    }

    internal static void SetPositionAnchorsInternal(DependencyObject obj, LanreLixPositionAnchorCollection value)
    {
      obj.SetValue(PositionAnchorsProperty, value);
    }

    /// <summary>
    /// LanreLixPositionAnchor.PositionAnchors Attached DependencyProperty
    /// </summary>
    public static readonly DependencyProperty PositionAnchorsProperty =
      DependencyProperty.RegisterAttached(
        "InternalPositionAnchors",
        typeof(LanreLixPositionAnchorCollection),
        typeof(LanreLixPositionAnchor),
        new PropertyMetadata((PropertyChangedCallback)null)); 
    #endregion
    #region SetKey helper

    /// <summary>
    /// set the key of an anchor
    /// </summary>
    /// <remarks>
    /// this method ensures that an LanreLixPositionAnchor will be attached to the dependency object and sets its key to newKey. 
    /// If an anchor is attached already and its Fixed property is true, a new anchor object will be attached. For
    /// all anchors in the collection all matching test are considered by first test for same types of keys and
    /// then an exact match of keys.
    /// </remarks>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="newKey">the new key of the new anchor</param>
    /// <returns>the anchor attached to the dependency object</returns>
    public static LanreLixPositionAnchor SetKey(DependencyObject obj, SiIPositionKey newKey)
    {
      var anchors = GetPositionAnchorsInternal(obj);
      LanreLixPositionAnchor newAnchor;
      if(anchors != null && anchors.Count > 0)
      {
        foreach (var anchor in anchors)
        {
          if(anchor.KeyPattern != null && anchor.KeyPattern.GetType() == newKey.GetType())
          {
            if(anchor.Fixed)
            {
              if (anchor.KeyPattern.IsMatchTo(newKey, true)) 
                return anchor;
            }
            else
            {
              anchor.KeyPattern = newKey;
              return anchor;
            }
          }
        }
      }

      newAnchor = new LanreLixPositionAnchor(newKey);
      SetAnchor(obj, newAnchor);
      return newAnchor;
    }

    /// <summary>
    /// set a new anchor by its key
    /// </summary>
    /// <remarks>
    /// this method ensures that an LanreLixPositionAnchor with the key newKey will be attached to the dependency object. 
    /// Already attached anchors that are not fixed will be removed.
    /// </remarks>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="newKey">the new key of the new anchor</param>
    public static void SetAnchor(DependencyObject obj, SiIPositionKey newKey)
    {
      SetAnchor(obj, new LanreLixPositionAnchor(newKey));
    }

    /// <summary>
    /// set a new anchor
    /// </summary>
    /// <remarks>
    /// this method ensures that an LanreLixPositionAnchor will be attached to the dependency object. If already attached
    /// anchors exist, they will be ignored/removed. Only the new anchor will be attached.
    /// </remarks>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="newAnchor">the new anchor</param>
    public static void SetAnchor(DependencyObject obj, LanreLixPositionAnchor newAnchor)
    {
      // Clear keeps Fixed anchors, so after this the collection holds the fixed ones plus
      // newAnchor.
      var anchors = GetPositionAnchors(obj);
      anchors.Clear();
      if(newAnchor != null)
      {
        anchors.Add(newAnchor);
      }
    }
    #endregion
    #region AddKey helper

    /// <summary>
    /// set the key of an anchor
    /// </summary>
    /// <remarks>
    /// this method ensures that an LanreLixPositionAnchor will be attached to the dependency object and sets its key given by newKey. 
    /// </remarks>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="newKey">the new key of the new anchor</param>
    /// <param name="ignoreIfinList">if <b>true</b> a new anchor will be added only if an anchor with an equal key is not present.</param>
    /// <returns>the anchor attached to the dependency object</returns>
    public static LanreLixPositionAnchor AddKey(DependencyObject obj, SiIPositionKey newKey, bool ignoreIfinList = false)
    {
      LanreLixPositionAnchor newAnchor = null;
      if (newKey != null)
      {
        var anchors = GetPositionAnchors(obj);
        if (ignoreIfinList)
          newAnchor = anchors.FindAnchor(newKey, true);

        if (newAnchor == null)
          anchors.Add(newAnchor = new LanreLixPositionAnchor(newKey));
      }

      return newAnchor;
    }

    /// <summary>
    /// add a new anchor
    /// </summary>
    /// <remarks>
    /// this method ensures that an LanreLixPositionAnchor will be attached to the dependency object in addition to already attached anchors.
    /// </remarks>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="newAnchor">the new anchor</param>
    /// <param name="ignoreIfinList">if <b>true</b> a new anchor will be added only if an anchor with an equal key is not present.</param>
    public static void AddAnchor(DependencyObject obj, LanreLixPositionAnchor newAnchor, bool ignoreIfinList = false)
    {
      var anchors = GetPositionAnchors(obj);
      if (newAnchor != null)
      {
        if (!ignoreIfinList || anchors.FindAnchor(newAnchor.KeyPattern, true) == null)
          anchors.Add(newAnchor);
      }

    }

    #endregion
    #region RemoveAnchor or RemoveKey helper

    /// <summary>
    /// clear all anchors
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    public static void ClearAnchors(DependencyObject obj)
    {
      var anchors = GetPositionAnchorsInternal(obj);
      if (anchors != null)
        anchors.Clear();
    }

    /// <summary>
    /// remove an anchor
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="oldAnchor">the anchor to remove</param>
    /// <param name="compareExact">if <b>true</b> both anchors must be the same object, otherwise anchors must have the same key pattern</param>
    public static void RemoveAnchor(DependencyObject obj, LanreLixPositionAnchor oldAnchor, bool compareExact = true)
    {
      ReplaceAnchor(obj, oldAnchor, (LanreLixPositionAnchor)null, compareExact);
    }

    /// <summary>
    /// remove an anchor
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="oldKey">the key of the anchor to remove</param>
    /// <param name="compareExact">if <b>true</b> both keys must be the same object.</param>
    public static void RemoveAnchor(DependencyObject obj, SiIPositionKey oldKey, bool compareExact = true)
    {
      ReplaceAnchor(obj, oldKey, (LanreLixPositionAnchor)null, compareExact);
    }

    #endregion
    #region ReplaceAnchor helper

    /// <summary>
    /// replace an anchor by its key
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="oldAnchor">the anchor to remove</param>
    /// <param name="newAnchor">the new anchor to set</param>
    /// <param name="compareExact">if <b>true</b> both anchors must be the same, otherwise anchors must have the same key pattern</param>
    public static void ReplaceAnchor(DependencyObject obj, LanreLixPositionAnchor oldAnchor, LanreLixPositionAnchor newAnchor, bool compareExact = true)
    {
      ReplaceAnchor(obj, oldAnchor != null ? oldAnchor.KeyPattern : null, newAnchor, compareExact);
    }

    /// <summary>
    /// replace an anchor by its key
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="oldKey">the key of the anchor to remove</param>
    /// <param name="newKey">the key of the new anchor to set</param>
    /// <param name="compareExact">if <b>true</b> both keys must be the same object.</param>
    public static void ReplaceAnchor(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey, bool compareExact = true)
    {
      ReplaceAnchor(obj, oldKey, newKey != null ? new LanreLixPositionAnchor(newKey) : null, compareExact);
    }

    /// <summary>
    /// replace an anchor by its key
    /// </summary>
    /// <param name="obj">The object wich position must be defined</param>
    /// <param name="oldKey">the key of the anchor to remove</param>
    /// <param name="newAnchor">the new anchor to set</param>
    /// <param name="compareExact">if <b>true</b> both keys must be the same object.</param>
    public static void ReplaceAnchor(DependencyObject obj, SiIPositionKey oldKey, LanreLixPositionAnchor newAnchor, bool compareExact = true)
    {
      var anchors = GetPositionAnchorsInternal(obj);
      if (oldKey != null && anchors != null)
      {
        for (int i = 0; i < anchors.Count; i++)
        {
          LanreLixPositionAnchor anchor = anchors[i];
          if (anchor == null)
            continue;

          if (oldKey.IsMatchTo(anchor.KeyPattern, compareExact))
          {
            if (newAnchor != null)
              anchors[i] = newAnchor;
            else
              anchors.RemoveAt(i);

            return;
          }
        }
      }
      if (newAnchor != null)
      {
        if (anchors == null)
          anchors = GetPositionAnchors(obj);

        anchors.Add(newAnchor);
      }
    }

    /// <summary>
    /// Renames the key of the first matching anchor in place, keeping its registration and
    /// settings. Readonly anchors throw from the coercion; with no match a new anchor is appended.
    /// </summary>
    public static void ReplaceKey(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey, bool compareExact = true)
    {
      var anchors = GetPositionAnchorsInternal(obj);
      if (oldKey != null && anchors != null)
      {
        for (int i = 0; i < anchors.Count; i++)
        {
          LanreLixPositionAnchor anchor = anchors[i];
          if (anchor == null)
            continue;

          if (oldKey.IsMatchTo(anchor.KeyPattern, compareExact))
          {
            anchors[i].KeyPattern = newKey;
            return;
          }
        }
      }

      if (newKey != null)
      {
        if (anchors == null)
            anchors = GetPositionAnchors(obj);

        anchors.Add(new LanreLixPositionAnchor(newKey));
      }
    }
    #endregion  
    #region FindAnchor helper

    /// <summary>
    /// find an anchor by key
    /// </summary>
    /// <param name="key">the position key of the anchor to find</param>
    /// <param name="associatedElement">the element the anchor is associated with</param>
    /// <param name="compareExact">if <b>true</b> both keys must be the same object.</param>
    public static LanreLixPositionAnchor FindAnchor(SiIPositionKey key, DependencyObject associatedElement, bool compareExact)
    {
      if (associatedElement == null)
        return null;

      var root = LanreLixVisualTreeTools.GetRootVisual(associatedElement);
      if (root == null)
        return null;

      foreach (var obj in LanreLixVisualTreeTools.GetChildrenRecursive(root))
      {
        var anchors = GetPositionAnchorsInternal(obj);
        if (anchors == null)
          continue;

        var result = anchors.FindAnchor(key, compareExact);
        if (result != null)
          return result;
      }
      return null;
    }
    #endregion
    #region PositionKeyChanged

    /// <summary>
    /// updates the position of any element depending on a position key
    /// </summary>
    /// <param name="obj">an element inside the visual tree containing the anchors</param>
    /// <param name="oldKey">the position key the anchors did belong to</param>
    /// <param name="newKey">the new position key the anchors belong to now</param>
    public static void PositionKeyChanged(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey)
    {
      // Refreshes the anchors for both keys; it skips the second update when both keys resolve to
      // the same anchor.
      LanreLixPositionAnchor oldAnchor;
      if (oldKey != null)
      {
        oldAnchor = FindAnchor(oldKey, obj, false);
        if (oldAnchor != null)
          oldAnchor.UpdatePosition();
      }
      else
        oldAnchor = null;

      if (newKey != null)
      {
        var newAnchor = FindAnchor(newKey, obj, false);
        if (newAnchor != null && !(newAnchor == oldAnchor))
          newAnchor.UpdatePosition();
      }
    }
    #endregion

    #endregion

    #region GetPosition
    /// <summary>
    /// returns a description of the anchor with its associated element and key pattern
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0}: {1} <- {2}", this.GetType().Name, LanreLixWpfTools.GetName(_associatedElement, true), KeyPattern);
    }

    /// <summary>
    /// returns the anchors position in another visual's coordinate frame
    /// </summary>
    /// <param name="contextPresenter">the visual to transform to</param>
    /// <returns>the position inside the visual coordinate space</returns>
    public Point GetAnchorPosition(Visual contextPresenter)
    {
      var hotspot = GetHotSpot();

      // *** returns Position relative to 'contextPresenter'
      var visual = _associatedElement as Visual;
      if (visual != null)
        return visual.TransformToVisual(contextPresenter).Transform(hotspot);

      return hotspot;
    }

    private Point GetHotSpot()
    {
      var rect = LanreLixWpfTools.GetContentBounds(_associatedElement);
      var x = CalcHotSpotCoordinate(rect.X, rect.Width, X, XPositionUnit);
      var y = CalcHotSpotCoordinate(rect.Y, rect.Height, Y, YPositionUnit);

      return new Point(x, y);
    }

    /// <summary>
    /// Relative units scale by the length, with NaN meaning the centre: pos 10, length 100, NaN
    /// gives 60. Absolute units add an offset, with NaN meaning 0: pos 10, delta 5 gives 15.
    /// </summary>
    private double CalcHotSpotCoordinate(double pos, double length, double delta, SiEPositionUnit unit)
    {
      if (unit == SiEPositionUnit.Relative)
      {
        if (double.IsNaN(delta))
          delta = 0.5; 
        return pos + length * delta;
      }
      else
      {
        if (double.IsNaN(delta))
          delta = 0.0;
        return pos + delta;
      }
    }

    /// <summary>
    /// returns anchors position in root coordinate frame
    /// </summary>
    /// <returns>the position determined by "X" and "Y" in the coordinate space of the hosting root</returns>
    public Point GetAnchorPositionToRoot()
    {
      // Without a visual, or without a root, the hotspot is returned untransformed in the
      // element's own bounds frame.
      var hotspot = GetHotSpot();

      var visual = _associatedElement as Visual;
      if (visual == null)
        return hotspot;

      var root = LanreLixVisualTreeTools.GetRootVisual(_associatedElement);
      if(root != null)
        return visual.TransformToAncestor(root).Transform(hotspot);

      return hotspot;
    }
    #endregion

    #region Implement IContextAnchor
    LanreLixContextNode _contextNode = null;
    /// <summary>
    /// Assigning the node immediately pushes the current selection state to it, so a node attached
    /// after the element was selected still sees it.
    /// </summary>
    LanreLixContextNode FenraNo.ContextFx.SiIContextAnchor.ContextNode
    {
      get { return _contextNode; }
      set
      {
        _contextNode = value;
        InvalidateSelection();
      }
    }

    public LanreLixContextNode ContextNode
    {
      get { return ((FenraNo.ContextFx.SiIContextAnchor)this).ContextNode; }
    }

    /// <summary>
    /// A match happens by the anchor itself, by reference to its key, or by the key's own matching.
    /// An anchor without a key never matches.
    /// </summary>
    public bool IsKeyMatches(object key, bool compareExact)
    {
      if (KeyPattern == null)
        return false;
      if (key == this)
        return true;
      if (key == KeyPattern)
        return true;

      var keyByPattern = key as SiIPositionKey;
      if (keyByPattern != null)
        return keyByPattern.IsMatchTo(KeyPattern, compareExact);

      return false;
    }
    #endregion
  }

  /// <summary>
  /// A collection of <see cref="LanreLixPositionAnchor"/>
  /// </summary>
  public class LanreLixPositionAnchorCollection : System.Collections.ObjectModel.Collection<LanreLixPositionAnchor>
  {
    DependencyObject associatedElement;

    internal LanreLixPositionAnchorCollection(DependencyObject associatedElement)
    {
      this.associatedElement = associatedElement;
    }

    /// <summary>
    /// Clear removes only non-fixed anchors, from the end so the indexes stay valid, and never
    /// calls the base, so the collection can stay non-empty.
    /// </summary>
    protected override void ClearItems()
    {
      for (int i = Count - 1; i >= 0; i--)
      {
        if(!this[i].Fixed)
          RemoveAt(i);
      }
    }
    protected override void RemoveItem(int index)
    {
      var item = this[index];
      if (item.Fixed)
        throw new ArgumentException(string.Format("LanreLixPositionAnchor {0} is readonly", item));

      this[index].Detach(associatedElement);
      base.RemoveItem(index);
    }

    /// <summary>
    /// Keys must be unique by exact match per element; the item is attached only after it is
    /// stored.
    /// </summary>
    protected override void InsertItem(int index, LanreLixPositionAnchor item)
    {
      CheckItem(item);

      if(item.KeyPattern != null && FindAnchor(item.KeyPattern, true) != null)
        throw new ArgumentException(string.Format("item '{0}' is always in LanreLixPositionAnchorCollection of '{1}'", item.KeyPattern, LanreLixWpfTools.GetName(associatedElement, true)));

      base.InsertItem(index, item);
      item.Attach(associatedElement);
    }

    /// <summary>
    /// Setting the same instance is a no-op, so it is not detached and reattached.
    /// </summary>
    protected override void SetItem(int index, LanreLixPositionAnchor item)
    {
      CheckItem(item);

      var oldItem = this[index];
      if (oldItem == item)
        return;

      if(oldItem.Fixed)
        throw new ArgumentException(string.Format("LanreLixPositionAnchor {0} is readonly", oldItem));

      oldItem.Detach(associatedElement);
      base.SetItem(index, item);
      item.Attach(associatedElement);
    }

    private void CheckItem(LanreLixPositionAnchor item)
    {
      if (associatedElement == null)
        throw new ObjectDisposedException("LanreLixPositionAnchorCollection");

      if(item == null)
        throw new ArgumentNullException("item", string.Format("'item' is null by Set/Insert in  of '{0}'", LanreLixWpfTools.GetName(associatedElement, true)));
    }

    /// <summary>
    /// key must be non-null; newer anchors take precedence.
    /// </summary>
    internal LanreLixPositionAnchor FindAnchor(SiIPositionKey key, bool compareExact)
    {
      // *** search from newest to oldest items
      for (int n = Count - 1; n >= 0; n--)
      {
        var anchor = this[n];
        if (key.IsMatchTo(anchor.KeyPattern, compareExact))
          return anchor;
      }
      return null;
    }
  }
}
