/*
 * Works out an animated point between a start and an end point and reports it through the
 * read-only ActualPoint property, and turns markup strings into typed values. SetPosition stores
 * both points and their per-axis distance, then sets XFactor and YFactor inside a
 * BeginInit/EndInit pair, so ActualPoint is recomputed only once, at EndInit. ActualPoint equals
 * start + delta × factor − RelationPoint on each axis, so moving a factor from 0 to 1 slides that
 * axis from start to end. The behavior is attached to a UIElement, and StartMoving is raised on
 * that element when an animated move begins.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows.Media.Effects;

namespace FenraNo
{
    public class LanreLixTranslateBehavior : DependencyObject, ISupportInitialize
    {
        #region Dependency Properties

        #region Dependency Properties for internally used attached behavior

        private UIElement uiElement;
        /// <summary>
        /// When the behavior is attached, the change callback stores the host element in uiElement,
        /// and OnStartMoving raises StartMoving on that element.
        /// </summary>
        public static readonly DependencyProperty TranslateBehaviorProperty =
            DependencyProperty.RegisterAttached("TranslateBehavior", typeof(LanreLixTranslateBehavior), typeof(LanreLixTranslateBehavior), new FrameworkPropertyMetadata(null, TranslateBehaviorPropertyChanged));
        public static LanreLixTranslateBehavior GetTranslateBehavior(DependencyObject obj)
        {
            return (LanreLixTranslateBehavior)obj.GetValue(TranslateBehaviorProperty);
        }
        public static void SetTranslateBehavior(DependencyObject obj, LanreLixTranslateBehavior value)
        {
            obj.SetValue(TranslateBehaviorProperty, value);
        }
        private static void TranslateBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            UIElement target = sender as UIElement;
            var oldBehavior = args.OldValue as LanreLixTranslateBehavior;
            // The old behavior's link is cleared only if it still points at this element, so a
            // behavior that has since moved to another element keeps that link; target is null
            // when the sender is not a UIElement.
            if (oldBehavior != null && oldBehavior.uiElement == target)
                oldBehavior.uiElement = null;

            var newBehavior = args.NewValue as LanreLixTranslateBehavior;
            if (newBehavior != null)
                newBehavior.uiElement = target;
        }
        #endregion

        #region Owner

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(LanreLixTranslateBehavior), new FrameworkPropertyMetadata(null));

        #endregion

        #region RelationPoint

        public Point RelationPoint
        {
            get { return (Point)GetValue(RelationPointProperty); }
            set { SetValue(RelationPointProperty, value); }
        }

        public static readonly DependencyProperty RelationPointProperty = DependencyProperty.Register("RelationPoint", typeof(Point), typeof(LanreLixTranslateBehavior), new FrameworkPropertyMetadata(new Point(0d, 0d), RelationPointPropertyChanged));

        private static void RelationPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixTranslateBehavior behavior = sender as LanreLixTranslateBehavior;
            if (behavior != null)
            {
                behavior.UpdateCurrentPoint();
            }
        }

        #endregion RelationPoint

        #region XFactor

        public double XFactor
        {
            get { return (double)GetValue(XFactorProperty); }
            set { SetValue(XFactorProperty, value); }
        }

        public static readonly DependencyProperty XFactorProperty = DependencyProperty.Register("XFactor", typeof(double), typeof(LanreLixTranslateBehavior), new FrameworkPropertyMetadata((double)0d, XFactorPropertyChanged));

        private static void XFactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixTranslateBehavior behavior = sender as LanreLixTranslateBehavior;
            if (behavior != null)
            {
                // args.NewValue is used because it is the factor being set; the other factor is
                // read from the current property value.
                behavior.UpdateCurrentPoint((double)args.NewValue, behavior.YFactor);
            }
        }

        #endregion XFactor

        #region YFactor

        public double YFactor
        {
            get { return (double)GetValue(YFactorProperty); }
            set { SetValue(YFactorProperty, value); }
        }

        public static readonly DependencyProperty YFactorProperty = DependencyProperty.Register("YFactor", typeof(double), typeof(LanreLixTranslateBehavior), new FrameworkPropertyMetadata((double)0d, YFactorPropertyChanged));

        private static void YFactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixTranslateBehavior behavior = sender as LanreLixTranslateBehavior;
            if (behavior != null)
            {
                behavior.UpdateCurrentPoint(behavior.XFactor, (double)args.NewValue);
            }
        }

        #endregion YFactor

        #region ActualPoint

        public Point ActualPoint
        {
            get { return (Point)GetValue(ActualPointPropertyKey.DependencyProperty); }
            private set { SetValue(ActualPointPropertyKey, value); }
        }

        /// <summary>
        /// The key is private, so only this class can write ActualPoint; outside code can only read
        /// or bind to it through ActualPointProperty.
        /// </summary>
        private static readonly DependencyPropertyKey ActualPointPropertyKey =
              DependencyProperty.RegisterReadOnly("ActualPoint", typeof(Point), typeof(LanreLixTranslateBehavior),
                                                   new PropertyMetadata(new Point(0d, 0d)));


        public static readonly DependencyProperty ActualPointProperty = ActualPointPropertyKey.DependencyProperty;

        #endregion ActualPoint

        #endregion Dependency Properties

        #region Events

        #region StartMoving
        public static void AddStartMovingEventHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            UIElement element = obj as UIElement;
            element.AddHandler(StartMovingEvent, handler);
        }

        public static void RemoveStartMovingEventHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            UIElement element = obj as UIElement;
            element.RemoveHandler(StartMovingEvent, handler);
        }


        public static readonly RoutedEvent StartMovingEvent = EventManager.RegisterRoutedEvent("StartMoving", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LanreLixTranslateBehavior));

        static LanreLixTranslateBehavior()
        {
            EventManager.RegisterClassHandler(typeof(UIElement), StartMovingEvent, new RoutedEventHandler(TEST)); 
        }

        private static void TEST(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Nothing is raised while no element is attached; the behavior itself is passed as the
        /// event source.
        /// </summary>
        private void OnStartMoving()
        {
            if (this.uiElement != null)
            {
                uiElement.RaiseEvent(new RoutedEventArgs(StartMovingEvent, this));
            }
        }
        #endregion
        #endregion Events

        #region private framework

        /// <summary>
        /// Only SetPosition writes these fields; the deltas cache endPoint − startPoint so
        /// GetCurrentPoint only multiplies and adds.
        /// </summary>
        private Point startPoint;
        private Point endPoint;
        private double xDelta;
        private double yDelta;

        private void UpdateCurrentPoint()
        {
            UpdateCurrentPoint(XFactor, YFactor);
        }

        private void UpdateCurrentPoint(double xFactor, double yFactor)
        {
            // While a SetPosition batch is open, factor changes do not update ActualPoint, so a
            // half-written state is never shown.
            if (this.initLevel == 0)
            {
                this.ActualPoint = GetCurrentPoint(xFactor, yFactor);
            }
        }

        private Point GetCurrentPoint()
        {
            return GetCurrentPoint(XFactor, YFactor);
        }

        private Point GetCurrentPoint(double xFactor, double yFactor)
        {
            Point modifyPoint = this.RelationPoint;
            // With start (10,20), end (110,70), RelationPoint (5,5), XFactor 0.5 and YFactor 1,
            // this gives (100×0.5+10−5, 50×1+20−5) = (55,65).
            return new Point(xDelta * xFactor + startPoint.X - modifyPoint.X, yDelta * yFactor + startPoint.Y - modifyPoint.Y);
        }

        public void SetPosition(Point endPoint, SiEAnimateOptions animate)
        {
            // The new start is the current position with RelationPoint added back, so the move
            // goes on from where the point is now; the current ActualPoint (55,65) with
            // RelationPoint (5,5) starts at (60,70).
            SetPosition(GetCurrentPoint() + (Vector)this.RelationPoint, endPoint, animate);
        }

        public void SetPosition(System.Windows.Point startPoint, System.Windows.Point endPoint, SiEAnimateOptions animate)
        {
            this.BeginInit();
            try
            {
                this.startPoint = startPoint;
                this.endPoint = endPoint;

                xDelta = endPoint.X - startPoint.X;
                yDelta = endPoint.Y - startPoint.Y;

                // NoAnimation puts both factors at 1, so ActualPoint lands on endPoint −
                // RelationPoint at once; any other option resets them to 0, at the start, for an
                // animation to drive.
                if (animate == SiEAnimateOptions.NoAnimation)
                {
                    this.XFactor = 1d;
                    this.YFactor = 1d;
                }
                else
                {
                    this.XFactor = 0d;
                    this.YFactor = 0d;
                }
            }
            finally
            {
                // EndInit must run even if a setter throws, or initLevel would stay raised and
                // ActualPoint would never update again. It also recomputes when the factors
                // already held the values set here, because then their change callbacks do not
                // fire, yet the new points and deltas must still reach ActualPoint.
                this.EndInit();
            }

            // Raised only after the batch is closed, so handlers of StartMoving already see
            // ActualPoint at the start of the move.
            if (animate == SiEAnimateOptions.Animate) OnStartMoving();
        }

        public void InitMoving()
        {
            // With start and end equal, both deltas are zero, and ActualPoint rests at endPoint −
            // RelationPoint whatever the factors become later.
            SetPosition(endPoint, endPoint, SiEAnimateOptions.NoAnimation);
        }

        /// <summary>
        /// The counter lets calls nest; only the EndInit that brings it back to zero recomputes
        /// ActualPoint.
        /// </summary>
        private int initLevel = 0;
        public void BeginInit()
        {
            this.initLevel++;
        }
        public void EndInit()
        {
            this.initLevel--;
            if (initLevel == 0) UpdateCurrentPoint();
        }

        #endregion
    }

    [TypeConverter(typeof(LanreLixValueExtensionConverter))]
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(object))]
    public class LanreLixValueExtension : System.Windows.Markup.MarkupExtension
    {
        public System.Type ValueType
        {
            get { return this.valueType; }
            set { valueType = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public LanreLixValueExtension()
        {
        }

        public LanreLixValueExtension(string value, System.Type type)
        {
            this.value = value;
            this.valueType = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no ValueType the raw string is returned unchanged.
            if (valueType == null)
                return Value;

            // The type's converter is tried first, so Value "42" with ValueType int comes back as
            // the int 42.
            TypeConverter converter = TypeDescriptor.GetConverter(valueType);
            if (converter != null)
            {
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromString(this.value);
                }
            }

            // Used when the converter cannot read strings; Convert.ChangeType throws if the string
            // cannot become valueType.
            return System.Convert.ChangeType(this.value, valueType);
        }

        private System.Type valueType;
        private string value;
    }

    /// <summary>
    /// Lets the markup serialiser write a LanreLixValueExtension back as a call to its (string, Type)
    /// constructor.
    /// </summary>
    class LanreLixValueExtensionConverter : TypeConverter
    {

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Any other target type is handled by the base TypeConverter.
            return destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            LanreLixValueExtension extension = value as LanreLixValueExtension;
            if (extension == null)
            {
                throw new ArgumentException(string.Format("'{0}' must be of type '{1}'", "value", "LanreLixValueExtension"));
            }
            // The arguments are given in the constructor's order, Value then ValueType, so the
            // rebuilt extension gets the same string and type back.
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(LanreLixValueExtension).GetConstructor(new Type[] { typeof(string), typeof(Type) }), new object[] { extension.Value, extension.ValueType });
        }
    }
}
