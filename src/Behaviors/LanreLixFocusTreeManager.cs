namespace FenraNo.Behaviors
{
  using System;
  using System.ComponentModel;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Threading;

  /// <summary>
  /// manages focus setting for user controls (with nested child controls) independent of their "activation" order
  /// </summary>
  public class LanreLixFocusTreeManager
  {

    /// <summary>
    /// must be attached to dependecy object that shall be used as root  for a focus tree
    /// </summary>
    private static readonly DependencyProperty FocusTreeManagerProperty = DependencyProperty.RegisterAttached("FocusTreeManager", typeof(LanreLixFocusTreeManager), typeof(LanreLixFocusTreeManager), new FrameworkPropertyMetadata(null, FocusTreeManagerPropertyChanged));


    /// <summary>
    /// can be attached to dependency objects that shall be included into the focus management
    /// </summary>
    public static readonly DependencyProperty FocusPriorityProperty = DependencyProperty.RegisterAttached("FocusPriority", typeof(int), typeof(LanreLixFocusTreeManager), new FrameworkPropertyMetadata(0, FocusPriorityPropertyChanged));


    /// <summary>
    /// Element auf das der Focus beim Sichtbar werden des Elements gesetzt wird
    /// </summary>
    public static readonly DependencyProperty FocusedElementProperty = DependencyProperty.RegisterAttached("FocusedElement", typeof(IInputElement), typeof(LanreLixFocusTreeManager), new FrameworkPropertyMetadata(null));


    /// <summary>
    /// Bestimmt ob Focus beim Sichtbar werden des Elements auf dieses Element gesetzt wird
    /// </summary>
    public static readonly DependencyProperty FocusableProperty = DependencyProperty.RegisterAttached("Focusable", typeof(bool?), typeof(LanreLixFocusTreeManager), new FrameworkPropertyMetadata(null));


    /// <summary>
    /// Verzögerungszeit zum setzen des Focus
    /// </summary>
    public static readonly DependencyProperty DelayProperty = DependencyProperty.RegisterAttached("Delay", typeof(TimeSpan), typeof(LanreLixFocusTreeManager), new FrameworkPropertyMetadata(TimeSpan.Zero)); 


    /// <summary>
    /// Each manager instance belongs to exactly one root element; Attach and Detach overwrite this
    /// field, so one instance must not be set on two roots.
    /// </summary>
    private DependencyObject _attachObject = null;
    private List<LanreLixFocusTreeHelper> _treeHelperList = null;
    /// <summary>
    /// Shared across all managers: the helper whose focus attempt failed and should be retried
    /// after the next layout pass; any keyboard focus change clears it.
    /// </summary>
    private static LanreLixFocusTreeHelper _newFocus;


    static LanreLixFocusTreeManager()
    {
      // A class handler sees every keyboard focus change on any UIElement, even handled ones, so a
      // root regaining focus can always hand focus down to its registered children.
      EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.GotKeyboardFocusEvent, new RoutedEventHandler(UIElement_GotFocus));
    }

    public static int GetFocusPriority(DependencyObject obj)
    {
      return (int)obj.GetValue(FocusPriorityProperty);
    }

    public static void SetFocusPriority(DependencyObject obj, int value)
    {
      obj.SetValue(FocusPriorityProperty, value);
    }

    private static void FocusPriorityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      DependencyObject dp = sender as DependencyObject;
      if (dp != null)
      {
        // Only a priority above zero creates a helper; zero or negative removes it, so 0 (the
        // default) means "not managed".
        LanreLixFocusTreeHelper.UpdateHandler(sender, (int)args.NewValue);
      }
    }
     

    [Description("Element auf das der Focus beim Sichtbar werden des Elements gesetzt wird")]
    public static IInputElement GetFocusedElement(DependencyObject obj)
    {
      return (IInputElement)obj.GetValue(FocusedElementProperty);
    }

    public static void SetFocusedElement(DependencyObject obj, IInputElement value)
    {
      obj.SetValue(FocusedElementProperty, value);
    }

    [Description("Bestimmt ob Focus beim Sichtbar werden des Elements auf dieses Element gesetzt wird")]
    public static bool? GetFocusable(DependencyObject obj)
    {
      return ((bool?)obj.GetValue(FocusableProperty));
    }

    public static void SetFocusable(DependencyObject obj, bool? value)
    {
      obj.SetValue(FocusableProperty, value);
    }

    [Description("Verzögerungszeit zum setzen des Focus")]
    public static TimeSpan GetDelay(DependencyObject obj)
    {
      return (TimeSpan)obj.GetValue(DelayProperty);
    }

    public static void SetDelay(DependencyObject obj, TimeSpan value)
    {
      obj.SetValue(DelayProperty, value);
    }

    private static LanreLixFocusTreeManager GetFocusTreeManager(DependencyObject obj)
    {
      return (LanreLixFocusTreeManager)obj.GetValue(FocusTreeManagerProperty);
    }

    private static void SetFocusTreeManager(DependencyObject obj, LanreLixFocusTreeManager value)
    {
      obj.SetValue(FocusTreeManagerProperty, value);
    }

    private static void FocusTreeManagerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      // Setting the same instance again must not detach and reattach, which would drop the root's
      // LayoutUpdated subscription state needlessly.
      if (args.OldValue == args.NewValue)
      {
        return;
      }

      DependencyObject dependencyObject = sender as DependencyObject;
      if (dependencyObject == null)
      {
        throw new InvalidCastException("Type of sender must be a DependencyObject");
      }

      // Detach must run before Attach so the old manager stops listening to LayoutUpdated before
      // the new one takes the element.
      if (args.OldValue != null)
      {
        ((LanreLixFocusTreeManager)args.OldValue).Detach(dependencyObject);
      }

      if (args.NewValue != null)
      {
        ((LanreLixFocusTreeManager)args.NewValue).Attach(dependencyObject);
      }
    }

    private void Attach(DependencyObject attachObject)
    {
      _attachObject = attachObject;
      UIElement uie = attachObject as UIElement;
      if (uie != null) uie.LayoutUpdated += uie_LayoutUpdated;
    }

    private void Detach(DependencyObject attachObject)
    {
      _attachObject = null;
      UIElement uie = attachObject as UIElement;
      if (uie != null) uie.LayoutUpdated -= uie_LayoutUpdated;

    }

    void uie_LayoutUpdated(object sender, EventArgs e)
    {
      // A focus attempt that failed (for example because the target was not yet visible) is
      // retried once layout has settled; ApplicationIdle lets bindings and rendering finish first.
      if (_newFocus != null)
      {
        // force delegate call 
        _newFocus.AttachObject.Dispatcher.BeginInvoke(new Action(() =>
        {
          // Checked again inside the callback because a focus change between queueing and running
          // may already have cleared the pending helper.
          if (_newFocus != null) _newFocus.SetFocus(null);
        }), DispatcherPriority.ApplicationIdle);
      } 
    }

    /// <summary>
    /// register item in focus tree structure sort and set focus to order list
    /// focus will be set always to the last child in the list
    /// </summary>
    private void Register(LanreLixFocusTreeHelper focusTreeHelper)
    {
      if (_treeHelperList == null)
        _treeHelperList = new List<LanreLixFocusTreeHelper>();
      if (!_treeHelperList.Contains(focusTreeHelper))
      { 
        _treeHelperList.Add(focusTreeHelper);
        // The list is kept ascending by FocusPriority, so SetChildFocus, scanning from the end,
        // tries the highest priority first; equal priorities keep no guaranteed order because
        // List.Sort is unstable.
        _treeHelperList.Sort();
        
        // if siblings of the element already have focus then activate layout
        DependencyObject attachObject = focusTreeHelper.AttachObject;
        // A child registered after its ancestor already holds focus would otherwise never receive
        // focus, since no new GotKeyboardFocus event arrives.
        if (IsFocusedInParentPath(attachObject))
        {
          SetChildFocus(attachObject as UIElement);
        }
      }
    }

    private void Unregister(LanreLixFocusTreeHelper focusTreeHelper)
    {
      if (_treeHelperList == null) return;
      _treeHelperList.Remove(focusTreeHelper);
    }

    /// <summary>
    /// Walks up the visual tree to the nearest ancestor carrying a manager; if none exists and
    /// create is true, a manager is created on the top visual root, so every tree gets at most one
    /// implicit root manager.
    /// </summary>
    private static LanreLixFocusTreeManager FindRootManager(DependencyObject parent, bool create)
    {
      while (parent != null)
      {
        // The start element itself is skipped: a helper never finds a manager set on its own
        // element, only on an ancestor or the root.
        DependencyObject newParent = VisualTreeHelper.GetParent(parent);
        if (newParent != null)
        {
          LanreLixFocusTreeManager manager = GetFocusTreeManager(newParent);
          if (manager != null)
            return manager;
          parent = newParent;
        }
        else
        {
          if (LanreLixVisualTreeTools.GetRootVisual(parent) == parent)
          {
            // reach the end of the tree
            LanreLixFocusTreeManager manager = GetFocusTreeManager(parent);
            if (manager == null && create)
            {
              manager = new LanreLixFocusTreeManager();
              SetFocusTreeManager(parent, manager);
            }
            return manager;
          }
          parent = newParent;
        }
      }
      return null;
    }

    private static void UIElement_GotFocus(object sender, RoutedEventArgs e)
    {
      _newFocus = null;
      KeyboardFocusChangedEventArgs kfcea = e as KeyboardFocusChangedEventArgs;
      if (kfcea == null) return;
      DependencyObject dp = kfcea.NewFocus as DependencyObject;
      if (dp != null)
      {
        LanreLixFocusTreeManager manager = GetFocusTreeManager(dp);
        if (manager != null)
          manager.SetChildFocus(kfcea.NewFocus as UIElement);
      }
   }


   /// <summary>
   /// True when the keyboard-focused element is the element itself or one of its visual ancestors.
   /// </summary>
   private static bool IsFocusedInParentPath(DependencyObject element)
    {
      if (element == null) return false;
      IInputElement focusedElement = Keyboard.FocusedElement;
      if (focusedElement == null) return false;
      for (DependencyObject parent = element; parent != null ; parent = VisualTreeHelper.GetParent(parent))
      {
        if (parent == focusedElement) return true;
      }
      return false;
    }

    /// <summary>
    /// evaluation of child the last register and fallback if elemnet exist
    /// </summary>
    private void SetChildFocus(UIElement parent)
    {
      // set focus on last one if tree is registered
      int cnt;
      // Highest priority first; the first helper that reports success stops the search.
      if (_treeHelperList != null && (cnt = _treeHelperList.Count) > 0)
      {
        for (int i = cnt - 1; i >= 0; --i)
        {
          LanreLixFocusTreeHelper treeHelper = _treeHelperList[i];
          if (treeHelper.SetFocus(parent)) return;
        }
      }

      // else if we own a focusable element set it focus there
      IInputElement ie = _attachObject as IInputElement;
      // Fallback when no registered child could take focus: the root itself gets focus if it is an
      // input element.
      if (ie != null) ie.Focus();
    }

    private class LanreLixFocusTreeHelper : IComparable<LanreLixFocusTreeHelper>
    {
      /// <summary>
      /// used to update dependency object with the FocusTreeManagerProperty
      /// </summary>
      private static readonly DependencyProperty FocusTreeHelperProperty = DependencyProperty.RegisterAttached("FocusTreeHelper", typeof(LanreLixFocusTreeHelper), typeof(LanreLixFocusTreeHelper), new FrameworkPropertyMetadata(null, FocusTreeHelperPropertyChanged));


      internal static void UpdateHandler(DependencyObject sender, int priority)
      {
        bool matchHelper = GetFocusTreeHelper(sender) != null;
        // Acts only when "priority above zero" and "helper present" disagree, so changing between
        // two positive priorities keeps the same helper instance and its registration.
        if (priority > 0 != matchHelper)
        {
          if (priority > 0)
            SetFocusTreeHelper(sender, new LanreLixFocusTreeHelper());
          else
            SetFocusTreeHelper(sender, null);
        }
      }

      private static LanreLixFocusTreeHelper GetFocusTreeHelper(DependencyObject obj)
      {
        return (LanreLixFocusTreeHelper)obj.GetValue(FocusTreeHelperProperty);
      }

      private static void SetFocusTreeHelper(DependencyObject obj, LanreLixFocusTreeHelper value)
      {
        obj.SetValue(FocusTreeHelperProperty, value);
      }

      private static void FocusTreeHelperPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
        if (args.OldValue == args.NewValue)
        {
          return;
        }

        DependencyObject dependencyObject = sender as DependencyObject;
        if (dependencyObject == null)
        {
          throw new InvalidCastException("Type of sender must be a DependencyObject");
        }

        if (args.OldValue != null)
        {
          ((LanreLixFocusTreeHelper)args.OldValue).Detach(dependencyObject);
        }

        if (args.NewValue != null)
        {
          ((LanreLixFocusTreeHelper)args.NewValue).Attach(dependencyObject);
        }
      }


      private DependencyObject _attachObject = null;
      private LanreLixFocusTreeManager _rootManager = null;
      private DispatcherTimer _timer;

      public DependencyObject AttachObject
      {
        get { return _attachObject; }
      }

      private void Attach(DependencyObject attachObject)
      {
        _attachObject = attachObject;
        UIElement uie = attachObject as UIElement;
        if (uie != null) uie.LayoutUpdated += uie_LayoutUpdated;
        // Registration happens immediately and again on every layout pass, because the element may
        // not yet be in its final visual tree when the helper is attached.
        UpdateRootManager();
      }

      private void Detach(DependencyObject attachObject)
      {
        UIElement uie = attachObject as UIElement;
        if (uie != null) uie.LayoutUpdated -= uie_LayoutUpdated;
        if (_rootManager != null) _rootManager.Unregister(this);
        _rootManager = null;
        if (_newFocus == this) _newFocus = null;
        _attachObject = null;
      }

      void uie_LayoutUpdated(object sender, EventArgs e)
      {
        UpdateRootManager();
      }

      private void UpdateRootManager()
      {
        if (_attachObject == null) return;
        // Passing true means the top visual root gets a manager created on demand if no ancestor
        // has one.
        LanreLixFocusTreeManager newManager = FindRootManager(true);
        if (_rootManager != newManager)
        {
          if (_rootManager != null) _rootManager.Unregister(this);
          _rootManager = newManager;
          if (newManager != null) newManager.Register(this);
        }
      }

      private LanreLixFocusTreeManager FindRootManager(bool create)
      {
        return LanreLixFocusTreeManager.FindRootManager(_attachObject, create);
      }

      internal bool SetFocus(UIElement parent = null)
      {
        // Proceeds when parent is null (a retry from layout), when parent is this helper's own
        // element, or when this helper's element lies under parent; otherwise the request belongs
        // to another branch.
        if (!(/* special case: attached to the root element */ parent != null && parent != _attachObject) ||   /* default case: attached to the child that gets activated  */ LanreLixVisualTreeTools.IsChildOf(parent, _attachObject))
        {
          bool ret = SetFocus(_attachObject, true);
          // A failed attempt is remembered so the next LayoutUpdated of the root retries it;
          // success clears the pending retry.
          _newFocus  = ret ? null : this;
          return ret;
        }
        return false;
      }

      /// <summary>
      /// retrieves the actual focusable element from a switch containerthat became visible
      /// evaluates the current element under attachobject and set's focus to it
      /// </summary>
      /// <param name="obj">depending on the source this should be a ContainerControl tree or a focusable element</param>
      /// <param name="useDelay">delay handling is used if the element becomes visible (not in the first layer tree change)</param>
      /// <returns>the current focused element</returns>
      private static bool SetFocus(DependencyObject obj, bool useDelay = true)
      {
        UIElement uie = obj as UIElement;
        // Hidden elements are refused so a collapsed panel never steals focus; the retry on layout
        // handles the moment it becomes visible.
        if (uie != null && !uie.IsVisible) return false;
        UIElement3D uie3D = obj as UIElement3D;
        if (uie3D != null && !uie3D.IsVisible) return false;

        IInputElement ie = FindFocusableElement(obj);
        if (ie != null && ie.Focusable)
        {
          TimeSpan delay = useDelay ? GetDelay(obj) : TimeSpan.Zero;
            // set focus directly
          if (delay == TimeSpan.Zero)
          {
            bool ret = ie.Focus();
            if (ret) _newFocus = null;
            return ret;
          }
            // set focus with delay
          else
          {
            LanreLixFocusTreeHelper helper = GetFocusTreeHelper(obj);
            if (helper != null) helper.StartTimer(delay);
            // Reported as success even though focus is set later, so the caller stops trying
            // lower-priority helpers and no layout retry is queued.
            return true;
          }
        }
        return false;
      }

      private void StartTimer(TimeSpan delay)
      {
        if (_attachObject != null)
        {
          if (_timer == null)
          {
            _timer = new DispatcherTimer(DispatcherPriority.Background, _attachObject.Dispatcher);
            _timer.Tick += _timer_Tick;
          }
          _timer.Interval = delay;
          _timer.Start();
        }
      }

      void _timer_Tick(object sender, EventArgs e)
      {
        _timer.Stop();
        // useDelay is false here so the timer callback focuses directly instead of restarting the
        // same delay forever.
        if (_attachObject != null) SetFocus(_attachObject, false);
      }

      private static IInputElement FindFocusableElement(DependencyObject element)
      {
        IInputElement ie = GetFocusedElement(element);
        // A FocusedElement outside this element's subtree is ignored and the element itself
        // becomes the candidate.
        if (!(ie is DependencyObject) || !LanreLixVisualTreeTools.IsChildOf(element, (DependencyObject)ie)) ie = element as IInputElement;
        if (ie != null)
        {
          // if there is a specified focus element the we go into it
          // and try to find the best focus
          DependencyObject parent = ie as DependencyObject;
          if (parent != null)
          {
            // Descends into the first child that names its own FocusedElement (unless Focusable is
            // explicitly false) or is marked Focusable true; the recursion ends at an element with
            // no such descendant.
            foreach (DependencyObject child in LanreLixVisualTreeTools.GetChildrenRecursive(parent))
            {
              IInputElement newInputElement = GetFocusedElement(child);
              if (newInputElement != null && GetFocusable(child) != false && LanreLixVisualTreeTools.IsChildOf(parent, child))
              {
                return FindFocusableElement(child);
              }
              // same procedure but for child elements with fthe Focusable attribute true
              newInputElement = child as IInputElement;
              if (newInputElement != null && GetFocusable(child) == true)
              {
                return FindFocusableElement(child);
              }
            }
          }
        }
        // if the current focused element is not under element so we return
        // it but we do not do no additional search
        return ie;
      }

      public int CompareTo(LanreLixFocusTreeHelper other)
      {
        if (this == other) return 0;
        if (other == null) return 1; // this is bigger if it's the only one
        // A detached helper counts as priority -1 so it sorts before every attached one and is
        // tried last.
        int thisPrio =_attachObject != null ? GetFocusPriority(_attachObject) : -1;
        int otherPrio =  other._attachObject != null ? GetFocusPriority(other._attachObject) : -1;
        return thisPrio.CompareTo(otherPrio);
      }
    }
  }
}
