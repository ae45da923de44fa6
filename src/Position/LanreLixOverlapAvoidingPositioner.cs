/*
 * Keeps one element of a group clear of the others by growing one side of its margin. Elements
 * with a non-empty GroupID are held in a static dictionary keyed by that ID, each with the margin
 * it had on joining. Strategy and GroupID changes, size changes, unload and reload, and the main
 * window's LayoutUpdated all go through ScheduleUpdatePosition, which queues at most one
 * UpdatePosition per group on the application dispatcher. UpdatePosition picks the first member
 * whose Strategy is not None, measures it against every other member on screen, and pushes its
 * margin on the side named by its Direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Position
{
    /// <summary>
    /// Provides a class for dynamic avoidance of overlapping ui-elements.
    /// </summary>
    public static class LanreLixOverlapAvoidingPositioner
    {
        /// <summary>
        /// Identifies the <see cref="Strategy"/> attached property.
        /// </summary>
        public static readonly DependencyProperty StrategyProperty = DependencyProperty.RegisterAttached(
            "Strategy",
            typeof(AvoidanceStrategy),
            typeof(LanreLixOverlapAvoidingPositioner),
            new FrameworkPropertyMetadata(AvoidanceStrategy.None, StrategyPropertyChanged, StrategyCoerceValue));

        /// <summary>
        /// Identifies the <see cref="Direction"/> attached property.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.RegisterAttached(
            "Direction",
            typeof(AvoidanceDirection),
            typeof(LanreLixOverlapAvoidingPositioner),
            new FrameworkPropertyMetadata(AvoidanceDirection.None, DirectionPropertyChanged, DirectionCoerceValue));

        /// <summary>
        /// Identifies the <see cref="GroupID"/> attached property.
        /// </summary>
        public static readonly DependencyProperty GroupIDProperty = DependencyProperty.RegisterAttached(
            "GroupID",
            typeof(string),
            typeof(LanreLixOverlapAvoidingPositioner),
            new FrameworkPropertyMetadata(string.Empty, GroupIDPropertyChanged, GroupIDCoerceValue));

        /// <summary>
        /// Identifies the <see cref="CollisionRadius"/> attached property.
        /// </summary>
        public static readonly DependencyProperty CollisionRadiusProperty = DependencyProperty.RegisterAttached(
            "CollisionRadius",
            typeof(int),
            typeof(LanreLixOverlapAvoidingPositioner),
            new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="IsOnlyContentRelevant"/> attached property.
        /// </summary>
        public static readonly DependencyProperty IsOnlyContentRelevantProperty = DependencyProperty.RegisterAttached(
            "IsOnlyContentRelevant",
            typeof(bool),
            typeof(LanreLixOverlapAvoidingPositioner),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Collection for avoidance group members
        /// </summary>
        private static Dictionary<string, GroupInfo> _avoidanceGroups = new Dictionary<string, GroupInfo>();

        /// <summary>
        /// Determines is LayoutUpdated event is handled
        /// </summary>
        private static bool _isHandlingLayoutUpdated = false;

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static AvoidanceStrategy GetStrategy(DependencyObject obj)
        {
            return (AvoidanceStrategy)obj.GetValue(StrategyProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetStrategy(DependencyObject obj, AvoidanceStrategy value)
        {
            obj.SetValue(StrategyProperty, value);
        }

        /// <summary>
        /// DependencyProperty changedEvent handler
        /// </summary>
        private static void StrategyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement targetElement = sender as FrameworkElement;
            if(targetElement != null && args.NewValue != null)
            {
                AvoidanceStrategy newValue = (AvoidanceStrategy)args.NewValue;

                // AddTargetElement has to run before ScheduleUpdatePosition: for a non-empty
                // GroupID it creates the group entry that ScheduleUpdatePosition indexes without
                // checking. Calling it again for an existing member is harmless because members
                // are matched by element.
                AddTargetElement(targetElement);

                ScheduleUpdatePosition(targetElement);
            }
        }

        /// <summary>
        /// Coerces value
        /// </summary>
        private static object StrategyCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static AvoidanceDirection GetDirection(DependencyObject obj)
        {
            return (AvoidanceDirection)obj.GetValue(DirectionProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetDirection(DependencyObject obj, AvoidanceDirection value)
        {
            obj.SetValue(DirectionProperty, value);
        }

        /// <summary>
        /// DependencyProperty changedEvent handler
        /// </summary>
        private static void DirectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement targetElement = sender as FrameworkElement;
            if (targetElement != null && args.NewValue != null)
            {
                AvoidanceDirection newValue = (AvoidanceDirection)args.NewValue;

                // Unlike Strategy and GroupID, a new Direction queues no update here;
                // UpdatePosition reads it the next time a size change, reload or window layout
                // pass schedules one.
                AddTargetElement(targetElement);
            }
        }

        /// <summary>
        /// Coerces value
        /// </summary>
        private static object DirectionCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static string GetGroupID(DependencyObject obj)
        {
            return (string)obj.GetValue(GroupIDProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetGroupID(DependencyObject obj, string value)
        {
            obj.SetValue(GroupIDProperty, value);
        }

        /// <summary>
        /// DependencyProperty changedEvent handler
        /// </summary>
        private static void GroupIDPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement targetElement = sender as FrameworkElement;
            // A null GroupID skips this block entirely, so the element stays in its old group; an
            // empty string removes it from the old group, and the two calls below then do nothing.
            if (targetElement != null && args.NewValue != null)
            {
                string newValue = (string)args.NewValue;
                string oldValue = (string)args.OldValue;
                if(!string.IsNullOrEmpty(oldValue))
                {
                    // The old ID is passed explicitly because GetGroupID already returns the new
                    // value here; removal also puts the element's margin back to the one it joined
                    // with.
                    RemoveTargetElement(targetElement, oldValue);
                }

                AddTargetElement(targetElement);

                ScheduleUpdatePosition(targetElement);
            }
        }

        /// <summary>
        /// Coerces value
        /// </summary>
        private static object GroupIDCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static int GetCollisionRadius(DependencyObject obj)
        {
            // Read for obstacles only, not for the member being moved: UpdatePosition inflates
            // each other member's screen rectangle by this many units on every side.
            return (int)obj.GetValue(CollisionRadiusProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetCollisionRadius(DependencyObject obj, int value)
        {
            obj.SetValue(CollisionRadiusProperty, value);
        }

        /// <summary>
        /// Gets the value of the attached property.
        /// </summary> 
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsOnlyContentRelevant(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOnlyContentRelevantProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetIsOnlyContentRelevant(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOnlyContentRelevantProperty, value);
        }

        /// <summary>
        /// Adds element to avoidance group.
        /// Creates new if not exist one.
        /// </summary> 
        private static void AddTargetElement(FrameworkElement element)
        {
            string groupID = GetGroupID(element);
            if (!string.IsNullOrEmpty(groupID))
            {
                // The snapshot of the current Margin is taken here even for an element already in
                // the group; in that case it is discarded, so a member's DefaultMargin is the
                // margin it had when it first joined.
                GroupMemberElementInfo elementInfo = new GroupMemberElementInfo(element);
                if (!_avoidanceGroups.ContainsKey(groupID))
                {
                    GroupInfo groupInfo = new GroupInfo();
                    groupInfo.GroupMembers = new List<GroupMemberElementInfo>();
                    groupInfo.GroupMembers.Add(elementInfo);
                    _avoidanceGroups.Add(groupID, groupInfo);
                }
                else
                {
                    if (!_avoidanceGroups[groupID].GroupMembers.Any(info => info.TargetElement == element))
                    {
                        // Handlers are attached only once a group has two members: a joiner to a
                        // group of two or more registers at once, while reaching exactly two below
                        // registers every member. For example, the first element joins
                        // unregistered, the second brings the count to 2 and both register, and
                        // the third registers here as the count goes to 3.
                        if (_avoidanceGroups[groupID].GroupMembers.Count >= 2)
                        {
                            RegisterEvents(elementInfo);
                        }
                        _avoidanceGroups[groupID].GroupMembers.Add(elementInfo);
                    }

                    if (_avoidanceGroups[groupID].GroupMembers.Count == 2)
                    {
                        foreach (GroupMemberElementInfo info in _avoidanceGroups[groupID].GroupMembers)
                        {
                            // RegisterEvents is guarded by IsEventregistered, so this loop is
                            // harmless when it runs again for a repeated add at count 2. When a
                            // group later shrinks, only the removed member's handlers are
                            // detached.
                            RegisterEvents(info);
                        }
                    }
                }

                // The window-level handler is attached once, for all groups, the first time any
                // group holds more than one member while a main window exists; if there is no main
                // window then, a later call here is the next chance to attach it.
                if(!_isHandlingLayoutUpdated 
                    && _avoidanceGroups[groupID].GroupMembers.Count > 1
                    && Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.LayoutUpdated += MainWindow_LayoutUpdated;
                    _isHandlingLayoutUpdated = true;
                }
            }
        }

        /// <summary>
        /// Removes element from avoidance group.
        /// </summary> 
        /// <param name="oldGroupID">ID of avoidance group from that we want to remove element</param>
        private static void RemoveTargetElement(FrameworkElement element, string oldGroupID = null)
        {
            if (element != null)
            {
                string groupID = oldGroupID ?? GetGroupID(element);
                if (!string.IsNullOrEmpty(groupID) && _avoidanceGroups.ContainsKey(groupID))
                {
                    GroupMemberElementInfo elementInfo = _avoidanceGroups[groupID].GroupMembers.FirstOrDefault(info => info.TargetElement == element);
                    if(elementInfo != null)
                    {
                        // The element leaves with the margin it joined with, so a group it joins
                        // later does not take the shifted margin as its default.
                        if (!element.Margin.Equals(elementInfo.DefaultMargin))
                        {
                            element.Margin = elementInfo.DefaultMargin;
                        }
                        // Handlers are detached before the entry is dropped, since the entry holds
                        // the only record of whether they were attached.
                        UnregisterEvents(elementInfo);
                        _avoidanceGroups[groupID].GroupMembers.Remove(elementInfo);
                        // An emptied group is removed from the dictionary; this is what lets the
                        // check below find no groups left.
                        if(_avoidanceGroups[groupID].GroupMembers.Count == 0)
                        {
                            _avoidanceGroups.Remove(groupID);
                        }
                    }

                    // The window handler is detached only when no group at all remains, not when
                    // groups fall back to a single member.
                    if(_avoidanceGroups.Count == 0
                        && _isHandlingLayoutUpdated
                        && Application.Current.MainWindow != null)
                    {
                        Application.Current.MainWindow.LayoutUpdated -= MainWindow_LayoutUpdated;
                        _isHandlingLayoutUpdated = false;
                    }
                }
            }
        }

        /// <summary>
        /// Registers events for group member
        /// </summary>
        private static void RegisterEvents(GroupMemberElementInfo elementInfo)
        {
            // Subscribing twice would run the handlers twice per event, so the flag makes repeated
            // calls from AddTargetElement do nothing.
            if(!elementInfo.IsEventregistered)
            {
                elementInfo.TargetElement.SizeChanged += TargetElementSizeChanged;
                elementInfo.TargetElement.Unloaded += TargetElementUnloaded;
                elementInfo.IsEventregistered = true;
            }
        }

        /// <summary>
        /// Unregisters events for group member
        /// </summary>
        private static void UnregisterEvents(GroupMemberElementInfo elementInfo)
        {
            if (elementInfo.IsEventregistered)
            {
                elementInfo.TargetElement.SizeChanged -= TargetElementSizeChanged;
                elementInfo.TargetElement.Unloaded -= TargetElementUnloaded;
                elementInfo.IsEventregistered = false;
            }
        }

        /// <summary>
        /// Removes element from avoidance group
        /// </summary>
        private static void TargetElementUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Unloading drops the element from its current group, detaching its handlers and
            // possibly the window-level handler. It rejoins its group when it is loaded again.
            RemoveTargetElement(element);
            // Unloaded is heard only from members whose handlers were registered, that is, whose
            // group reached two members.
            if (element != null)
            {
                // Removing before adding keeps a single Loaded subscription even if Unloaded fires
                // again before the next Loaded.
                element.Loaded -= TargetElementLoaded;
                element.Loaded += TargetElementLoaded;
            }
        }

        /// <summary>
        /// Adds element back to its avoidance group
        /// </summary>
        private static void TargetElementLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                // The handler removes itself so that only the first Loaded after an unload
                // rejoins; the rejoin snapshots the margin restored at removal as the new default.
                element.Loaded -= TargetElementLoaded;
                AddTargetElement(element);
                ScheduleUpdatePosition(element);
            }
        }

        /// <summary>
        /// Schedules position update
        /// </summary>
        private static void MainWindow_LayoutUpdated(object sender, EventArgs e)
        {
            // Any layout pass of the main window reschedules every group; ScheduleUpdatePosition
            // only changes a flag on a group's value, so enumerating the keys while it runs does
            // not modify the dictionary.
            if(_avoidanceGroups.Count > 0)
            {
                foreach(string key in _avoidanceGroups.Keys)
                {
                    if(_avoidanceGroups[key].GroupMembers.Count > 0)
                    {
                        // The first member is passed only so ScheduleUpdatePosition can read its
                        // GroupID; any member of the group would give the same ID.
                        ScheduleUpdatePosition(_avoidanceGroups[key].GroupMembers[0].TargetElement);
                    }
                }
            }
        }

        /// <summary>
        /// Schedules position update
        /// </summary>
        private static void TargetElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScheduleUpdatePosition(sender as FrameworkElement);
        }

        /// <summary>
        /// Schedules update avoidance position
        /// </summary>
        private static void ScheduleUpdatePosition(FrameworkElement element)
        {
            string groupID = GetGroupID(element);
            // The group entry is indexed without a check, so callers need it to exist for any
            // non-empty GroupID; the flag keeps several events in one layout pass from queuing
            // more than one update per group.
            if(!string.IsNullOrEmpty(groupID) && !_avoidanceGroups[groupID].IsUpdateScheduled)
            {
                // Loaded priority is below Render, so the update runs after pending layout and
                // rendering and reads bounds from the finished layout.
                Application.Current.Dispatcher.BeginInvoke(new Action<string>(UpdatePosition), System.Windows.Threading.DispatcherPriority.Loaded, groupID);
                _avoidanceGroups[groupID].IsUpdateScheduled = true;
            }
        }

        /// <summary>
        /// Updates avoidance position
        /// </summary>
        private static void UpdatePosition(string groupID)
        {
            if (!string.IsNullOrEmpty(groupID) && _avoidanceGroups.ContainsKey(groupID))
            {
                var elementsInfo = _avoidanceGroups[groupID].GroupMembers;
                // A group of one has nothing to avoid; it still falls through to clear the
                // schedule flag at the end.
                if(elementsInfo.Count > 1)
                {
                    // Only the first member whose Strategy is not None is moved; the exact
                    // Strategy value is not otherwise distinguished, and every other member counts
                    // as an obstacle whatever its own Strategy.
                    GroupMemberElementInfo groupTargetInfo = elementsInfo.FirstOrDefault(info => GetStrategy(info.TargetElement) != AvoidanceStrategy.None);
                    if (groupTargetInfo != null)
                    {
                        Rect groupTargetScreenBounds = GetScreenBounds(groupTargetInfo.TargetElement);
                        // Empty bounds, from a detached element or, with IsOnlyContentRelevant,
                        // from no usable content, skip the whole update but still clear the flag.
                        if (!groupTargetScreenBounds.IsEmpty)
                        {
                            // The shift applied by earlier passes is taken back out so each pass
                            // measures from the default-margin position instead of stacking on its
                            // own result. With default Left 10 and current Left 40, the diff is
                            // 30, so a rectangle at X 200, width 100 becomes X 170, width 130: the
                            // left edge moves back while the right edge stays at 300.
                            Thickness thicknessDiff = CalcThicknessDiff(groupTargetInfo.TargetElement.Margin, groupTargetInfo.DefaultMargin);
                            groupTargetScreenBounds = new Rect(
                                groupTargetScreenBounds.X - thicknessDiff.Left,
                                groupTargetScreenBounds.Y - thicknessDiff.Top,
                                Math.Floor(Math.Max(0, groupTargetScreenBounds.Width + thicknessDiff.Left + thicknessDiff.Right)),
                                Math.Floor(Math.Max(0, groupTargetScreenBounds.Height + thicknessDiff.Top + thicknessDiff.Bottom)));

                            // Starting from the default means a side no obstacle pushes this pass
                            // returns to its default, and a Direction of None matches no case
                            // below, leaving the whole default margin.
                            Thickness newMargin = groupTargetInfo.DefaultMargin;
                            AvoidanceDirection direction = GetDirection(groupTargetInfo.TargetElement);

                            foreach (GroupMemberElementInfo elementInfo in elementsInfo.Where(info => info != groupTargetInfo))
                            {
                                Rect elementScreenBounds = GetScreenBounds(elementInfo.TargetElement);
                                if (!elementScreenBounds.IsEmpty)
                                {
                                    int collisionRadius = GetCollisionRadius(elementInfo.TargetElement);
                                    // Radius 5 turns an obstacle at (0,0) sized 20 by 20 into one
                                    // at (-5,-5) sized 30 by 30, so the mover keeps that much
                                    // extra distance.
                                    elementScreenBounds.Inflate(collisionRadius, collisionRadius);

                                    // Rect is a struct, so intersecting a copy leaves the mover's
                                    // bounds intact for the next obstacle; the copy becomes Empty
                                    // when the two do not overlap.
                                    Rect intersection = groupTargetScreenBounds;
                                    intersection.Intersect(elementScreenBounds);
                                    if (!intersection.IsEmpty)
                                    {
                                        switch (direction)
                                        {
                                            case AvoidanceDirection.Left:
                                                {
                                                    // The pushed side grows by the overlap depth
                                                    // measured from that side of the mover, is never
                                                    // lowered by a later obstacle because of Math.Max,
                                                    // and is capped at the mover's width or height. With
                                                    // mover Left 100, width 200, default Left 10 and an
                                                    // overlap whose Right is 140, the left margin
                                                    // becomes 10 + 40 = 50.
                                                    newMargin.Left = Math.Ceiling(Math.Min(groupTargetScreenBounds.Width, Math.Max(newMargin.Left, groupTargetInfo.DefaultMargin.Left + Math.Abs(groupTargetScreenBounds.Left - intersection.Right))));
                                                }
                                                break;
                                            case AvoidanceDirection.Right:
                                                {
                                                    // The Right, Top and Bottom cases mirror Left: depth
                                                    // runs from the mover's right, top or bottom edge to
                                                    // the far side of the overlap.
                                                    newMargin.Right = Math.Ceiling(Math.Min(groupTargetScreenBounds.Width, Math.Max(newMargin.Right, groupTargetInfo.DefaultMargin.Right + Math.Abs(groupTargetScreenBounds.Right - intersection.Left))));
                                                }
                                                break;
                                            case AvoidanceDirection.Top:
                                                {
                                                    newMargin.Top = Math.Ceiling(Math.Min(groupTargetScreenBounds.Height, Math.Max(newMargin.Top, groupTargetInfo.DefaultMargin.Top + Math.Abs(groupTargetScreenBounds.Top - intersection.Bottom))));
                                                }
                                                break;
                                            case AvoidanceDirection.Bottom:
                                                {
                                                    newMargin.Bottom = Math.Ceiling(Math.Min(groupTargetScreenBounds.Height, Math.Max(newMargin.Bottom, groupTargetInfo.DefaultMargin.Bottom + Math.Abs(groupTargetScreenBounds.Bottom - intersection.Top))));
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // Writing the margin starts a new layout pass, whose LayoutUpdated
                            // schedules another update; the equality check lets that cycle stop
                            // once a pass produces the margin already set.
                            if(!groupTargetInfo.TargetElement.Margin.Equals(newMargin))
                            {
                                groupTargetInfo.TargetElement.Margin = newMargin;
                            }
                        }
                    }
                }
                // Clearing the flag lets the next event queue another update; if the group was
                // removed before this ran, the check above skips it and a re-created group starts
                // with a cleared flag.
                _avoidanceGroups[groupID].IsUpdateScheduled = false;
            }
        } 

        /// <summary>
        /// Gets the current screen bounds (dpi aware) for specified element
        /// </summary>
        /// <param name="forElement">Instance of <see cref="FrameworkElement"/> to get bounds for</param>    
        private static Rect GetScreenBounds(FrameworkElement forElement)
        {
            Rect result = Rect.Empty;
            // An element not connected to a presentation source has no screen position and yields
            // Empty, which UpdatePosition treats as absent.
            PresentationSource source = PresentationSource.FromVisual(forElement);
            if (source != null)
            {
                Point location = forElement.PointToScreen(new Point(0, 0));

                // PointToScreen gives device pixels; dividing by the system DPI factors brings the
                // origin back to the device-independent units of RenderSize. At a factor of 1.5, a
                // screen X of 300 becomes 200.
                result = new Rect(
                    location.X / SiEffects.LanreLixEffectsHelper.SystemDpiFactors.X,
                    location.Y / SiEffects.LanreLixEffectsHelper.SystemDpiFactors.Y,
                    forElement.RenderSize.Width,
                    forElement.RenderSize.Height);

                // With IsOnlyContentRelevant, only the part covered by drawn descendants counts;
                // descendant bounds are local, so they are offset to the screen origin before
                // intersecting, and no usable content makes the whole element Empty.
                if (!result.IsEmpty && GetIsOnlyContentRelevant(forElement))
                {
                    Rect contentBounds = VisualTreeHelper.GetDescendantBounds(forElement);
                    if (!contentBounds.IsEmpty && !double.IsInfinity(contentBounds.X) && !double.IsInfinity(contentBounds.Y))
                    {
                        contentBounds.Offset(new Vector(result.X, result.Y));
                        result.Intersect(contentBounds);
                    }
                    else
                    {
                        result = Rect.Empty;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Calcs difference between two <see cref="Thickness"/> structures
        /// </summary>
        /// <param name="minuend">Minuend</param>
        /// <param name="subtrahend">Subtrahend</param>
        private static Thickness CalcThicknessDiff(Thickness minuend, Thickness subtrahend)
        {
            // Each side is subtracted separately; UpdatePosition uses current minus default margin
            // to get the shift earlier passes applied.
            return new Thickness(
                    minuend.Left - subtrahend.Left,
                    minuend.Top - subtrahend.Top,
                    minuend.Right - subtrahend.Right,
                    minuend.Bottom - subtrahend.Bottom);
        }

        /// <summary>
        /// Class source for avoidance info data
        /// </summary>
        private class GroupInfo
        {
            /// <summary>
            /// Determines is update scheduled
            /// </summary>
            public bool IsUpdateScheduled { get; set; }

            /// <summary>
            /// Avoidance group
            /// </summary>
            public List<GroupMemberElementInfo> GroupMembers { get; set; }
        }

        /// <summary>
        /// Class source for element avoidance info data
        /// </summary>
        private class GroupMemberElementInfo
        {
            /// <summary>
            /// Gets or sets target element
            /// </summary>
            public FrameworkElement TargetElement { get; set; }

            /// <summary>
            /// Gets or sets margin stored before update process
            /// </summary>
            public Thickness DefaultMargin { get; set; }

            /// <summary>
            /// Determines if events registered for instance
            /// </summary>
            public bool IsEventregistered { get; set; }

            /// <summary>
            /// Initializes a new instance of the GroupMemberElementInfo class.
            /// </summary>
            /// <param name="targetElement">Target element</param>
            public GroupMemberElementInfo(FrameworkElement targetElement)
            {
                if (targetElement != null)
                {
                    TargetElement = targetElement;
                    // This snapshot is the baseline for every pass of UpdatePosition and the
                    // margin RemoveTargetElement restores; a null element leaves it at zero
                    // thickness and TargetElement null.
                    DefaultMargin = targetElement.Margin;
                }
            }
        }
    }
}
