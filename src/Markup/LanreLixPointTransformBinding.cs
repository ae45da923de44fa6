/*
 * Markup extension that binds a source value as a point and converts it into the coordinate space
 * of the target's visual. BindProperty builds a Binding whose TransformConverter, when
 * constructed, also binds the base of the path into one of four attached Source slots on the
 * target to find the source object. Convert scales the value by RelXOffset and RelYOffset and
 * applies the transform from the source visual or root visual to the target. It then adds XOffset
 * and YOffset, clamps against BoundingMargin, and returns X, Y, Width, Height or the whole point.
 * LayoutUpdated on the target and source visuals makes the binding run again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using FenraNo.Data;
using FenraNo.Diagnostics;

namespace FenraNo.Markup {
/// <summary>
/// Binds one ore more DepentyProperties to another Visual.
/// When the Markupextension is bound to one property,
/// the alternative Properties of the extension is applied.
/// </summary>
public class LanreLixPointTransformBinding : LanreLixBindingBaseOld {
   /// <summary>
   /// The RelativeSource of the Binding
   /// </summary>
   public RelativeSource RelativeSource {
         // Stored in the BindingParameters shared with the base class; SetPropertiesTo copies it
         // into the Bindings created below.
         get { return BindingParameters.RelativeSource; }
         set { BindingParameters.RelativeSource = value; }
   }

   /// <summary>
   /// The part of the result point which is applied onto targetobject.
   /// </summary>
   public SiEPointReturnPart ReturnPart { get; set; }

   /// <summary>
   /// The x-Coordinate of the offset applied after calculating the transformation.
   /// </summary>
   public double XOffset { get; set; }

   /// <summary>
   /// The y-Coordinate of the offset applied after calculating the transformation.
   /// </summary>
   public double YOffset { get; set; }

   /// <summary>
   /// The factor by the x-Position multiplied befor calculating the transformation.
   /// </summary>
   public double RelXOffset { get; set; }

   /// <summary>
   /// The factor by the y-Position multiplied befor calculating the transformation.
   /// </summary>
   public double RelYOffset { get; set; }


   /// <summary>
   /// Bounding margins of the result value. NaN-Values are treated as inifinty.
   /// </summary>
   public Thickness BoundingMargin {
         get { return _boundingMargin; }
         set { _boundingMargin = value; }
   }

   /// <summary>
   /// Every side starts as NaN, so no clamping happens until a side is set.
   /// </summary>
   private Thickness _boundingMargin = new Thickness(Double.NaN);

   /// <summary>
   /// Initializes a new instance of the <see cref="LanreLixPointTransformBinding"/> class.
   /// </summary>
   public LanreLixPointTransformBinding() {
         // The scale factors start at 1 so the source point passes unscaled; XOffset and YOffset
         // stay at 0.
         RelXOffset = 1;
         RelYOffset = 1;
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="LanreLixPointTransformBinding"/> class.
   /// </summary>
   /// <param name="path">The path to bind to.</param> 
   public LanreLixPointTransformBinding(string path) : this() {
         // The full path feeds the value binding; its base path is used separately to locate the
         // source object.
         Path = new PropertyPath(path);
   }

   /// <summary>
   /// BindProperty action method that constructs a Binding object
   /// and applies it on the targetMember.
   /// </summary>
   /// <param name="targetObject">Object to apply binding to.</param>
   /// <param name="targetProperty">Property of the object.</param>
   /// <param name="serviceProvider">service which can provide services for the extension</param>
   /// <returns>The value to set on the binding target property</returns>
   [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
   protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) {
         // Copies the base binding settings onto b. The converter assigned next takes the
         // Binding's Converter slot, and _binding.Converter is called later from inside
         // TransformConverter.Convert.
         Binding b = new Binding();
         SetPropertiesTo(b);

         TransformConverter conv;

         // Creating the converter already claims a Source slot on targetObject and subscribes to
         // its LayoutUpdated, before the main binding is provided.
         b.Converter = conv = new TransformConverter(targetObject, targetProperty, serviceProvider, this);

         object ret = b.ProvideValue(serviceProvider);
         // Binding.ProvideValue returns the Binding itself when it cannot attach to a real target,
         // for example inside a template; the extension then returns itself, as the base does when
         // there is no target.
         if (ret == b) return this;

         // Kept so layout and source changes can call UpdateTarget; until this assignment those
         // handlers do nothing.
         conv._bindingExpression = ret as BindingExpression;

         return ret;
   }
   #region attached DependencyProperty Point

   /// <summary>
   /// Der Identifier für Point
   /// </summary>
   public static readonly DependencyProperty PointProperty = DependencyProperty.RegisterAttached("Point", typeof(Point),
      typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(new Point(Double.NaN, Double.NaN)));

   /// <summary>
   /// Ruft den Wert der des 'Point'-Properties ab.
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static Point GetPoint(DependencyObject obj) {
         // Objects that were never set return the registered default Point(NaN, NaN).
         return (Point)obj.GetValue(PointProperty);
   }

   /// <summary>
   /// Setzt den Wert der des 'Point'-Properties.
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetPoint(DependencyObject obj, Point value) {
         obj.SetValue(PointProperty, value);
   }
   #endregion

   #region attached DependencyProperty X

   /// <summary>
   /// Der Identifier für X
   /// </summary>
   public static readonly DependencyProperty XProperty = DependencyProperty.RegisterAttached("X", typeof(double), 
      typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von X ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetX(DependencyObject obj) {
         // Returns NaN while unset; Y, Width, Height, Left, Top, Right and Bottom register the
         // same default.
         return (double)obj.GetValue(XProperty);
   }

   /// <summary>
   /// Setzt den Wert von X
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetX(DependencyObject obj, double value) {
         obj.SetValue(XProperty, value);
   }
   #endregion

   #region attached DependencyProperty Y

   /// <summary>
   /// Der Identifier für Y
   /// </summary>
   public static readonly DependencyProperty YProperty = DependencyProperty.RegisterAttached("Y", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Y ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetY(DependencyObject obj) {
         return (double)obj.GetValue(YProperty);
   }

   /// <summary>
   /// Setzt den Wert von Y
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetY(DependencyObject obj, double value) {
         obj.SetValue(YProperty, value);
   }
   #endregion

   #region attached DependencyProperty Width

   /// <summary>
   /// Der Identifier für Width
   /// </summary>
   public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Width ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetWidth(DependencyObject obj) {
         return (double)obj.GetValue(WidthProperty);
   }

   /// <summary>
   /// Setzt den Wert von Width
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetWidth(DependencyObject obj, double value) {
         obj.SetValue(WidthProperty, value);
   }
   #endregion

   #region attached DependencyProperty Height

   /// <summary>
   /// Der Identifier für Height
   /// </summary>
   public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached("Height", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Height ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetHeight(DependencyObject obj) {
         return (double)obj.GetValue(HeightProperty);
   }

   /// <summary>
   /// Setzt den Wert von Height
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetHeight(DependencyObject obj, double value) {
         obj.SetValue(HeightProperty, value);
   }
   #endregion

   #region attached DependencyProperty Left

   /// <summary>
   /// Der Identifier für Left
   /// </summary>
   public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Left ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetLeft(DependencyObject obj) {
         return (double)obj.GetValue(LeftProperty);
   }

   /// <summary>
   /// Setzt den Wert von Left
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetLeft(DependencyObject obj, double value) {
         obj.SetValue(LeftProperty, value);
   }
   #endregion

   #region attached DependencyProperty Top

   /// <summary>
   /// Der Identifier für Top
   /// </summary>
   public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Top ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetTop(DependencyObject obj) {
         return (double)obj.GetValue(TopProperty);
   }

   /// <summary>
   /// Setzt den Wert von Top
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetTop(DependencyObject obj, double value) {
         obj.SetValue(TopProperty, value);
   }
   #endregion

   #region attached DependencyProperty Right

   /// <summary>
   /// Der Identifier für Right
   /// </summary>
   public static readonly DependencyProperty RightProperty = DependencyProperty.RegisterAttached("Right", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Right ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetRight(DependencyObject obj) {
         return (double)obj.GetValue(RightProperty);
   }

   /// <summary>
   /// Setzt den Wert von Right
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetRight(DependencyObject obj, double value) {
         obj.SetValue(RightProperty, value);
   }
   #endregion

   #region attached DependencyProperty Bottom

   /// <summary>
   /// Der Identifier für Bottom
   /// </summary>
   public static readonly DependencyProperty BottomProperty = DependencyProperty.RegisterAttached("Bottom", typeof(double), typeof(LanreLixPointTransformBinding), new FrameworkPropertyMetadata(Double.NaN));

   /// <summary>
   /// Ruft den Wert von Bottom ab
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <returns>Wert</returns>
   public static double GetBottom(DependencyObject obj) {
         return (double)obj.GetValue(BottomProperty);
   }

   /// <summary>
   /// Setzt den Wert von Bottom
   /// </summary>
   /// <param name="obj">Objekt</param>
   /// <param name="value">Wert</param>
   public static void SetBottom(DependencyObject obj, double value) {
         obj.SetValue(BottomProperty, value);
   }
   #endregion



   /// <summary>
   /// A converter created for each use, holding the target, the extension's settings and the source
   /// slot it claimed. It serves as the main binding's value converter and also listens for the
   /// layout and source changes that refresh that binding.
   /// </summary>
   private class TransformConverter : IValueConverter {
         #region attached DependencyProperties Source

         /// <summary>
         /// Four slots per target object hold the resolved source objects of up to four converters;
         /// SourcePropertyChanged dispatches any change by slot index.
         /// </summary>
         public static readonly DependencyProperty Source0Property = DependencyProperty.RegisterAttached("Source0", typeof(object), typeof(TransformConverter), new FrameworkPropertyMetadata(null, SourcePropertyChanged));
         public static readonly DependencyProperty Source1Property = DependencyProperty.RegisterAttached("Source1", typeof(object), typeof(TransformConverter), new FrameworkPropertyMetadata(null, SourcePropertyChanged));
         public static readonly DependencyProperty Source2Property = DependencyProperty.RegisterAttached("Source2", typeof(object), typeof(TransformConverter), new FrameworkPropertyMetadata(null, SourcePropertyChanged));
         public static readonly DependencyProperty Source3Property = DependencyProperty.RegisterAttached("Source3", typeof(object), typeof(TransformConverter), new FrameworkPropertyMetadata(null, SourcePropertyChanged));

         private DependencyObject _targetObject;
         private DependencyProperty _targetProperty;
         private IServiceProvider _serviceProvider;
         private LanreLixPointTransformBinding _binding;
         /// <summary>
         /// BindProperty assigns this after ProvideValue. While it is null, OnLayoutUpdated does
         /// nothing and OnSourceObjectChanged skips its refresh.
         /// </summary>
         internal BindingExpression _bindingExpression;
         /// <summary>
         /// The Source slot this converter claimed in CreateSourceBinding.
         /// </summary>
         private DependencyProperty _sourceProperty;

         /// <summary>
         /// Copied from the extension at construction; the first read of ReturnPart resolves an
         /// Auto value and overwrites it.
         /// </summary>
         private SiEPointReturnPart _returnPart;
         /// <summary>
         /// The source object whose attribute lookup is cached in _sourceAttribute; the lookup
         /// repeats only when the source instance changes.
         /// </summary>
         private object _lastSourceObject;
         private SiETranformBindingSourceVisual _sourceAttribute;
         private TypeConverter _typeConverter;
         /// <summary>
         /// Tells "not looked up yet" apart from "looked up and none usable", because
         /// _typeConverter stays null in both cases.
         /// </summary>
         private bool _hasTypeConverterInit;

         public TransformConverter(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider, LanreLixPointTransformBinding binding)
         {
               _targetObject = targetObject;
               _targetProperty = targetProperty;
               _serviceProvider = serviceProvider;
               _binding = binding;
               _returnPart = binding.ReturnPart;


               // Every layout pass of the target visual refreshes the binding, because a target
               // that has moved needs a new transform.
               var uiElement = targetObject.GetVisualOf() as UIElement;
               if (uiElement != null)
               {
                  uiElement.LayoutUpdated += OnLayoutUpdated;
               }

               // Must run before BindProperty receives the converter, because Convert reads
               // SourceElement from the claimed slot.
               CreateSourceBinding();
         }



         /// <summary>
         /// Null when the service provider is not a type-descriptor context; the type-converter
         /// calls then get a null context.
         /// </summary>
         private ITypeDescriptorContext TypeDescriptorContext {
               get { return _serviceProvider as ITypeDescriptorContext; }
         }

         private void CreateSourceBinding() {
               string path = _binding.Path != null ? _binding.Path.Path : null;
               // A transform binding without a path throws InvalidOperationException.
               if (String.IsNullOrWhiteSpace(path)) throw new InvalidOperationException("Path is not setted");

               // Only the base of the path is bound here, so the Source slot holds the object
               // whose visual is the transform source; the main binding reads the full path.
               path = _binding.Path.Path.GetBasePath();

               Binding b = new Binding(path);

               _binding.SetPropertiesTo(b);

               // An empty base path leaves Path null, which binds the slot to the binding's source
               // object itself.
               if (String.IsNullOrEmpty(path)) {
                     b.Path = null;
               }
               // This binding has no converter, runs one way and falls back to null, so a source
               // that cannot be resolved gives a null SourceElement and no transform.
               b.Converter = null;
               b.Mode = BindingMode.OneWay;
               b.FallbackValue = null;

               object value = b.ProvideValue(_serviceProvider);

               // One converter array per target object, created on first use with one entry per
               // Source property.
               TransformConverter[] converters = GetTransformConverters(_targetObject);
               if (converters == null) {
                     converters = new TransformConverter[SourceProperties.Length];
                     SetTransformConverters(_targetObject, converters);
               }
               // Claims the first free slot. For example, a third transform binding on the same
               // element takes index 2 and stores its source binding in Source2.
               for (int i = 0; i < converters.Length; i++) {
                     if (converters[i] == null) {
                           converters[i] = this;
                           _targetObject.SetValue(_sourceProperty = SourceProperties[i], value);
                           return;
                     }
               }
               // A fifth transform binding on one target finds no free slot and throws.
               throw new InvalidOperationException("To few Source-Properties on Target " + _targetObject.IndentifyObject());
         }

         public object SourceElement {
               // Reads the current value of the claimed slot, so it follows changes of the source
               // binding; it is null before a slot is claimed.
               get { return _sourceProperty != null ? _targetObject.GetValue(_sourceProperty) : null; }
         }

         /// <summary>
         /// Moves the LayoutUpdated subscription from the old source visual to the new one, then
         /// refreshes the main binding. Passing null as newValue only detaches. The target's own
         /// subscription from the constructor is left untouched.
         /// </summary>
         void OnSourceObjectChanged(object oldValue, object newValue) {
               var uiElement = oldValue.GetVisualOf() as UIElement;
               if (uiElement != null) uiElement.LayoutUpdated -= OnLayoutUpdated;

               uiElement = uiElement = newValue.GetVisualOf() as UIElement;
               if (uiElement != null) uiElement.LayoutUpdated += OnLayoutUpdated;

               if (_bindingExpression != null && _bindingExpression.Status == BindingStatus.Active) _bindingExpression.UpdateTarget();
               return;
         }

         /// <summary>
         /// The default parameters let this method serve both as the LayoutUpdated handler and as a
         /// direct call.
         /// </summary>
         void OnLayoutUpdated(object sender = null, EventArgs e = null) {
               if (_bindingExpression != null) {

                     // UpdateTarget runs Convert again with the current source value, so layout
                     // changes reach the target.
                     if (_bindingExpression.Status == BindingStatus.Active) _bindingExpression.UpdateTarget();

                     // Errors are logged, with a description of the binding's source, only when
                     // development logging is on.
                     if (LanreLixLogger.IsDevelopmentLoggingEnabled && _bindingExpression.HasError) {
                           String sourceString = String.Empty;
                           if (_binding.ElementName != null) sourceString = "ElementName = '" + _binding.ElementName + "'";
                           else if (_binding.RelativeSource != null) {

                               sourceString = "RelativeSource = '" + _binding.RelativeSource + "'";
                               if (_binding.RelativeSource.Mode == RelativeSourceMode.FindAncestor) {
                                     // ReSharper disable once LocalizableElement
                                     sourceString += String.Format(", AncestorType = '{0}, AncestorLevel = '{1}'", _binding.RelativeSource.AncestorType, _binding.RelativeSource.AncestorLevel);
                                 }
                           }

                           LanreLixDebugHelper.ErrorWithSource(new LanreLixCallSiteInfo("OnLayoutUpdated", "C:\\BuildAgent\\work\\7f152ad388057d0c\\Sources\\Applications\\Common\\GUI\\FenraNo\\Markup\\LanreLixPointTransformBinding.cs", 420), _binding, "{0} Target = '{1}', Property = '{2}', Source = '{3}', Path = '{4}'{5}",
                               _bindingExpression.Status, _targetObject.IndentifyObject(), _targetProperty.IndentifyObject(), SourceElement.IndentifyObject(), _binding.Path != null ? _binding.Path.Path : null, sourceString);
                           // After logging, the source visual's LayoutUpdated handler is detached,
                           // so later source layout passes no longer reach this method; target
                           // layout passes still do.
                           OnSourceObjectChanged(SourceElement, null);
                     }
               }
         }


         /// <summary>
         /// Auto is resolved once from the target property and stored in _returnPart. A Point-typed
         /// property gives Point. Otherwise the lower-cased name is tested in this order: width,
         /// left/right, height, top/bottom, any 'x', any 'y', and Point if nothing matches. For
         /// example, 'Left' gives X, 'MaxHeight' gives Height despite its 'x', and 'Opacity' gives
         /// Y through its 'y'.
         /// </summary>
         private SiEPointReturnPart ReturnPart {
               get {
                     if (_returnPart == SiEPointReturnPart.Auto) {
                           if (_targetProperty.PropertyType == typeof(Point)) _returnPart = SiEPointReturnPart.Point;
                           else {
                                 string name = _targetProperty.Name.ToLower();
                                 if (name.IndexOf("width", StringComparison.InvariantCulture) >= 0) return _returnPart = SiEPointReturnPart.Width;
                                 if (name.IndexOf("left", StringComparison.InvariantCulture) >= 0 || name.IndexOf("right", StringComparison.InvariantCulture) >= 0) return _returnPart = SiEPointReturnPart.X;
                                 if (name.IndexOf("height", StringComparison.InvariantCulture) >= 0) return _returnPart = SiEPointReturnPart.Height;
                                 if (name.IndexOf("top", StringComparison.InvariantCulture) >= 0 || name.IndexOf("bottom", StringComparison.InvariantCulture) >= 0) return _returnPart = SiEPointReturnPart.Y;
                                 if (name.IndexOf('x') >= 0) return _returnPart = SiEPointReturnPart.X;
                                 if (name.IndexOf('y') >= 0) return _returnPart = SiEPointReturnPart.Y;
                                 _returnPart = SiEPointReturnPart.Point;
                           }
                     }
                     return _returnPart;
               }
         }

         /// <summary>
         /// Steps in order: read the value as a point, find the transform from the source visual to
         /// the target visual, scale, transform, offset, clamp, then pick the part to return.
         /// </summary>
         public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
               GeneralTransform transform = null;
               Point point = new Point(Double.NaN, Double.NaN);

               // Point values are used as they are, and numbers become a point on the axis of the
               // return part. For example, 5 with Width gives (5, 0), with Y gives (0, 5) and with
               // Point gives (5, 5). Any other value keeps (NaN, NaN).
               if (value is Point) {
                     point = (Point)value;
                 }
                 else if (value.IsNumType()) {
                     double v = System.Convert.ToDouble(value);
                     switch (ReturnPart) {
                         case SiEPointReturnPart.X:
                         case SiEPointReturnPart.Width: point = new Point(v, 0); break;
                         case SiEPointReturnPart.Y:
                         case SiEPointReturnPart.Height: point = new Point(0, v); break;
                         default: point = new Point(v, v); break;
                     }
                 }

               var target = _targetObject.GetVisualOf() as Visual;
               // ReSharper disable once InvertIf
               if (target != null) {
                     // Without a target visual or a resolved source object, no transform is
                     // applied; the point is only scaled, offset and clamped.
                     object sourceObject = SourceElement;
                     if (sourceObject != null) {
                           // The attribute on the source object's type is read only when the
                           // source instance changes; types without the attribute use Default.
                           if (sourceObject != _lastSourceObject) {
                                 _sourceAttribute = SiETranformBindingSourceVisual.Default;
                                 var att = (LanreLixTranformBindingSourceVisualAttribute)Attribute.GetCustomAttribute(sourceObject.GetType(), typeof(LanreLixTranformBindingSourceVisualAttribute));
                                 if (att != null) _sourceAttribute = att.TranformBindingSourceVisual;

                                 _lastSourceObject = sourceObject;
                           }
                           switch (_sourceAttribute) {
                                 // With RootVisual, the transform runs from the target's root
                                 // visual down to the target, mapping root coordinates into target
                                 // coordinates.
                                 case SiETranformBindingSourceVisual.RootVisual: {
                                       // ReSharper disable once PossibleStackOverflowException
                                       var source = target.GetRootVisual();
                                       // ReSharper disable once UseNullPropagation
                                       if (source != null) {
                                             transform = source.TransformToDescendant(target);
                                       }
                                       break;
                                 }
                                 default: {
                                       var source = sourceObject.GetVisualOf() as Visual;
                                       // ReSharper disable once UseNullPropagation
                                       if (source != null && source.FindCommonVisualAncestor(target) != null) {
                                             transform = source.TransformToVisual(target);
                                       }
                                       break;
                                 }
                           }
                     }
               }

               // The order matters: scale, then transform, then add offsets. Example: value (10,
               // 20), RelXOffset 2, a transform that translates by (5, 5) and XOffset 3 give (20,
               // 20), then (25, 25), then (28, 25).
               point.X *= _binding.RelXOffset;
               point.Y *= _binding.RelYOffset;

               if (transform != null) point = transform.Transform(point);


               point.X += _binding.XOffset;
               point.Y += _binding.YOffset;

               // Clamping uses the target's content bounds. Left and Top are lower limits; Right
               // and Bottom are distances from the far edge, never below 0. Example: bounds 100
               // wide with a Right margin of 10 cap X at 90, so 95 becomes 90. A point below Left
               // is not also checked against Right.
               Rect rect = target.GetContentBounds();
               // ReSharper disable once InvertIf
               if (!rect.IsEmpty) {
                     double d;
                     Thickness margin = _binding.BoundingMargin;

                     if (!IsNaN(margin.Left) && point.X < margin.Left) point.X = margin.Left;
                     else if (!IsNaN(margin.Right) && point.X > (d = Math.Max(rect.Right - rect.Left - margin.Right, 0))) point.X = d;

                     if (!IsNaN(margin.Top) && point.Y < margin.Top) point.Y = margin.Top;
                     else if (!IsNaN(margin.Bottom) && point.Y > (d = Math.Max(rect.Bottom - rect.Top - margin.Bottom, 0))) point.Y = d;
               }

               // A user Converter receives the selected coordinate, or the whole point, in place
               // of the built-in type conversion; Width and Height results are still floored at 0.
               if (_binding.Converter != null) {
                     switch (ReturnPart) {
                           case SiEPointReturnPart.X: return _binding.Converter.Convert(point.X, targetType, parameter, culture);
                           case SiEPointReturnPart.Width:
                                 var result = _binding.Converter.Convert(point.X, targetType, parameter, culture);
                                 return CheckForNegativeValue(result);
                           case SiEPointReturnPart.Y: return _binding.Converter.Convert(point.Y, targetType, parameter, culture);
                           case SiEPointReturnPart.Height:
                                 result = _binding.Converter.Convert(point.Y, targetType, parameter, culture);
                                 return CheckForNegativeValue(result);
                           default: return _binding.Converter.Convert(point, targetType, parameter, culture);
                     }
               }
               // Without a user Converter, the coordinate is converted to targetType, and negative
               // Width or Height results become 0.
               switch (ReturnPart) {
                     case SiEPointReturnPart.X: return ConvertReturnValue(point.X, targetType, culture);
                     case SiEPointReturnPart.Width:
                           var v = ConvertReturnValue(point.X, targetType, culture);
                           return CheckForNegativeValue(v);
                     case SiEPointReturnPart.Y: return ConvertReturnValue(point.Y, targetType, culture);
                     case SiEPointReturnPart.Height:
                           v = ConvertReturnValue(point.Y, targetType, culture);
                           return CheckForNegativeValue(v);


                     default: return ConvertReturnValue(point, targetType, culture);
               }
         }

         [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
               // Reverse conversion is not supported and always throws.
               throw new NotSupportedException();
         }

         /// <summary>
         /// Checks for negative value.
         /// </summary>
         /// <param name="value">The value.</param>
         /// <returns></returns>
         private object CheckForNegativeValue(object value) {
               object ret = value;
               // ReSharper disable once CompareOfFloatsByEqualityOperator
               if (value is double && (double)value < 0) {
                     ret = 0d;
                 }
                 else if (value is GridLength) {
                     GridLength length = (GridLength)value;
                     if (length.Value < 0 && length.IsAbsolute) {
                         ret = new GridLength(0, GridUnitType.Pixel);
                     }
                 }

               return ret;
         }

         private object ConvertReturnValue(object value, Type targetType, CultureInfo culture) {
               // A null target type, or a value already of that type, is returned unchanged.
               if (targetType == null) return value;
               if (targetType.IsInstanceOfType(value)) return value;

               // The converter is chosen once. When targetType is the property's own type, the
               // property descriptor's converter is preferred; otherwise the type's default
               // converter is used. It is dropped if it cannot convert from the type of this first
               // value.
               if (!_hasTypeConverterInit) {
                     if (targetType == _targetProperty.PropertyType) {
                           PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(_targetObject);
                           PropertyDescriptor p = ps.Find(_targetProperty.Name, false);
                           if (p != null) _typeConverter = p.Converter;
                     }
                     if (_typeConverter == null) _typeConverter = TypeDescriptor.GetConverter(targetType);
                     if (_typeConverter != null && !_typeConverter.CanConvertFrom(TypeDescriptorContext, value.GetType())) _typeConverter = null;

                     _hasTypeConverterInit = true;
               }
               // Without a usable converter, the value is returned unconverted.
               if (_typeConverter != null) value = _typeConverter.ConvertFrom(TypeDescriptorContext, culture, value);
               return value;
         }

         /// <summary>
         /// Infinity also counts as unset, so an infinite BoundingMargin side turns off clamping
         /// just as NaN does.
         /// </summary>
         private bool IsNaN(double value) {
               return Double.IsNaN(value) || Double.IsInfinity(value);
         }

         #region attached DependencyProperty TransformConverters

         /// <summary>
         /// Der Identifier für TransformConverters
         /// </summary>
         public static readonly DependencyProperty TransformConvertersProperty = DependencyProperty.RegisterAttached("TransformConverters", typeof(TransformConverter[]), typeof(TransformConverter), new FrameworkPropertyMetadata(null));

         /// <summary>
         /// Indexed by Source slot number: entry i is the converter that owns Source i on that
         /// object.
         /// </summary>
         private static TransformConverter[] GetTransformConverters(DependencyObject obj) {
               return (TransformConverter[])obj.GetValue(TransformConvertersProperty);
         }

         private static void SetTransformConverters(DependencyObject obj, TransformConverter[] value) {
               obj.SetValue(TransformConvertersProperty, value);
         }

         #endregion

         private static DependencyProperty[] _sourceProperties;

         /// <summary>
         /// Built on first use by looking up 'Source0' to 'Source3' on TransformConverter; this
         /// matches the four registered slots and the length of the converter array.
         /// </summary>
         private static DependencyProperty[] SourceProperties {
               get {
                     if (_sourceProperties == null) {
                           _sourceProperties = new DependencyProperty[4];
                           for (int i = 0; i < _sourceProperties.Length; i++) {
                               _sourceProperties[i] = LanreLixWpfTools.GetProperty(typeof(TransformConverter), "Source" + i);
                           }
                     }
                     return _sourceProperties;
               }
         }
         private static void SourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
               var converters = GetTransformConverters(sender);
               // With no array, no converter is registered on this object, so the change is
               // ignored.
               if (converters == null) return;
               // The slot index is the digit after 'Source': 'Source3'.Substring(6) gives '3', so
               // the change goes to converters[3].
               var converter = converters[System.Convert.ToInt32(args.Property.Name.Substring(6))];
               if (converter != null) converter.OnSourceObjectChanged(args.OldValue, args.NewValue);
         }

         #endregion
   }
}
}
