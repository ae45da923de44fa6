using System;
using System.Windows.Markup;
using System.Xaml;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Markup
{
	/// <summary>
	/// Creates the visual brush with capability for binding between source and target size.
	/// </summary>
	[ContentProperty("Name")]
	public class LanreLixVisualBrushExtension : MarkupExtension
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixVisualBrushExtension"/> class.
    /// </summary>
    public LanreLixVisualBrushExtension()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LanreLixVisualBrushExtension"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    public LanreLixVisualBrushExtension(string name)
    {
      Name = name;
    }

    #endregion Constructors

    #region Properties


    /// <summary>
    /// The name of the source otbject
    /// </summary>
    [ConstructorArgument("name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the source that is used to produce the viewbox of the brush.
    /// </summary>
    public SiERectSource ViewboxRectSource { get; set; }

    /// <summary>
    /// Gets or sets the source that is used to produce the viewport of the brush.
    /// </summary>
    public SiERectSource ViewportRectSource{ get; set; }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Keeps a tile brush's Viewbox and Viewport in step with the render sizes of two elements by
    /// handling their LayoutUpdated events. One helper serves one brush.
    /// </summary>
    class LanreLixTileBrushHelper
    {
      readonly TileBrush _brush;
      UIElement _targetUie;
      UIElement _sourceUie;
   
      private static LanreLixTileBrushHelper GetTileBrushHelper(TileBrush obj)
      {
        return (LanreLixTileBrushHelper)obj.GetValue(TileBrushHelperProperty);
      }

      private static void SetTileBrushHelper(TileBrush obj, LanreLixTileBrushHelper value)
      {
        obj.SetValue(TileBrushHelperProperty, value);
      }

      /// <summary>
      /// Attached property used only as storage, with no change callback. It gives the brush a
      /// reference to its helper for as long as the brush lives.
      /// </summary>
      static readonly DependencyProperty TileBrushHelperProperty =
        DependencyProperty.RegisterAttached("TileBrushHelper", typeof(LanreLixTileBrushHelper), typeof(LanreLixTileBrushHelper), new FrameworkPropertyMetadata((PropertyChangedCallback)null));



      public LanreLixTileBrushHelper(TileBrush brush)
      {
        _brush = brush;
        // Storing the helper on the brush replaces any helper stored earlier, which is why
        // ProvideValue reuses a single helper for both registrations.
        SetTileBrushHelper(brush, this);
      }

      /// <summary>
      /// Registers the view box changes.
      /// </summary>
      /// <param name="uie">The uie.</param>
      /// <param name="viewboxRectSource"></param>
      internal void RegisterViewBoxChanged(UIElement uie, SiERectSource viewboxRectSource)
      {
        _targetUie = uie;
        // LayoutUpdated is raised after every layout pass, not only when this element changes, so
        // the handler re-applies the size each time.
        uie.LayoutUpdated += OnTargetLayoutUpdated;
      }

      /// <summary>
      /// Registers the view port changes.
      /// </summary>
      /// <param name="uie">The uie.</param>
      /// <param name="viewportRectSource"></param>
      internal void RegisterViewPortChanges(UIElement uie, SiERectSource viewportRectSource)
      {
        _sourceUie = uie;
        uie.LayoutUpdated += OnSourceLayoutUpdated;
      }

      void OnTargetLayoutUpdated(object sender, EventArgs e)
      {
        // The rectangle always starts at 0,0. For example, a RenderSize of 120 x 40 gives Viewbox
        // (0, 0, 120, 40).
        _brush.Viewbox = new Rect(_targetUie.RenderSize);
      }

      void OnSourceLayoutUpdated(object sender, EventArgs e)
      {
        _brush.Viewport = new Rect(_sourceUie.RenderSize);
      }

    }

    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the
    ///     value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>An object value to set on the property where the extension is applied.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      if (serviceProvider == null){ throw new ArgumentNullException("serviceProvider"); }

      // fin the name resolver
      var nameResolver = serviceProvider.GetService(typeof(IXamlNameResolver)) as IXamlNameResolver;
      if (null == nameResolver)
      {
        throw new InvalidOperationException("Missing NameResolver");
      }

      // we need a name
      if (string.IsNullOrEmpty(Name))
      {
        throw new InvalidOperationException("Must have name");
      }

      // resolve object
      var @object = nameResolver.Resolve(Name);

      // The name is not defined yet, for example when it refers to an element further down. The
      // fixup token makes the XAML reader call ProvideValue again once the name can be resolved.
      if (null == @object)
      {
        // register late name
        return nameResolver.GetFixupToken(new[] { Name }, true);
      }

      // try get visual form resolved object
      var visual = LanreLixVisualTreeTools.GetVisualOf(@object) as Visual;

      if (null == visual)
      {
        throw new InvalidOperationException("Named Object is not a Visual");
      }

      // build new visual brush
      var visualBrush = new VisualBrush(visual) { Stretch = Stretch.None };

      // add target size binding to brush
      LanreLixTileBrushHelper brushHelper = null;

      // Only RenderSize wires the viewbox. Any other value leaves the brush's default relative
      // viewbox in place.
      if (ViewboxRectSource == SiERectSource.RenderSize)
      {

        var provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
        if(provideValueTarget == null || provideValueTarget.TargetObject == null)
        {
          throw new NullReferenceException("No Target Object");
        }

        var targetUie = LanreLixVisualTreeTools.GetVisualOf(provideValueTarget.TargetObject) as UIElement;

        // When no UIElement is found, nothing is wired and the brush keeps its default viewbox.
        if (targetUie != null)
        {
          brushHelper = new LanreLixTileBrushHelper(visualBrush);
          brushHelper.RegisterViewBoxChanged(targetUie, ViewboxRectSource);

          // Absolute units make the Viewbox rectangle mean device-independent pixels instead of
          // 0..1 fractions of the content bounds.
          visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
        }
      }

      if (ViewportRectSource == SiERectSource.RenderSize)
      {
        // element to add size changed binding
        var srcUie = visual as UIElement;
        // A named Visual that is not a UIElement has no layout events, so the viewport stays
        // relative.
        if (srcUie != null)
        {
          // create helper class to manage the size changed events.
          if (brushHelper == null)
            brushHelper = new LanreLixTileBrushHelper(visualBrush);
          brushHelper.RegisterViewPortChanges(srcUie, ViewportRectSource);

          // we want absolut size
          visualBrush.ViewportUnits = BrushMappingMode.Absolute;
        }
      }
      return visualBrush;
    }

    #endregion Methods
  }
}
