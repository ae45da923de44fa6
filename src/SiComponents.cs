/*
 * WPF controls and helpers, built on dependency properties. A button refreshes its bound Text when
 * the static language manager reports a culture change. A content control publishes a read-only
 * flag that says whether its content is present and visible. A Selector keeps only the selected
 * item's container visible and plays a forward or backward storyboard between the old and new
 * containers, holding back the SelectionChanged event until that storyboard completes. An attached
 * Freezable hit-test behavior hooks the HitTestRequired event of elements that implement
 * SiIHitTestCallback, and its clip subclass turns hits outside a geometry into misses, while an
 * attribute maps selector names to dotted dependency-property paths that it resolves through
 * reflection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Markup;
using System.Reflection;
using System.Linq;
using FenraNo.Manager;
using System.Windows.Interactivity;

namespace FenraNo
{
  /// <summary>
  /// Button with an extra ImageOrBrush and Text value, and a Text binding that is re-read on each
  /// culture change while the button is loaded.
  /// </summary>
  public class LanreLixImageButton : Button
  {
    /// <summary>
    /// Registered as object with no change callback, so any value is stored exactly as given; this
    /// class converts or checks nothing.
    /// </summary>
    public static readonly DependencyProperty ImageOrBrushProperty =
    DependencyProperty.Register("ImageOrBrush", typeof(object), typeof(LanreLixImageButton),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Description("Kann ein Brush, ImageSource, Color, Visual, Color oder Color-String sein.")]
    public object ImageOrBrush
    {
      get
      {
        return GetValue(ImageOrBrushProperty);
      }
      set
      {
        SetValue(ImageOrBrushProperty, value);
      }
    }

    public static readonly DependencyProperty TextProperty =
    DependencyProperty.Register("Text", typeof(string), typeof(LanreLixImageButton),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

    [System.ComponentModel.DefaultValue(null)]
    public string Text
    {
      get
      {
        return (string)GetValue(TextProperty);
      }
      set
      {
        SetValue(TextProperty, value);
      }
    }

    /// <summary>
    /// Overriding the default style key makes the control look up a theme style keyed by its own
    /// type instead of using Button's style.
    /// </summary>
    static LanreLixImageButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixImageButton), new FrameworkPropertyMetadata(typeof(LanreLixImageButton)));
    }

    public LanreLixImageButton()
      : base()
    {
      // The culture subscription is tied to Loaded/Unloaded because the event is static: a handler
      // left attached would keep the button reachable after it leaves the tree.
      Loaded += new RoutedEventHandler(LanreLixImageButton_Loaded);
      Unloaded += new RoutedEventHandler(LanreLixImageButton_Unloaded);
    }

    void LanreLixImageButton_Loaded(object sender, RoutedEventArgs e)
    {
      LanreLixLanguageManager.CultureChanged += new EventHandler<CultureChangeEventArgs>(LanreLixLanguageManager_CultureChanged);
    }

    void LanreLixImageButton_Unloaded(object sender, RoutedEventArgs e)
    {
      // A new delegate still removes the one added in Loaded, because delegate equality compares
      // target and method; each Loaded adds one handler and each Unloaded removes one.
      LanreLixLanguageManager.CultureChanged -= new EventHandler<CultureChangeEventArgs>(LanreLixLanguageManager_CultureChanged);
    }

    void LanreLixLanguageManager_CultureChanged(object sender, CultureChangeEventArgs e)
    {
      // Only a bound Text is refreshed: UpdateTarget re-reads the binding source, so a converter
      // or localized source can return the new culture's string; a locally set Text is left
      // unchanged.
      var bindingExpr = BindingOperations.GetBindingExpression(this, TextProperty);
      if (bindingExpr != null)
        bindingExpr.UpdateTarget();
    }

  }


  /// <summary>
  /// Content control that reports in <see cref="IsContentVisible"/> whether its
  /// <see cref="ContentControl.Content"/> is present and visible.
  /// </summary>
  public class LanreLixContentControl : ContentControl
  {
    public static readonly DependencyProperty ContentVisibleProperty =
      DependencyProperty.Register("ContentVisible", typeof(bool), typeof(LanreLixContentControl),
              new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ContentVisiblePropertyChanged)));
    public bool ContentVisible
    {
      get { return (bool)GetValue(ContentVisibleProperty); }
      set { SetValue(ContentVisibleProperty, value); }
    }

    private static void ContentVisiblePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var control = sender as LanreLixContentControl;
      if (control != null)
      {
        var value = (bool)args.NewValue;
      }
    }

    /// <summary>
    /// The key stays private so only this class can set IsContentVisible; the public field below
    /// lets bindings and triggers read it.
    /// </summary>
    private static readonly DependencyPropertyKey IsContentVisiblePropertyKey =
      DependencyProperty.RegisterReadOnly("IsContentVisible", typeof(bool), typeof(LanreLixContentControl),
              new PropertyMetadata(false));

    /// <summary>
    /// Public read-only identifier of IsContentVisible, usable in XAML triggers and bindings but
    /// not for SetValue.
    /// </summary>
    public static readonly DependencyProperty IsContentVisibleProperty = IsContentVisiblePropertyKey.DependencyProperty;

    public bool IsContentVisible
    {
      get { return (bool)GetValue(IsContentVisiblePropertyKey.DependencyProperty); }
      private set { SetValue(IsContentVisiblePropertyKey, value); }
    }

    static LanreLixContentControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixContentControl), new FrameworkPropertyMetadata(typeof(LanreLixContentControl)));
    }

    /// <summary>
    /// The IsVisibleChanged handler moves from the old content to the new one, so the flag tracks
    /// only the current content; without the removal, old content would keep recomputing it.
    /// </summary>
    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);
      var uie = oldContent as UIElement;
      if (uie != null)
        uie.IsVisibleChanged -= uie_IsVisibleChanged;
      uie = newContent as UIElement;
      if (uie != null)
        uie.IsVisibleChanged += uie_IsVisibleChanged;
      CheckContentVisible();
    }

    /// <summary>
    /// Re-runs the check on every change of the content's IsVisible, although the check itself
    /// reads the Visibility property, not IsVisible.
    /// </summary>
    void uie_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      CheckContentVisible();
    }

    private void CheckContentVisible()
    {
      // No content (for example null) yields false; content that is not a UIElement, such as a
      // string, counts as visible; a UIElement counts only when its Visibility is Visible, so
      // Hidden and Collapsed both give false.
      if (HasContent)
      {
        var uie = Content as UIElement;
        IsContentVisible = uie == null || uie.Visibility == System.Windows.Visibility.Visible;
      }
      else
      {
        IsContentVisible = false;
      }
    }
  }

  /// <summary>
  /// Ermöglicht eine einfache Effizienz bei dem Umschalten bei einer Selection
  /// </summary>
  public class LanreLixItemSelector : Selector
  {
    /// <summary>
    /// Ermöglicht die Verhinderung, dass der ItemsPanel leer ist,
    /// wenn <see cref="LanreLixItemSelector"/> im clr-namespace http://schemas.microsoft.com/winfx/2006/xaml/presentation
    /// verwendet wird.
    /// </summary>
    private static readonly ItemsPanelTemplate defaultItemsPanelTemplate;

    /// <summary>
    /// The default panel is a Grid named PART_ItemSelectorItemsPanel, so every container lands in
    /// the same cell and overlaps the others; since only the selected one is visible, one item
    /// shows at a time.
    /// </summary>
    static LanreLixItemSelector()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixItemSelector), new FrameworkPropertyMetadata(typeof(LanreLixItemSelector)));
      var gridXaml = new FrameworkElementFactory(typeof(Grid));
      gridXaml.SetValue(NameProperty, "PART_ItemSelectorItemsPanel");
      defaultItemsPanelTemplate = new ItemsPanelTemplate(gridXaml);
      ItemsPanelProperty.OverrideMetadata(typeof(LanreLixItemSelector), new FrameworkPropertyMetadata(defaultItemsPanelTemplate));
    }

    private UIElement defaultItemContainer;

    /// <summary>
    /// Lazily built container used as Old/NewSelectedContainer when one side of a selection change
    /// has no container, for example on the first selection; it is reset whenever the container
    /// style changes.
    /// </summary>
    private UIElement DefaultItemContainer
    {
      get { return defaultItemContainer ?? (defaultItemContainer = CreateDefaultElement()); }
    }
    /// <summary>
    /// containerType is set first because GetContainerForItemOverride reads that field to choose
    /// the type it creates.
    /// </summary>
    private UIElement CreateDefaultElement()
    {
      containerType = GetContainerType(null);
      return GetContainerForItemOverride() as UIElement;
    }

    private Type containerType;
    /// <summary>
    /// Besides answering, this stores the container type in a field; the item container generator
    /// asks this question before it requests a container, so the following
    /// GetContainerForItemOverride call uses the type found here.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      containerType = GetContainerType(item);
      if (containerType != null)
      {
        // An item that is already an instance of the container type serves as its own container
        // and is not wrapped.
        if (item != null && containerType.IsAssignableFrom(item.GetType()))
          return true;
      }
      return base.IsItemItsOwnContainerOverride(item);
    }
    protected override DependencyObject GetContainerForItemOverride()
    {
      if (containerType != null)
      {
        // The container type needs a public parameterless constructor and must derive from
        // DependencyObject, otherwise creation or the cast throws.
        return (DependencyObject)Activator.CreateInstance(containerType);
      }
      else
        return base.GetContainerForItemOverride();
    }
    /// <summary>
    /// Holt den Containertyp zu dem item.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private Type GetContainerType(object item)
    {
      // Precedence: the TargetType of ItemContainerStyle, then the TargetType of the style the
      // selector picks for the item (passed a null container), then ItemTemplate.DataType when it
      // is a UIElement type. Null means the base container is used.
      Type type = null;
      Style s = ItemContainerStyle;
      if (s != null)
        type = s.TargetType;
      if (type == null && ItemContainerStyleSelector != null)
        s = ItemContainerStyleSelector.SelectStyle(item, null);
      if (s != null)
        type = s.TargetType;
      if (type != null)
        return type;
      else if (ItemTemplate != null && ItemTemplate.DataType is Type && typeof(UIElement).IsAssignableFrom((Type)ItemTemplate.DataType))
        return (Type)ItemTemplate.DataType;
      else
        return null;
    }
    protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
    {
      var uie = (UIElement)element;
      // Containers start collapsed except the one for the current selection (compared by
      // reference), which keeps the single-visible rule for containers generated later.
      uie.Visibility = (SelectedItem == item) ? Visibility.Visible : Visibility.Collapsed;
      base.PrepareContainerForItemOverride(element, item);
    }

    protected override void OnItemContainerStyleChanged(Style oldItemContainerStyle, Style newItemContainerStyle)
    {
      // Dropping the cached default container makes the next access rebuild it with the new
      // style's target type.
      defaultItemContainer = null;
      base.OnItemContainerStyleChanged(oldItemContainerStyle, newItemContainerStyle);
    }

    protected override void OnItemContainerStyleSelectorChanged(StyleSelector oldItemContainerStyleSelector, StyleSelector newItemContainerStyleSelector)
    {
      // The selector matters only when no ItemContainerStyle is set, because that style takes
      // precedence in GetContainerType.
      if (ItemContainerStyle == null)
        defaultItemContainer = null;
      base.OnItemContainerStyleSelectorChanged(oldItemContainerStyleSelector, newItemContainerStyleSelector);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      // A still running animation is finished first, so its deferred change is raised and its old
      // container collapsed.
      EndStoryboard(false);
      // Indices stay -1 when zero or several items are removed or added, or when the item has no
      // generated container. Example: moving from index 1 to 3 gives 1 < 3, so forward; the first
      // selection of index 2 gives -1 < 2, also forward; clearing a selection at 2 gives 2 > -1,
      // so backward; -1 and -1 play nothing.
      int old = -1, nnew = -1;
      UIElement oldContainer = null, newContainer = null;
      if (e.RemovedItems != null && e.RemovedItems.Count == 1)
      {
        oldContainer = (UIElement)ItemContainerGenerator.ContainerFromItem(e.RemovedItems[0]);
        if (oldContainer != null)
          old = ItemContainerGenerator.IndexFromContainer(oldContainer);
      }
      if (e.AddedItems != null && e.AddedItems.Count == 1)
      {
        newContainer = (UIElement)ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]);
        if (newContainer != null)
        {
          // The new container is made visible before any animation so the storyboard can animate
          // it in.
          newContainer.Visibility = System.Windows.Visibility.Visible;
          nnew = ItemContainerGenerator.IndexFromContainer(newContainer);
        }
      }
      // Both container properties are set before the storyboard begins, so the storyboard can
      // reach the two containers through them; the default container fills in for a missing side.
      OldSelectedContainer = (oldContainer != null) ? oldContainer : DefaultItemContainer;
      NewSelectedContainer = (newContainer != null) ? newContainer : DefaultItemContainer;
      Storyboard storyboard = null;
      if (old < nnew)
        storyboard = ForwardStoryboard;
      else if (old > nnew)
        storyboard = BackwardStoryboard;
      // A storyboard without children counts as no animation and takes the immediate path below.
      if (storyboard != null && storyboard.Children.Count > 0)
      {
        // While the animation runs, base.OnSelectionChanged, which raises SelectionChanged, is
        // held back; EndStoryboard raises it once the storyboard completes or the next selection
        // change arrives.
        currentStoryboard = storyboard;
        currentSelectionChangedEventArgs = e;
        try
        {
          // Begun on this selector, so its targets and property paths resolve against this
          // control.
          BeginStoryboard(storyboard);
        }
        catch (Exception ex)
        {
          // If starting fails, the pending state is cleared and the change falls through to the
          // immediate path, so the event is still raised.
          currentStoryboard = null;
          currentSelectionChangedEventArgs = null;
        }
      }
      if (currentStoryboard == null)
      {
        // Without animation the old container is collapsed at once and the event is raised
        // synchronously.
        if (oldContainer != null)
          oldContainer.Visibility = System.Windows.Visibility.Collapsed;
        base.OnSelectionChanged(e);
      }
    }
    private Storyboard currentStoryboard;

    private SelectionChangedEventArgs currentSelectionChangedEventArgs;
    /// <summary>
    /// Finishes a pending animation: the old container is collapsed and the held-back
    /// SelectionChanged is raised. The arguments are cleared before the base call, so a re-entrant
    /// call cannot raise the same event twice. Every call in this class passes false, so the
    /// storyboard is not stopped here.
    /// </summary>
    private void EndStoryboard(bool stop)
    {
      if (currentStoryboard != null)
      {
        if (stop)
          currentStoryboard.Stop();
        currentStoryboard = null;
        var continer = OldSelectedContainer;
        if (continer != null)
          continer.Visibility = System.Windows.Visibility.Collapsed;
        var e = currentSelectionChangedEventArgs;
        if (e != null)
        {
          currentSelectionChangedEventArgs = null;
          base.OnSelectionChanged(e);
        }
      }
    }
    /// <summary>
    /// Read-only from outside; the selector sets it just before each storyboard starts, to the
    /// container being left.
    /// </summary>
    private static readonly DependencyPropertyKey OldSelectedContainerPropertyKey =
      DependencyProperty.RegisterReadOnly("OldSelectedContainer", typeof(UIElement),
      typeof(LanreLixItemSelector), new PropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty OldSelectedContainerProperty = OldSelectedContainerPropertyKey.DependencyProperty;

    [Description("Animation von diesem Element zu NewSelectedContainer")]
    [Category("Animation")]
    public UIElement OldSelectedContainer
    {
      get { return (UIElement)GetValue(OldSelectedContainerPropertyKey.DependencyProperty); }
      private set { SetValue(OldSelectedContainerPropertyKey, value); }
    }

    /// <summary>
    /// Read-only from outside; the selector sets it just before each storyboard starts, to the
    /// container being shown.
    /// </summary>
    private static readonly DependencyPropertyKey NewSelectedContainerPropertyKey =
      DependencyProperty.RegisterReadOnly("NewSelectedContainer", typeof(UIElement),
      typeof(LanreLixItemSelector), new PropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty NewSelectedContainerProperty = NewSelectedContainerPropertyKey.DependencyProperty;

    [Description("Animation zu diesem Element von OldSelectedContainer")]
    [Category("Animation")]
    public UIElement NewSelectedContainer
    {
      get { return (UIElement)GetValue(NewSelectedContainerPropertyKey.DependencyProperty); }
      private set { SetValue(NewSelectedContainerPropertyKey, value); }
    }


    /// <summary>
    /// Played when the new selection's index is greater than the old one's.
    /// </summary>
    public static readonly DependencyProperty ForwardStoryboardProperty =
            DependencyProperty.Register("ForwardStoryboard", typeof(Storyboard), typeof(LanreLixItemSelector),
            new PropertyMetadata((Storyboard)null, new PropertyChangedCallback(StoryboardPropertyChanged)));

    [Description("Animation Vorwärts-Scroll")]
    [Category("Animation")]
    public Storyboard ForwardStoryboard
    {
      get
      {
        return (Storyboard)GetValue(ForwardStoryboardProperty);
      }
      set
      {
        SetValue(ForwardStoryboardProperty, value);
      }
    }

    /// <summary>
    /// Played when the new selection's index is smaller than the old one's.
    /// </summary>
    public static readonly DependencyProperty BackwardStoryboardProperty =
            DependencyProperty.Register("BackwardStoryboard", typeof(Storyboard), typeof(LanreLixItemSelector),
            new PropertyMetadata((Storyboard)null, new PropertyChangedCallback(StoryboardPropertyChanged)));

    [Description("Animation Rückwärts-Scroll")]
    [Category("Animation")]
    public Storyboard BackwardStoryboard
    {
      get
      {
        return (Storyboard)GetValue(BackwardStoryboardProperty);
      }
      set
      {
        SetValue(BackwardStoryboardProperty, value);
      }
    }
    /// <summary>
    /// Moves the Completed handler from the replaced storyboard to the new one; that handler is
    /// what ends the animation state and releases the held-back selection event.
    /// </summary>
    private static void StoryboardPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var selector = sender as LanreLixItemSelector;
      // A reference comparison, so assigning the same storyboard again leaves the handler as it
      // is.
      if (selector != null && args.OldValue != args.NewValue)
      {
        object old = args.OldValue;
        if (old is Storyboard)
        {
          var sb = (Storyboard)old;
          sb.Completed -= selector.Storyboard_Completed;
        }
        old = args.NewValue;
        if (old is Storyboard)
        {
          var sb = (Storyboard)old;
          sb.Completed += selector.Storyboard_Completed;
        }
      }
    }
    /// <summary>
    /// Raised by whichever direction storyboard finished.
    /// </summary>
    void Storyboard_Completed(object sender, EventArgs e)
    {
      EndStoryboard(false);
    }
  }

  public class LanreLixMouseFilterControl : ContentControl
  {
    static LanreLixMouseFilterControl()
    {
    }
  }

  /// <summary>
  /// Attached value that hooks a HitTestRequired event on the element it is set on; subclasses
  /// decide the hit in HitTest.
  /// </summary>
  public class LanreLixHitTestBehavior : Freezable
  {
    public static readonly DependencyProperty HitTestBehaviorProperty =
      DependencyProperty.RegisterAttached("HitTestBehavior", typeof(LanreLixHitTestBehavior), typeof(LanreLixHitTestBehavior),
        new FrameworkPropertyMetadata((LanreLixHitTestBehavior)null, HitTestBehaviorPropertyChanged));

    private UIElement uiElement;
    public UIElement ReferecedUIElement { get { return uiElement; } }

    /// <summary>
    /// Returning false refuses freezing, so each instance keeps its mutable link to one element.
    /// </summary>
    protected override bool FreezeCore(bool isChecking)
    {
      return false;
    }

    /// <summary>
    /// Creates the runtime type, so clones of a subclass stay that subclass; the type needs a
    /// parameterless constructor.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return (Freezable)Activator.CreateInstance(GetType());
    }


    public static LanreLixHitTestBehavior GetHitTestBehavior(DependencyObject obj)
    {
      return (LanreLixHitTestBehavior)obj.GetValue(HitTestBehaviorProperty);
    }

    public static void SetHitTestBehavior(DependencyObject obj, LanreLixHitTestBehavior value)
    {
      obj.SetValue(HitTestBehaviorProperty, value);
    }

    /// <summary>
    /// If the sender is not a UIElement, uie is null and the new behavior ends up attached to
    /// nothing. The old behavior is detached only if it still points at this element, since the
    /// same instance may have been attached to another element since.
    /// </summary>
    private static void HitTestBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var uie = sender as UIElement;

      var oldBehavior = args.OldValue as LanreLixHitTestBehavior;
      if (oldBehavior != null && oldBehavior.uiElement == uie)
        oldBehavior.OnUIElementChanged(null);

      var newBehavior = args.NewValue as LanreLixHitTestBehavior;
      if (newBehavior != null)
        newBehavior.OnUIElementChanged(uie);
    }

    /// <summary>
    /// A behavior serves one element at a time: attaching it to a second element first unhooks it
    /// from the first.
    /// </summary>
    private void OnUIElementChanged(UIElement uie)
    {
      if (uiElement != null)
        UnregisterHitTestEvent();

      uiElement = uie;
      if (uie != null)
        RegisterHitTestEvent();
    }

    private void RegisterHitTestEvent()
    {
      // With the default target, the element must implement SiIHitTestCallback; otherwise no event
      // is hooked and the behavior does nothing.
      hitTestTarget = GetHitTestTarget();
      if (hitTestTarget != null)
        hitTestTarget.HitTestRequired += HitTest;
    }

    private void UnregisterHitTestEvent()
    {
      if (hitTestTarget != null)
        hitTestTarget.HitTestRequired -= HitTest;
      hitTestTarget = null;
    }

    private SiIHitTestCallback hitTestTarget;

    /// <summary>
    /// Does nothing here; subclasses override it to change e.HitTestResult.
    /// </summary>
    protected virtual void HitTest(object sender, LanreLixHitTestEventArgs e)
    {
    }

    /// <summary>
    /// Virtual so a subclass can hook a target other than the element itself.
    /// </summary>
    protected virtual SiIHitTestCallback GetHitTestTarget()
    {
      return uiElement as SiIHitTestCallback;
    }
  }

  /// <summary>
  /// Hit-test behavior that rejects points outside a clip geometry, taken from Clip or from a
  /// property named by ClipPropertyName on the ClipSource element.
  /// </summary>
  public class LanreLixHitTestClipBehavior : LanreLixHitTestBehavior
  {
    public static readonly DependencyProperty ClipProperty =
      DependencyProperty.Register("Clip", typeof(Geometry), typeof(LanreLixHitTestClipBehavior),
      new FrameworkPropertyMetadata(null, ClipPropertyChanged));

    /// <summary>
    /// Caches: clipGeo holds a geometry taken from Clip; clipProperty or propertyInfo holds the
    /// resolved ClipPropertyName lookup; clipSource holds the element resolved from ClipSource.
    /// </summary>
    private Geometry clipGeo;
    private DependencyProperty clipProperty;
    private PropertyInfo propertyInfo;
    private DependencyObject clipSource;

    public Geometry Clip
    {
      get { return (Geometry)GetValue(ClipProperty); }
      set { SetValue(ClipProperty, value); }
    }

    /// <summary>
    /// Serves both Clip and ClipSource changes and clears the geometry and property caches.
    /// </summary>
    private static void ClipPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var mhtc = sender as LanreLixHitTestClipBehavior;
      if (mhtc != null)
      {
        mhtc.ResetClipGeometry();
      }
    }

    public static readonly DependencyProperty ClipSourceProperty =
      DependencyProperty.Register("ClipSource", typeof(string), typeof(LanreLixHitTestClipBehavior),
      new FrameworkPropertyMetadata(null, ClipPropertyChanged));

    public string ClipSource
    {
      get { return (string)GetValue(ClipSourceProperty); }
      set { SetValue(ClipSourceProperty, value); }
    }

    public static readonly DependencyProperty ClipPropertyNameProperty =
      DependencyProperty.Register("ClipPropertyName", typeof(string), typeof(LanreLixHitTestClipBehavior),
      new FrameworkPropertyMetadata(null, ClipPropertyNamePropertyChanged));

    public string ClipPropertyName
    {
      get { return (string)GetValue(ClipPropertyNameProperty); }
      set { SetValue(ClipPropertyNameProperty, value); }
    }

    private static void ClipPropertyNamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var mhtc = sender as LanreLixHitTestClipBehavior;
      if (mhtc != null && mhtc.clipGeo != null)
        mhtc.ResetClipGeometry();
    }
    private void ResetClipGeometry()
    {
      clipGeo = null;
      clipProperty = null;
      propertyInfo = null;
    }
    /// <summary>
    /// Order: cached Clip geometry; then the value of an already resolved property on the source;
    /// then Clip; then ClipPropertyName, tried first as a dependency property and then as a public
    /// instance CLR property. Only a geometry from Clip is cached, so a source property is read on
    /// each call. A null source returns null even when Clip is set.
    /// </summary>
    private Geometry GetClip()
    {
      if (clipGeo != null)
        return clipGeo;
      var source = GetClipSource();
      if (source == null)
        return null;
      Geometry geo = null;
      if (clipProperty != null)
        geo = source.GetValue(clipProperty) as Geometry;
      else if (propertyInfo != null)
        geo = propertyInfo.GetValue(source, null) as Geometry;

      bool setclip;
      if (geo == null)
      {
        geo = Clip;
        setclip = true;
      }
      else
        setclip = false;
      if (geo == null)
      {
        if (!string.IsNullOrEmpty(ClipPropertyName))
        {
          // Example: ClipPropertyName "Data" on a source exposing a Data geometry; the first call
          // resolves and caches the property here, and later calls read it at the clipProperty
          // branch above.
          clipProperty = LanreLixWpfTools.GetProperty(GetClipSource(), ClipPropertyName);
          if (clipProperty != null)
            return source.GetValue(clipProperty) as Geometry;
          propertyInfo = source.GetType().GetProperty(ClipPropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
          if (propertyInfo != null)
            return propertyInfo.GetValue(source, null) as Geometry;
        }
      }
      if (geo != null)
      {
        GeoTransform(geo, GetTransform());
        if (setclip)
          clipGeo = geo;
      }
      return geo;
    }
    private void GeoTransform(Geometry geo, Transform t)
    {
      if (!(t == null || t == Transform.Identity))
      {
        geo = geo.Clone();
        var tt = geo.Transform;
        if (!(tt == null || tt == Transform.Identity))
          geo.Transform = new MatrixTransform(tt.Value * t.Value);
        else
          geo.Transform = t;
      }
    }
    private Transform GetTransform()
    {
      return null;
    }
    /// <summary>
    /// An empty ClipSource means the element the behavior is attached to; otherwise the name is
    /// looked up relative to that element. A found source is cached, and a null result is looked up
    /// again on the next call.
    /// </summary>
    protected virtual DependencyObject GetClipSource()
    {

      if (clipSource == null)
      {
        var csn = ClipSource;
        if (string.IsNullOrEmpty(csn))
          clipSource = ReferecedUIElement;
        else
          clipSource = LanreLixWpfTools.FindName(csn, ReferecedUIElement);
      }
      return clipSource;
    }

    /// <summary>
    /// Returns early when another handler has decided or the result is already a miss, and only
    /// point hit tests are examined.
    /// </summary>
    protected override void HitTest(object sender, LanreLixHitTestEventArgs e)
    {
      if (e.Handled || e.HitTestResult == null)
        return;
      var pp = e.HitTestParameters as PointHitTestParameters;
      if (pp != null)
      {
        var clip = GetClip();
        if (clip != null)
        {
          // Konvertierung der Koordinaten von ReferencedUIE => clipSource
          var p = pp.HitPoint;
          var uie = GetClipSource() as UIElement;
          var rui = ReferecedUIElement;
          // The hit point is in the attached element's coordinates, so it is translated into the
          // clip source's coordinates when the two differ.
          if (!(uie == rui || uie == null || rui == null))
            p = rui.TranslatePoint(pp.HitPoint, uie);
          // Example: with a clip of 0,0,100,100 on the source, the point 150,20 is outside, so the
          // result is cleared and the element is not hit.
          if (!clip.FillContains(p))
            e.HitTestResult = null;
          // Marked handled whether inside or outside, so later handlers do not decide again;
          // without a clip the event stays unhandled.
          e.Handled = true;
        }
      }
    }
  }

  /// <summary>
  /// Attribute to mark properties names for dynamic animations or trigger conditions in Styles.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public class LanreLixPropertySelectorAttribute : Attribute
  {
    /// <summary>
    /// name is the selector key matched by GetNamedSourceAttribute; propertyName is a dot-separated
    /// path of public static DependencyProperty field names.
    /// </summary>
    private string name;
    private string propertyName;
    public LanreLixPropertySelectorAttribute(string name, string propertyName)
      : base()
    {
      if (name == null)
        throw new ArgumentNullException("name");
      if (propertyName == null)
        throw new ArgumentNullException("property");
      this.name = name;
      this.propertyName = propertyName;
    }

    /// <summary>
    /// Name of the attribute.
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    /// Property name.
    /// </summary>
    public string PropertyName
    {
      get
      {
        return propertyName;
      }
    }

    private DependencyProperty GetProperty(Type type)
    {
      if (type == null)
        throw new ArgumentNullException("type");
      return GetProperty(type, name);
    }

    /// <summary>
    /// Looks up a public field by exact name on the given type and reads it statically; a missing
    /// field or a non-DependencyProperty value throws InvalidOperationException, whatever the
    /// thrown flag says.
    /// </summary>
    private DependencyProperty GetProperty(Type type, string name)
    {
      var fld = type.GetField(name);
      if (fld == null)
        throw new InvalidOperationException(string.Format("Type {0} has not a DependecyProperty '{1}'.", type.FullName, name));
      object value = fld.GetValue(null);
      if (value is DependencyProperty)
        return (DependencyProperty)value;
      else
        throw new InvalidOperationException(string.Format("Property '{1}' is not a DependecyProperty in Type {0}.", type.FullName, name));
    }
    /// <summary>
    /// Holt sich die Eigenschaft
    /// </summary>
    /// <param name="baseObject">Das höchste Dependencyobjekt, in dessen Kontext die Eigenschaft bestimmt werden sollte.</param>
    /// <param name="resultProp">Ergibt die DependencyProperty, von dessen Typ abhängt.</param>
    /// <param name="thrown">Ergibt eine Exception</param>
    /// <returns></returns>
    public Exception GetProperty(ref DependencyObject baseObject, out DependencyProperty resultProp, bool thrown)
    {
      if (baseObject == null)
        throw new ArgumentNullException("baseObject");
      string[] propNames = propertyName.Split('.');
      return GetProperty(ref baseObject, out resultProp, propNames, 0, thrown);
    }
    /// <summary>
    /// Holt sich die Eigenschaft
    /// </summary>
    /// <param name="baseObject">Das höchste Dependencyobjekt, in dessen Kontext die Eigenschaft bestimmt werden sollte.</param>
    /// <param name="resultProp">Ergibt die DependencyProperty, von dessen Typ abhängt.</param>
    public void GetProperty(ref DependencyObject baseObject, out DependencyProperty resultProp)
    {
      GetProperty(ref baseObject, out resultProp, true);
    }

    /// <summary>
    /// Resolves one segment per call. Example: for path "A.B" on x, field A on x's type gives a
    /// property whose value on x must be a DependencyObject y; then B is looked up on y's type, and
    /// baseObject becomes y. Error texts mark the resolved prefix, for example "&gt;A&lt;.B".
    /// </summary>
    private Exception GetProperty(ref DependencyObject baseObject, out DependencyProperty resultProp, string[] name, int index, bool thrown)
    {
      var currObj = baseObject;
      var prop = GetProperty(currObj.GetType(), name[index]);
      index++;
      if (name.Length > index)
      {
        var obj = currObj.GetValue(prop);
        if (obj == null)
        {
          resultProp = null;
          var exc = new NullReferenceException(string.Format("The Content of the DependencyProperty >{0}<.{1} is null.",
            string.Join(".", name, 0, index), string.Join(".", name, index, name.Length - index)));
          if (thrown)
            throw exc;
          else
            return exc;
        }
        else if (!(obj is DependencyObject))
        {
          resultProp = null;
          var exc = new InvalidCastException(string.Format("The Content of the DependencyProperty >{0}<.{1} is not an DependencyObject.",
            string.Join(".", name, 0, index), string.Join(".", name, index, name.Length - index)));
          if (thrown)
            throw exc;
          else
            return exc;
        }
        else
        {
          baseObject = (DependencyObject)obj;
          return GetProperty(ref baseObject, out resultProp, name, index, thrown);
        }
      }
      else
      {
        resultProp = prop;
        return null;
      }
    }
    /// <summary>
    /// Prüft, ob die Eigenschaft <paramref name="propertyContentType"/> ist
    /// </summary>
    /// <param name="dependencyObject">Das höchste Dependencyobjekt, in dessen Kontext die Eigenschaft bestimmt werden sollte.</param>
    /// <param name="propertyContentType">Gewünschter Typ</param>
    /// <returns>True wenn der Wert der Eigenschaft vom gewünschten Typ ist.</returns>
    public bool PropertyIsType(DependencyObject dependencyObject, Type propertyContentType)
    {
      // False when the path cannot be resolved; the check uses the property's declared
      // PropertyType, not the current value, and an unknown segment name still throws.
      DependencyProperty prop;
      var exc = GetProperty(ref dependencyObject, out prop, false);
      if (exc != null)
        return false;
      if (prop == null)
        return false;
      return propertyContentType.IsAssignableFrom(prop.PropertyType);
    }

    /// <summary>
    /// Holt den Wert der Property
    /// </summary>
    /// <param name="obj">Das höchste Dependencyobjekt, in dessen Kontext die Eigenschaft bestimmt werden sollte.</param>
    /// <returns>Den Wert der Property</returns>
    public object GetValue(DependencyObject obj)
    {
      if (obj == null)
        throw new ArgumentNullException("obj");
      DependencyProperty prop;
      // obj is replaced by the object that owns the final property, so the read happens on the
      // right object.
      GetProperty(ref obj, out prop);
      return obj.GetValue(prop);
    }
    /// <summary>
    /// Setzt den Wert der Property
    /// </summary>
    /// <param name="obj">Das höchste Dependencyobjekt, in dessen Kontext die Eigenschaft bestimmt werden sollte.</param>
    /// <param name="value">Der neue Wert der Eigenschaft</param>
    public void SetValue(DependencyObject obj, object value)
    {
      if (obj == null)
        throw new ArgumentNullException("obj");
      DependencyProperty prop;
      // obj is replaced by the owning object before writing, as in GetValue.
      GetProperty(ref obj, out prop);
      obj.SetValue(prop, value);
    }



    /// <summary>
    /// Holt eine Dependencyproperty anhand der PropertySelector-Attribute
    /// </summary>
    /// <param name="obj">Das höchste DependencyObjekt, in dessen Kontext die Property bestimmt werden soll.</param>
    /// <param name="selectorName">Der Selektorname.</param>
    /// <param name="defaultProperty">Die Eigenschaft, wenn das Attribute nicht existiert.</param>
    /// <returns>Der Wert der Eigenschaft. Wenn kein Wert bestimmt wird, wird null zurückgegeben.</returns>
    public static object GetValue(DependencyObject obj, string selectorName, DependencyProperty defaultProperty)
    {
      if (obj == null)
        throw new ArgumentNullException("obj");
      var attr = GetNamedSourceAttribute(obj.GetType(), selectorName);
      if (attr != null)
        return attr.GetValue(obj);
      else
        return defaultProperty != null ? obj.GetValue(defaultProperty) : null;
    }

    /// <summary>
    /// Setzt den Wert der Dependencyproperty anhand der PropertySelector-Attribute
    /// </summary>
    /// <param name="obj">Das höchste DependencyObjekt, in dessen Kontext die Property bestimmt werden soll.</param>
    /// <param name="selectorName">Der Selektorname.</param>
    /// <param name="defaultProperty">Die Eigenschaft, wenn das Attribute nicht existiert.</param>
    /// <param name="value">Neuer Wert der Eigenschaft</param>
    /// <returns>True, wenn die Eigenschaft bestimmt wurde.</returns>
    public static bool SetValue(DependencyObject obj, string selectorName, DependencyProperty defaultProperty, object value)
    {
      if (obj == null)
        throw new ArgumentNullException("obj");
      var attr = GetNamedSourceAttribute(obj.GetType(), selectorName);
      if (attr != null)
      {
        attr.SetValue(obj, value);
        return true;
      }
      else if (defaultProperty != null)
      {
        obj.SetValue(defaultProperty, value);
        return true;
      }
      else
        return false;
    }
    /// <summary>
    /// Ermittelt, welches NamedSourceAttribute einen Namen anzeigt
    /// </summary>
    /// <param name="type">Type, überprüfender</param>
    /// <param name="name">zu bestimmter Name</param>
    /// <returns>Attribut falls gefunden, ansonsten null</returns>
    public static LanreLixPropertySelectorAttribute GetNamedSourceAttribute(Type type, string name)
    {
      if (type == null)
        throw new ArgumentNullException("type");
      if (name == null)
        throw new ArgumentNullException("name");
      foreach (var item in type.GetCustomAttributes(true))
      {
        if (item is LanreLixPropertySelectorAttribute && ((LanreLixPropertySelectorAttribute)item).Name == name)
          return (LanreLixPropertySelectorAttribute)item;
      }
      return null;
    }
  }

  /// <summary>
  /// Plain mutable pair of points; the default value has both points at 0,0.
  /// </summary>
  public struct LanreLixPointPair
  {
    public Point PointA;
    public Point PointB;
    public LanreLixPointPair(Point a, Point b)
    {
      PointA = a;
      PointB = b;
    }
  }
}
