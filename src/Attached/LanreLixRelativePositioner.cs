/*
 * Computes where a target element sits relative to a root element and publishes that point on the
 * root as the read-only attached Position property, together with IsPositionAvailable. Elements
 * join a group by sharing a GroupId value, and IsRootElement and IsTarget pick the member that
 * receives the position and the member being measured. Groups live in a static dictionary keyed by
 * the GroupId value and hold only weak references to their elements. A group that was used and has
 * lost its root, target and all members is removed the next time a new group is created. Position
 * is recomputed when a role, alignment or offset changes, and after each layout pass while a
 * target is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenraNo.Attached
{
  public static class LanreLixRelativePositioner
  {
    #region Private Strukturen
    /// <summary>
    /// Holds weak references so that group membership alone never keeps an element alive; _isNew
    /// stays true until a root, target or member is assigned, which protects a freshly created
    /// group from PurgeGroups.
    /// </summary>
    private class LanreLixPositionerGroup
    {
      /// <summary>
      /// Entries are added on every GroupId change and never removed; references whose elements
      /// were collected are skipped by GroupElements.
      /// </summary>
      private List<WeakReference<FrameworkElement>> _groupElements = new List<WeakReference<FrameworkElement>>();
      private WeakReference<FrameworkElement> _rootElement;
      private WeakReference<FrameworkElement> _targetElement;
      private bool _isNew = true;

      public object Id { get; set; }
      public FrameworkElement RootElement
      {
        get { return GetWeakReferenceTarget(_rootElement); }
        set
        {
          // Assigning null still replaces the reference and clears _isNew, so a cleared root
          // counts as used, and the group can be purged once everything else is gone.
          _rootElement = new WeakReference<FrameworkElement>(value);
          _isNew = false;
        }
      }
      public FrameworkElement TargetElement
      {
        get { return GetWeakReferenceTarget(_targetElement); }
        set
        {
          _targetElement = new WeakReference<FrameworkElement>(value);
          _isNew = false;
        }
      }
      /// <summary>
      /// Lazily yields only the elements that are still alive, so Any() on an all-collected list is
      /// false.
      /// </summary>
      public IEnumerable<FrameworkElement> GroupElements
      {
        get
        {
          foreach (var weakRef in _groupElements)
          {
            FrameworkElement element = GetWeakReferenceTarget(weakRef);

            if (element != null)
            {
              yield return element;
            }
          }
        }
      }
      public bool IsNew
      {
        get { return _isNew; }
      }

      public void AddGroupElement(FrameworkElement element)
      {
        if (element != null)
        {
          _groupElements.Add(new WeakReference<FrameworkElement>(element));
          _isNew = false;
        }
      }

      /// <summary>
      /// Returns null both when no reference was ever set and when its target has been collected.
      /// </summary>
      private T GetWeakReferenceTarget<T>(WeakReference<T> weakRef) where T : class
      {
        T target;
        if (weakRef != null && weakRef.TryGetTarget(out target))
        {
          return target;
        }

        return null;
      }
    }
    #endregion Private Strukturen

    /// <summary>
    /// Keyed by the GroupId object itself using its equality, so elements with equal GroupId values
    /// share one group across the whole application.
    /// </summary>
    private static Dictionary<object, LanreLixPositionerGroup> _groups = new Dictionary<object, LanreLixPositionerGroup>();

    #region GroupId
    /// <summary>
    /// Inherits lets a GroupId set on a container flow to its descendants; each element that
    /// receives the value runs the changed callback and joins the group.
    /// </summary>
    public static readonly DependencyProperty GroupIdProperty =
     DependencyProperty.RegisterAttached("GroupId", typeof(object), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.Inherits, GroupIdPropertyChanged));
    public static object GetGroupId(DependencyObject obj)
    {
      return (object)obj.GetValue(GroupIdProperty);
    }
    public static void SetGroupId(DependencyObject obj, object value)
    {
      obj.SetValue(GroupIdProperty, value);
    }
    /// <summary>
    /// Joins the new group, then re-applies the root and target roles, because those handlers
    /// return early while GroupId is null; an element flagged before it got a GroupId is registered
    /// here. Membership in a previous group is not removed.
    /// </summary>
    private static void GroupIdPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      FrameworkElement element = sender as FrameworkElement;

      if (element != null)
      {
        if (args.NewValue != null)
        {
          // Each change adds another weak reference, so the same element can appear more than once
          // in a group's list.
          LanreLixPositionerGroup group = GetGroup(args.NewValue, true);
          group.AddGroupElement(element);
        }

        bool isRootElement = GetIsRootElement(element);
        if (isRootElement == true)
        {
          UpdateRootElementIfRequired(element);
        }

        bool isTarget = GetIsTarget(element);
        if (isTarget == true)
        {
          UpdateTargetElementIfRequired(element);
        }
      }
    }
    #endregion GroupId

    #region IsRootElement
    public static readonly DependencyProperty IsRootElementProperty =
     DependencyProperty.RegisterAttached("IsRootElement", typeof(bool), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(false, IsRootElementPropertyChanged));
    [AttachedPropertyBrowsableForChildren]
    public static bool GetIsRootElement(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsRootElementProperty);
    }
    public static void SetIsRootElement(DependencyObject obj, bool value)
    {
      obj.SetValue(IsRootElementProperty, value);
    }
    private static void IsRootElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      FrameworkElement element = sender as FrameworkElement;
      if (element == null || !(args.NewValue is bool))
        return;

      UpdateRootElementIfRequired(element);
    }
    #endregion IsRootElement

    #region IsTarget
    public static readonly DependencyProperty IsTargetProperty =
     DependencyProperty.RegisterAttached("IsTarget", typeof(bool), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(false, IsTargetPropertyChanged));
    public static bool GetIsTarget(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsTargetProperty);
    }
    public static void SetIsTarget(DependencyObject obj, bool value)
    {
      obj.SetValue(IsTargetProperty, value);
    }
    private static void IsTargetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      FrameworkElement element = sender as FrameworkElement;
      if (element == null || !(args.NewValue is bool))
        return;

      UpdateTargetElementIfRequired(element);
    }
    #endregion IsTarget

    #region Position
    /// <summary>
    /// Read-only, so only this class can write it through the key; it stays (0,0) until the first
    /// successful UpdatePosition.
    /// </summary>
    private static readonly DependencyPropertyKey PositionPropertyKey =
      DependencyProperty.RegisterAttachedReadOnly("Position", typeof(Point), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(new Point(0, 0)));
    public static readonly DependencyProperty PositionProperty = PositionPropertyKey.DependencyProperty;
    public static Point GetPosition(DependencyObject obj)
    {
      return (Point)obj.GetValue(PositionProperty);
    }
    private static void SetPosition(DependencyObject obj, Point value)
    {
      obj.SetValue(PositionPropertyKey, value);
    }
    #endregion Position

    #region IsPositionAvailable
    /// <summary>
    /// Turns true after each successful position update and back to false when the group's target
    /// is unregistered, while Position keeps its last value.
    /// </summary>
    static readonly DependencyPropertyKey IsPositionAvailablePropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsPositionAvailable", typeof(bool), typeof(LanreLixRelativePositioner), new PropertyMetadata(false));
    public static readonly DependencyProperty IsPositionAvailableProperty = IsPositionAvailablePropertyKey.DependencyProperty;

    [AttachedPropertyBrowsableForChildren]
    public static bool GetIsPositionAvailable(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsPositionAvailableProperty);
    }

    private static void SetIsPositionAvailable(DependencyObject obj, bool value)
    {
      obj.SetValue(IsPositionAvailablePropertyKey, value);
    }
    #endregion IsPositionAvailable

    #region HorizontalPositionAlignment
    /// <summary>
    /// These alignment and offset properties are read only from the root element in UpdatePosition;
    /// set on any other group member they still trigger a recompute of that group but do not change
    /// the result.
    /// </summary>
    public static readonly DependencyProperty HorizontalPositionAlignmentProperty =
      DependencyProperty.RegisterAttached("HorizontalPositionAlignment", typeof(HorizontalAlignment), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(HorizontalAlignment.Center, PositionRelevantPropertyChanged));
    [AttachedPropertyBrowsableForChildren]
    public static HorizontalAlignment GetHorizontalPositionAlignment(DependencyObject obj)
    {
      return (HorizontalAlignment)obj.GetValue(HorizontalPositionAlignmentProperty);
    }
    public static void SetHorizontalPositionAlignment(DependencyObject obj, HorizontalAlignment value)
    {
      obj.SetValue(HorizontalPositionAlignmentProperty, value);
    }
    #endregion HorizontalPositionAlignment

    #region VerticalPositionAlignment
    public static readonly DependencyProperty VerticalPositionAlignmentProperty =
      DependencyProperty.RegisterAttached("VerticalPositionAlignment", typeof(VerticalAlignment), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(VerticalAlignment.Center, PositionRelevantPropertyChanged));
    [AttachedPropertyBrowsableForChildren]
    public static VerticalAlignment GetVerticalPositionAlignment(DependencyObject obj)
    {
      return (VerticalAlignment)obj.GetValue(VerticalPositionAlignmentProperty);
    }
    public static void SetVerticalPositionAlignment(DependencyObject obj, VerticalAlignment value)
    {
      obj.SetValue(VerticalPositionAlignmentProperty, value);
    }
    #endregion VerticalPositionAlignment

    #region HorizontalOffset
    public static readonly DependencyProperty HorizontalOffsetProperty =
      DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(0.0, PositionRelevantPropertyChanged));
    public static double GetHorizontalOffset(DependencyObject obj)
    {
      return (double)obj.GetValue(HorizontalOffsetProperty);
    }
    public static void SetHorizontalOffset(DependencyObject obj, double value)
    {
      obj.SetValue(HorizontalOffsetProperty, value);
    }
    #endregion HorizontalOffset

    #region VerticalOffset
    public static readonly DependencyProperty VerticalOffsetProperty =
      DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(LanreLixRelativePositioner), new FrameworkPropertyMetadata(0.0, PositionRelevantPropertyChanged));
    public static double GetVerticalOffset(DependencyObject obj)
    {
      return (double)obj.GetValue(VerticalOffsetProperty);
    }
    public static void SetVerticalOffset(DependencyObject obj, double value)
    {
      obj.SetValue(VerticalOffsetProperty, value);
    }
    /// <summary>
    /// Looks the group up without creating it, so a change on an element whose GroupId has no group
    /// yet does nothing.
    /// </summary>
    private static void PositionRelevantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      FrameworkElement element = d as FrameworkElement;
      if (element != null)
      {
        object groupId = GetGroupId(element);
        if (groupId != null)
        {
          LanreLixPositionerGroup group = GetGroup(groupId);
          if (group != null)
          {
            UpdatePosition(group);
          }
        }
      }
    }
    #endregion VerticalOffset

    /// <summary>
    /// Returns null when the id is unknown and addIfNotExisting is false; creating a group is the
    /// only point where PurgeGroups runs.
    /// </summary>
    private static LanreLixPositionerGroup GetGroup(object groupId, bool addIfNotExisting = false)
    {
      LanreLixPositionerGroup group = null;
      if (!_groups.TryGetValue(groupId, out group) && addIfNotExisting)
      {
        group = new LanreLixPositionerGroup
        {
          Id = groupId
        };

        _groups.Add(groupId, group);
        PurgeGroups();
      }

      return group;
    }
    /// <summary>
    /// Keys are gathered first and removed afterwards, because removing entries while enumerating a
    /// Dictionary throws.
    /// </summary>
    private static void PurgeGroups()
    {
      List<object> orphanedIds = new List<object>();
      foreach (var kvp in _groups)
      {
        LanreLixPositionerGroup group = kvp.Value;
        if (group != null && !group.IsNew &&
            group.RootElement == null && group.TargetElement == null &&
            group.GroupElements.Any() == false)
        {
          orphanedIds.Add(kvp.Key);
        }
      }

      foreach (var key in orphanedIds)
      {
        _groups.Remove(key);
      }
    }
    /// <summary>
    /// When the element is no longer a root, it is found by reference across all groups, not only
    /// the one its current GroupId names, so the group it was root of is cleared. The group is then
    /// recomputed.
    /// </summary>
    private static void UpdateRootElementIfRequired(FrameworkElement element)
    {

      object groupId = GetGroupId(element);
      if (groupId == null)
        return;

      bool isRootElement = GetIsRootElement(element);
      if (isRootElement)
      {
        LanreLixPositionerGroup group = GetGroup(groupId, true);
        group.RootElement = element;
      }
      else
      {
        // Takes the first group whose live root is this exact element.
        LanreLixPositionerGroup group = _groups.Where(kvp => kvp.Value != null && kvp.Value.RootElement == element)
                                          .Select(kvp => kvp.Value)
                                          .FirstOrDefault();

        if (group != null)
        {
          group.RootElement = null;
        }
      }

      LanreLixPositionerGroup positionerGroup = GetGroup(groupId);
      UpdatePosition(positionerGroup);
    }
    private static void UpdateTargetElementIfRequired(FrameworkElement element)
    {
      object groupId = GetGroupId(element);
      if (groupId == null)
        return;

      bool isTarget = GetIsTarget(element);
      LanreLixPositionerGroup group = GetGroup(groupId, true);

      // Unsubscribing before any subscribe ensures repeated calls never attach the handler twice.
      element.LayoutUpdated -= TargetLayoutUpdated;
      if (isTarget)
      {
        group.TargetElement = element;
        // LayoutUpdated is raised after every layout pass on the dispatcher, not only for this
        // element, so the handler ignores its sender.
        element.LayoutUpdated += TargetLayoutUpdated;
        UpdatePosition(group);
      }
      else if (group.TargetElement != null && group.TargetElement == element)
      {
        group.TargetElement = null;
        // Synchronize the IsPositionAvailable property on the root.
        if (group.RootElement != null)
        {
          SetIsPositionAvailable(group.RootElement, false);
        }
      }
    }
    private static void TargetLayoutUpdated(object sender, EventArgs e)
    {
      // Iterates a snapshot of the groups so the dictionary can change during the loop without
      // breaking enumeration, and recomputes every group that has both roles set.
      foreach (LanreLixPositionerGroup group in _groups.Values.ToList())
      {
        if (group != null && group.RootElement != null && group.TargetElement != null)
        {
          UpdatePosition(group);
        }
      }
    }
    /// <summary>
    /// Example: the target's top-left translates to (10, 20) in root coordinates, ActualWidth 100,
    /// ActualHeight 40, both alignments Center, HorizontalOffset 5, VerticalOffset 0; horizontal
    /// becomes 5 + 50 = 55 and vertical 0 + 20 = 20, giving Position (65, 40). Left, Top and
    /// Stretch add no size.
    /// </summary>
    private static void UpdatePosition(LanreLixPositionerGroup group)
    {
      if (group == null)
        throw new ArgumentNullException("group");

      FrameworkElement rootElement = group.RootElement;
      FrameworkElement targetElement = group.TargetElement;

      // With either role missing or collected, the root keeps its current Position and
      // IsPositionAvailable.
      if (rootElement != null && targetElement != null)
      {
        // TranslatePoint gives the target's top-left corner in root coordinates; it fails if the
        // two elements share no visual ancestor, and the root then keeps its last position.
        Point pTarget;
        try
        {
          pTarget = targetElement.TranslatePoint(new Point(0, 0), rootElement);
        }
        catch (InvalidOperationException)
        {
          return;
        }
        double horizontalOffset = GetHorizontalOffset(rootElement);
        double verticalOffset = GetVerticalOffset(rootElement);
        var horizontalAlignment = GetHorizontalPositionAlignment(rootElement);
        var verticalAlignment = GetVerticalPositionAlignment(rootElement);

        if (horizontalAlignment == HorizontalAlignment.Right)
        {
          horizontalOffset += targetElement.ActualWidth;
        }
        else if (horizontalAlignment == HorizontalAlignment.Center)
        {
          horizontalOffset += targetElement.ActualWidth / 2.0;
        }

        if (verticalAlignment == VerticalAlignment.Bottom)
        {
          verticalOffset += targetElement.ActualHeight;
        }
        else if (verticalAlignment == VerticalAlignment.Center)
        {
          verticalOffset += targetElement.ActualHeight / 2.0;
        }

        var x = pTarget.X + horizontalOffset;
        var y = pTarget.Y + verticalOffset;

        // Position is written before IsPositionAvailable, so the point is already current when
        // availability becomes true.
        SetPosition(rootElement, new Point(x, y));
        SetIsPositionAvailable(rootElement, true);
      }
    }
  }
}
